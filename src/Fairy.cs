/*
 * Drives a companion fairy that follows the player or a fixed target, runs a charge-and-dash
 * attack, rescues and revives the player, and plays a scripted scene against a boss. UpdateFairy
 * is the per-frame entry point. It reads the position from the animator transform and picks a
 * movement routine from the static MainGameScript2.fairyStopDashing flag, _revivingPlayer and
 * _movingWithPlayer. It then integrates velocity into position, builds a dash Shot while Dashing,
 * writes the position back and lets RenderFairy play the clips for the current state. Attack
 * phases advance only through _animationFinished, which the AnimationCompleted delegates installed
 * in RenderFairy set and the movement routines reset.
 */
using UnityEngine;
using Assets.Scripts.SoundAssets;
using Assets.Scripts;
using Assets.Scripts.Bosses;
using Assets.Scripts.Effects;

namespace Assets.Scripts
{
    /// <summary>
    /// PositionX/Y, VelocityX/Y, Width, Height, FacesRight, NormalGravity, ToBeDeleted, Animator
    /// and BeginUpdate are not declared here and come from Character; this class layers a state
    /// machine over them.
    /// </summary>
    public class Fairy : Character
    {
        public enum AttackState {
            NormalPotion,
            Lightning,
            IceFire,
            Dash
        };

        /// <summary>
        /// One value drives both the movement branch chosen in MoveWithPlayer/MoveAlone and the
        /// clip chosen in RenderFairy. The three Attacking values run in order Start, Loop, End,
        /// and each moves on when its clip completes.
        /// </summary>
        public enum StateFairy {

            Standing,
            Moving,
		    AttackingStart,
		    AttackingLoop,
		    AttackingEnd,
            Healing,
            Charging,
            ChargingAttack,
            ChargingHeal,
            Teleport,
            Saving,
            Rest

        };

        /// <summary>
        /// 3*90 = 270 units per second; the attack phases use 1x (270), 1.5x (405) and 0.5x (135)
        /// of it.
        /// </summary>
        public const float VELOCITY_DASH_START = 3*90f;
        /// <summary>
        /// Thresholds for _chargeShot in RenderFairy: below 1.2 plays the first charging look,
        /// between 1.2 and 5 the second, above 5 the super look.
        /// </summary>
        public const float CHARGE_TIME = 1.2f;
        public const float CHARGE_TIME_SUPER = 5f;

        /// <summary>
        /// Overlay animator cloned from the fairy at a z 0.01 lower. It is deactivated each render
        /// and shown, snapped onto the fairy, only in the Charging, ChargingHeal and Saving states.
        /// </summary>
        private tk2dSpriteAnimator _effect;
        private tk2dSpriteAnimator _effect2;
        private tk2dSpriteAnimator _superPower;

        /// <summary>
        /// Starts as Moving, so the first update runs the follow logic rather than the Standing
        /// hand-off.
        /// </summary>
        private StateFairy _state = StateFairy.Moving;
        private AttackState _attackState;

        /// <summary>
        /// Target point that MoveAlone steers toward in place of the player's position.
        /// </summary>
        private float _goToX;
        private float _goToY;

        /// <summary>
        /// Kept between frames so it can decay (x0.95 or x0.8 per frame) near the target; VelocityY
        /// is this plus the sine bob.
        /// </summary>
        private float _partialVelocityY;
        private float _partialVelocityX;
        /// <summary>
        /// Phase of the bob. It advances by deltaTime/2 and feeds sin(2π·t), so one full bob takes
        /// 2 seconds of game time.
        /// </summary>
        private float _sineTime = 0;
        /// <summary>
        /// Written from outside through ChargeShot. A value above 0.2 turns Moving into Charging,
        /// and the value also picks the charging clips in RenderFairy.
        /// </summary>
        private float _chargeShot = 0;
        private float _dashingTime = 0f;
        private ShootDirection _dashingDirection = ShootDirection.Normal;

        /// <summary>
        /// Set from outside through Dashing and cleared here only when the AttackingEnd clip
        /// completes.
        /// </summary>
        private bool _dashing;
        private bool _superDashing;
        /// <summary>
        /// Selects MoveWithPlayer (true) or MoveAlone (false) in UpdateFairy.
        /// </summary>
        private bool _movingWithPlayer = true;
        /// <summary>
        /// Raised by the AnimationCompleted delegates installed in RenderFairy and reset by the
        /// attack branches that consume it.
        /// </summary>
        private bool _animationFinished;
        private bool _fairyActivated = true;

        /// <summary>
        /// Rebuilt every frame while Dashing; the dash branch that ends a dash leaves the last shot
        /// in place.
        /// </summary>
        private Shot _fairyShot;
        /// <summary>
        /// RenderFairy picks a saving clip only while this is 0.
        /// </summary>
        private int _savingState = 0;
        /// <summary>
        /// Index 0–3 copied from the player's attack state by SavePlayer, mapped to the clips
        /// SavingPMA to SavingPMD.
        /// </summary>
        private int _savingPlayerState = 0;
        /// <summary>
        /// True when SavePlayer found the fairy's lower edge below the lower world line;
        /// RenderFairy then flips the overlay vertically.
        /// </summary>
        private bool _flipPlayer;

        /// <summary>
        /// Step of ManageRevivePlayer: 0 approach, 1 wait for Waking, 2 heal, 3 fly away.
        /// </summary>
        private int _reviveState = 0;
        private bool _revivingPlayer = false;
        private bool _goAwayAfterReviving = false;

        private ShadowEffect _shadowEffect;

        /// <summary>
        /// Frame rate of the Standing clip, captured once in the constructor.
        /// </summary>
        public float _fpsFairy;
        private PixelsEffect _pixelEffect;

        /// <summary>
        /// Copied into FairyIndex of every dash Shot built in ManageFairyDash.
        /// </summary>
        public int FairyDashNumber { get; set; }

        /// <summary>
        /// Accumulated only in the Rest branch of MoveWithPlayer; the 2.0 mark switches from
        /// drifting to settling beside the player.
        /// </summary>
        public float RestTime { get; set; }



        /// <summary>
        /// The object found by name is a template and is cloned, not moved. After the first
        /// Instantiate, Animator points at the clone, so the three overlay animators are copies of
        /// the live fairy and share its clips. Example: startX 100 with a 32-wide sprite gives a
        /// spawn x of 116.
        /// </summary>
        public Fairy(float startX, float startY)
        {
            // GameObject.Find returns null when no active object has this name, so the next line
            // would throw.
            GameObject fairyGObject = GameObject.Find("Fäy");
            Animator = fairyGObject.GetComponent<tk2dSpriteAnimator>();

            // Above the lower world line the fairy spawns centred on its sprite bounds; below it,
            // it is shifted down 2 units.
            if (startY > MainGameScript2.POS_LOWER_WORLD + 16)
            {
                startX += Animator.Sprite.GetBounds().size.x / 2;
                startY += Animator.Sprite.GetBounds().size.y / 2;
            }
            else {
                startX += Animator.Sprite.GetBounds().size.x / 2;
                startY -= 2;
            }
            // The clone keeps the template's z and rotation; from here on Animator is the fairy's
            // own instance.
            Animator = UnityEngine.Object.Instantiate(Animator, new Vector3(startX, startY, Animator.transform.position.z), Animator.transform.rotation) as tk2dSpriteAnimator;
            Animator.gameObject.SetActive(true);

            Animator.Play("Standing");

            _fpsFairy = Animator.ClipFps;

            // Cloned from the active clone, then hidden until RenderFairy needs it.
            _effect = UnityEngine.Object.Instantiate(Animator, new Vector3(startX, startY, Animator.transform.position.z - 0.01f), Animator.transform.rotation) as tk2dSpriteAnimator;
            _effect.gameObject.SetActive(false);

            _effect2 = UnityEngine.Object.Instantiate(Animator, new Vector3(startX, startY, Animator.transform.position.z - 0.02f), Animator.transform.rotation) as tk2dSpriteAnimator;
            _effect2.gameObject.SetActive(false);

            // Placed at a fixed z of -9 instead of an offset from the fairy, and left inactive
            // while looping SuperAttack.
            _superPower = UnityEngine.Object.Instantiate(Animator, new Vector3(startX, startY, -9f), Animator.transform.rotation) as tk2dSpriteAnimator;
            _superPower.Play("SuperAttack");
            _superPower.gameObject.SetActive(false);

            PositionX = startX;
            PositionY = startY;

            // The hit size is 5 smaller than the sprite in each axis, and GetRect2 trims 2 more.
            // Example: a 32x32 sprite gives Width 27 and a 25x25 rect.
            Width = Animator.Sprite.CurrentSprite.GetBounds().size.x - 5;
            Height = Animator.Sprite.CurrentSprite.GetBounds().size.y - 5;
            FacesRight = true;

            // White pixel particles tied to the fairy animator; UpdateFairy sets their direction
            // from the player's gravity each frame.
            _pixelEffect = new PixelsEffect("WhitePixel", Animator, 5, 40, 0.97f, 2, 0, 0.98f, 2f, 2.2f, true, true, false);
            _pixelEffect.PixelColor = NESColors.White;
            // Afterimage effect, advanced only while Dashing and hidden otherwise.
            _shadowEffect = new ShadowEffect(Animator, 0.01f, 6, 0.05f, true);
        }

        /// <summary>
        /// Extra horizontal speed that MoveAlone passes to fairyMovement, added away from zero.
        /// Example: 130 + 100 = 230 to the right.
        /// </summary>
        private float _xModificatorForFirstStage = 100f;

        /// <summary>
        /// The order matters. Position is read back from the transform first, so outside changes to
        /// the transform are kept. Velocity is then set and integrated, and the dash shot uses the
        /// integrated position. The transform is written last, and RenderFairy plays the clip for
        /// whatever state the logic left.
        /// </summary>
        public void UpdateFairy(float deltaTime, Player player, Boss boss)
        {
            base.BeginUpdate(deltaTime);

            PositionX = Animator.transform.position.x;

            PositionY = Animator.transform.position.y;

            // Particles rise under normal gravity and fall when the player's gravity is inverted.
            if (player.NormalGravity)
            {
                _pixelEffect.GoUp = true;
            }
            else {
                _pixelEffect.GoUp = false;
            }

            _pixelEffect.Update(deltaTime, PositionX, PositionY);
            



            // The shared static flag overrides all normal movement and hands control to the boss
            // scene.
            if (!MainGameScript2.fairyStopDashing)
            {
                // A revive in progress takes priority over both follow modes.
                if (!_revivingPlayer)
                {

                    if (_movingWithPlayer)
                    {
                        MoveWithPlayer(deltaTime, player);
                    }
                    else
                    {
                        MoveAlone(deltaTime, player);
                    }
                }
                else
                {
                    ManageRevivePlayer(deltaTime, player);
                }

            }
            else {
                DoSuperBadukTheater(deltaTime, player, boss);
            }

            // Explicit Euler step. Example: VelocityX 270 at deltaTime 0.02 moves the fairy 5.4
            // units.
            PositionX += VelocityX * deltaTime;
            PositionY += VelocityY * deltaTime;


            // Runs after integration so the dash shot sits at this frame's final position.
            ManageFairyDash(deltaTime);

            // Only x and y are written; the sprite keeps its z layer.
            Animator.transform.position = new Vector3(PositionX, PositionY, Animator.transform.position.z);

            RenderFairy();
        }

        private float _theaterFirstPositionX;
        private bool _startedShock = false;

        /// <summary>
        /// With a null boss, or in any other state, nothing is assigned here, so the fairy keeps
        /// drifting with its last velocity. Damage is switched through the static
        /// MainGameScript2.fairyDoesDamage flag.
        /// </summary>
        private void DoSuperBadukTheater(float deltaTime, Player player, Boss boss)
        {
            if (boss != null)
            {
                // Damage stays off through the start clip; the loop phase begins once the clip's
                // completion flag is seen.
                if (State == StateFairy.AttackingStart)
                {
                    MainGameScript2.fairyDoesDamage = false;
                    if (_animationFinished)
                    {
                        State = StateFairy.AttackingLoop;
                    }
                }
                else if (State == StateFairy.AttackingLoop)
                {
                    // The first frame within 200 units snaps the fairy 150 units left of the boss
                    // and stops it. Example: boss at 1000 puts the fairy at 850 and stores 850 as
                    // the anchor. Until then the fairy keeps its current velocity.
                    if (System.Math.Abs(boss.PositionX - PositionX) < 200f && !_startedShock)
                    {
                        MainGameScript2.fairyDoesDamage = false;
                        PositionX = boss.PositionX - 150;
                        _theaterFirstPositionX = PositionX;
                        VelocityX = 0f;
                        VelocityY = 0f;
                        _startedShock = true;
                    }
                    else if (_startedShock)
                    {
                        // After the snap, the fairy is pinned relative to the stored anchor and
                        // moves left as the boss's TheaterSceneMoveInX grows; velocity is 0, so
                        // integration adds nothing.
                        MainGameScript2.fairyDoesDamage = true;
                        PositionX = _theaterFirstPositionX - boss.TheaterSceneMoveInX;
                    }


                }
            }
        }

        /// <summary>
        /// While Dashing, a fresh Shot replaces FairyShot every frame, so readers of FairyShot
        /// always see the fairy's current position and damage point.
        /// </summary>
        private void ManageFairyDash(float deltaTime)
        {
            if (Dashing)
            {
                _shadowEffect.Update(deltaTime, Animator);
                Shot shot = new Shot(Animator, FacesRight, NormalGravity, PositionX, PositionY);

                shot.PositionX = PositionX;
		        shot.PositionY = PositionY;
				
		        shot.ShotType = Shot.Type.FairyDash;
                shot.UseNotCenteredShot = true;
                shot.DashType = Shot.TypeOfDash.Fairy;
                shot.FairyIndex = FairyDashNumber;
				// Places the damage point 32 units ahead in the direction of horizontal travel.
				shot.InflictedDamagePosition = CalculateInflictedDamagePosition();
				
		        _fairyShot = shot;



            } else {
                if (_shadowEffect != null)
                {
                    _shadowEffect.HideAll();
                }

            }

        }

        /// <summary>
        /// Example: PositionX 100 with VelocityX 405 gives x 132, and with VelocityX -135 gives 68.
        /// With zero horizontal velocity the point stays at the centre, and y is never offset.
        /// </summary>
        private Vector2 CalculateInflictedDamagePosition()
        {
            float posX = PositionX;
            float posY = PositionY;

            if (VelocityX > 0)
            {
                posX += 32f;
            }
            else if (VelocityX < 0)
            {
                posX -= 32f;
            }

            return new Vector2(posX, posY);
        }

        /// <summary>
        /// Steps 0–2 zero the player's velocity every frame, so the player stays frozen for the
        /// whole revive. Player gravity is switched off at step 0.
        /// </summary>
        private void ManageRevivePlayer(float deltaTime, Player player)
        {

            if (_reviveState == 0)
            {
                player.VelocityX = 0;
                player.VelocityY = 0;
                player.ApplyGravityForPlayer = false;
                float revX = player.PositionX;
                // The fairy hovers 10 above the player, or 20 below when gravity is inverted.
                float revY = player.PositionY + 10;

                if (!player.NormalGravity) {
                    revY = player.PositionY - 20;
                }

                MoveTowardsAndStopStrict(revX, revY, false, 200, Align.center, 5f);

                // The step advances only once both velocities read exactly zero after the strict
                // move call.
                if (VelocityX == 0 && VelocityY == 0)
                {
                    _reviveState = 1;
                }
            }
            else if (_reviveState == 1)
            {

                player.VelocityX = 0;
                player.VelocityY = 0;
                // Waits for the player to reach Waking, then swaps the player's flags.
                // ChargingHeal makes RenderFairy show the heal clip while the looping sound plays.
                if (player.PlayerState == Player.PlayerStates.Waking)
                {
                    player.WaitForReviving = false;
                    player.BeingRevived = true;
                    _state = StateFairy.ChargingHeal;
                    SoundAssets.SoundAssets.PlaySoundFairy("healingLong", 1f);
                    
                    _reviveState = 2;
                }
            }
            else if (_reviveState == 2)
            {



                player.VelocityX = 0;
                player.VelocityY = 0;
                // Waits until player.BeingRevived reads false again, then stops the loop, restores
                // full lives and returns the fairy to Moving.
                if (!player.BeingRevived)
                {
                    SoundAssets.SoundAssets.StopSoundFairy("healingLong");
                    _reviveState = 3;
                    _state = StateFairy.Moving;

                    SoundAssets.SoundAssets.PlaySound("gainLifePlayer");

                    player.LifeCounter.CurrentLifes = player.LifeCounter.MaxLifes;
                    player.InvincibilityTime = -10;

                    // Without the go-away option, the machine resets at once so a later revive
                    // starts from step 0; otherwise it stays at step 3.
                    if (!GoAwayAfterReviving)
                    {
                        _reviveState = 0;
                        _revivingPlayer = false;
                    }
                }
            }
            else if (_reviveState == 3 && player.PlayerState != Player.PlayerStates.Waking && _goAwayAfterReviving)
            {
                // The escape point is 500 right of the player and 200 above, or below under
                // inverted gravity. The fairy is flagged for deletion once it is more than 300
                // units away horizontally.
                float goAwayOffsetY = 200;
                if (!player.NormalGravity) {
                    goAwayOffsetY = -goAwayOffsetY;
                }
                MoveTowards(player.PositionX + 500, player.PositionY + goAwayOffsetY, false, 200, Align.center);
                if (System.Math.Abs(player.PositionX - PositionX) > 100 * 3)
                {
                    ToBeDeleted = true;
                    _revivingPlayer = false;
                    _reviveState = 0;
                }
            }
        }

        /// <summary>
        /// Same state machine as MoveWithPlayer, but aimed at (_goToX, _goToY) with the extra 100
        /// horizontal speed. There is no Rest branch, so in Rest no velocity is assigned here.
        /// </summary>
        private void MoveAlone(float deltaTime, Player player)
        {
            if (_state == StateFairy.Moving)
            {
                fairyMovement(_goToX, _goToY, deltaTime, _xModificatorForFirstStage);

                // A charge above 0.2 enters Charging. This method has no path back out of
                // Charging, so leaving it depends on State being set from outside.
                if (_chargeShot > 0.2f)
                {
                    _state = StateFairy.Charging;

                } else if (_chargeShot == 0f)
                {
                    _state = StateFairy.Moving;
                }

            }
            else if (_state == StateFairy.Charging)
            {
                FacesRight = player.FacesRight;
                fairyMovementInCharge(_goToX, _goToY, 0, deltaTime);
            }
            else if (_state == StateFairy.ChargingHeal || _state == StateFairy.Teleport)
            {
                // Heal and teleport hover at the target, 10 below it under normal gravity and 10
                // above it under inverted gravity.
                FacesRight = player.FacesRight;
                float targetY = 0;
                if (player.NormalGravity) {
                    targetY = _goToY - 10;
                } else {
                    targetY = _goToY + 10;
                }
                MoveTowardsAndStop(_goToX, targetY, false, 50, Align.center);
            }
            else if (_state == StateFairy.Healing)
            {
                fairyMovement(_goToX, _goToY, deltaTime, _xModificatorForFirstStage);
            }
            else if (_state == StateFairy.Standing)
            {
                _state = StateFairy.Moving;


            }
            else if (_state == StateFairy.AttackingStart)
            {
                // Each attack phase sets only horizontal speed along the facing side: 270, then
                // 405, then 135. Vertical velocity keeps whatever value it last had.
                if (FacesRight)
                {
                    VelocityX = VELOCITY_DASH_START;
                }
                else {
                    VelocityX = -VELOCITY_DASH_START;
                }

                // The flag is reset before the state changes, so the next phase waits for its own
                // clip to complete.
                if (_animationFinished)
                {
                    _animationFinished = false;


                    _state = StateFairy.AttackingLoop;
                }

            }
            else if (_state == StateFairy.AttackingLoop)
            {
                if (FacesRight)
                {
                    VelocityX = VELOCITY_DASH_START * 1.5f;
                }
                else {
                    VelocityX = -VELOCITY_DASH_START * 1.5f;
                }

                if (_animationFinished)
                {
                    _animationFinished = false;
                    _state = StateFairy.AttackingEnd;

                }

            }
            else if (_state == StateFairy.AttackingEnd)
            {
                if (FacesRight)
                {
                    VelocityX = VELOCITY_DASH_START * 0.5f;
                }
                else {
                    VelocityX = -VELOCITY_DASH_START * 0.5f;
                }

                if (_animationFinished)
                {
                    _animationFinished = false;
                    _state = StateFairy.Moving;
                    // Ending the dash stops ManageFairyDash from building new shots and hides the
                    // afterimages on the next update.
                    _dashing = false;
                }

            }
            else if (_state == StateFairy.Saving)
            {
                // SavePlayer runs every frame in this state, reapplying velocities and the clip
                // index.
                SavePlayer(player);
            }

        }

        /// <summary>
        /// Follows the player directly, with no extra horizontal speed, and is the only mode with a
        /// Rest branch.
        /// </summary>
        private void MoveWithPlayer(float deltaTime, Player player)
        {
            if (_state == StateFairy.Moving)
            {
                fairyMovement(player.PositionX, player.PositionY, deltaTime, 0);

                if (_chargeShot > 0.2f) {
                    _state = StateFairy.Charging;

                } else if ( _chargeShot == 0f) {
                    _state = StateFairy.Moving;
                }

            }
            else if (_state == StateFairy.Charging)
            {
                // While charging, the fairy turns with the player and holds at the player's front
                // edge, half the player's width ahead. It gets the player's horizontal speed so it
                // keeps pace once in position.
                FacesRight = player.FacesRight;
                if (FacesRight)
                {
                    fairyMovementInCharge(player.PositionX + player.Width / 2, player.PositionY, player.VelocityX, deltaTime);
                }
                else {
                    fairyMovementInCharge(player.PositionX - player.Width / 2, player.PositionY, player.VelocityX, deltaTime);
                }

                if (_chargeShot > CHARGE_TIME) {
                    _state = StateFairy.Charging;

                } else if (_chargeShot == 0f) {
                    _state = StateFairy.Moving;
                }

            }
            else if (_state == StateFairy.ChargingHeal || _state == StateFairy.Teleport)
            {
                FacesRight = player.FacesRight;
                float targetY = 0;
                if (player.NormalGravity) {
                    // Heal and teleport hover 20 above the player under normal gravity, or 10
                    // below under inverted gravity.
                    targetY = player.PositionY + 20;
                } else {
                    targetY = player.PositionY - 10;
                }
                MoveTowardsAndStop(player.PositionX, targetY, false, 50, Align.center);
            }
            else if (_state == StateFairy.Healing)
            {
                fairyMovement(player.PositionX, player.PositionY, deltaTime, 0);
            }
            else if (_state == StateFairy.Standing)
            {
                _state = StateFairy.Moving;
                

            }
            else if (_state == StateFairy.AttackingStart)
            {
                if (FacesRight)
                {
                    VelocityX = VELOCITY_DASH_START;
                }
                else {
                    VelocityX = -VELOCITY_DASH_START;
                }
                if (_animationFinished)
                {
                    _animationFinished = false;
                    

                    _state = StateFairy.AttackingLoop;
                }

            }
            else if (_state == StateFairy.AttackingLoop)
            {
                if (FacesRight)
                {
                    VelocityX = VELOCITY_DASH_START * 1.5f;
                }
                else {
                    VelocityX = -VELOCITY_DASH_START * 1.5f;
                }
                if (_animationFinished)
                {
                    _animationFinished = false;
                    _state = StateFairy.AttackingEnd;
                    
                }

            }
            else if (_state == StateFairy.AttackingEnd)
            {
                if (FacesRight)
                {
                    VelocityX = VELOCITY_DASH_START * 0.5f;
                }
                else {
                    VelocityX = -VELOCITY_DASH_START * 0.5f;
                }
                if (_animationFinished)
                {
                    _animationFinished = false;
                    _state = StateFairy.Moving;
                    _dashing = false;
                }

            }
            else if (_state == StateFairy.Saving)
            {
                SavePlayer(player);
            }
            else if (_state == StateFairy.Rest)
            {
                // RestTime is not reset here, so once it passes 2 the fairy keeps settling beside
                // the player.
                RestTime += deltaTime;

                

                // For the first 2 units of RestTime the fairy drifts vertically at 10 (−10 under
                // inverted gravity). A value of exactly 2 matches neither branch and leaves that
                // frame's velocity unchanged.
                if (RestTime < 2)
                {
                    if (player.NormalGravity) {
                        VelocityY = 10;
                    } else {
                        VelocityY = - 10;
                    }
                    
                }
                else if (RestTime > 2)
                {
                    // Settles 8 units behind the player's facing side and 5 above, or below under
                    // inverted gravity.
                    FacesRight = player.FacesRight;

                    float restX = 0;
                    float restY = 0;

                    if (player.FacesRight) {
                        restX = player.PositionX - 8;
                    } else {
                        restX = player.PositionX + 8;
                    }

                    if (player.NormalGravity) {
                        restY = player.PositionY + 5;
                    } else {
                        restY = player.PositionY - 5;
                    }

                    MoveTowardsAndStopFairy(restX, restY, false, 50, Align.center);
                }
            }


        }



        /// <summary>
        /// Runs every frame while Saving. The fairy moves left at 100 and vertically away from the
        /// lower world line. Example: PositionY 50 and Height 27 give a lower edge of 36.5; if that
        /// is below POS_LOWER_WORLD, it moves down and flips the effect. The player's vertical
        /// motion and gravity are switched off, while the player's horizontal velocity is left
        /// alone.
        /// </summary>
        private void SavePlayer(Player player)
        {

            VelocityX = -100;
            if (PositionY - Height / 2 < MainGameScript2.POS_LOWER_WORLD) {
                VelocityY = -100;
                _flipPlayer = true;
            } else {
                VelocityY = 100;
                _flipPlayer = false;
            }
            player.ApplyGravityForPlayer = false;
            player.VelocityY = 0;


            // Attack states outside these four leave the previous index in place.
            if (player.AttackState == Player.AttackStates.NormalPotion) {
                _savingPlayerState = 0;
            } else if (player.AttackState == Player.AttackStates.Lightning) {
                _savingPlayerState = 1;
            } else if (player.AttackState == Player.AttackStates.IceFire) {
                _savingPlayerState = 2;
            } else if (player.AttackState == Player.AttackStates.Dash) {
                _savingPlayerState = 3;
            }
        }

        /// <summary>
        /// Keeps the fairy 6 units ahead of xRef on the facing side, within a 10-unit band. Facing
        /// right with xRef 100 aims at 106: a fairy at 95 (diff 11) moves at 250, one at 120 (diff
        /// −14) at −200, and one at 110 (diff −4) copies velocityX.
        /// </summary>
        private void fairyMovementInCharge(float xRef, float yRef, float velocityX, float deltaTime)
        {
            float sin = 0;

            sin = (float)System.Math.Sin(2*System.Math.PI*_sineTime);
            _sineTime += deltaTime/2;

            // 20·sin − 15·sin equals 5·sin, so while charging the bob is a quarter of the ±20 used
            // in fairyMovement.
            float velocityPos = 20*sin-15*sin;

            // Movimiento para x == referencia, en cargando.
            if (FacesRight)
            {
                if ((xRef + 6) - PositionX > 0)
                {
                    VelocityX = 250;
                }
                else if ((xRef + 6) - PositionX < -10)
                {
                    VelocityX = -200;
                }
                else {
                    VelocityX = velocityX;
                }
            } else if (!FacesRight)
            {
                if ((xRef - 6) - PositionX < 0)
                {
                    VelocityX = -250;
                }
                else if ((xRef - 6) - PositionX > 10)
                {
                    VelocityX = 200;
                }
                else {
                    VelocityX = velocityX;
                }
            }

            // Movimiento para y == referencia, en cargando.
            if (System.Math.Abs(yRef - PositionY) > 0)
            {
                // Outside ±5 the base speed is ±120; inside, it decays by 0.8 per frame. Beyond
                // 140 the speed is tripled to 360, and beyond 70 it becomes 168. When the distance
                // is exactly zero, the previous value is kept without decay.
                if ((yRef - PositionY) > 5)
                {
                    _partialVelocityY = 120;
                }
                else if ((yRef - PositionY) < -5)
                {
                    _partialVelocityY = -120;
                }
                else {
                    _partialVelocityY *= 0.8f;
                }


                if (System.Math.Abs(yRef - PositionY) > 140)
                {
                    _partialVelocityY *= 3;
                }
                else if (System.Math.Abs(yRef - PositionY) > 70)
                {
                    _partialVelocityY *= 1.4f;
                }

            }
            // The bob is added even in the dead band, so the fairy never fully stops vertically
            // while charging.
            VelocityY = _partialVelocityY + velocityPos;

        }

        /// <summary>
        /// A loose follow with dead zones of 26 horizontally and 30 vertically. Example: 80 units
        /// right of the fairy gives 100·1.3 = 130, plus the bob times 1.2 (±24), plus xModificator,
        /// so 130 ± 24 in MoveWithPlayer and 230 ± 24 in MoveAlone.
        /// </summary>
        private void fairyMovement(float xRef, float yRef, float deltaTime, float xModificator)
        {
            float sin = 0;

            sin = (float)System.Math.Sin(2*System.Math.PI*_sineTime);
            _sineTime += deltaTime/2;

            float velocityPos = 20*sin;

            // Movimiento para x == referencia.
            if (System.Math.Abs(xRef - PositionX) > 26)
            {
                if(xRef - PositionX > 0) {
                    VelocityX = 100;
                } else {
                    VelocityX = -100;
                }
                if (System.Math.Abs(xRef - PositionX) > 70)
                {
                    VelocityX *= 1.3f;
                }
                // The bob is added before the modificator, and the ±24 bob can never flip the sign
                // of a ±100 base. The modificator is therefore always applied in the travel
                // direction.
                VelocityX+= velocityPos * 1.2f;


                if (VelocityX > 0)
                {
                    VelocityX += xModificator;
                } else {
                    VelocityX -= xModificator;
                }


            } else {
                // Inside the dead zone, speed decays by 5% per frame and snaps to 0 once below 20.
                // Example: 130 takes about 37 frames to reach the snap.
                VelocityX *= 0.95f;
                if (VelocityX < 20 && VelocityX > - 20)
                {
                    VelocityX = 0;
                }
            }


            

            // Movimiento para y == referencia.
            if (System.Math.Abs(yRef - PositionY) > 30)
            {
                // Beyond 30 the base speed is ±70, tripled to 210 past 140, or 84 past 70. Inside
                // 30 it decays by 5% per frame, while the ±20 bob keeps the fairy floating.
                if ((yRef - PositionY) > 0)
                {
                    _partialVelocityY = 70;
                }
                else if ((yRef - PositionY) < 0)
                {
                    _partialVelocityY = -70;
                }

                if (System.Math.Abs(yRef - PositionY) > 140)
                {
                    _partialVelocityY *= 3;
                }
                else if (System.Math.Abs(yRef - PositionY) > 70)
                {
                    _partialVelocityY *= 1.2f;
                }



            }
            else {
                _partialVelocityY *= 0.95f;
            }
            VelocityY = _partialVelocityY + velocityPos;


        }

        /// <summary>
        /// PositionX/Y are the centre, so the rect starts half a size back and is inset by 1 on
        /// each side. Example: Width 27 gives x = PositionX − 12.5 and width 25.
        /// </summary>
        public override Rect GetRect2()
        {
            return new Rect
            {
                x = PositionX - Width / 2 + 1,
                y = PositionY - Height / 2 + 1,
                width = Width - 2,
                height = Height - 2
            };
        }


        /// <summary>
        /// Both overlays are hidden every frame and reactivated only by the states that use them.
        /// Healing and Teleport have no branch here, so the fairy keeps its last clip with the
        /// overlays hidden.
        /// </summary>
        private void RenderFairy()
        {
            if (FacesRight) {
                _effect.Sprite.FlipX = false;
                _effect2.Sprite.FlipX = false;
            } else {
                _effect.Sprite.FlipX = true;
                _effect2.Sprite.FlipX = true;
            }

            _effect.gameObject.SetActive(false);
            _effect2.gameObject.SetActive(false);

            if (_state == StateFairy.Standing) {
                Animator.Play("Standing");

                
            } else if (_state == StateFairy.Moving) {
                Animator.Play("Standing");
                
            }
            else if (_state == StateFairy.Rest) {
                Animator.Play("Resting");


            }
            else if (_state == StateFairy.Charging) {


                // The overlay is snapped onto the fairy's transform, which UpdateFairy has just
                // updated, while keeping its own z layer.
                Vector3 posFairy = Animator.transform.position;
                _effect.transform.position = new Vector3(posFairy.x, posFairy.y, _effect.transform.position.z);
                _effect.gameObject.SetActive(true);


                // A value exactly equal to CHARGE_TIME or CHARGE_TIME_SUPER matches no branch and
                // keeps the previous animations.
                if (_chargeShot < Fairy.CHARGE_TIME) {
                    
                    Animator.Play("Charging");
                    _effect.Play("ChargingEffectAttackPowA");
                } else if (_chargeShot > Fairy.CHARGE_TIME && _chargeShot < Fairy.CHARGE_TIME_SUPER) {
                    Animator.Play("ChargingB");
                    _effect.Play("ChargingEffectAttackC");
                } else if (_chargeShot > Fairy.CHARGE_TIME_SUPER) {
                    // Beyond the super threshold, the super effect appears only when the saved
                    // cheat setting is on; otherwise the second-stage look continues.
                    if (SaveLoad.savedSettings.fairyCheatCodeActive) {
                        Animator.Play("ChargingB");
                        _effect.Play("SuperAttackEffect");
                    } else {
						Animator.Play("ChargingB");
						_effect.Play("ChargingEffectAttackC");
					}
				}



            } else if (_state == StateFairy.ChargingHeal) {

                Vector3 posFairy = Animator.transform.position;
                _effect.transform.position = new Vector3(posFairy.x, posFairy.y, _effect.transform.position.z);
                _effect.gameObject.SetActive(true);
                Animator.Play("ChargingB");
                _effect.Play("ChargingEffectAttackC");
                
            } else if (_state == StateFairy.AttackingStart) {
                Animator.Play("AttackingPowerfulStart");
                // The delegate is assigned rather than added, so each render replaces the previous
                // callback. The callback stays installed after the state changes.
                Animator.AnimationCompleted = delegate(tk2dSpriteAnimator x, tk2dSpriteAnimationClip y) {
                    _animationFinished = true;
                };
            } else if (_state == StateFairy.AttackingLoop) {
                Animator.Play("AttackingPowLoop");
                Animator.AnimationCompleted = delegate(tk2dSpriteAnimator x, tk2dSpriteAnimationClip y) {
                    _animationFinished = true;
                };
            } else if (_state == StateFairy.AttackingEnd) {
                Animator.Play("AttackingPowEnd");
                Animator.AnimationCompleted = delegate(tk2dSpriteAnimator x, tk2dSpriteAnimationClip y) {
                    _animationFinished = true;
                };
            }
            else if (_state == StateFairy.Saving)
            {

                Vector3 posFairy = Animator.transform.position;
                _effect.transform.position = new Vector3(posFairy.x, posFairy.y, _effect.transform.position.z);
                _effect.gameObject.SetActive(true);

                // Matches the downward escape chosen by SavePlayer when the fairy started below
                // the lower world line.
                if (_flipPlayer) {
                    _effect.Sprite.FlipY = true;
                } else {
                    _effect.Sprite.FlipY = false;
                }

                // With SavingState other than 0, the overlay keeps whatever clip it last played.
                if (_savingState == 0) {
                    if (_savingPlayerState == 0) {
                        _effect.Play("SavingPMA");
                    } else if (_savingPlayerState == 1) {
                        _effect.Play("SavingPMB");
                    } else if (_savingPlayerState == 2) {
                        _effect.Play("SavingPMC");
                    } else if (_savingPlayerState == 3) {
                        _effect.Play("SavingPMD");
                    }
                }

                

                Animator.Play("Standing");
                // This callback also raises _animationFinished, so the flag can already be true
                // when State is next set to an attacking value.
                Animator.AnimationCompleted = delegate(tk2dSpriteAnimator x, tk2dSpriteAnimationClip y) {
                    _animationFinished = true;
                };
            }
        }


        /// <summary>
        /// No transition checks: any value takes effect on the next update. Setting AttackingStart
        /// here starts a dash, and the movement routines then run it to AttackingEnd and back to
        /// Moving.
        /// </summary>
        public StateFairy State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
            }
        }

        /// <summary>
        /// Read by outside code to find the active dash hitbox; it is replaced every frame while
        /// Dashing.
        /// </summary>
        public Shot FairyShot
        {
            get
            {
                return _fairyShot;
            }
            set
            {
                _fairyShot = value;
            }
        }

        /// <summary>
        /// While true, ManageFairyDash builds shots and updates afterimages; the AttackingEnd
        /// branch clears it.
        /// </summary>
        public bool Dashing
        {
            get
            {
                return _dashing;
            }
            set
            {
                _dashing = value;
            }
        }

        public bool SuperDashing
        {
            get
            {
                return _superDashing;
            }
            set
            {
                _superDashing = value;
            }
        }


        public bool FairyActivated
        {
            get
            {
                return _fairyActivated;
            }
            set
            {
                _fairyActivated = value;
            }
        }

        public bool MovingWithPlayer
        {
            get
            {
                return _movingWithPlayer;
            }
            set
            {
                _movingWithPlayer = value;
            }
        }

        /// <summary>
        /// The charge level compared against 0.2, CHARGE_TIME and CHARGE_TIME_SUPER; a value of
        /// exactly 0 counts as not charging.
        /// </summary>
        public float ChargeShot
        {
            get
            {
                return _chargeShot;
            }
            set
            {
                _chargeShot = value;
            }
        }

        public float DashingTime
        {
            get
            {
                return _dashingTime;
            }
            set
            {
                _dashingTime = value;
            }
        }

        public ShootDirection DashingDirection
        {
            get
            {
                return _dashingDirection;
            }
            set
            {
                _dashingDirection = value;
            }
        }

        public tk2dSpriteAnimator Effect
        {
            get
            {
                return _effect;
            }
            set
            {
                _effect = value;
            }
        }

        public tk2dSpriteAnimator Effect2
        {
            get
            {
                return _effect2;
            }
            set
            {
                _effect2 = value;
            }
        }

        /// <summary>
        /// Only 0 lets RenderFairy choose a saving clip.
        /// </summary>
        public int SavingState
        {
            get
            {
                return _savingState;
            }
            set
            {
                _savingState = value;
            }
        }

        /// <summary>
        /// When true, UpdateFairy runs ManageRevivePlayer instead of either follow mode. The revive
        /// clears it when the player is healed, or after the fly-away when GoAwayAfterReviving is
        /// set.
        /// </summary>
        public bool RevivingPlayer
        {
            get
            {
                return _revivingPlayer;
            }
            set
            {
                _revivingPlayer = value;
            }
        }

        /// <summary>
        /// Read at step 2 of the revive to decide between resetting at once and flying off to be
        /// deleted.
        /// </summary>
        public bool GoAwayAfterReviving
        {
            get
            {
                return _goAwayAfterReviving;
            }
            set
            {
                _goAwayAfterReviving = value;
            }
        }

        public Effects.PixelsEffect PixelEffect
        {
            get
            {
                return _pixelEffect;
            }
            set
            {
                _pixelEffect = value;
            }
        }
    }
}
