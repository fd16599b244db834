/*
 * Drives one head of a multi-headed dragon boss: a head sprite cloned from a named scene template,
 * an eye overlay, and six vertebra sprites strung between the head and its origin point. FlowBoss
 * runs a per-frame state machine (awakening, patrol between margins, spit volleys, a bite lunge, a
 * charged laser, death). It returns an integer code that the caller acts on, with 0 meaning
 * nothing to do. RenderBoss picks the clip for the current state and installs completion callbacks
 * that set _animationFinished, which FlowBoss reads to leave its waiting states. The patrol
 * margins and the laser anchor come only from SetOrigX or SetOrigXForEnemy and SetOrigY, so those
 * must run before the head starts walking. The laser is a handshake: the caller sets
 * NextSuperPower, waits for ReadyForSuperPower, then sets AllReady.
 */
using UnityEngine;

namespace Assets.Scripts.Bosses
{
    public class DragonHead : Boss
    {
        /// <summary>
        /// Selects per-head behaviour: heads 1 and 3 get their own starting velocities while
        /// standing and play the lower-head laser clips, and any other number plays the upper-head
        /// clips.
        /// </summary>
        private int _dragonHeadNumber;

        /// <summary>
        /// Anchor point the vertebrae hang from and the base of the patrol margins and laser pose;
        /// set through the SetOrig methods or the OrigX/OrigY properties.
        /// </summary>
        private float _origX, _origY;

        /// <summary>
        /// _bite is used as a flag rather than a timer. It is nonzero while the bite lunge is still
        /// closing in, zeroed once the bite lands, and restored from _biteTime when the head goes
        /// back to walking.
        /// </summary>
        private float _bite = 0.3f, _biteTime = 0.3f;

        /// <summary>
        /// Set once a spit code has been returned in the current AttackAir pass, so only one shot
        /// comes out per firing clip; it is also raised while waiting in the laser pose.
        /// </summary>
        private bool _alreadyShot = false;

        /// <summary>
        /// Seconds spent holding still after a bite lands; the head starts returning once this
        /// reaches 0.5.
        /// </summary>
        private float _stopAfterBiting = 0f;

        /// <summary>
        /// Accumulates frame time during Explosion so that a laser code is emitted each time it
        /// passes 0.4 seconds.
        /// </summary>
        private float _sendLaserShots = 0f;

        private bool _keepEyeOpen = false;

        /// <summary>
        /// Bite aim. The player position is captured on the first PrepareAttackIce frame and
        /// captured again on leaving that state, so the lunge goes to where the player stood when
        /// the charge ended.
        /// </summary>
        private bool _storedAlready = false;
        private float _storeX, _storeY;

        /// <summary>
        /// Spits fired in the current volley; the volley ends after the third.
        /// </summary>
        private int _numberOfShots = 0;

        /// <summary>
        /// Chooses which spit code AttackAir returns, and whether the player's CRPWithMe check may
        /// suppress an attack.
        /// </summary>
        private bool _imAnEnemy = true;

        /// <summary>
        /// Patrol box for Walking, filled in by the SetOrig methods; all four stay at zero until
        /// those run.
        /// </summary>
        private float _xRightMargin, _xLeftMargin, _yUpMargin, _yDownMargin;

        /// <summary>
        /// Handshake flags for the coordinated laser: _nextSuperPower is set from outside to
        /// request it, and _allReady is set from outside to release it.
        /// </summary>
        private bool _nextSuperPower = false;
        private bool _allReady = false;

        /// <summary>
        /// Raised by this head once it sits in its laser pose, so the caller can read it through
        /// ReadyForSuperPower.
        /// </summary>
        private bool _readyForSuperPower = false; //Para un siguiente ataque

        /// <summary>
        /// Makes a sound play once per bite or per laser burst; both paths reset it when they
        /// return to Walking.
        /// </summary>
        private bool _alreadySound = false;

        /// <summary>
        /// Eye overlay kept on the head and shown only while standing.
        /// </summary>
        private tk2dSpriteAnimator _eyeAnimator;
        /// <summary>
        /// Six neck segments; index 0 sits on the head and higher indices step towards the origin.
        /// </summary>
        private tk2dSpriteAnimator[] _vertebrae;

        /// <summary>
        /// Written by the animation completion callbacks installed in RenderBoss, and reset to
        /// false by FlowBoss whenever it acts on it.
        /// </summary>
        private bool _animationFinished = false;

        /// <summary>
        /// Builds a head from the scene object named dragonToFind, whose animator serves as the
        /// template. The head is instantiated from it, and the eye and vertebrae are then cloned
        /// from the new head, each switched to its own clip.
        /// </summary>
        public DragonHead(float startX, float startY, int maxLifes,
                                int dragonHeadNumber, string dragonToFind)
        {
            GameObject dragonOriginal = GameObject.Find(dragonToFind);
            Animator = dragonOriginal.GetComponent<tk2dSpriteAnimator>();

            // Heads spawned above the lower world band are offset by half the sprite size on both
            // axes; lower heads are offset by half the width but moved 2 units down. Example: a 64
            // by 48 sprite requested at (100, 300) above the band ends up at (132, 324).
            if (startY > MainGameScript2.POS_LOWER_WORLD + 16)
            {
                startX = startX + Animator.Sprite.GetBounds().size.x / 2;
                startY = startY + Animator.Sprite.GetBounds().size.y / 2;
            }
            else
            {
                startX = startX + Animator.Sprite.GetBounds().size.x / 2;
                startY = startY - 2; //Que no aparezca flotando
            }

            // Animator is overwritten with the clone, so the eye and vertebrae below are cloned
            // from the new head, not from the template.
            Animator = Object.Instantiate(Animator, new Vector3(startX, startY,
                    Animator.transform.position.z),
                    Animator.transform.rotation) as tk2dSpriteAnimator;

            Animator.gameObject.SetActive(true);
            Animator.Play("Awakening");

            //Animador para la parte del ojo
            _eyeAnimator = Object.Instantiate(Animator, new Vector3(Animator.transform.position.x,
                Animator.transform.position.y, Animator.transform.position.z-0.1f), Animator.transform.rotation) as tk2dSpriteAnimator;
            _eyeAnimator.gameObject.SetActive(true);
            _eyeAnimator.Play("AwakeningEye");

            //Animador para las vertebras
            _vertebrae = new tk2dSpriteAnimator[6];

            // Each vertebra gets a z 0.01 per index above the head's, which fixes their depth
            // order; DrawVertebrae later moves only x and y.
            for (int i = 0; i < 6; i++)
            {
                _vertebrae[i] = Object.Instantiate(Animator, new Vector3(Animator.transform.position.x,
                Animator.transform.position.y, Animator.transform.position.z + 0.01f * i), Animator.transform.rotation) as tk2dSpriteAnimator;
                _vertebrae[i].gameObject.SetActive(true);
                _vertebrae[i].Play("Vertebra");
            }

            PositionX = startX;
            PositionY = startY;

            Width = Animator.Sprite.CurrentSprite.GetBounds().size.x - 5; //Para que no se atasque
            Height = Animator.Sprite.CurrentSprite.GetBounds().size.y;
            FacesRight = false;

            LifeCounter = new Counter(maxLifes);

            BossType = BossEnemyType.DragonHead;

            // Starts in Standing, so FlowBoss waits for the eye's awakening clip before
            // patrolling.
            State = States.Standing;

            _dragonHeadNumber = dragonHeadNumber;

            BigEnemy = true;
        }

        /// <summary>
        /// Same build as the other constructor, except that the spawn offset depends only on the
        /// facing: 40 to the left and 40 up when facing left, 56 to the right and 40 up when facing
        /// right. Example: (200, 100) facing right becomes (256, 140).
        /// </summary>
        public DragonHead(float startX, float startY, int maxLifes,
                                int dragonHeadNumber, string dragonToFind, bool facesRight)
        {
            GameObject dragonOriginal = GameObject.Find(dragonToFind);
            Animator = dragonOriginal.GetComponent<tk2dSpriteAnimator>();

            if (!facesRight)
            {
                startX = startX - 40; //Para tapar un poco appear
                startY = startY + 40;

            }
            else
            {
                startX = startX + 56;
                startY = startY + 40;
            }

            Animator = Object.Instantiate(Animator, new Vector3(startX, startY,
                    Animator.transform.position.z),
                    Animator.transform.rotation) as tk2dSpriteAnimator;

            Animator.gameObject.SetActive(true);
            Animator.Play("Awakening");

            //Animador para la parte del ojo
            _eyeAnimator = Object.Instantiate(Animator, new Vector3(Animator.transform.position.x,
                Animator.transform.position.y, Animator.transform.position.z - 0.1f), Animator.transform.rotation) as tk2dSpriteAnimator;
            _eyeAnimator.gameObject.SetActive(true);
            _eyeAnimator.Play("AwakeningEye");

            //Animador para las vertebras
            _vertebrae = new tk2dSpriteAnimator[6];

            for (int i = 0; i < 6; i++)
            {
                _vertebrae[i] = Object.Instantiate(Animator, new Vector3(Animator.transform.position.x,
                Animator.transform.position.y, Animator.transform.position.z + 0.01f * i), Animator.transform.rotation) as tk2dSpriteAnimator;
                _vertebrae[i].gameObject.SetActive(true);
                _vertebrae[i].Play("Vertebra");
            }

            PositionX = startX;
            PositionY = startY;

            Width = Animator.Sprite.CurrentSprite.GetBounds().size.x - 5; //Para que no se atasque
            Height = Animator.Sprite.CurrentSprite.GetBounds().size.y;
            FacesRight = facesRight;

            LifeCounter = new Counter(maxLifes);

            BossType = BossEnemyType.DragonHead;

            State = States.Standing;

            _dragonHeadNumber = dragonHeadNumber;

            BigEnemy = true;
        }

        /// <summary>
        /// Hits are ignored while Invincible. Otherwise the shot is marked, invincibility is set,
        /// and its timer restarts by zeroing InvincibilityTime. A FairyDash costs two lives, the
        /// second only if CurrentLifes is still above zero after the first; any other shot costs
        /// one. Die runs when the value returned by the last LostLife call is zero or less.
        /// </summary>
        public override void BeingHit(Shot shot)
        {
            if (!Invincible)
            {
                shot.CollisionHappenedHere = true;

                Assets.Scripts.SoundAssets.SoundAssets.PlaySound("bossHurt");

                Invincible = true;

                int lifes = 0;

                if (shot.ShotType.Equals(Shot.Type.FairyDash))
                {
                    lifes = LifeCounter.LostLife(); //Primer golpe
                    if (LifeCounter.CurrentLifes > 0)
                    {
                        lifes = LifeCounter.LostLife(); //Segundo golpe
                    }
                }
                else
                {
                    lifes = LifeCounter.LostLife(); //Primer golpe
                }

                if (lifes <= 0) //Dragon principal
                    Die();

                InvincibilityTime = 0f;
            }
        }

        /// <summary>
        /// The shot is marked collided and damaging whenever it overlaps a head that is not dying,
        /// even when BeingHit ignores it because the head is invincible.
        /// </summary>
        public override void CollisionVsBossesByType(Shot shot)
        {
            if (shot.GetRect().Overlaps(GetRect()) && !Dying)
            {
                BeingHit(shot);
                shot.Collided = true;
                shot.InflictedDamage = true;
            }
        }

        /// <summary>
        /// Called once per frame. Returns 0 unless a state asks the caller to act: 9 or 1 for a
        /// spit in AttackAir, 2 for a laser pulse in Explosion, and 3 on each frame the head waits
        /// in its laser pose.
        /// </summary>
        public override int FlowBoss(float delta, Player player, 
            float xLeftBossWall, float xRightBossWall,
            float yMid)
        {
            int returnInt = 0;

            // Die and DieSecondPart skip the state machine. Any other state, including Nothing,
            // runs through the chain below, and a state with no branch does nothing.
            if (!State.Equals(States.Die) && !State.Equals(States.DieSecondPart))
            {
                if (State.Equals(States.Standing))
                {
                    // Heads 1 and 3 drift diagonally while awakening: both with positive x speed,
                    // head 1 with positive y and head 3 with negative y. Other heads keep whatever
                    // velocity they already had.
                    if (_dragonHeadNumber == 1 || _dragonHeadNumber == 3)
                    {
                        VelocityX = 20f;

                        if (_dragonHeadNumber == 1)
                        {
                            VelocityY = 20f;
                        }
                        else
                        {
                            VelocityY = -20f;
                        }
                    }
                    else
                    {
                        //Playmaker, please
                    }

                    // The flag comes from the eye's AwakeningEye completion callback set in
                    // RenderBoss, so patrolling starts only after that clip ends; the eye is then
                    // hidden.
                    if (_animationFinished)
                    {
                        _animationFinished = false;

                        State = States.Walking;

                        _eyeAnimator.Stop();
                        _eyeAnimator.gameObject.SetActive(false);
                    }
                }
                else if (State.Equals(States.Walking))
                {
                    //Velocidades
                    if (PositionX > _xRightMargin)
                    {
                        // Bounces inside the patrol box. Velocity flips only when the head is past
                        // a margin and is otherwise kept. Example: head 1 with origin x 100 has
                        // margins 130 and 160; at x 165 it turns to -30 and keeps that until x
                        // falls to 130 or below.
                        VelocityX = -30f;
                    }
                    else if (PositionX <= _xLeftMargin)
                    {
                        VelocityX = 30f;
                    }

                    if (PositionY > _yUpMargin)
                    {
                        VelocityY = -30f;
                    }
                    else if (PositionY <= _yDownMargin)
                    {
                        VelocityY = 30f;
                    }

                    // After 2 seconds of patrol an action is chosen. Every path through here
                    // resets StateTime, so a suppressed or unmatched roll simply waits another 2
                    // seconds.
                    if (StateTime > 2.0f)
                    {
                        // The clip of an earlier attack may have set the flag; the spit charge
                        // must not read it.
                        _animationFinished = false;

                        //Acción
                        if (_nextSuperPower)
                        {
                            State = States.ExplosionPreparation;
                            StateTime = 0;
                            _nextSuperPower = false;

                        }
                        //Acción
                        else if ((FacesRight && System.Math.Abs(player.PositionX - PositionX) < 332) || 
                                 (!FacesRight && System.Math.Abs(player.PositionX - PositionX) < 202) )
                        {
                            // Near branch: the player is within 332 units horizontally when facing
                            // right, or 202 when facing left. A -1 from the CRPWithMe check
                            // matches none of the ranges below, so no attack starts. When
                            // _imAnEnemy is false, the roll uses MyRandomMovement(13) instead of
                            // 12.
                            int random = 0;

                            if (_imAnEnemy)
                            {
                                if (player.CRPWithMe(this, 230, 100, false))
                                {
                                    random = -1;
                                }
                                else
                                {
                                    random = MyRandomMovement(12);
                                }
                            }
                            else
                            {
                                random = MyRandomMovement(13);
                            }

                            // Roll mapping: 0 to 5 starts a spit volley, 6 to 11 a bite, 12 a
                            // laser charge; any other value leaves the head walking.
                            if (random >= 0 && random <= 5)
                            {
                                State = States.PrepareAttackFire;
                            }
                            else if (random >= 6 && random <= 11)
                            {
                                State = States.PrepareAttackIce;
                            }
                            else if (random == 12)
                            {
                                State = States.ExplosionPreparation;
                            }

                            StateTime = 0;
                        }

                        else
                        {
                            // Far branch: same roll, but 6 to 11 also maps to a spit volley, so
                            // the bite is chosen only when the player is near.
                            int random = 0;

                            if (_imAnEnemy)
                            {
                                if (player.CRPWithMe(this, 230, 100, false))
                                {
                                    random = -1;
                                }
                                else
                                {
                                    random = MyRandomMovement(12);
                                }
                            }
                            else
                            {
                                random = MyRandomMovement(13);
                            }

                            if (random >= 0 && random <= 5)
                            {
                                State = States.PrepareAttackFire;
                            }
                            else if (random >= 6 && random <= 11)
                            {
                                State = States.PrepareAttackFire;
                            }
                            else if (random == 12)
                            {
                                State = States.ExplosionPreparation;
                            }

                            StateTime = 0;
                        }
                    }
                }
                else if (State.Equals(States.PrepareAttackFire))
                {
                    // Holds still while the spit charge plays.
                    VelocityX = 0;
                    VelocityY = 0; //OJO

                    // The 2-second limit moves on even if the completion callback never fires.
                    if (_animationFinished || StateTime > 2.0f)
                    {
                        _animationFinished = false;
                        State = States.AttackAir;
                        StateTime = 0;
                    }
                }
                else if (State.Equals(States.PrepareAttackIce))
                {
                    // Captures the player position once on entry; _storedAlready is cleared again
                    // on leaving this state.
                    if (!_storedAlready)
                    {
                        _storeX = player.PositionX;
                        _storeY = player.PositionY;
                        _storedAlready = true;
                    }

                    // Moves towards the captured point every frame; the branches below can
                    // override that velocity later in the same frame.
                    MoveTowards(_storeX, _storeY, true, 300f, Align.center);

                    // Timed against the bite clip. Before 0.15 seconds the head keeps closing in,
                    // between 0.15 and 0.3 it halts, and between 0.3 and 0.45 it switches to
                    // Attack with a fresh target.
                    if (Animator.ClipTimeSeconds > 0.15f && Animator.ClipTimeSeconds < 0.3f)
                    {
                        VelocityX = 0;
                        VelocityY = 0;
                    }
                    else if (Animator.ClipTimeSeconds > 0.3f && Animator.ClipTimeSeconds < 0.45f)
                    {
                        State = States.Attack;
                        StateTime = 0;

                        _storeX = player.PositionX;
                        _storeY = player.PositionY;

                        _storedAlready = false;
                    }
                }
                else if (State.Equals(States.ExplosionPreparation))
                {
                    // The laser pose is 48 units below the origin, or 4 below with inverted
                    // gravity, approached at speed 200 with left alignment.
                    float moveBonusToSuperPower = -48;

                    if (!NormalGravity) //Si está del revés
                    {
                        moveBonusToSuperPower = -4f;
                    }

                    MoveTowardsAndStop(_origX, _origY + moveBonusToSuperPower, false, 200f, Align.left);

                    // A horizontal speed of zero is taken as arrival. From then on this returns 3
                    // and raises ReadyForSuperPower every frame until the caller sets AllReady.
                    if (VelocityX == 0)
                    {
                        returnInt = 3;
                        _alreadyShot = true;

                        _readyForSuperPower = true;
                    }

                    // Flags are cleared here so that the next charge starts with them down.
                    if (_allReady)
                    {
                        State = States.LittleLaser;
                        StateTime = 0;

                        _allReady = false;
                        _alreadyShot = false;

                        _readyForSuperPower = false;
                    }
                }
                else if (State.Equals(States.Attack))
                {
                    // Lunges at speed 400 until within 20 units horizontally of the target. Once
                    // _bite is zero, it stays in the else branch even if the distance grows again.
                    if (System.Math.Abs(_storeX - PositionX) > 20 && _bite != 0)
                    {
                        MoveTowards(_storeX, _storeY, false, 400f, Align.center);
                    }
                    else
                    {
                        _bite = 0;
       
                        _stopAfterBiting += delta; //Parada
                        VelocityX = 0f;
                        VelocityY = 0f;

                        // Sound and screen shake fire once per bite.
                        if (!_alreadySound)
                        {
                            Assets.Scripts.SoundAssets.SoundAssets.PlaySound("dragonMouthCloses");
                            _alreadySound = true;

                            MainGameScript2.ActivateScreenShake(0.2f, 0.02f);
                        }
                    }

                    // After the half-second pause, the head returns to the lower-left patrol
                    // corner (_xLeftMargin, _yDownMargin). The branch above still zeroes velocity
                    // every frame before this call, so the velocity during the return comes only
                    // from this call.
                    if (_stopAfterBiting >= 0.5f) //Parada
                    {
                        MoveTowardsAndStop(_xLeftMargin, _yDownMargin, false, 200f, Align.center);

                        // Uses the same arrival test as the laser pose.
                        if (VelocityX == 0)
                        {
                            State = States.Walking;
                            StateTime = 0;

                            _alreadyShot = false;
                            _alreadySound = false;

                            // Restores the bite flag so that the next lunge moves again.
                            _bite = _biteTime;

                            _stopAfterBiting = 0;

                            // Leaves moving with negative x and y, so the bounce logic in Walking
                            // takes over from the corner.
                            VelocityX = -30f;
                            VelocityY = -30f;
                        }
                    }
                }
                else if (State.Equals(States.AttackAir))
                {
                    VelocityX = 0;
                    VelocityY = 0; //OJO

                    // One code per firing clip: 9 when acting as an enemy, 1 otherwise.
                    if (!_alreadyShot)
                    {
                        if (_imAnEnemy)
                        {
                            returnInt = 9;
                        }
                        else
                        {
                            returnInt = 1;
                        }

                        _alreadyShot = true;
                        ++_numberOfShots;

                        Assets.Scripts.SoundAssets.SoundAssets.PlaySound("ballDraco");
                    }

                    if (_animationFinished)
                    {
                        _animationFinished = false;

                        // The shot count decides the volley length. After spit 1 and spit 2 the
                        // head returns to charging; after spit 3 it resumes walking and the
                        // counter goes back to 0.
                        if (_numberOfShots < 3)
                        {
                            State = States.PrepareAttackFire;
                            StateTime = 0;
                            _alreadyShot = false;
                        }
                        else
                        {
                            State = States.Walking;
                            StateTime = 0;

                            _alreadyShot = false;

                            VelocityX = -30f;
                            VelocityY = -30f;

                            _numberOfShots = 0;
                        }
                    }
                }
                else if (State.Equals(States.LittleLaser))
                {
                    // LittleLaser lasts half a second, whatever its clip does.
                    if (StateTime > 0.5f)
                    {
                        State = States.Explosion;
                        StateTime = 0;
                    }
                }
                else if (State.Equals(States.Explosion))
                {
                    // Shakes the screen every frame of the burst.
                    MainGameScript2.ActivateScreenShake(0.1f, 0.01f);

                    if (!_alreadySound)
                    {
                        Assets.Scripts.SoundAssets.SoundAssets.PlaySound("laserDraco");
                        _alreadySound = true;
                    }

                    _sendLaserShots += delta;

                    // The accumulator is reset to zero, dropping any remainder, so pulses come
                    // slightly more than 0.4 seconds apart. At 60 frames per second that is
                    // roughly every 25 frames, about seven pulses over the 3-second burst.
                    if (_sendLaserShots > 0.4f)
                    {
                        returnInt = 2;
                        _sendLaserShots = 0f;
                    }

                    // Clears every handshake flag, NextSuperPower included, so a request made
                    // during the burst is dropped.
                    if (StateTime > 3.0f)
                    {
                        State = States.Walking;
                        StateTime = 0;
                        _sendLaserShots = 0;
                        _alreadySound = false;

                        _allReady = false;
                        _alreadyShot = false;

                        _readyForSuperPower = false;

                        _nextSuperPower = false;

                    }
                }
            }
            else
            {
                // Death takes one frame in Die, then stays in DieSecondPart until that clip's
                // completion callback sets Nothing.
                VelocityX = 0;
                VelocityY = 0;

                if (!State.Equals(States.DieSecondPart))
                {
                    State = States.DieSecondPart;
                    StateTime = 0;
                }
            }

            return returnInt;
        }

        /// <summary>
        /// Plays the clip for the current state and installs a completion callback. Assigning with
        /// = replaces any earlier handler, so only the latest one is active; states that assign
        /// none, such as Walking and Attack, keep the previous one.
        /// </summary>
        public override void RenderBoss(float delta, Player player)
        {
            // The eye mirrors the head's flip so that the overlay stays aligned.
            _eyeAnimator.Sprite.FlipX = Animator.Sprite.FlipX;
            _eyeAnimator.Sprite.FlipY = Animator.Sprite.FlipY;

            DrawVertebrae();

            switch (State)
            {
                case States.Standing:

                    Animator.Play("Standing");

                    // Re-pins the eye on the head every Standing frame, at a z 0.02 lower than the
                    // head's.
                    _eyeAnimator.transform.position = new Vector3(Animator.transform.position.x,
                Animator.transform.position.y, Animator.transform.position.z - 0.02f);

                    _eyeAnimator.gameObject.SetActive(true);
                    _eyeAnimator.Play("AwakeningEye");

                    // This handler is attached to the eye rather than the head, so the awakening
                    // ends when the eye clip does.
                    _eyeAnimator.AnimationCompleted = delegate (tk2dSpriteAnimator x, tk2dSpriteAnimationClip y)
                    {
                        _animationFinished = true;
                    };

                break;
                case States.Walking:
                    Animator.Play("Standing");
                break;
                case States.PrepareAttackFire:

                    Animator.Play("AttackSpitCharging");

                    Animator.AnimationCompleted = delegate (tk2dSpriteAnimator x, tk2dSpriteAnimationClip y)
                    {
                        _animationFinished = true; //Si no, hay bucle.
                    };

                break;
                case States.PrepareAttackIce:
                    PlayIfLoop("AttackingBite");

                    Animator.AnimationCompleted = delegate (tk2dSpriteAnimator x, tk2dSpriteAnimationClip y)
                    {
                        _animationFinished = true; //Si no, hay bucle.
                    };

                    break;
                case States.ExplosionPreparation:

                    Animator.Play("AttackSpecialCharging");

                    Animator.AnimationCompleted = delegate (tk2dSpriteAnimator x, tk2dSpriteAnimationClip y)
                    {
                        _animationFinished = true; //Si no, hay bucle.
                    };

                break;
                case States.LittleLaser:

                    // Heads 1 and 3 use the lower-head laser clips; every other head uses the
                    // upper-head ones.
                    if (_dragonHeadNumber == 1 || _dragonHeadNumber == 3)
                    {
                        Animator.Play("AttackSpecialLaserLowerHead");
                    }
                    else
                    {
                        Animator.Play("AttackSpecialLaserUpperHead");
                    }

                    Animator.AnimationCompleted = delegate (tk2dSpriteAnimator x, tk2dSpriteAnimationClip y)
                    {
                        _animationFinished = true; //Si no, hay bucle.
                    };

                break;
                case States.Attack:

                    // Switches to Standing only after the bite lands; while the lunge is still
                    // moving, whatever clip PrepareAttackIce left playing carries on.
                    if (_bite == 0)
                    {
                        Animator.Play("Standing");
                    }

                break;

                case States.AttackAir:

                    Animator.Play("AttackSpitFiring");

                    Animator.AnimationCompleted = delegate (tk2dSpriteAnimator x, tk2dSpriteAnimationClip y)
                    {
                        _animationFinished = true; //Si no, hay bucle.
                    };

                break;
                case States.Explosion:

                    if (_dragonHeadNumber == 1 || _dragonHeadNumber == 3)
                    {
                        Animator.Play("AttackSpecialFiringLowerHead");
                    }
                    else
                    {
                        Animator.Play("AttackSpecialFiringUpperHead");
                    }

                    Animator.AnimationCompleted = delegate (tk2dSpriteAnimator x, tk2dSpriteAnimationClip y)
                    {
                        _animationFinished = true; //Si no, hay bucle.
                    };

                break;
                case States.Die:
                    {
                        Animator.Play("DyingDown");

                        Animator.AnimationCompleted = delegate (tk2dSpriteAnimator x, tk2dSpriteAnimationClip y)
                        {
                            _animationFinished = true; //Si no, hay bucle.
                        };

                        break;
                    }
                case States.DieSecondPart:
                    {
                        Animator.Play("Dying");

                        Animator.AnimationCompleted = delegate (tk2dSpriteAnimator x, tk2dSpriteAnimationClip y)
                        {
                            // Once State is Nothing, no branch in FlowBoss or RenderBoss handles
                            // it, so the head stops acting.
                            State = States.Nothing;
                        };
                    break;
                    }
            }
        }

        /// <summary>
        /// Places vertebra i at i/6 of the way from the head back to the origin, so index 0 sits on
        /// the head and index 5 stops one step short of the origin. Example: head x 120 and origin
        /// x 60 give steps of 10, putting the vertebrae at 120, 110, 100, 90, 80 and 70. Each keeps
        /// its construction z and copies the head's flip.
        /// </summary>
        private void DrawVertebrae()
        {
            for (int i = 5; i >= 0; i--)
            {
                _vertebrae[i].Sprite.FlipX = Animator.Sprite.FlipX;
                _vertebrae[i].Sprite.FlipY = Animator.Sprite.FlipY;

                float posX = PositionX - (i * ((PositionX - OrigX)/6));
                float posY = PositionY - (i * ((PositionY - OrigY)/6));

                _vertebrae[i].transform.position = 
                    new Vector3(posX, posY, _vertebrae[i].transform.position.z);
            }
        }

        /// <summary>
        /// Destroys the vertebrae and the eye through DeleteThis; the head's own object is not
        /// touched here.
        /// </summary>
        public void DeleteVertebraeAndEffect()
        {
            for (int i = 5; i >= 0; i--)
            {
                DeleteThis(_vertebrae[i].gameObject);
            }

            DeleteThis(_eyeAnimator.gameObject);
        }

        /// <summary>
        /// Heads 1 and 2 patrol from 30 to 60 units right of the origin, and heads 3 and 4 from 60
        /// to 30 units left; any other number leaves the margins as they were.
        /// </summary>
        public void SetOrigX(float origX, int headNumber)
        {
            _origX = origX;

            if (headNumber == 1)
            {
                _xLeftMargin = origX + 30f;
                _xRightMargin = origX + 60f;
            }
            else if (headNumber == 2)
            {
                _xLeftMargin = origX + 30f;
                _xRightMargin = origX + 60f;
            }
            else if (headNumber == 3)
            {
                _xLeftMargin = origX - 60f;
                _xRightMargin = origX - 30f;
            }
            else if (headNumber == 4)
            {
                _xLeftMargin = origX - 60f;
                _xRightMargin = origX - 30f;
            }
        }

        /// <summary>
        /// Chooses the same margins by FacesRight instead of by number: facing right patrols to the
        /// right of the origin, facing left to the left. FacesRight is set in the constructors, so
        /// it is already valid here.
        /// </summary>
        public void SetOrigXForEnemy(float origX, int headNumber)
        {
            _origX = origX;

            if (FacesRight)
            {
                _xLeftMargin = origX + 30f;
                _xRightMargin = origX + 60f;
            }
            else if (!FacesRight) //Al revés
            {
                _xLeftMargin = origX - 60f;
                _xRightMargin = origX - 30f;
            }
        }

        /// <summary>
        /// Margins are computed from NormalGravity at the moment of the call and are not updated if
        /// it changes later. With normal gravity, heads 1 and 3 patrol from origY to origY + 30,
        /// and heads 2 and 4 from origY - 60 to origY - 30. With inverted gravity, heads 1 to 4 all
        /// use origY - 30 to origY.
        /// </summary>
        public void SetOrigY(float origY, int headNumber)
        {
            _origY = origY;

            if (NormalGravity)
            {
                if (headNumber == 1)
                {
                    _yDownMargin = origY;
                    _yUpMargin = origY + 30f;
                }
                else if (headNumber == 2)
                {
                    _yDownMargin = origY - 60f;
                    _yUpMargin = origY - 30f;
                }
                else if (headNumber == 3)
                {
                    _yDownMargin = origY;
                    _yUpMargin = origY + 30f; 
                }
                else if (headNumber == 4)
                {
                    _yDownMargin = origY - 60f;
                    _yUpMargin = origY - 30f;
                }
            }
            else //Al revés
            {
                if (headNumber == 1)
                {
                    _yDownMargin = origY - 30f;
                    _yUpMargin = origY;
                }
                else if (headNumber == 2)
                {
                    _yDownMargin = origY - 30f;
                    _yUpMargin = origY;
                }
                else if (headNumber == 3)
                {
                    _yDownMargin = origY - 30f;
                    _yUpMargin = origY;
                }
                else if (headNumber == 4)
                {
                    _yDownMargin = origY - 30f;
                    _yUpMargin = origY;
                }
            }
        }

        /// <summary>
        /// The setter moves only the anchor used by the vertebrae and the laser pose; the patrol
        /// margins stay as SetOrigX left them.
        /// </summary>
        public float OrigX
        {
            get
            {
                return _origX;
            }

            set
            {
                _origX = value;
            }
        }

        public float OrigY
        {
            get
            {
                return _origY;
            }

            set
            {
                _origY = value;
            }
        }

        /// <summary>
        /// Set by the caller to request the laser; Walking consumes it at its next 2-second
        /// decision.
        /// </summary>
        public bool NextSuperPower
        {
            get
            {
                return _nextSuperPower;
            }

            set
            {
                _nextSuperPower = value;
            }
        }

        /// <summary>
        /// Set by the caller to release the heads from the laser pose into LittleLaser.
        /// </summary>
        public bool AllReady
        {
            get
            {
                return _allReady;
            }

            set
            {
                _allReady = value;
            }
        }

        /// <summary>
        /// Read by the caller to see whether this head has reached its laser pose.
        /// </summary>
        public bool ReadyForSuperPower
        {
            get
            {
                return _readyForSuperPower;
            }

            set
            {
                _readyForSuperPower = value;
            }
        }

        /// <summary>
        /// Changing this affects the clips and awakening drift, but does not recompute the margins;
        /// those follow the headNumber passed to the SetOrig methods.
        /// </summary>
        public int DragonHeadNumber
        {
            get
            {
                return _dragonHeadNumber;
            }

            set
            {
                _dragonHeadNumber = value;
            }
        }

        /// <summary>
        /// When false, the spit code becomes 1, the CRPWithMe check is skipped, and rolls use
        /// MyRandomMovement(13).
        /// </summary>
        public bool ImAnEnemy
        {
            get
            {
                return _imAnEnemy;
            }

            set
            {
                _imAnEnemy = value;
            }
        }
    }
}
