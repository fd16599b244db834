/*
 * Runs a healer NPC that waits at z 10 until the player comes near, then appears, speaks, fully
 * heals the player once and disappears. UpdateNPC moves NPCState forward using StateTime and the
 * private flags. RenderNPCByType plays the clip for the current state and installs the completion
 * callback that sets _animationFinished, so every clip-driven transition needs both methods to
 * run. Two cloned animators carry the healing effects. One stays on the NPC and the other follows
 * the player, and both are visible only while NPCState is Healing. UpdateNPC always returns 0.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.SoundAssets;
using UnityEngine;

namespace Assets.Scripts.NPC
{
    /*
     * Standing
     * Appearing
     * Disappearing
     * Speaking
     * Healing
     */

    public class AmorHealer : NPC
    {
        private bool _animationFinished; // Has the animation finished?
        private int _state; // 0 = Normal, 1 = Disappearing.
        private bool _activate; // Has the player reached the spot?
        /// <summary>
        /// Clone of the NPC's animator that plays Healing Effect A and then Healing Effect B over
        /// the NPC during the two healing phases.
        /// </summary>
        private tk2dSpriteAnimator _healingEffect;
        /// <summary>
        /// Clone that plays PM Effect at the player, kept 2 units below the player's animator and
        /// mirrored with the player's sprite while healing.
        /// </summary>
        private tk2dSpriteAnimator _potionMasterHealingEffect;
        private bool _showEffectTwo; // Show the second healing effect?
        /// <summary>
        /// Set only by the completion callback attached to Healing Effect B and never cleared, so
        /// the second healing phase can end before its 2 seconds are up.
        /// </summary>
        private bool _animationEffectFinished; // Has the healing effect animation finished?

        /* ************************************************* */
        /*                     METHODS                       */
        /* ************************************************* */

        #region Methods

        public AmorHealer ()
        {
            // Needs a scene object named AmorHealer; its transform position becomes the stored
            // PositionX and PositionY.
            GameObject amorHealerGameObject = GameObject.Find("AmorHealer");

            Animator = amorHealerGameObject.GetComponent<tk2dSpriteAnimator>();
            Animator.gameObject.SetActive(true);
            Animator.Play("Standing");

            NPCState = State.Standing;
            PositionX = Animator.transform.position.x;
            PositionY = Animator.transform.position.y;

            // Keeps x and y but parks the sprite at z 10; activation in UpdateNPC puts it back at
            // z 0.
            Animator.transform.position = new Vector3(PositionX, PositionY, 10.0f);

            // Create effects
            _healingEffect = UnityEngine.Object.Instantiate(Animator, 
                new Vector3(Animator.transform.position.x,
                    Animator.transform.position.y, 
                    Animator.transform.position.z - 0.01f), Animator.transform.rotation) as tk2dSpriteAnimator;
            // Cloning the animator gives the effect its own GameObject with the same clips; it is
            // queued on effect A and hidden until RenderNPCByType enables it.
            _healingEffect.Play("Healing Effect A");
            _healingEffect.gameObject.SetActive(false);

            _potionMasterHealingEffect = UnityEngine.Object.Instantiate(Animator,
                new Vector3(Animator.transform.position.x,
                    Animator.transform.position.y,
                    Animator.transform.position.z - 0.01f), Animator.transform.rotation) as tk2dSpriteAnimator;
            _potionMasterHealingEffect.Play("PM Effect");
            _potionMasterHealingEffect.gameObject.SetActive(false);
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
            // Activate NPC.
            if (_activate == false)
            {
                // Nothing else runs until this CRPWithMe check with 150 by 100 passes; _activate
                // is never cleared, so this happens once.
                if (CRPWithMe(player, 150.0f, 100.0f, true))
                {
                    _activate = true;
                    Animator.transform.position = new Vector3(PositionX, PositionY, 0.0f);
                    NPCState = State.Appearing;
                    StateTime = 0.0f;
                    _animationFinished = false;
                    // Sets entry 6 of MainGameScript2.NPCObtained at the moment of activation.
                    MainGameScript2.NPCObtained[6] = true;
                }
            }
            else
            {
                // Appearing
                if (NPCState == State.Appearing)
                {
                    // _animationFinished becomes true only through the callback RenderNPCByType
                    // installs, so this waits for the Appearing clip to complete.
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
                    // After a one-second pause _state picks the next step: 0, before healing,
                    // leads to Speaking; 1, after healing, leads to Disappearing.
                    if (StateTime > 1.0f)
                    {
                        if (_state == 0)
                        {
                            NPCState = State.Speaking;
                            StateTime = 0.0f;
                            _animationFinished = false;
                        }
                        else if (_state == 1)
                        {
                            NPCState = State.Disappearing;
                            StateTime = 0.0f;
                            _animationFinished = false;
                        }
                    }
                }
                // Speaking
                else if (NPCState == State.Speaking)
                {
                    if (IamToTheRightSideOf(player))
                        FacesRight = false;
                    else FacesRight = true;

                    // Healing starts only after the Speaking clip has completed and the player
                    // also passes the tighter 50 by 50 CRPWithMe check; until then the NPC just
                    // keeps turning toward the player.
                    if (_animationFinished && CRPWithMe(player, 50.0f, 50.0f, true))
                    {
                        NPCState = State.Healing;
                        StateTime = 0.0f;
                        _animationFinished = false;

                        // The player stays paralysed with InvincibilityTime at -500 for the whole
                        // heal; both are restored when the second phase ends.
                        player.ActivateParalisis = true;
                        SoundAssets.SoundAssets.PlaySound("healingLong");
                        player.InvincibilityTime = -500.0f;
                    }
                }
                // Healing
                else if (NPCState == State.Healing)
                {
                    // Forced on every update so the player holds the standing pose under the
                    // effect.
                    player.PlayerState = Player.PlayerStates.Standing;

                    _potionMasterHealingEffect.transform.position = new Vector3(player.Animator.transform.position.x,
                        player.Animator.transform.position.y - 2.0f,
                        player.Animator.transform.position.z - 0.01f);

                    _potionMasterHealingEffect.Sprite.FlipX = player.Animator.Sprite.FlipX;

                    // Healing runs in two phases. Phase one shows effect A and ends after 2
                    // seconds. Phase two shows effect B and ends after another 2 seconds or as
                    // soon as B's clip completes, whichever comes first. StateTime is reset
                    // between the phases.
                    if (StateTime > 2.0f || _animationEffectFinished)
                    {
                        if (!_showEffectTwo)
                        {
                            _showEffectTwo = true;
                            StateTime = 0.0f;
                        }
                        else
                        {
                            // Ends the heal: stops the healing sound, releases the player, grants
                            // 4 seconds of invincibility and refills lives up to MaxLifes.
                            SoundAssets.SoundAssets.StopSounds();

                            player.ActivateParalisis = false;
                            player.InvincibilityTime = 4.0f;
                            player.LifeCounter.CurrentLifes = player.LifeCounter.MaxLifes;

                            SoundAssets.SoundAssets.PlaySound("gainLifePlayer");

                            NPCState = State.Standing;
                            _animationFinished = false;
                            StateTime = 0.0f;
                            // With _state 1 the Standing branch leads only to Disappearing.
                            // Healing is reachable only through Speaking, and Speaking only from
                            // _state 0, so the heal happens once.
                            _state = 1;
                        }
                    }
                }
                // Disappearing
                else if (NPCState == State.Disappearing)
                {
                    // When the Disappearing clip completes the GameObject is deactivated, and the
                    // state stays Disappearing.
                    if (_animationFinished)
                    {
                        Animator.gameObject.SetActive(false);
                        StateTime = 0.0f;
                    }
                }
            }
            return 0;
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
            // The delegate is replaced on every render; this is the only place _animationFinished
            // is set to true.
            Animator.AnimationCompleted = (sprite, clip) =>
            {
                _animationFinished = true;
            };

            // Show healing effects
            _potionMasterHealingEffect.gameObject.SetActive(false);
            // Both effects are hidden on every call and re-enabled below only in the Healing case,
            // so they vanish on the first render after healing ends.
            _healingEffect.gameObject.SetActive(false);

            // The NPC-side effect follows the NPC's position and mirroring on each call, placed
            // 0.01 lower in z.
            _healingEffect.transform.position = new Vector3(Animator.transform.position.x,
                Animator.transform.position.y,
                Animator.transform.position.z - 0.01f);

            _healingEffect.Sprite.FlipX = Animator.Sprite.FlipX;
            
            switch (NPCState)
            {
                    case State.Appearing:
                        Animator.Play("Appearing");
                    break;
                    case State.Disappearing:
                        Animator.Play("Disappearing");
                    break;
                    case State.Healing:
                        _potionMasterHealingEffect.gameObject.SetActive(true);
                        _healingEffect.gameObject.SetActive(true);

                        _potionMasterHealingEffect.Play("PM Effect");

                        // The effect clip is chosen by healing phase. The completion callback is
                        // attached only in phase two, so phase one can end only on its 2-second
                        // timer.
                        if (!_showEffectTwo)
                        {
                            _healingEffect.Play("Healing Effect A");
                        }
                        else
                        {
                            _healingEffect.Play("Healing Effect B");

                            _healingEffect.AnimationCompleted = (sprite, clip) =>
                            {
                                _animationEffectFinished = true;
                            };
                        }

                        Animator.Play("Healing");
                    break;
                    case State.Speaking:
                        // Once the Speaking clip completes, Play is no longer called for it, and
                        // the flag that UpdateNPC waits on stays set.
                        if(!_animationFinished)
                            Animator.Play("Speaking");
                    break;
                    case State.Standing:
                        Animator.Play("Standing");
                    break;
            }
        } 

        #endregion
    }
}
