/*
 * Runs one boss enemy as a two-level state machine, advanced once per frame. FlowState chooses the
 * current behaviour (walking, dash, dive, ranged volleys, shielded angry phase or mega attack),
 * and State chooses the animation step inside that behaviour. Each frame BeginUpdate advances the
 * timers, FlowBoss sets velocities and returns a shot code, and RenderBoss plays clips on the body
 * and on two cloned overlays (wings and effect) that follow it. Every step that waits for a clip
 * shares the _animationFinished flag: the animator's completion callback sets it, and the branch
 * that uses it clears it. In new game plus NormalGravity is on, and every vertical offset and
 * velocity is mirrored.
 */
using UnityEngine;
using System;
using Assets.Scripts.SoundAssets;
using Assets.Scripts.Effects;

namespace Assets.Scripts.Bosses
{
    /// <summary>
    /// Boss whose reaction to a shot depends on whether its shield is up, on the shot type and on
    /// its current state. Its next behaviour is drawn at random each time FlowState returns to
    /// Transition.
    /// </summary>
    public class BloodDemon : Boss
    {
        /// <summary>
        /// Set only by the Animator's AnimationCompleted callback. Each branch that waits on a clip
        /// clears it before it changes State. A true value left over from an earlier clip would let
        /// the next wait finish at once.
        /// </summary>
        bool _animationFinished;
        /// <summary>
        /// Clone of the body animator, placed 0.1 higher in z and kept aligned with the body by
        /// RenderBoss; its clips are started at the body's clip time in PlayWingsSynchronized.
        /// </summary>
        tk2dSpriteAnimator _wings;
        /// <summary>
        /// Second clone, placed 0.1 lower in z, that draws the shield and dash overlays; it starts
        /// hidden and RenderBoss hides it again each frame unless the boss is shielded or dashing.
        /// </summary>
        tk2dSpriteAnimator _effect;
        /// <summary>
        /// True during the shielded phase. CollisionVsBossesByType then blocks most shots, and only
        /// an ice-fire shot coming from behind breaks the shield through AngryGetHit.
        /// </summary>
        bool _angry;
        /// <summary>
        /// One-shot guard so the dodge, dash and dive sounds play once per move. In Dodge it also
        /// makes the 50-unit sidestep happen only once. Each move resets it when it ends.
        /// </summary>
        bool _alreadySound;
        /// <summary>
        /// Base horizontal speed for walking and wall bouncing; MoveToMegaAttack uses three times
        /// this value (150).
        /// </summary>
        float _xVelocity = 50.0f;
        /// <summary>
        /// Base vertical speed: halved (40) for the walking flows, times 1.5 (120) for the dash
        /// descent, times 5 (400) for the dive fall.
        /// </summary>
        float _yVelocity = 80.0f;
        /// <summary>
        /// Horizontal speed of an AttackDash crossing. Its sign comes from _dashRight.
        /// </summary>
        float _xVelocityDash = 500.0f;
        /// <summary>
        /// Step 0–3 inside AttackDistanceCombo. Each step plays clip A, B, C or D and emits shot
        /// code 1–4, and the counter wraps to 0 after step 3.
        /// </summary>
        int _comboPosition;
        /// <summary>
        /// Wall crossings in the current dash sequence. After the third crossing, when the count
        /// passes 2, the sequence ends and the counter goes back to 0.
        /// </summary>
        int _dashCounts;
        /// <summary>
        /// Makes a distance attack emit its shot code only once while its clip shows the last
        /// frame, which can last several updates; it is cleared when the clip completes.
        /// </summary>
        bool _alreadyShot;
        /// <summary>
        /// Dash direction, recorded during AttackDashPreparing and read by AttackDash, so the dash
        /// does not turn around as it passes the player.
        /// </summary>
        bool _dashRight;
        /// <summary>
        /// Floor-contact flag, set through the CollidedWithFloor property and used by the dive
        /// descent, which clears it when it switches to AttackDiveFail.
        /// </summary>
        bool _collidedWithFloor;
        /// <summary>
        /// Y at which the first dash of a sequence began. Later dashes in the same sequence start
        /// at this Y or 12 or 20 units less.
        /// </summary>
        float _firstDashY;
        /// <summary>
        /// Which mega attack spot comes next: 0 and 1 lead to attack B, 2 leads to attack A, and
        /// the finish of A resets it to 0.
        /// </summary>
        int _megaAttackFlow;
        /// <summary>
        /// _frontZ starts as the body's scene z and _backZ is 5. RenderBoss moves the body to
        /// _backZ every frame, and only the grab, mega and dying states move it back to _frontZ.
        /// </summary>
        float _frontZ, _backZ;
        /// <summary>
        /// State seen on the previous RenderBoss call. A change of State turns the wings back on,
        /// after states that hid them.
        /// </summary>
        States _previousState;

        //Effects
        PixelsEffect _bloodEffect;

        /// <summary>
        /// Builds the boss around the scene object named Demoness. GameObject.Find returns null
        /// when no such object exists, and the GetComponent call below would then throw. The start
        /// point is moved by the sprite's bounds, and the wings and effect clones are created from
        /// the body animator.
        /// </summary>
        public BloodDemon(float startX, float startY, int maxLifes) 
        {
            var gameObj = GameObject.Find("Demoness");

            Animator = gameObj.GetComponent<tk2dSpriteAnimator>();
            
            // Above POS_LOWER_WORLD + 16 both axes move by half the sprite size; lower down X
            // moves by half the width and Y drops 2. Example, a 40×60 sprite: placed high it gets
            // +20 X and +30 Y, placed low +20 X and −2 Y.
            if (startY > MainGameScript2.POS_LOWER_WORLD + 16.0f)
            {
                startX += Animator.Sprite.GetBounds().size.x / 2.0f;
                startY += Animator.Sprite.GetBounds().size.y / 2.0f;
            }
            else
            {
                startX += Animator.Sprite.GetBounds().size.x / 2.0f;
                startY -= 2.0f;
            }
            Animator.gameObject.SetActive(true);
            Animator.Play("StandingA");
            State = States.Standing;

            // Both overlays clone the body animator, so they share its clip library, and
            // PlayWingsSynchronized looks up names such as StandingAWings on the body.
            _wings = UnityEngine.Object.Instantiate(Animator, new Vector3(Animator.transform.position.x, Animator.transform.position.y, Animator.transform.position.z + 0.1f), Animator.transform.rotation) as tk2dSpriteAnimator;
            _wings.gameObject.SetActive(true);
            _effect = UnityEngine.Object.Instantiate(Animator, new Vector3(Animator.transform.position.x, Animator.transform.position.y, Animator.transform.position.z - 0.1f), Animator.transform.rotation) as tk2dSpriteAnimator;
            // The effect clone starts hidden. RenderBoss shows it only while shielded or dashing.
            _effect.gameObject.SetActive(false);

            PositionX = startX;
            PositionY = startY;
            // The hitbox is 5 units narrower than the current sprite; the height matches the
            // sprite.
            Width = Animator.Sprite.CurrentSprite.GetBounds().size.x - 5.0f;
            Height = Animator.Sprite.CurrentSprite.GetBounds().size.y;
            FacesRight = false;
            LifeCounter = new Counter(maxLifes);
            BossType = BossEnemyType.BloodDemon;
            // NormalGravity is false by default and true in new game plus. Every vertical
            // comparison and velocity in FlowBoss and MoveToMegaAttack has a mirrored branch that
            // depends on it.
            NormalGravity = false;
            if (MainGameScript2.newGamePlusActive)
            {
                NormalGravity = true;
            }

            _backZ = 5.0f;
            _frontZ = Animator.transform.position.z;

            // This callback is the only thing that sets _animationFinished. The Die case of
            // RenderBoss replaces it, so after death nothing sets the flag any more.
            Animator.AnimationCompleted = delegate(tk2dSpriteAnimator x, tk2dSpriteAnimationClip y)
            {
                _animationFinished = true;
            };

            BigEnemy = false;

            bool randomColor = false;
            if (MainGameScript2.newGamePlusActive)
            {
                randomColor = true;
            }

            // Built once with random particle colors in new game plus. Only the Die case of
            // RenderBoss advances it, using the boss position.
            _bloodEffect = new PixelsEffect("Blood", Animator, 600, 120.0f, 0.97f, 20.0f, 80.0f, 0.98f, 20.0f, 2.2f, randomColor, false, true);
        }

        /// <summary>
        /// Handles a hit only while not Invincible. It plays the hurt sound, sets Invincible,
        /// removes one life, or two for a FairyDash shot when the first loss leaves lives, and
        /// calls Die when the value from the last LostLife call is zero or less. InvincibilityTime
        /// is then reset to 0.
        /// </summary>
        public override void BeingHit(Shot shot)
        {
            if (!Invincible)
            {
                SoundAssets.SoundAssets.PlaySound("bossHurt");
                Invincible = true;
                int lifes = 0;

                if(shot.ShotType == Shot.Type.FairyDash)
                {
                    lifes = LifeCounter.LostLife();
                    // The second FairyDash loss is skipped when the first one already left
                    // CurrentLifes at 0, so the counter never drops an extra life past empty.
                    if (LifeCounter.CurrentLifes > 0)
                    {
                        lifes = LifeCounter.LostLife();
                    }
                }
                else
                {
                    lifes = LifeCounter.LostLife();
                }
                
                if(lifes <= 0)
                {
                    Die();
                }

                // Starts the invincibility window from this hit; BeginUpdate advances it each
                // frame.
                InvincibilityTime = 0;
            }
        }

        /// <summary>
        /// Tests a shot against the boss. Any overlap while not Dying marks the shot Collided. When
        /// the boss is also vulnerable, the result depends on _angry, the shot type, the current
        /// State and, for the shield, the shot's direction and height. CollisionHappenedHere is set
        /// first and cleared again for lightning shots the boss dodges.
        /// </summary>
        public override void CollisionVsBossesByType(Shot shot)
        {
            Rect rect = GetRect();

            // During the mega attack the test rect grows 4 units on every side; a 30×50 rect
            // becomes 38×58 and its corner moves by (−4, −4).
            if (FlowState == FlowStates.MegaAttack)
            {
                rect.x -= 4.0f;
                rect.y -= 4.0f;
                rect.width += 8.0f;
                rect.height += 8.0f;
            }

            if (shot.GetRect().Overlaps(rect) && !Dying)
            {
                if (!Invincible)
                {
                    shot.CollisionHappenedHere = true;

                    // Shield up and an ice-fire shot arrives: the shot lands only if it moves the
                    // same way the boss faces, so it comes from behind, and its Y passes the test
                    // for the current gravity. A landing shot calls BeingHit and then breaks the
                    // shield through AngryGetHit, unless State is Die after the hit. Otherwise the
                    // shield sound plays and no damage is marked.
                    if (_angry && shot.ShotType == Shot.Type.IceFirePotion)
                    {
                        if(NormalGravity == true)
                        {
                            // NormalGravity case, boss facing right at Y 100: a shot moving right
                            // at Y 110 lands (110 < 115); one at Y 120, or one moving left, is
                            // blocked.
                            if ((FacesRight && shot.VelocityX > 0 && shot.PositionY < this.PositionY + 15.0f) || (!FacesRight && shot.VelocityX < 0 && shot.PositionY < this.PositionY + 15.0f))
                            {
                                this.BeingHit(shot);
                                if (State != States.Die)
                                {
                                    State = States.AngryGetHit;
                                    StateTime = 0;
                                }
                                shot.InflictedDamage = true;
                            }
                            else
                            {
                                SoundAssets.SoundAssets.PlaySound("shield");
                                shot.InflictedDamage = false;
                            }
                        }
                        else
                        {
                            // Default gravity mirrors the height test. With the boss at Y 100 the
                            // shot's Y must be above 85.
                            if ((FacesRight && shot.VelocityX > 0 && shot.PositionY > this.PositionY - 15.0f) || (!FacesRight && shot.VelocityX < 0 && shot.PositionY > this.PositionY - 15.0f))
                            {
                                this.BeingHit(shot);
                                if (State != States.Die)
                                {
                                    State = States.AngryGetHit;
                                    StateTime = 0;
                                }
                                shot.InflictedDamage = true;
                            }
                            else
                            {
                                SoundAssets.SoundAssets.PlaySound("shield");
                                shot.InflictedDamage = false;
                            }
                        }
                    }
                    else if (_angry && shot.ShotType != Shot.Type.IceFirePotion)
                    {
                        if(shot.ShotType == Shot.Type.FairyPotion)
                        {
                            SoundAssets.SoundAssets.PlaySound("shield");
                            shot.InflictedDamage = false;
                        }
                        else if (shot.ShotType == Shot.Type.LightningPotion)
                        {
                            State = States.Dodge;
                            StateTime = 0;
                            shot.InflictedDamage = false;
                            shot.CollisionHappenedHere = false;
                        }
                    }
                    else if (!_angry)
                    {
                        // While AttackDash is active every shot is blocked with the shield sound.
                        if (State != States.AttackDash)
                        {
                            if (shot.ShotType == Shot.Type.LightningPotion)
                            {
                                // Without the shield, lightning is dodged only from Walking or
                                // Standing. In any other state except Dodge it hits. During Dodge
                                // it passes with only Collided set.
                                if (State == States.Walking || State == States.Standing)
                                {
                                    State = States.Dodge;
                                    StateTime = 0;
                                    shot.InflictedDamage = false;
                                    shot.CollisionHappenedHere = false;
                                }
                                else if (State != States.Dodge)
                                {
                                    this.BeingHit(shot);
                                    shot.InflictedDamage = true;
                                }
                            }
                            else
                            {
                                this.BeingHit(shot);
                                shot.InflictedDamage = true;
                            }
                        }
                        else
                        {
                            SoundAssets.SoundAssets.PlaySound("shield");
                            shot.InflictedDamage = false;
                        }
                    }
                }

                // Set on every overlap while not Dying, including blocked, dodged and invincible
                // cases, so the shot is treated as having touched the boss.
                shot.Collided = true;
            }
        }

        /// <summary>
        /// A second rect built around the sprite bounds' centre, moved by the position and shrunk
        /// by 3 units on each side. Example: actual width 40 gives width 34 and x = centre − 17.
        /// </summary>
        public override Rect GetRect2()
        {
            return new Rect
            {
                x = PositionX + Animator.Sprite.GetBounds().center.x - (GetActualWidth() / 2.0f) + 3.0f,
                y = PositionY + Animator.Sprite.GetBounds().center.y - (GetActualHeight() / 2.0f) + 3.0f,
                width = GetActualWidth() - 6.0f,
                height = GetActualHeight() - 6.0f
            };
        }

        /// <summary>
        /// Runs one update of the behaviour machine and returns a shot code. Codes 1–4 come from
        /// the AttackDistanceA–D clips, 5 from catching the player in a dive, and 6 and 7 from the
        /// two mega attacks. The AngryGetHit and Dodge State checks run before the FlowState chain,
        /// so they override whatever flow is active. FlowTime gets delta added after the chain, so
        /// a branch that sets FlowTime = 0 leaves it at delta for the next frame.
        /// </summary>
        public override int FlowBoss(float delta, Player player, float xLeftBossWall, float xRightBossWall, float yMid)
        {
            int shotCode = 0;

            // The intro waits until NoControl clears, then hands over to Transition for the first
            // random pick.
            if (State == States.Intro || FlowState == FlowStates.Intro)
            {
                if (!NoControl)
                {
                    FlowState = FlowStates.Transition;
                    State = States.Standing;
                }
            }
            else if (State == States.AngryGetHit)
            {
                VelocityX = 0;
                VelocityY = 0;
                if (_animationFinished)
                {
                    _animationFinished = false;
                    FlowState = FlowStates.Standing;
                    State = States.Standing;
                    StateTime = 0;
                    FlowTime = 0;
                    _angry = false;
                }
            }
            else if (State == States.Dodge)
            {
                // The 50-unit sidestep goes against the facing direction and happens once per
                // dodge, because _alreadySound is still false only on the first frame.
                if (!_alreadySound)
                {
                    if (FacesRight)
                    {
                        PositionX = PositionX - 50.0f;
                    }
                    else
                    {
                        PositionX = PositionX + 50.0f;
                    }
                    SoundAssets.SoundAssets.PlaySound("dodge");
                    _alreadySound = true;
                }

                VelocityX = 0;
                VelocityY = 0;
                // When the dodge clip ends, the boss returns to Angry if its shield is still up
                // and otherwise picks again. FlowTime starts at 2, so the Angry flow, which waits
                // for FlowTime > 4, reaches the combo after about 2 seconds instead of 4.
                if (_animationFinished)
                {
                    _animationFinished = false;
                    if (_angry)
                    {
                        FlowState = FlowStates.Angry;
                    }
                    else
                    {
                        FlowState = FlowStates.Transition;
                    }
                    State = States.Walking;
                    StateTime = 0;
                    FlowTime = 2.0f;
                    VelocityX = -_xVelocity;
                    _alreadySound = false;
                }
            }
            else if (FlowState == FlowStates.WalkingLeft)
            {
                if (State != States.Walking)
                {
                    State = States.Walking;
                    StateTime = 0;
                }

                if (player.PositionX < this.PositionX)
                {
                    FacesRight = false;
                }
                else
                {
                    FacesRight = true;
                }

                VelocityX = -_xVelocity;

                if (FlowTime > 1.0f)
                {
                    FlowState = FlowStates.Transition;
                }
            }
            else if (FlowState == FlowStates.WalkingRight)
            {
                if (State != States.Walking)
                {
                    State = States.Walking;
                    StateTime = 0;
                }

                if (player.PositionX < this.PositionX)
                {
                    FacesRight = false;
                }
                else
                {
                    FacesRight = true;
                }

                VelocityX = _xVelocity;

                if (FlowTime > 1.0f)
                {
                    FlowState = FlowStates.Transition;
                }
            }
            else if (FlowState == FlowStates.WalkingDown)
            {
                if (State != States.Walking)
                {
                    State = States.Walking;
                    StateTime = 0;
                }
                if (player.PositionX < this.PositionX)
                {
                    FacesRight = false;
                }
                else
                {
                    FacesRight = true;
                }
                if (PositionX < player.PositionX - 5.0f && PositionX > MainGameScript2.actualCameraX - 216.0f + 50.0f)
                {
                    VelocityX = -_xVelocity;
                }
                else if (PositionX > player.PositionX + 5.0f && PositionX < MainGameScript2.actualCameraX + 216.0f - 50.0f)
                {
                    VelocityX = _xVelocity;
                }
                else
                {
                    VelocityX = 0;
                }
                // Default gravity example: player at Y 300; VelocityY stays at +40 until PositionY
                // passes 200, then the flow ends and VelocityY is zeroed.
                if (NormalGravity == false)
                {
                    VelocityY = _yVelocity / 2.0f;
                    if (PositionY > player.PositionY - 100.0f)
                    {
                        FlowState = FlowStates.Transition;
                        VelocityY = 0;
                    }
                }
                else if (NormalGravity == true)
                {
                    VelocityY = -_yVelocity / 2.0f;
                    if (PositionY < player.PositionY + 100.0f)
                    {
                        FlowState = FlowStates.Transition;
                        VelocityY = 0;
                    }
                }
            }
            else if (FlowState == FlowStates.WalkingUp)
            {
                if (State != States.Walking)
                {
                    State = States.Walking;
                    StateTime = 0;
                }

                if (player.PositionX < this.PositionX)
                {
                    FacesRight = false;
                }
                else
                {
                    FacesRight = true;
                }

                if (PositionX < player.PositionX - 5.0f && PositionX > MainGameScript2.actualCameraX - 216.0f + 50.0f)
                {
                    VelocityX = -_xVelocity;
                }
                else if (PositionX > player.PositionX + 5.0f && PositionX < MainGameScript2.actualCameraX + 216.0f - 50.0f)
                {
                    VelocityX = _xVelocity;
                }
                else
                {
                    VelocityX = 0;
                }
                VelocityY = -_yVelocity / 2.0f;

                if (NormalGravity == true)
                {
                    VelocityY = _yVelocity / 2.0f;
                }

                if (FlowTime > 1.0f)
                {
                    FlowState = FlowStates.Transition;
                    VelocityY = 0;
                }
            }
            else if (FlowState == FlowStates.WalkingStraightUp)
            {
                if (State != States.Walking)
                {
                    State = States.Walking;
                    StateTime = 0;
                }

                if (player.PositionX < this.PositionX)
                {
                    FacesRight = false;
                }
                else
                {
                    FacesRight = true;
                }

                VelocityX = 0;
                VelocityY = -_yVelocity / 2.0f;
                if (NormalGravity == true)
                {
                    VelocityY = _yVelocity / 2.0f;
                }

                if (FlowTime > 1.0f)
                {
                    FlowState = FlowStates.Transition;
                    VelocityY = 0;
                }
            }
            else if (FlowState == FlowStates.Standing)
            {
                if(State != States.Standing)
                {
                    State = States.Standing;
                    StateTime = 0;
                }

                VelocityX = 0;
                FacesRight = true;
                if (FlowTime > 2.0f)
                {
                    FlowState = FlowStates.Transition;
                }
            }
            else if (FlowState == FlowStates.Dash)
            {
                if (State == States.AttackDashDescending)
                {
                    if (player.PositionX < this.PositionX)
                    {
                        FacesRight = false;
                    }
                    else
                    {
                        FacesRight = true;
                    }
                    VelocityX = 0;

                    // Vertical speed here is 120 (80 × 1.5). _firstDashY keeps the height that
                    // later dashes in this sequence are based on.
                    if (NormalGravity == false)
                    {
                        VelocityY = _yVelocity * 1.5f;
                        if (PositionY > player.PositionY - 20.0f)
                        {
                            State = States.AttackDashPreparing;
                            StateTime = 0;
                            _firstDashY = PositionY;
                        }
                    }
                    else if (NormalGravity == true)
                    {
                        VelocityY = -_yVelocity * 1.5f;
                        if (PositionY < player.PositionY + 20.0f)
                        {
                            State = States.AttackDashPreparing;
                            StateTime = 0;
                            _firstDashY = PositionY;
                        }
                    }
                }
                else if (State == States.AttackDashPreparing)
                {
                    // The boss creeps 10 units/s toward the player and reads the player's side
                    // every frame, so _dashRight holds the side from the last frame before the
                    // clip ends.
                    if (PositionX < player.PositionX)
                    {
                        VelocityX = 10.0f;
                    }
                    else
                    {
                        VelocityX = -10.0f;
                    }
                    if (player.PositionX < this.PositionX)
                    {
                        FacesRight = false;
                        _dashRight = false;
                    }
                    else
                    {
                        FacesRight = true;
                        _dashRight = true;
                    }
                    VelocityY = 0;
                    if (_animationFinished)
                    {
                        _animationFinished = false;
                        State = States.AttackDash;
                        StateTime = 0;
                    }
                }
                else if (State == States.AttackDash)
                {
                    if (_dashRight)
                    {
                        VelocityX = _xVelocityDash;
                    }
                    else
                    {
                        VelocityX = -_xVelocityDash;
                    }
                    VelocityY = 0;
                    if (!_alreadySound)
                    {
                        SoundAssets.SoundAssets.PlaySound("dash");
                        _alreadySound = true;
                    }
                    // A dash ends when X leaves the range between the arena walls. On the third
                    // crossing the boss is placed at the player's X, 250 units from the player's
                    // Y, and switches to WalkingDown. Earlier crossings send it back through
                    // preparing.
                    if (PositionX < xLeftBossWall || PositionX > xRightBossWall)
                    {
                        _dashCounts++;
                        _alreadySound = false;

                        if (_dashCounts > 2)
                        {
                            _dashCounts = 0;
                            FlowState = FlowStates.WalkingDown;
                            FlowTime = 0;
                            
                            if (NormalGravity == false)
                            {
                                PositionY = player.PositionY - 250.0f;
                            }
                            else
                            {
                                PositionY = player.PositionY + 250.0f;
                            }
                            PositionX = player.PositionX;
                            VelocityX = 0;
                        }
                        else
                        {
                            // MyRandomMovement(3) is compared with 0 and 1, and any other value
                            // keeps _firstDashY. Example: a first dash at Y 200 gives 188, 180 or
                            // 200.
                            int newPos = MyRandomMovement(3.0f);
                            if (newPos == 0)
                            {
                                PositionY = _firstDashY - 12.0f;
                            }
                            else if (newPos == 1)
                            {
                                PositionY = _firstDashY - 20.0f;
                            }
                            else
                            {
                                PositionY = _firstDashY;
                            }

                            // The boss reappears 10 units inside the wall on its own side of the
                            // player, so the next dash crosses back toward the player.
                            if (PositionX < player.PositionX)
                            {
                                PositionX = xLeftBossWall + 10.0f;
                            }
                            else
                            {
                                PositionX = xRightBossWall - 10.0f;
                            }
                            State = States.AttackDashPreparing;
                        }
                    }
                }
            }
            else if (FlowState == FlowStates.Dive)
            {
                if (State == States.AttackDiveAscending)
                {
                    VelocityX = 0;
                    if (NormalGravity == false)
                    {
                        VelocityY = -_yVelocity;
                        if (PositionY < player.PositionY - 260.0f)
                        {
                            State = States.AttackDiveDescending;
                            StateTime = 0;
                            PositionX = player.PositionX;
                        }
                    }
                    if (NormalGravity == true)
                    {
                        VelocityY = _yVelocity;
                        if (PositionY > player.PositionY + 260.0f)
                        {
                            State = States.AttackDiveDescending;
                            StateTime = 0;
                            PositionX = player.PositionX;
                        }
                    }
                    FacesRight = true;
                }
                else if (State == States.AttackDiveDescending)
                {

                    if (PositionX - player.PositionX < 0)
                    {
                        VelocityX = 50.0f;
                    }
                    else
                    {
                        VelocityX = -50.0f;
                    }
                    VelocityY = _yVelocity * 5;
                    if (NormalGravity == true)
                    {
                        VelocityY = -_yVelocity * 5;
                    }
                    FacesRight = true;
                    if (!_alreadySound)
                    {
                        SoundAssets.SoundAssets.PlaySound("dive");
                        _alreadySound = true;
                    }
                    // Floor contact is checked before the player overlap, so if both happen in the
                    // same frame the dive fails.
                    if (_collidedWithFloor)
                    {
                        MainGameScript2.ActivateScreenShake(0.1f, 0.01f);
                        State = States.AttackDiveFail;
                        StateTime = 0;
                        _collidedWithFloor = false;
                        VelocityX = 0;
                        _alreadySound = false;
                    }
                    else if (player.GetRectForGettingHit().Overlaps(GetRect()) && !player.Dead)
                    {
                        State = States.AttackDiveSuccessStart;
                        shotCode = 5;
                        StateTime = 0;
                        VelocityX = 0;
                        _alreadySound = false;
                        player.Render = false;
                        player.WasCaught = true;
                        player.ActivateParalisis = true;
                    }
                }
                else if (State == States.AttackDiveSuccessStart)
                {
                    VelocityX = 0;
                    VelocityY = 0;
                    if (_animationFinished)
                    {
                        _animationFinished = false;
                        State = States.AttackDiveSuccessLoop;
                        StateTime = 0;
                        FlowTime = 0;
                    }
                }       
                else if (State == States.AttackDiveSuccessLoop)
                {
                    // If WasCaught is cleared the player is released at once. Otherwise, once
                    // FlowTime passes 2 (it was reset when the loop began), the player takes one
                    // hit and is released. Both paths go back to Transition.
                    if (!player.WasCaught)
                    {
                        ReleasePlayer(player, PositionX, PositionY);
                        FlowState = FlowStates.Transition;
                    }
                    else
                    {
                        VelocityX = 0;
                        VelocityY = 0;
                        if (FlowTime > 2.0f)
                        {
                            player.BeingHit(1, true);
                            ReleasePlayer(player, PositionX, PositionY);
                            FlowState = FlowStates.Transition;
                        }
                    }
                }
                else if (State == States.AttackDiveFail)
                {
                    VelocityX = 0;
                    VelocityY = 0;
                    if (_animationFinished)
                    {
                        _animationFinished = false;
                        FlowState = FlowStates.WalkingStraightUp;
                        FlowTime = 0;
                    }
                }
            }
            else if (FlowState == FlowStates.AttackDistanceA)
            {
                if (State != States.AttackDistanceA)
                {
                    State = States.AttackDistanceA;
                    StateTime = 0;
                }

                VelocityX = 0;
                if (player.PositionX < this.PositionX)
                {
                    FacesRight = false;
                }
                else
                {
                    FacesRight = true;
                }

                // The last frame can stay on screen for several updates, so _alreadyShot limits
                // the code to one emission. It is cleared only when the clip completes.
                if (Animator.CurrentFrame == Animator.CurrentClip.frames.Length - 1)
                {
                    if (!_alreadyShot)
                    {
                        shotCode = 1;
                        _alreadyShot = true;
                    }
                }

                if (_animationFinished)
                {
                    _animationFinished = false;
                    FlowState = FlowStates.Transition;
                    _alreadyShot = false;
                    StateTime = 0;
                }
            }
            else if (FlowState == FlowStates.AttackDistanceB)
            {
                if (State != States.AttackDistanceB)
                {
                    State = States.AttackDistanceB;
                    StateTime = 0;
                }

                VelocityX = 0;
                if (player.PositionX < this.PositionX)
                {
                    FacesRight = false;
                }
                else
                {
                    FacesRight = true;
                }
                if (Animator.CurrentFrame == Animator.CurrentClip.frames.Length - 1)
                {
                    if (!_alreadyShot)
                    {
                        shotCode = 2;
                        _alreadyShot = true;
                    }
                }

                if (_animationFinished)
                {
                    _animationFinished = false;
                    FlowState = FlowStates.Transition;
                    _alreadyShot = false;
                    StateTime = 0;
                }
            }
            else if (FlowState == FlowStates.AttackDistanceC)
            {
                if(State != States.AttackDistanceC)
                {
                    State = States.AttackDistanceC;
                    StateTime = 0;
                }

                VelocityX = 0;
                if (player.PositionX < this.PositionX)
                {
                    FacesRight = false;
                }
                else
                {
                    FacesRight = true;
                }

                if (Animator.CurrentFrame == Animator.CurrentClip.frames.Length - 1)
                {
                    if (!_alreadyShot)
                    {
                        shotCode = 3;
                        _alreadyShot = true;
                    }
                }

                if (_animationFinished)
                {
                    _animationFinished = false;
                    FlowState = FlowStates.Transition;
                    _alreadyShot = false;
                    StateTime = 0;
                }
            }
            else if (FlowState == FlowStates.AttackDistanceD)
            {
                if (State != States.AttackDistanceD)
                {
                    State = States.AttackDistanceD;
                    StateTime = 0;
                }

                VelocityX = 0;
                if (player.PositionX < this.PositionX)
                {
                    FacesRight = false;
                }
                else
                {
                    FacesRight = true;
                }

                if (Animator.CurrentFrame == Animator.CurrentClip.frames.Length - 1)
                {
                    if (!_alreadyShot)
                    {
                        shotCode = 4;
                        _alreadyShot = true;
                    }
                }
                
                if (_animationFinished)
                {
                    _animationFinished = false;
                    FlowState = FlowStates.Transition;
                    _alreadyShot = false;
                    StateTime = 0;
                }
            }
            else if (FlowState == FlowStates.AttackDistanceCombo)
            {
                if (_comboPosition == 0)
                {
                    if (PositionX < xLeftBossWall + 130.0f)
                    {
                        VelocityX = _xVelocity;
                    }
                    else if (PositionX > xRightBossWall - 130.0f)
                    {
                        VelocityX = -_xVelocity;
                    }
                    if (State != States.AttackDistanceA)
                    {
                        State = States.AttackDistanceA;
                        StateTime = 0;
                    }
                    
                    if (Animator.CurrentFrame == Animator.CurrentClip.frames.Length - 1)
                    {
                        if (!_alreadyShot)
                        {
                            shotCode = 1;
                            _alreadyShot = true;
                        }
                    }

                    if (_animationFinished)
                    {
                        _animationFinished = false;
                        _comboPosition = 1;
                        _alreadyShot = false;
                    }
                }
                else if (_comboPosition == 1)
                {
                    if (PositionX < xLeftBossWall + 130.0f)
                    {
                        VelocityX = _xVelocity;
                    }
                    else if (PositionX > xRightBossWall - 130.0f)
                    {
                        VelocityX = -_xVelocity;
                    }
                    if (State != States.AttackDistanceB)
                    {
                        State = States.AttackDistanceB;
                        StateTime = 0;
                    }
                    if (Animator.CurrentFrame == Animator.CurrentClip.frames.Length - 1)
                    {
                        if (!_alreadyShot)
                        {
                            shotCode = 2;
                            _alreadyShot = true;
                        }
                    }

                    if (_animationFinished)
                    {
                        _animationFinished = false;
                        _comboPosition = 2;
                        _alreadyShot = false;
                    }
                }
                else if (_comboPosition == 2)
                {
                    if (PositionX < xLeftBossWall + 130.0f)
                    {
                        VelocityX = _xVelocity;
                    }
                    else if (PositionX > xRightBossWall - 130.0f)
                    {
                        VelocityX = -_xVelocity;
                    }
                    if (State != States.AttackDistanceC)
                    {
                        State = States.AttackDistanceC;
                        StateTime = 0;
                    }
                    if (Animator.CurrentFrame == Animator.CurrentClip.frames.Length - 1)
                    {
                        if (!_alreadyShot)
                        {
                            shotCode = 3;
                            _alreadyShot = true;
                        }
                    }

                    if (_animationFinished)
                    {
                        _animationFinished = false;
                        _comboPosition = 3;
                        _alreadyShot = false;
                    }
                }
                else if (_comboPosition == 3)
                {
                    if (PositionX < xLeftBossWall + 130.0f)
                    {
                        VelocityX = _xVelocity;
                    }
                    else if (PositionX > xRightBossWall - 130.0f)
                    {
                        VelocityX = -_xVelocity;
                    }
                    if (State != States.AttackDistanceD)
                    {
                        State = States.AttackDistanceD;
                        StateTime = 0;
                    }
                    
                    if (Animator.CurrentFrame == Animator.CurrentClip.frames.Length - 1)
                    {
                        if (!_alreadyShot)
                        {
                            shotCode = 4;
                            _alreadyShot = true;
                        }
                    }

                    if (_animationFinished)
                    {
                        _animationFinished = false;
                        _comboPosition = 0;
                        _alreadyShot = false;
                        // After the fourth volley an angry boss goes back to the Angry flow, so
                        // while its shield is up it alternates between Angry and the combo.
                        if (_angry)
                        {
                            FlowState = FlowStates.Angry;
                            StateTime = 0;
                        }
                        else
                        {
                            FlowState = FlowStates.Transition;
                        }
                    }
                }
                
                // Facing is updated after the step code so it applies at every combo position.
                if (player.PositionX < this.PositionX)
                {
                    FacesRight = false;
                }
                else
                {
                    FacesRight = true;
                }
            }
            else if (FlowState == FlowStates.Angry)
            {
                if (PositionX < xLeftBossWall + 130.0f)
                {
                    VelocityX = _xVelocity;
                }
                else if (PositionX > xRightBossWall - 130.0f)
                {
                    VelocityX = -_xVelocity;
                }
                State = States.Walking;

                if (player.PositionX < this.PositionX)
                {
                    FacesRight = false;
                }
                else
                {
                    FacesRight = true;
                }
                
                if(State != States.Standing && FlowTime > 4.0f)
                {
                    FlowState = FlowStates.AttackDistanceCombo;
                    FlowTime = 0;
                }
                else if (State == States.Standing && _animationFinished)
                {
                    _animationFinished = false;
                    FlowState = FlowStates.AttackDistanceCombo;
                    _alreadySound = false;
                }
            }
            else if (FlowState == FlowStates.MegaAttack)
            {
                if (State == States.Walking)
                {
                    if (_megaAttackFlow == 0)
                    {
                        float offsetX = 62.0f;
                        float offsetY = 77.0f;

                        if (NormalGravity == true)
                        {
                            offsetY = -77.0f;
                        }

                        MoveToMegaAttack(offsetX, offsetY);

                        FacesRight = true;

                        // Both velocities are exactly zero only when MoveToMegaAttack finds the
                        // boss within its ±1 unit dead zone on both axes.
                        if (VelocityX == 0.0f && VelocityY == 0.0f)
                        {
                            State = States.PrepareMegaAttackBStart;
                            StateTime = 0;
                        }
                    }
                    else if (_megaAttackFlow == 1)
                    {
                        float offsetX = 371.0f;
                        float offsetY = 77.0f;

                        if (NormalGravity == true)
                        {
                            offsetY = -77.0f;
                        }

                        MoveToMegaAttack(offsetX, offsetY);

                        FacesRight = false;

                        if (VelocityX == 0.0f && VelocityY == 0.0f)
                        {
                            State = States.PrepareMegaAttackBStart;
                            StateTime = 0;
                        }
                    }
                    else if (_megaAttackFlow == 2)
                    {
                        float offsetX = 209.0f;
                        float offsetY = 55.0f;

                        if (NormalGravity == true)
                        {
                            offsetY = -55.0f;
                        }

                        MoveToMegaAttack(offsetX, offsetY);

                        FacesRight = true;

                        if (VelocityX == 0.0f && VelocityY == 0.0f)
                        {
                            State = States.PrepareMegaAttackAStart;
                            StateTime = 0;
                        }
                    }
                }
                else if(State == States.PrepareMegaAttackBStart)
                {
                    if(_animationFinished)
                    {
                        _animationFinished = false;
                        State = States.PrepareMegaAttackBLoop;
                        StateTime = 0;
                    }
                }
                else if (State == States.PrepareMegaAttackBLoop)
                {
                    if (_animationFinished)
                    {
                        _animationFinished = false;
                        State = States.MegaAttackBStart;
                        StateTime = 0;
                    }
                }
                else if (State == States.MegaAttackBStart)
                {
                    // Screen shake is requested on every frame of the attack's start and loop
                    // clips. Code 6 is emitted once, when the start clip completes.
                    MainGameScript2.ActivateScreenShake(0.1f, 0.01f);

                    if (_animationFinished)
                    {
                        _animationFinished = false;
                        State = States.MegaAttackBLoop;
                        StateTime = 0;
                        shotCode = 6;
                    }
                }
                else if (State == States.MegaAttackBLoop)
                {
                    MainGameScript2.ActivateScreenShake(0.1f, 0.01f);

                    if (_animationFinished)
                    {
                        _animationFinished = false;
                        State = States.MegaAttackBFinish;
                        StateTime = 0;
                    }
                }
                else if (State == States.MegaAttackBFinish)
                {
                    if (_animationFinished)
                    {
                        _animationFinished = false;
                        State = States.Walking;
                        StateTime = 0;
                        // Moves from 0 to 1 to 2. Spot 2 leads to attack A, whose finish resets
                        // the index to 0.
                        _megaAttackFlow++;
                    }
                }
                else if (State == States.PrepareMegaAttackAStart)
                {
                    if (_animationFinished)
                    {
                        _animationFinished = false;
                        State = States.PrepareMegaAttackALoop;
                        StateTime = 0;
                    }
                }
                else if (State == States.PrepareMegaAttackALoop)
                {
                    if (_animationFinished)
                    {
                        _animationFinished = false;
                        State = States.MegaAttackAStart;
                        StateTime = 0;
                    }
                }
                else if (State == States.MegaAttackAStart)
                {
                    // Attack A always faces right. Code 7 is emitted once, when its start clip
                    // completes.
                    FacesRight = true;
                    MainGameScript2.ActivateScreenShake(0.1f, 0.01f);

                    if (_animationFinished)
                    {
                        _animationFinished = false;
                        State = States.MegaAttackALoop;
                        StateTime = 0;
                        shotCode = 7;
                    }
                }
                else if (State == States.MegaAttackALoop)
                {
                    FacesRight = true;
                    MainGameScript2.ActivateScreenShake(0.1f, 0.01f);
                    if (_animationFinished)
                    {
                        _animationFinished = false;
                        State = States.MegaAttackAFinish;
                        StateTime = 0;
                    }
                }
                else if (State == States.MegaAttackAFinish)
                {
                    if (_animationFinished)
                    {
                        _animationFinished = false;
                        State = States.Walking;
                        StateTime = 0;
                        _megaAttackFlow = 0;
                    }
                }
            }
            else if (FlowState == FlowStates.Die)
            {
                VelocityX = 0;

                if (player.PositionX < this.PositionX)
                {
                    FacesRight = false;
                }
                else
                {
                    FacesRight = true;
                }

            }
            else if (FlowState == FlowStates.Empty)
            {
                if (State != States.Empty)
                {
                    StateTime = 0;
                    State = States.Empty;
                }
                VelocityX = 0;
                VelocityY = 0;
            }
            else if (FlowState == FlowStates.Transition)
            {
                if (State != States.Die)
                {
                    int random = MyRandomMovement(22.0f);

                    float farOffsetY = -150.0f;
                    float nearOffsetY = -80.0f;

                    if(NormalGravity == false)
                    {
                        // Default gravity example, player at Y 300: a boss Y below 150 forces 16
                        // (WalkingDown), a Y above 220 forces 15 (WalkingUp), and a Y in between
                        // keeps the roll.
                        if (PositionY < player.PositionY + farOffsetY)
                        {
                            random = 16;
                        }
                        else if (PositionY > player.PositionY + nearOffsetY)
                        {
                            random = 15;
                        }
                    }
                    else
                    {
                        farOffsetY = 150.0f;
                        nearOffsetY = 80.0f;
                        if (PositionY > player.PositionY + farOffsetY)
                        {
                            random = 16;
                        }
                        else if (PositionY < player.PositionY + nearOffsetY)
                        {
                            random = 15;
                        }
                    }

                    // This check comes last, so below 6 lives every pick is the mega attack,
                    // whatever the distance.
                    if(LifeCounter.CurrentLifes < 6)
                    {
                        random = 22;
                    }

                    // Values 0, 1, 18 and 19 lead to Dive; 13, 14, 20 and 21 to Dash; 22 to
                    // MegaAttack; 17 to a sideways walk toward the player's X. The remaining
                    // values map in pairs to the combo, the four single volleys and Angry.
                    if (random == 0 || random == 1 || random == 18 || random == 19)
                    {
                        FlowState = FlowStates.Dive;
                    }
                    else if (random == 1 || random == 2)
                    {
                        FlowState = FlowStates.AttackDistanceCombo;
                    }
                    else if (random == 3 || random == 4)
                    {
                        FlowState = FlowStates.AttackDistanceA;
                    }
                    else if (random == 5 || random == 6)
                    {
                        FlowState = FlowStates.AttackDistanceB;
                    }
                    else if (random == 7 || random == 8)
                    {
                        FlowState = FlowStates.AttackDistanceC;
                    }
                    else if (random == 9 || random == 10)
                    {
                        FlowState = FlowStates.AttackDistanceD;
                    }
                    else if (random == 11 || random == 12)
                    {
                        FlowState = FlowStates.Angry;
                    }
                    else if (random == 13 || random == 14 || random == 20 || random == 21)
                    {
                        FlowState = FlowStates.Dash;
                    }
                    else if (random == 15)
                    {
                        FlowState = FlowStates.WalkingUp;
                    }
                    else if (random == 16)
                    {
                        FlowState = FlowStates.WalkingDown;
                    }
                    else if (random == 17)
                    {
                        // The boss is right of the player, so it walks left, toward the player;
                        // otherwise it walks right.
                        if (PositionX - player.PositionX > 0)
                        {
                            FlowState = FlowStates.WalkingLeft;
                        }
                        else
                        {
                            FlowState = FlowStates.WalkingRight;
                        }
                    }
                    else if (random == 22)
                    {
                        FlowState = FlowStates.MegaAttack;
                    }

                    // Dash, Dive and MegaAttack need a fixed entry State and get it here. The
                    // walking and single-volley flows set their own State on their first frame by
                    // checking State against the value they expect.
                    if (FlowState == FlowStates.Dash)
                    {
                        State = States.AttackDashDescending;
                        StateTime = 0;
                    }
                    else if (FlowState == FlowStates.Dive)
                    {
                        State = States.AttackDiveAscending;
                        StateTime = 0;
                    }
                    else if (FlowState == FlowStates.Angry)
                    {
                        // Entering the shield phase. _angry switches collision to its shielded
                        // rules and makes RenderBoss show the shield overlay. Standing selects the
                        // ShieldStart clip until the Angry flow sets Walking.
                        _angry = true;
                        State = States.Standing;
                        StateTime = 0;
                        VelocityX = -_xVelocity;
                        SoundAssets.SoundAssets.PlaySound("activateShield");
                    }
                    else if (FlowState == FlowStates.AttackDistanceCombo)
                    {
                        VelocityX = 0;
                        
                    }
                    else if (FlowState == FlowStates.MegaAttack)
                    {
                        State = States.Walking;
                        StateTime = 0;
                    }
                    
                    // FlowTime restarts for the new flow. The += delta just below makes it equal
                    // delta when the next frame begins.
                    FlowTime = 0;
                }
            }
            FlowTime += delta;

            // Every non-zero code except the grab (5) plays the sonicBoom sound here, once, on the
            // frame the code is returned.
            if(shotCode > 0)
            {
                if (shotCode != 5)
                {
                    SoundAssets.SoundAssets.PlaySound("sonicBoom");
                }
            }
            return shotCode;
        }

        /// <summary>
        /// Sets velocities that steer toward a point relative to the camera. The X target is
        /// actualCameraX − 216 + offSetX. The Y target is actualCameraY − 120 + offSetY, or
        /// actualCameraY + 120 + offSetY under NormalGravity. X moves at 150 (3 × _xVelocity) and Y
        /// at 80, and each axis stops inside a ±1 dead zone. Example: camera X 500 and offset 62
        /// give a target of 346; at X 340 VelocityX is 150, at 345.5 it is 0.
        /// </summary>
        private void MoveToMegaAttack(float offSetX, float offSetY)
        {
            if (MainGameScript2.actualCameraX - 216 + offSetX > (PositionX + 1.0f))
            {
                VelocityX = _xVelocity * 3.0f;
            }
            else if ((MainGameScript2.actualCameraX - 216 + offSetX) < (PositionX - 1.0f))
            {
                VelocityX = -_xVelocity * 3.0f;
            }
            else
            {
                VelocityX = 0;
            }

            if(NormalGravity == false)
            {
                if (((MainGameScript2.actualCameraY - 120) + offSetY) > (PositionY + 1.0f))
                {
                    VelocityY = _yVelocity;
                }
                else if (((MainGameScript2.actualCameraY - 120) + offSetY) < (PositionY - 1.0f))
                {
                    VelocityY = -_yVelocity;
                }
                else
                {
                    VelocityY = 0;
                }
            }
            else
            {
                if (((MainGameScript2.actualCameraY + 120) + offSetY) < (PositionY - 1.0f))
                {
                    VelocityY = -_yVelocity;
                }
                else if (((MainGameScript2.actualCameraY + 120) + offSetY) > (PositionY + 1.0f))
                {
                    VelocityY = _yVelocity;
                }
                else
                {
                    VelocityY = 0;
                }
            }
        }
        
        /// <summary>
        /// Each frame the body, wings and effect clones are aligned, and clips are chosen from
        /// State. The clones follow the body's X, Y and flip flags but keep their own z. The body
        /// goes to _backZ unless the case below moves it to _frontZ. The effect clone is hidden
        /// first and shown again only by the shield or dash code.
        /// </summary>
        public override void RenderBoss(float delta, Player player)
        {
            Animator.transform.position = new Vector3(Animator.transform.position.x, Animator.transform.position.y, _backZ);

            _effect.transform.position = new Vector3(Animator.transform.position.x, Animator.transform.position.y, _effect.transform.position.z);
            _effect.gameObject.SetActive(false);
            _effect.Sprite.FlipX = Animator.Sprite.FlipX;
            _effect.Sprite.FlipY = Animator.Sprite.FlipY;
            
            // Several states below hide the wings. Turning them on when State changes makes them
            // reappear after the boss leaves those states.
            if (State != _previousState)
            {
                _wings.gameObject.SetActive(true);
            }

            _wings.transform.position = new Vector3(Animator.transform.position.x, Animator.transform.position.y, _wings.transform.position.z);
            _wings.Sprite.FlipX = Animator.Sprite.FlipX;
            _wings.Sprite.FlipY = Animator.Sprite.FlipY;

            // The shield overlay is kept off once ToBeDeleted is set.
            if (_angry && !ToBeDeleted)
            {
                _effect.gameObject.SetActive(true);

                if (State == States.Standing)
                {
                    _effect.Play("ShieldStart");
                }
                else
                {
                    _effect.Play("ShieldLoop");
                }
                
            }

            _previousState = State;
            switch (State)
            {
                case States.Standing:
                    Animator.Play("StandingA");
                    PlayWingsSynchronized("StandingAWings");
                    break;
                case States.Walking:
                    Animator.Play("StandingB");
                    PlayWingsSynchronized("StandingBWings");
                    break;
                case States.AttackDash:
                    Animator.Play("AttackDashAttacking");
                    PlayWingsSynchronized("AttackDashAttackingWings");
                    _effect.gameObject.SetActive(true);
                    _effect.Play("AttackDashAttackingShield");
                    break;
                case States.AttackDashDescending:
                    Animator.Play("AttackDashDescending");
                    PlayWingsSynchronized("AttackDashDescendingWings");
                    break;
                case States.AttackDashPreparing:
                    Animator.Play("AttackDashPreparing");
                    PlayWingsSynchronized("AttackDashPreparingWings");
                    break;
                case States.AttackDashStopping:
                    Animator.Play("AttackDashStopping");
                    PlayWingsSynchronized("AttackDashStoppingWings");
                    break;
                case States.AttackDistanceA:
                    Animator.Play("AttackDistanceA");
                    PlayWingsSynchronized("AttackDistanceAWings");
                    break;
                case States.AttackDistanceB:
                    Animator.Play("AttackDistanceB");
                    PlayWingsSynchronized("AttackDistanceBWings");
                    break;
                case States.AttackDistanceC:
                    Animator.Play("AttackDistanceC");
                    PlayWingsSynchronized("AttackDistanceCWings");
                    break;
                case States.AttackDistanceD:
                    Animator.Play("AttackDistanceD");
                    PlayWingsSynchronized("AttackDistanceDWings");
                    break;
                case States.AttackDiveAscending:
                    Animator.Play("AttackDiveAscending");
                    PlayWingsSynchronized("AttackDiveAscendingWings");
                    break;
                case States.AttackDiveDescending:
                    Animator.Play("AttackDiveDescendingLoop");
                    PlayWingsSynchronized("AttackDiveDescendingLoopWings");
                    break;
                case States.AttackDiveFail:
                    Animator.Play("AttackDiveFail");
                    PlayWingsSynchronized("AttackDiveFailWings");
                    break;
                // The grab clip depends on the player's current attack state, and the body is
                // drawn at the front with the wings hidden. If none of the four attack states
                // matches, no new clip is started.
                case States.AttackDiveSuccessStart:
                    Animator.transform.position = new Vector3(Animator.transform.position.x, Animator.transform.position.y, _frontZ);
                    if(player.AttackState == Player.AttackStates.NormalPotion)
                    {
                        Animator.Play("AttackDiveSuccessFullA");
                    }
                    else if (player.AttackState == Player.AttackStates.Lightning)
                    {
                        Animator.Play("AttackDiveSuccessFullB");
                    }
                    else if (player.AttackState == Player.AttackStates.IceFire)
                    {
                        Animator.Play("AttackDiveSuccessFullC");
                    }
                    else if (player.AttackState == Player.AttackStates.Dash)
                    {
                        Animator.Play("AttackDiveSuccessFullD");
                    }
                    _wings.gameObject.SetActive(false);
                    break;
                case States.AttackDiveSuccessLoop:
                    Animator.transform.position = new Vector3(Animator.transform.position.x, Animator.transform.position.y, _frontZ);
                    if (player.AttackState == Player.AttackStates.NormalPotion)
                    {
                        Animator.Play("AttackDiveSuccessLoopFullA");
                    }
                    else if (player.AttackState == Player.AttackStates.Lightning)
                    {
                        Animator.Play("AttackDiveSuccessLoopFullB");
                    }
                    else if (player.AttackState == Player.AttackStates.IceFire)
                    {
                        Animator.Play("AttackDiveSuccessLoopFullC");
                    }
                    else if (player.AttackState == Player.AttackStates.Dash)
                    {
                        Animator.Play("AttackDiveSuccessLoopFullD");
                    }
                    _wings.gameObject.SetActive(false);
                    break;
                case States.Dodge:
                    Animator.Play("Dodge");
                    PlayWingsSynchronized("DodgeWings");
                    break;
                // The wings play the Gethit clip through PlayWingsSynchronized, and the effect
                // clone plays ShieldBreaking.
                case States.AngryGetHit:
                    Animator.Play("Gethit");
                    PlayWingsSynchronized("Gethit");
                    _effect.Play("ShieldBreaking");
                    break;
                case States.PrepareMegaAttackAStart:
                    Animator.transform.position = new Vector3(Animator.transform.position.x, Animator.transform.position.y, _frontZ);
                    Animator.Play("MegaChargeA");
                    _wings.gameObject.SetActive(false);
                    break;
                case States.PrepareMegaAttackALoop:
                    Animator.transform.position = new Vector3(Animator.transform.position.x, Animator.transform.position.y, _frontZ);
                    Animator.Play("MegaChargeALoop");
                    _wings.gameObject.SetActive(false);
                    break;
                case States.PrepareMegaAttackBStart:
                    Animator.transform.position = new Vector3(Animator.transform.position.x, Animator.transform.position.y, _frontZ);
                    Animator.Play("MegaChargeB");
                    _wings.gameObject.SetActive(false);
                    break;
                case States.PrepareMegaAttackBLoop:
                    Animator.transform.position = new Vector3(Animator.transform.position.x, Animator.transform.position.y, _frontZ);
                    Animator.Play("MegaChargeBLoop");
                    _wings.gameObject.SetActive(false);
                    break;
                case States.MegaAttackAStart:
                    Animator.transform.position = new Vector3(Animator.transform.position.x, Animator.transform.position.y, _frontZ);
                    Animator.Play("MegaAttackA");
                    _wings.gameObject.SetActive(false);
                    break;
                case States.MegaAttackALoop:
                    Animator.transform.position = new Vector3(Animator.transform.position.x, Animator.transform.position.y, _frontZ);
                    Animator.Play("MegaAttackALoop");
                    _wings.gameObject.SetActive(false);
                    break;
                case States.MegaAttackAFinish:
                    Animator.transform.position = new Vector3(Animator.transform.position.x, Animator.transform.position.y, _frontZ);
                    Animator.Play("MegaAttackAFinish");
                    _wings.gameObject.SetActive(false);
                    break;
                case States.MegaAttackBStart:
                    Animator.transform.position = new Vector3(Animator.transform.position.x, Animator.transform.position.y, _frontZ);
                    Animator.Play("MegaAttackB");
                    _wings.gameObject.SetActive(false);
                    break;
                case States.MegaAttackBLoop:
                    Animator.transform.position = new Vector3(Animator.transform.position.x, Animator.transform.position.y, _frontZ);
                    Animator.Play("MegaAttackBLoop");
                    _wings.gameObject.SetActive(false);
                    break;
                case States.MegaAttackBFinish:
                    Animator.transform.position = new Vector3(Animator.transform.position.x, Animator.transform.position.y, _frontZ);
                    Animator.Play("MegaAttackBFinish");
                    _wings.gameObject.SetActive(false);
                    break;
                case States.Hurting:
                    break;
                case States.Die:
                    Animator.transform.position = new Vector3(Animator.transform.position.x, Animator.transform.position.y, _frontZ);
                    Animator.Play("Dying");
                    _wings.gameObject.SetActive(false);
                    // Replacing the callback means _animationFinished is no longer set. When the
                    // dying clip ends, _frontZ becomes −11, and this case applies it to the body
                    // on the next frame.
                    Animator.AnimationCompleted = delegate(tk2dSpriteAnimator x, tk2dSpriteAnimationClip y)
                    {
                        _frontZ = -11.0f;
                    };
                    // Particles advance only while State is Die. Once DisappearedCounter reaches
                    // NumberOfParticles, State becomes Nothing, a value with no case in this
                    // switch.
                    _bloodEffect.Update(delta, PositionX, PositionY);

                    if(_bloodEffect.DisappearedCounter >= _bloodEffect.NumberOfParticles)
                    {
                        State = States.Nothing;
                    }
                    break;
                case States.Empty:
                    break;
            }
        }

        /// <summary>
        /// Advances the timers. While Flicker is set, the body and wings are hidden for one frame
        /// and then shown for five, because FlickerCountdown counts down from 5.
        /// </summary>
        public override void BeginUpdate(float deltaTime)
        {
            StateTime += deltaTime;
            InvincibilityTime += deltaTime;
            TimeOutOfGround += deltaTime;

            if (Flicker)
            {
                if (FlickerCountdown <= 0)
                {                    
                    Animator.gameObject.SetActive(false);
                    _wings.gameObject.SetActive(false);
                    FlickerCountdown = 5;
                }
                else if (FlickerCountdown != 0)
                {
                    Animator.gameObject.SetActive(true);
                    _wings.gameObject.SetActive(true);
                    FlickerCountdown--;
                }
            }
            else if (Animator != null && Render)
            {
                Animator.gameObject.SetActive(true);
                _wings.gameObject.SetActive(true);
            }

            TimeDebug += deltaTime;
        }

        /// <summary>
        /// Hides the wings and effect clones made in the constructor and passes both to DeleteThis;
        /// the body object is left alone.
        /// </summary>
        public void DeleteEffect()
        {
            _effect.gameObject.SetActive(false);
            _wings.gameObject.SetActive(false);
            DeleteThis(_effect.gameObject);
            DeleteThis(_wings.gameObject);
        }

        /// <summary>
        /// Looks up the clip by name in the body's library and starts it on the wings at the body's
        /// current clip time, so wing frames stay lined up with body frames even when the State
        /// changes mid-clip.
        /// </summary>
        private void PlayWingsSynchronized(string clip)
        {
            _wings.Play(Animator.GetClipByName(clip), Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
        }

        /// <summary>
        /// Set by the caller when the boss touches the floor. Only the dive descent reads it, and
        /// it clears the flag once used.
        /// </summary>
        public bool CollidedWithFloor
        {
            get
            {
                return _collidedWithFloor;
            }

            set
            {
                _collidedWithFloor = value;
            }
        }
    }
}
