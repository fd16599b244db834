/*
 * Runs one boss fight as a state machine. FlowBoss is called each frame: it reads FlowState and
 * FlowTime, sets velocities, State and StateTime, and returns a shot code for the caller (0 none,
 * 1 fire, 2 ice, 3 ball, 4 summon, 5 explosion). RenderBoss then maps State to animation clips on
 * the body and its cloned child sprites. RenderBoss also installs AnimationCompleted callbacks
 * that set _animationFinished, and FlowBoss consumes that flag to leave the fire, ice and
 * angry-hit states, so both methods must keep running for those states to end. The collision
 * methods handle incoming shots and contact damage to the player.
 */
using System;
using Assets.Scripts.SoundAssets;
using UnityEngine;

namespace Assets.Scripts.Bosses
{
    /// <summary>
    /// Boss whose body is the scene object named EvilCloud. Five clones of its animator serve as
    /// overlay faces, the ice half, and hit-box shapes.
    /// </summary>
    public class EvilCloud : Boss
    {
        /// <summary>
        /// Speed on each axis while floating toward the player. The X and Y speeds are set
        /// separately, so a diagonal drift is faster than 40 overall.
        /// </summary>
        private const float MAX_VELOCITY_CORRUPTMONK = 40f;
        /// <summary>
        /// Set by the AnimationCompleted callbacks registered in RenderBoss and cleared by FlowBoss
        /// when it acts on it.
        /// </summary>
        private bool _animationFinished;
        /// <summary>
        /// Number of completed explosion sequences; Transition compares it with the life thresholds
        /// 15, 10 and 5 to decide when to turn Angry.
        /// </summary>
        private int _countExplosion;
        /// <summary>
        /// Overlay shown for the fire and ice charge mouths, the ball charge, and the fire face
        /// while dying.
        /// </summary>
        private tk2dSpriteAnimator _mouth;
        /// <summary>
        /// Shown only while dying, playing the ice face that slides away with the ice half.
        /// </summary>
        private tk2dSpriteAnimator _mouth2;
        /// <summary>
        /// Shown only while dying; the ice half of the split cloud.
        /// </summary>
        private tk2dSpriteAnimator _iceHalf;
        /// <summary>
        /// Kept inactive on the CollisionBoxA clip; only its sprite bounds are read, to build the
        /// first contact rect.
        /// </summary>
        private tk2dSpriteAnimator _boxA;
        /// <summary>
        /// Kept inactive on the CollisionBoxB clip; its bounds give the second contact rect.
        /// </summary>
        private tk2dSpriteAnimator _boxB;
        /// <summary>
        /// Adjusted spawn X; the explosion phase flies back to it.
        /// </summary>
        private float _origX;
        /// <summary>
        /// Adjusted spawn Y; the explosion phase returns to 16 above it.
        /// </summary>
        private float _origY;

        /// <summary>
        /// Reuses the single scene object rather than spawning one, so the name EvilCloud must
        /// exist in the scene when the boss is built.
        /// </summary>
        public EvilCloud(float startX, float startY, int maxLifes) : base()
        {
            var evilCloudOriginal = GameObject.Find("EvilCloud");
            Animator = evilCloudOriginal.GetComponent<tk2dSpriteAnimator>();
            // Spawns high in the world are shifted by +20 on x and -54 on y. Low spawns are
            // centred by half the sprite width, so startX 100 with a 60-wide sprite becomes 130,
            // and Y drops by 2.
            if (startY > MainGameScript2.POS_LOWER_WORLD + 16)
            {
                startX += 20;
                startY -= 54;
                _origX = startX;
                _origY = startY;
            }
            else
            {
                startX += Animator.Sprite.GetBounds().size.x / 2;
                startY -= 2;
                _origX = startX;
                _origY = startY;
            }
            Animator.gameObject.SetActive(true);
            Animator.Play("Moving");
            // Each clone copies the body's animator, sits 0.1 below it on z, and is parented to it
            // so it follows the body's movement.
            _mouth = UnityEngine.Object.Instantiate(Animator,
                new Vector3(Animator.transform.position.x, Animator.transform.position.y, Animator.transform.position.z-0.1f),
                Animator.transform.rotation)
                as tk2dSpriteAnimator;
            _mouth.transform.parent = Animator.transform;
            _mouth.gameObject.SetActive(false);

            _mouth2 = UnityEngine.Object.Instantiate(Animator,
                new Vector3(Animator.transform.position.x, Animator.transform.position.y, Animator.transform.position.z-0.1f),
                Animator.transform.rotation)
                as tk2dSpriteAnimator;
            _mouth2.transform.parent = Animator.transform;
            _mouth2.gameObject.SetActive(false);

            _iceHalf = UnityEngine.Object.Instantiate(Animator,
                new Vector3(Animator.transform.position.x, Animator.transform.position.y, Animator.transform.position.z - 0.1f),
                Animator.transform.rotation)
                as tk2dSpriteAnimator;
            _iceHalf.transform.parent = Animator.transform;
            _iceHalf.gameObject.SetActive(false);

            _boxA = UnityEngine.Object.Instantiate(Animator,
                new Vector3(Animator.transform.position.x, Animator.transform.position.y, Animator.transform.position.z - 0.1f),
                Animator.transform.rotation)
                as tk2dSpriteAnimator;
            _boxA.transform.parent = Animator.transform;
            // Parks the clone on its collision clip so GetBounds returns that box's shape even
            // though the object is inactive.
            _boxA.Play("CollisionBoxA");
            _boxA.gameObject.SetActive(false);

            _boxB = UnityEngine.Object.Instantiate(Animator,
                new Vector3(Animator.transform.position.x, Animator.transform.position.y, Animator.transform.position.z - 0.1f),
                Animator.transform.rotation)
                as tk2dSpriteAnimator;
            _boxB.transform.parent = Animator.transform;
            _boxB.Play("CollisionBoxB");
            _boxB.gameObject.SetActive(false);


            PositionX = startX;
            PositionY = startY;
            // Width is 5 narrower than the sprite showing right after "Moving" starts; Height uses
            // the full sprite height.
            Width = Animator.Sprite.CurrentSprite.GetBounds().size.x-5;
            Height = Animator.Sprite.CurrentSprite.GetBounds().size.y;
            FacesRight = false;
            // maxLifes sets the life pool that the Angry thresholds (15, 10, 5) in Transition are
            // measured against.
            LifeCounter = new Counter(maxLifes);
            BossType = BossEnemyType.EvilCloud;
            BigEnemy = true;
            // In new game plus the boss does not use normal gravity.
            if (MainGameScript2.newGamePlusActive)
            {
                NormalGravity = false;
            }
        }

        /// <summary>
        /// Ignored while Invincible. A FairyDash costs two lives unless only one remains, so 3
        /// lives become 1, and 1 life becomes 0.
        /// </summary>
        public override void BeingHit(Shot shot)
        {
            if (!Invincible)
            {
                SoundAssets.SoundAssets.PlaySound("bossHurt");
                Invincible = true;
                int lifes = 0;
                // Only the last LostLife result is kept, so for a FairyDash the second call
                // decides whether the boss dies.
                if (shot.ShotType == Shot.Type.FairyDash)
                {
                    lifes = LifeCounter.LostLife();
                    
                    if (LifeCounter.CurrentLifes > 0)
                    {
                        lifes = LifeCounter.LostLife();
                    }
                }
                else
                {
                    lifes = LifeCounter.LostLife();
                }
                
                // lifes is the count returned by the last LostLife call; zero or less ends the
                // fight.
                if (lifes <= 0)
                {
                    Die();
                }
                // Zeroed together with setting Invincible, so each accepted hit starts a fresh
                // invincible period.
                InvincibilityTime = 0;
                // Marks the shot as stopped by this boss, also when the hit kills it.
                shot.CollisionHappenedHere = true;
            }
        }

        /// <summary>
        /// Tests the player against two hit boxes taken from the CollisionBoxA and CollisionBoxB
        /// sprites. boxARect receives box A; the return value is box B. Both are shrunk by 6 on
        /// every side, so a 40 by 30 box becomes a 28 by 18 rect.
        /// </summary>
        public Rect CollisionBoxesOfEvilCloud(Player player, out Rect boxARect)
        {
            // Mirrors the box sprites to the facing direction so their bounds centres land on the
            // correct side of the body.
            if (FacesRight)
            {
                _boxA.Sprite.FlipX = false;
                _boxB.Sprite.FlipX = false;
            }
            else
            {
                _boxA.Sprite.FlipX = true;
                _boxB.Sprite.FlipX = true;
            }
            float boxAx = _boxA.Sprite.GetBounds().size.x;
            float boxAy = _boxA.Sprite.GetBounds().size.y;
            Rect rect = new Rect();
            // The bounds centre is an offset from the body origin. With PositionX 100, centre.x
            // -20 and width 40, the rect starts at 100-20-20+6 = 66.
            rect.x = PositionX + _boxA.Sprite.GetBounds().center.x - (boxAx / 2) + 6;
            rect.y = PositionY + _boxA.Sprite.GetBounds().center.y - (boxAy / 2) + 6;
            rect.width = boxAx - 12;
            rect.height = boxAy - 12;
            boxARect = rect;
            // Each box is tested on its own, so a player touching both takes two BeingHit calls in
            // one frame, and the box B result sets ElementalDamage last.
            if (player.GetRectForGettingHit().Overlaps(rect))
            {
                player.BeingHit(1, false);
                // Contact on the side the cloud faces sets ElementalDamage to 3; contact behind it
                // or near its centre sets 2.
                if (IsIcePart(player))
                {
                    player.ElementalDamage = 3;
                }
                else
                {
                    player.ElementalDamage = 2;
                }
            }

            float boxBx = _boxB.Sprite.GetBounds().size.x;
            float boxBy = _boxB.Sprite.GetBounds().size.y;
            rect = new Rect();
            rect.x = PositionX + _boxB.Sprite.GetBounds().center.x - (boxBx / 2) + 6;
            rect.y = PositionY + _boxB.Sprite.GetBounds().center.y - (boxBy / 2) + 6;
            rect.width = boxBx - 12;
            rect.height = boxBy - 12;
            if (player.GetRectForGettingHit().Overlaps(rect))
            {
                player.BeingHit(1, false);
                if (IsIcePart(player))
                {
                    player.ElementalDamage = 3;
                }
                else
                {
                    player.ElementalDamage = 2;
                }
            }

            // Only box B is returned; box A leaves through the out parameter, and both are built
            // whether or not the player was hit.
            return rect;
        }

        /// <summary>
        /// True when the character is more than 5 past the centre on the faced side. Facing left at
        /// x 100, a player at 90 counts (90 &lt; 95), and one at 97 does not.
        /// </summary>
        private bool IsIcePart(Character character)
        {
            return ((character.PositionX < PositionX - 5) && !FacesRight) ||
                    ((character.PositionX > PositionX + 5)  && FacesRight);
        }

        /// <summary>
        /// While Angry, only a lightning potion or a lightning dash deals damage; other shots are
        /// shielded. In any other state every overlapping shot damages the boss. Shots are ignored
        /// once Dying is set.
        /// </summary>
        public override void CollisionVsBossesByType(Shot shot)
        {
            if (shot.GetRect().Overlaps(GetRect()) && !Dying)
            {
                if (State == States.Angry &&
                    (shot.ShotType == Shot.Type.LightningPotion || (shot.ShotType == Shot.Type.PlayerDash &&
                    shot.DashType == Shot.TypeOfDash.Lightning)))
                {
                    BeingHit(shot);
                    shot.InflictedDamage = true;
                    // BeingHit may have killed the boss; the check keeps a Die state from being
                    // overwritten by AngryGetHit.
                    if (State != States.Die)
                    {
                        // AngryGetHit stops the chase in FlowBoss, and once its clip completes the
                        // explosion sequence starts.
                        State = States.AngryGetHit;
                        StateTime = 0;
                    }
                }
                else if (State == States.Angry && shot.ShotType != Shot.Type.LightningPotion && shot.DashType != Shot.TypeOfDash.Lightning)
                {
                    // Shielded shots still count as collided here, but InflictedDamage is false
                    // and no life is lost.
                    SoundAssets.SoundAssets.PlaySound("shield");
                    shot.InflictedDamage = false;
                    shot.CollisionHappenedHere = true;
                }
                else if (State != States.Angry)
                {
                    BeingHit(shot);
                    shot.InflictedDamage = true;
                }
                // Set for every overlapping shot, whichever branch ran, including shielded ones.
                shot.Collided = true;
            }
        }

        /// <summary>
        /// Advances one frame of behaviour. Most states hand control back to Transition, which
        /// waits until FlowTime exceeds 2 and then picks the next state. FlowTime grows by delta at
        /// the end of each call, so values written here are the time counted from.
        /// </summary>
        public override int FlowBoss(float delta, Player player, float xLeftBossWall, float xRightBossWall, float yMid)
        {
            // Stays 0 on every frame that fires nothing; each nonzero code is returned on a single
            // frame, except 5, which repeats through the explosion.
            int shottype = 0;
            if (FlowState == FlowStates.Floating)
            {
                // The 2-unit dead zone stops the cloud from flipping direction when it is nearly
                // level with the player.
                if (PositionX < player.PositionX - 2)
                {
                    VelocityX = MAX_VELOCITY_CORRUPTMONK;
                }
                else if(PositionX > player.PositionX + 2)
                {
                    VelocityX = -MAX_VELOCITY_CORRUPTMONK;
                } 
                else
                {
                    VelocityX = 0;
                }

                if (PositionY < player.PositionY - 2)
                {
                    VelocityY = MAX_VELOCITY_CORRUPTMONK;
                }
                else if (PositionY > player.PositionY + 2)
                {
                    VelocityY = -MAX_VELOCITY_CORRUPTMONK;
                }
                else
                {
                    VelocityY = 0;
                }

                // A zero X speed counts as facing left.
                if (VelocityX > 0)
                {
                    FacesRight = true;
                } 
                else
                {
                    FacesRight = false;
                }

                // Velocity is set only once. Transition does not change it, so the cloud keeps
                // drifting on this heading for about 2 seconds, until the next pick.
                FlowState = FlowStates.Transition;
                State = States.Walking;
            }
            else if (FlowState == FlowStates.Standing)
            {
                VelocityX = 0;
                VelocityY = 0;
                // Starting FlowTime at 1.2 shortens the Transition wait to about 0.8 seconds.
                FlowTime = 1.2f;
                FlowState = FlowStates.Transition;
                State = States.Standing;
            }
            else if (FlowState == FlowStates.PrepareAttackFire)
            {
                VelocityX = 0;
                VelocityY = 0;
                // Guarded by State so the sound and the turn toward the player happen only on the
                // first frame.
                if (State != States.PrepareAttackFire)
                {
                    State = States.PrepareAttackFire;
                    StateTime = 0;
                    SoundAssets.SoundAssets.PlaySound("evilCloudChargeIceFire");
                    if (player.PositionX < PositionX)
                    {
                        FacesRight = false;
                    }
                    else
                    {
                        FacesRight = true;
                    }
                }
                // Set by the callback that RenderBoss installs for the charge clip. It then fires
                // code 1 once, and the Attack state passes to Transition with FlowTime at 0, a
                // wait of about 2 seconds.
                if (_animationFinished)
                {
                    _animationFinished = false;
                    FlowState = FlowStates.Attack;
                    shottype = 1;
                    SoundAssets.SoundAssets.PlaySound("evilCloudFlameThrower");
                    State = States.Attack;
                    StateTime = 0;
                    FlowTime = 0;
                }
            }
            else if (FlowState == FlowStates.AttackBall)
            {
                VelocityX = 0;
                VelocityY = 0;
                if (State != States.PrepareBall)
                {
                    State = States.PrepareBall;
                    StateTime = 0;
                    SoundAssets.SoundAssets.PlaySound("evilCloudSwallow");
                    if (player.PositionX < PositionX)
                    {
                        FacesRight = false;
                    }
                    else
                    {
                        FacesRight = true;
                    }
                }
                // Spits the ball after StateTime exceeds 2 and goes straight to Transition,
                // skipping the Attack state.
                if (StateTime > 2)
                {
                    FlowState = FlowStates.Transition;
                    SoundAssets.SoundAssets.PlaySound("evilCloudSpite");
                    shottype = 3;
                    State = States.AttackBall;
                    StateTime = 0;
                    FlowTime = 0;
                }
            }
            else if (FlowState == FlowStates.PrepareAttackIce)
            {
                VelocityX = 0;
                VelocityY = 0;
                if (State != States.PrepareAttackIce)
                {
                    State = States.PrepareAttackIce;
                    StateTime = 0;
                    SoundAssets.SoundAssets.PlaySound("evilCloudChargeIceFire");
                    if (player.PositionX < PositionX)
                    {
                        FacesRight = false;
                    }
                    else
                    {
                        FacesRight = true;
                    }
                }
                // Same flow as fire, but FlowTime starts at 1.05, so Transition waits only about
                // 0.95 seconds after the ice attack.
                if (_animationFinished)
                {
                    _animationFinished = false;
                    FlowState = FlowStates.Attack;
                    shottype = 2;
                    SoundAssets.SoundAssets.PlaySound("evilCloudIceThrower");
                    State = States.Attack;
                    StateTime = 0;
                    FlowTime = 1.05f;
                }
            }
            else if(FlowState == FlowStates.Attack)
            {
                // Holds still for one frame, then hands over to Transition without resetting
                // FlowTime.
                VelocityX = 0;
                VelocityY = 0;
                FlowState = FlowStates.Transition;
            } 
            else if (FlowState == FlowStates.Angry)
            {
                // Within this method the Angry flow ends only through AngryGetHit, which needs a
                // lightning hit in CollisionVsBossesByType.
                if (State != States.AngryGetHit)
                {
                    if (State != States.Angry)
                    {
                        State = States.Angry;
                        StateTime = 0;
                        SoundAssets.SoundAssets.PlaySound("evilCloudAngry");
                        // Sets InvincibilityTime to 0.8 once, on entry to the Angry state.
                        InvincibilityTime = 0.8f;
                    }
                    // Re-aims at the player only when stopped or more than 200 away on either
                    // axis; otherwise it keeps its current heading.
                    if (Math.Abs(player.PositionX - PositionX) > 200 ||
                        Math.Abs(player.PositionY - PositionY) > 200 ||
                        VelocityX == 0)
                    {
                        MoveTowards(player.PositionX, player.PositionY, false, 96f, Align.center);
                    }
                    if (VelocityX > 0)
                    {
                        FacesRight = true;
                    }
                    else
                    {
                        FacesRight = false;
                    }
                    
                }
                else
                {
                    VelocityX = 0;
                    VelocityY = 0;
                    // Waits for the AngryGethit clip's callback, then starts the explosion with
                    // FlowTime at 0.
                    if (State == States.AngryGetHit && _animationFinished)
                    {
                        _animationFinished = false;
                        FlowState = FlowStates.Explosion;
                        FlowTime = 0;
                    }
                }
            }
            else if (FlowState == FlowStates.Explosion)
            {
                // For the first second it flies back toward 16 above the spawn point, facing its
                // direction of travel.
                if (FlowTime < 1)
                {
                    if (State != States.ExplosionPreparation)
                    {
                        State = States.ExplosionPreparation;
                        StateTime = 0;
                    }

                    MoveTowardsAndStopStrict(_origX, _origY+16, false, 160f, Align.center, 2);
                    if (VelocityX > 0)
                    {
                        FacesRight = true;
                    }
                    else
                    {
                        FacesRight = false;
                    }
                } 
                else if (FlowTime < 5)
                {
                    if (State != States.Explosion)
                    {
                        State = States.Explosion;
                        StateTime = 0;
                        VelocityX = 0;
                        VelocityY = 0;
                    }
                    FacesRight = true;
                    shottype = 5;
                    MainGameScript2.ActivateScreenShake(0.1f, 0.01f);
                } 
                else
                {
                    // FlowTime is already above 5 here, so the next Transition passes its 2-second
                    // wait at once and picks a new move on the following frame.
                    FlowState = FlowStates.Transition;
                    // Raising the count moves the next Angry trigger down to the next threshold,
                    // 10 and then 5.
                    _countExplosion++;
                }
            }
            else if (FlowState == FlowStates.Summon)
            {
                // Four half-second moves at speed 80 (right, left, up, down), each followed by a
                // half-second summon. The moves cancel out, so the cloud ends near where it
                // started.
                if (FlowTime < 0.5f)
                {
                    VelocityX = 80;
                    VelocityY = 0;
                    State = States.Walking;
                    FacesRight = true;
                }
                else if (FlowTime < 1f)
                {
                    // Walking between summons resets State, so this guard fires code 4 once per
                    // window, four times in all.
                    if (State != States.Summon)
                    {
                        State = States.Summon;
                        StateTime = 0;
                        shottype = 4;
                        SoundAssets.SoundAssets.PlaySound("evilCloudSpite");
                        VelocityX = 0;
                        VelocityY = 0;
                    }
                }
                else if (FlowTime < 1.5f)
                {
                    VelocityX = -80;
                    VelocityY = 0;
                    State = States.Walking;
                    FacesRight = false;
                }
                else if (FlowTime < 2f)
                {
                    if (State != States.Summon)
                    {
                        State = States.Summon;
                        StateTime = 0;
                        shottype = 4;
                        SoundAssets.SoundAssets.PlaySound("evilCloudSpite");
                        VelocityX = 0;
                        VelocityY = 0;
                    }
                }
                else if (FlowTime < 2.5f)
                {
                    VelocityX = 0;
                    VelocityY = 80;
                    State = States.Walking;
                }
                else if (FlowTime < 3f)
                {
                    if (State != States.Summon)
                    {
                        State = States.Summon;
                        StateTime = 0;
                        shottype = 4;
                        SoundAssets.SoundAssets.PlaySound("evilCloudSpite");
                        VelocityX = 0;
                        VelocityY = 0;
                    }
                }
                else if (FlowTime < 3.5f)
                {
                    VelocityX = 0;
                    VelocityY = -80;
                    State = States.Walking;
                }
                else if (FlowTime < 4f)
                {
                    if (State != States.Summon)
                    {
                        State = States.Summon;
                        StateTime = 0;
                        shottype = 4;
                        SoundAssets.SoundAssets.PlaySound("evilCloudSpite");
                        VelocityX = 0;
                        VelocityY = 0;
                    }
                }
                else
                {
                    // FlowTime is about 4 here, so Transition chooses again almost immediately.
                    FlowState = FlowStates.Transition;
                }
            }
            else if (FlowState == FlowStates.Die)
            {
                VelocityX = 0;
                VelocityY = 0;
                // FlowTime is not reset when entering Die from Transition, so this 3-second wait
                // counts from the last pick. RenderBoss also uses the same FlowTime to slide the
                // ice half away.
                if (FlowTime > 3)
                {
                    FlowState = FlowStates.DieSecondPart;
                }
            }
            else if (FlowState == FlowStates.DieSecondPart)
            {
                // Stays here while RenderBoss plays the second dying clips; that clip's callback
                // sets State to Nothing.
                if (State != States.DieSecondPart)
                {
                    StateTime = 0;
                    State = States.DieSecondPart;
                }
                VelocityX = 0;
                VelocityY = 0;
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
            else if (FlowState == FlowStates.Intro)
            {
                // The intro lasts until StateTime exceeds 5.
                if (StateTime > 5)
                {
                    FlowState = FlowStates.Transition;
                }
            }
            else if (FlowState == FlowStates.Transition)
            {
                // A State of Die, set by the hit that killed the boss, is turned into the Die flow
                // only here, when Transition runs.
                if (!State.Equals(States.Die))
                {
                    if (FlowTime > 2)
                    {
                        int moveType = MyRandomMovement(7);
                        // The thresholds depend on how many explosions have happened. A boss at 4
                        // lives with no explosions goes Angry now, and after each explosion it
                        // goes Angry again as long as lives stay at or below the next threshold.
                        if ((LifeCounter.CurrentLifes <= 15 && _countExplosion == 0) ||
                            (LifeCounter.CurrentLifes <= 10 && _countExplosion == 1) ||
                            (LifeCounter.CurrentLifes <= 5 && _countExplosion == 2))
                        {
                            FlowState = FlowStates.Angry;
                        } 
                        else if (Math.Abs(PositionX - player.PositionX) < 270 && Math.Abs(PositionY - player.PositionY) < 80 && (moveType % 2 == 0))
                        {
                            bool yIsRight = false;
                            bool xIsRight = false;
                            // PositionY must exceed the player's by more than 10 and less than 60.
                            // With dx 150, dy 30 and moveType 2, both tests pass, and moveType
                            // below 4 picks fire.
                            if ((PositionY - player.PositionY) > 10 && (PositionY - player.PositionY) < 60)
                            {
                                yIsRight = true;
                            }
                            if (Math.Abs(PositionX - player.PositionX) < 200)
                            {
                                xIsRight = true;
                            }

                            if (yIsRight == true && xIsRight == true)
                            {
                                if (moveType < 4)
                                {
                                    FlowState = FlowStates.PrepareAttackFire;
                                }
                                else
                                {
                                    FlowState = FlowStates.PrepareAttackIce;
                                }
                            }
                            
                            else if (yIsRight == true)
                            {
                                // Height alone favours fire, horizontal range alone favours ice,
                                // and neither gives a float toward the player.
                                FlowState = FlowStates.PrepareAttackFire;
                            }

                            else if (xIsRight == true)
                            {
                                FlowState = FlowStates.PrepareAttackIce;
                            }
                            else
                            {
                                FlowState = FlowStates.Floating;
                            }
                        }
                        else if (moveType == 0 || moveType == 1)
                        {
                            FlowState = FlowStates.AttackBall;
                        }
                        else if (moveType == 2 || moveType == 3)
                        {
                            FlowState = FlowStates.Floating;
                        }
                        else if (moveType == 4)
                        {
                            FlowState = FlowStates.Standing;
                        }
                        else if (moveType == 5 || moveType == 6)
                        {
                            FlowState = FlowStates.Summon;
                        }

                        // Reset whatever was picked, so each new state times itself from 0.
                        FlowTime = 0;
                    }
                }
                else
                {
                    FlowState = FlowStates.Die;
                }
            }

            FlowTime += delta;
            return shottype;
        }

        /// <summary>
        /// Sets only a horizontal speed of 400 toward nextXForMonk; the caller has to stop it.
        /// </summary>
        private void SetupTeleportX(float nextXForMonk)
        {
            if (PositionX < nextXForMonk)
            {
                VelocityX = 400;
            }
            else
            {
                VelocityX = -400;
            }
        }

        /// <summary>
        /// Picks clips from State each frame. It must run after FlowBoss changes State for the
        /// callbacks that end the charge and angry-hit states to be installed.
        /// </summary>
        public override void RenderBoss(float delta, Player player)
        {
            // Only the front mouth copies the body's FlipX; the other clones get FlipX only in the
            // Die case.
            _mouth.Sprite.FlipX = Animator.Sprite.FlipX;
            _mouth.Sprite.FlipY = Animator.Sprite.FlipY;
            _mouth2.Sprite.FlipY = Animator.Sprite.FlipY;
            _iceHalf.Sprite.FlipY = Animator.Sprite.FlipY;
            switch (State)
            {
                case States.Standing:
                    Animator.Play("Floating");
                    _mouth.gameObject.SetActive(false);
                    break;
                case States.Walking:
                    Animator.Play("Moving");
                    _mouth.gameObject.SetActive(false);
                    break;
                case States.PrepareAttackFire:
                    Animator.Play("AttackingFireIceA");
                    // Assigning the delegate replaces any earlier AnimationCompleted callback on
                    // the body animator.
                    Animator.AnimationCompleted = (sprite, clip) => { _animationFinished = true; };
                    _mouth.gameObject.SetActive(true);
                    _mouth.Play("AttackingFire");
                    break;
                case States.PrepareAttackIce:
                    Animator.Play("AttackingFireIceA");
                    Animator.AnimationCompleted = (sprite, clip) => { _animationFinished = true; };
                    _mouth.gameObject.SetActive(true);
                    _mouth.Play("AttackingIce");
                    break;
                case States.Attack:
                    Animator.Play("AttackingFireIceB");
                    _mouth.gameObject.SetActive(false);
                    break;
                case States.PrepareBall:
                    Animator.Play("AttackingReboundA");
                    _mouth.gameObject.SetActive(true);
                    // The charge mouth switches from clip A to clip B once StateTime reaches 1.
                    if (StateTime < 1)
                    {
                        _mouth.Play("AttackingReboundProjectileChargingA");
                    } 
                    else
                    {
                        _mouth.Play("AttackingReboundProjectileChargingB");
                    }
                    
                    break;
                case States.AttackBall:
                    Animator.Play("AttackingReboundB");
                    _mouth.gameObject.SetActive(false);
                    break;
                case States.Summon:
                    Animator.Play("Spawning");
                    _mouth.gameObject.SetActive(false);
                    break;
                case States.Angry:
                    Animator.Play("Angry");
                    _mouth.gameObject.SetActive(false);
                    break;
                case States.AngryGetHit:
                    Animator.Play("AngryGethit");
                    Animator.AnimationCompleted = (sprite, clip) => { _animationFinished = true; };
                    _mouth.gameObject.SetActive(false);
                    break;
                case States.ExplosionPreparation:
                    Animator.Play("AttackingExplosionPreparation");
                    _mouth.gameObject.SetActive(false);
                    break;
                case States.Explosion:
                    Animator.Play("AttackingExplosion");
                    _mouth.gameObject.SetActive(false);
                    break;
                case States.Die:
                    // Splits the cloud: the fire face sits 0.01 in front of the body on z, the ice
                    // face 0.01 behind, and the ice half 0.02 behind.
                    _mouth.gameObject.SetActive(true);
                    _mouth2.gameObject.SetActive(true);
                    _iceHalf.gameObject.SetActive(true);
                    _mouth.transform.position = new Vector3(Animator.transform.position.x,
                        Animator.transform.position.y, Animator.transform.position.z - 0.01f);
                    _mouth2.transform.position = new Vector3(Animator.transform.position.x,
                        Animator.transform.position.y, Animator.transform.position.z + 0.01f);
                    _iceHalf.transform.position = new Vector3(Animator.transform.position.x,
                        Animator.transform.position.y, Animator.transform.position.z + 0.02f);
                    if (FacesRight)
                    {
                        _mouth.Sprite.FlipX = false;
                        _mouth2.Sprite.FlipX = false;
                        _iceHalf.Sprite.FlipX = false;
                    }
                    else
                    {
                        _mouth.Sprite.FlipX = true;
                        _mouth2.Sprite.FlipX = true;
                        _iceHalf.Sprite.FlipX = true;
                    }
                    Animator.Play("DyingFireA");
                    _iceHalf.Play("DyingIceA");
                    _mouth.Play("DyingFireFace");
                    _mouth2.Play("DyingIceFace");
                    // The ice face and ice half slide down-left by 6 units per second of FlowTime,
                    // so at FlowTime 2 they sit 12 units off on each axis.
                    _mouth2.transform.position = new Vector3(Animator.transform.position.x - (FlowTime * 6),
                        Animator.transform.position.y - (FlowTime * 6), _mouth2.transform.position.z);
                    _iceHalf.transform.position = new Vector3(Animator.transform.position.x - (FlowTime * 6),
                        Animator.transform.position.y - (FlowTime * 6), _iceHalf.transform.position.z);
                    // The boss position follows the body's transform with a drift of 0.01 per
                    // second of FlowTime.
                    PositionX = Animator.transform.position.x + (FlowTime * 0.01f);
                    PositionY = Animator.transform.position.y + (FlowTime * 0.01f);
                    break;
                case States.DieSecondPart:
                    Animator.Play("DyingFireB");
                    _iceHalf.Play("DyingIceB");
                    // When the clip ends, State becomes Nothing, which falls to the default case,
                    // so no further clips are started.
                    Animator.AnimationCompleted = (sprite, clip) => { State = States.Nothing; };
                    _mouth.gameObject.SetActive(false);
                    _mouth2.gameObject.SetActive(false);
                    break;
                default:

                    break;
            }
            
        }

        /// <summary>
        /// Reads or sets the explosion count behind the Angry thresholds; setting it to 3 stops all
        /// three triggers.
        /// </summary>
        public int CountExplosion
        {
            get
            {
                return _countExplosion;
            }

            set
            {
                _countExplosion = value;
            }
        }
    }
}
