/*
 * Runs an angel NPC that is found chained and is freed when one of the player's shots hits it. It
 * then sinks, lands, stands for a while, jumps and keeps flying. UpdateNPC moves NPCState forward
 * using StateTime, VelocityX, VelocityY and _animationFinished. RenderNPCByType plays the matching
 * clip, installs the completion callback behind _animationFinished and shows a cloned chains
 * effect while Unchained. UpdateNPC returns 4 on the single update that leaves Standing and 0 on
 * every other update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.NPC
{
    /*
     * Trapped
     * Unchained
     * Standing
     * Jump Prepare
     * Jump loop
     * Flying
     * Stepping Ground
     */

    public class Angel : NPC
    {
        private bool _animationFinished;
        private int _state;
        private bool _activate;
        /// <summary>
        /// Clone of the angel's animator that plays Unchained Effect; it is shown only in the
        /// Unchained state and only until that clip completes.
        /// </summary>
        private tk2dSpriteAnimator _chainsEffect;
        /// <summary>
        /// Set by the chains effect's completion callback; after that, the Unchained render no
        /// longer enables or replays the effect.
        /// </summary>
        private bool _effectFinished;
        /// <summary>
        /// Starting height, the reference for the 70-unit descent in the Unchained state.
        /// </summary>
        private float _initialPositionY;

        /* ************************************************* */
        /*                     METHODS                       */
        /* ************************************************* */

        #region Methods

        public Angel()
        {
            GameObject angelGameObject = GameObject.Find("Angel");

            Animator = angelGameObject.GetComponent<tk2dSpriteAnimator>();
            Animator.gameObject.SetActive(true);
            Animator.Play("Trapped");

            NPCState = State.Trapped;
            PositionX = Animator.transform.position.x;
            PositionY = Animator.transform.position.y;
            _initialPositionY = PositionY;

            // Cloned from the angel's animator so it shares its clips; it sits 0.01 lower in z and
            // stays disabled until Unchained.
            _chainsEffect = UnityEngine.Object.Instantiate(Animator, 
                new Vector3(Animator.transform.position.x,
                    Animator.transform.position.y,
                    Animator.transform.position.z - 0.01f), Animator.transform.rotation) as tk2dSpriteAnimator;
            _chainsEffect.Play("Unchained Effect");
            _chainsEffect.gameObject.SetActive(false);

            UseNotCenteredShot = true;
        }

        /// <summary>
        /// Updates the logic of the NPC.
        /// </summary>
        /// <param name="deltaTime"></param>
        /// <param name="player"></param>
        /// <param name="shotList"></param>
        /// <returns>Returns the drop type of the NPC. 0 = None, 1 = Bronze Coin</returns> 
        public override int UpdateNPC(float deltaTime, Player player, List<Shot> shotList)
        {
            var drop = 0;

            // Activate NPC.
            if (_activate == false)
            {
                // Activation only sets _activate and resets the timer; the state stays Trapped as
                // set in the constructor.
                if (CRPWithMe(player, 150.0f, 100.0f, true))
                {
                    _activate = true;
                    NPCState = State.Trapped;
                    StateTime = 0.0f;
                    _animationFinished = false;
                }
            }
            else
            {
                // Trapped
                if (NPCState == State.Trapped)
                {
                    // Only the four listed shot types free the angel. The loop does not stop at
                    // the first hit, so every such shot overlapping GetRect2 in this update is
                    // marked Collided. Entry 12 of MainGameScript2.NPCObtained is set on each hit.
                    foreach (Shot s in shotList)
                    {
                        if (s.ShotType == Shot.Type.Normal || s.ShotType == Shot.Type.LightningPotion || 
                            s.ShotType == Shot.Type.IceFirePotion || s.ShotType == Shot.Type.SonicBoomPlayer)
                        {
                            if (s.GetRect().Overlaps(GetRect2()))
                            {
                                s.Collided = true;
                                NPCState = State.Unchained;
                                StateTime = 0.0f;
                                _animationFinished = false;
                                MainGameScript2.NPCObtained[12] = true;
                            }
                        }
                    }
                }
                else if (NPCState == State.Unchained)
                {
                    // For the first 0.3 seconds neither branch applies unless the angel is already
                    // low enough. After that VelocityY is set to -80 until PositionY reaches 70
                    // below _initialPositionY. Then it is zeroed and the state switches to
                    // TouchingGround.
                    if (StateTime > 0.3f && PositionY > _initialPositionY - 70.0f)
                    {
                        VelocityY = -80.0f;
                    }
                    else if (PositionY <= _initialPositionY - 70.0f)
                    {
                        VelocityY = 0.0f;
                        NPCState = State.TouchingGround;
                        StateTime = 0.0f;
                        _animationFinished = false;
                    }
                }
                // TouchingGround
                else if (NPCState == State.TouchingGround)
                {
                    // Waits for the Stepping Ground clip to complete before standing.
                    if (_animationFinished)
                    {
                        NPCState = State.Standing;
                        StateTime = 0.0f;
                        _animationFinished = false;
                    }
                }
                // Standing
                else if (NPCState == State.Standing)
                {
                    // After three seconds of standing the method returns 4 once as its drop value;
                    // the state change means later updates return 0 again.
                    if (StateTime > 3.0f)
                    {
                        drop = 4;

                        NPCState = State.JumpStart;
                        StateTime = 0.0f;
                        _animationFinished = false;
                    }
                }
                // JumpStart
                else if (NPCState == State.JumpStart)
                {
                    if (_animationFinished)
                    {
                        NPCState = State.JumpLoop;
                        StateTime = 0.0f;
                        _animationFinished = false;
                    }
                }
                // JumpLoop
                else if (NPCState == State.JumpLoop)
                {
                    // VelocityY of 200 is reapplied on every update of this 0.2-second phase.
                    VelocityY = 200.0f;

                    if (StateTime > 0.2f)
                    {
                        NPCState = State.Flying;
                        StateTime = 0.0f;
                        _animationFinished = false;
                    }
                }
                // Flying
                else if (NPCState == State.Flying)
                {
                    // During the first half second VelocityY shrinks by 10% per update, for
                    // example 200, 180, 162. After that it is fixed at 60 with VelocityX at -50.
                    // Flying has no exit state.
                    if (StateTime < 0.5f)
                    {
                        VelocityY = VelocityY * 0.9f;
                    }
                    else
                    {
                        VelocityY = 60.0f;
                        VelocityX = -50.0f;
                    }
                }
            }

            return drop;
        }

        /// <summary>
        /// Applies gravity to the npc.
        /// </summary>
        /// <param name="deltaTime"></param>
        protected override void ApplyGravityByType(float deltaTime)
        {
        }

        /// <summary>
        /// Detects the collision of the npc.
        /// </summary>
        /// <param name="deltaTime"></param>
        /// <returns>Index: 0 = Left, 1 = Right, 2 = Top, 3 = Bottom</returns>
        protected override bool[] DetectCollisionByType(float deltaTime)
        {
            var collision = new bool[4];
            return collision;
        }

        protected override void RenderNPCByType()
        {
            // Replaced on every render; this is the only writer that sets _animationFinished to
            // true.
            Animator.AnimationCompleted = (sprite, clip) =>
            {
                _animationFinished = true;
            };

            // Hidden on every call and re-enabled only in the Unchained case while _effectFinished
            // is false. The effect follows the angel's position and mirroring, 0.01 lower in z.
            _chainsEffect.gameObject.SetActive(false);

            _chainsEffect.transform.position = new Vector3(Animator.transform.position.x,
                Animator.transform.position.y,
                Animator.transform.position.z - 0.01f);

            _chainsEffect.Sprite.FlipX = Animator.Sprite.FlipX;

            switch (NPCState)
            {
                case State.Trapped:
                    Animator.Play("Trapped");
                    break;
                case State.Unchained:
                    // The effect's callback and Play are repeated on each render until its clip
                    // completes.
                    if (!_effectFinished)
                    {
                        _chainsEffect.AnimationCompleted = (sprite, clip) =>
                        {
                            _effectFinished = true;
                        };

                        _chainsEffect.gameObject.SetActive(true);
                        _chainsEffect.Play("Unchained Effect");    
                    }

                    Animator.Play("Unchained");
                    break;
                case State.TouchingGround:
                    Animator.Play("Stepping Ground");
                    break;
                case State.Standing:
                    Animator.Play("Standing");
                    break;
                case State.JumpStart:
                    Animator.Play("Jump Prepare");
                    break;
                case State.JumpLoop:
                    Animator.Play("Jump Loop");
                    break;
                case State.Flying:
                    Animator.Play("Flying");
                    break;
            }
        } 

        #endregion
    }
}
