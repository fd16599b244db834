/*
 * Runs a one-time scripted meeting with an elf that heals the player and then vanishes. UpdateNPC
 * advances a state machine using NPCState, the timer StateTime and _state. The _state field
 * records whether the healing has already happened. The _animationFinished flag is set by an
 * animator callback installed in RenderNPCByType, and it lets the update side wait for a clip to
 * end. Two extra animator clones, created in the constructor, show the healing effects; rendering
 * hides them every frame and re-shows them only in the Healing state.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.SoundAssets;
using UnityEngine;

namespace Assets.Scripts.NPC
{
    public class TannElf : NPC
    {
        /// <summary>
        /// Set by the AnimationCompleted callback and cleared on every state change, so it only
        /// reports the end of a clip played in the current state.
        /// </summary>
        private bool _animationFinished;
        /// <summary>
        /// 0 before the healing, 1 after it. Standing uses it to choose Speaking or Disappearing
        /// once a second has passed.
        /// </summary>
        private int _state;
        private bool _activate;
        private tk2dSpriteAnimator _healingEffect;
        private tk2dSpriteAnimator _potionMasterHealingEffect;
        /// <summary>
        /// Chooses between the two halves of the Healing state. It is never reset in the shown
        /// code.
        /// </summary>
        private bool _showEffectTwo;


        public TannElf()
        {
            var originalGameObject = GameObject.Find("TannElf");
            Animator = originalGameObject.GetComponent<tk2dSpriteAnimator>();
            Animator.gameObject.SetActive(true);
            Animator.Play("Standing");
            NPCState = State.Standing;

            PositionX = Animator.transform.position.x;
            PositionY = Animator.transform.position.y;
            // The effect animators are clones of the elf's own animator, placed 0.01 less on z
            // than the elf, and hidden until Healing.
            _healingEffect = UnityEngine.Object.Instantiate(Animator,
                new Vector3(Animator.transform.position.x, Animator.transform.position.y,
                    Animator.transform.position.z - 0.01f), Animator.transform.rotation) as tk2dSpriteAnimator;
            _healingEffect.Play("Magic Launching Effect");
            _healingEffect.gameObject.SetActive(false);

            _potionMasterHealingEffect = UnityEngine.Object.Instantiate(Animator,
                new Vector3(Animator.transform.position.x, Animator.transform.position.y,
                    Animator.transform.position.z - 0.01f), Animator.transform.rotation) as tk2dSpriteAnimator;
            _potionMasterHealingEffect.Play("PM Magic Effect");
            _potionMasterHealingEffect.gameObject.SetActive(false);
        }

        public override int UpdateNPC(float deltaTime, Player player, List<Shot> shotList)
        {
            if (!_activate)
            {
                // Activation happens once, on the first frame CRPWithMe(player, 150, 100, true)
                // returns true. It restarts Standing with a zeroed timer.
                if (CRPWithMe(player, 150.0f, 100f, true))
                {
                    _activate = true;
                    NPCState = State.Standing;
                    StateTime = 0.0f;
                    _animationFinished = false;
                    // Meeting the elf while the player's gravity is not normal also sets this
                    // entry in NPCObtained.
                    if (!player.NormalGravity)
                    {
                        MainGameScript2.NPCObtained[9] = true;
                    }
                }
            }
            else if (NPCState == State.Standing)
            {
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
            else if (NPCState == State.Speaking)
            {
                // Healing starts only after 2 seconds of speaking, with CRPWithMe true at 50/50
                // and the player more than 20 units left of the elf. For an elf at x 500 the
                // player must be below 480.
                if (StateTime > 2.0f &&
                    CRPWithMe(player, 50.0f, 50.0f, true) && player.PositionX < (PositionX - 20f))
                {
                    NPCState = State.Healing;
                    StateTime = 0.0f;
                    _animationFinished = false;
                    player.ActivateParalisis = true;
                    SoundAssets.SoundAssets.PlaySound("healingLong");
                }
            }
            else if (NPCState == State.Healing)
            {
                // For the whole healing, the player is held in Standing and the potion-master
                // effect is kept 2 units above the player, flipped to match.
                player.PlayerState = Player.PlayerStates.Standing;
                _potionMasterHealingEffect.transform.position = new Vector3(player.Animator.transform.position.x,
                    player.Animator.transform.position.y + 2.0f, player.Animator.transform.position.z - 0.01f);
                _potionMasterHealingEffect.Sprite.FlipX = player.Animator.Sprite.FlipX;
                // Each half of the healing ends after 2 seconds or when the elf's clip completes.
                // The first ending switches to the second half; the second ending frees the player
                // and grants invincibility. It then sets _state to 1, so the next Standing leads
                // to Disappearing.
                if (StateTime > 2.0f || _animationFinished)
                {
                    if (!_showEffectTwo)
                    {
                        _showEffectTwo = true;
                        _animationFinished = false;
                        StateTime = 0.0f;
                    }
                    else
                    {
                        SoundAssets.SoundAssets.StopSounds();
                        player.ActivateParalisis = false;
                        player.DoPlayerInvincible(true, 23f);
                        NPCState = State.Standing;
                        _animationFinished = false;
                        StateTime = 0.0f;
                        _state = 1;
                    }
                }
            }
            else if (NPCState == State.Disappearing)
            {
                // Once the Disappearing clip completes, the elf's GameObject is deactivated.
                if (_animationFinished)
                {
                    Animator.gameObject.SetActive(false);
                    StateTime = 0.0f;
                }
            }
            return 0;
        }

        protected override void ApplyGravityByType(float deltaTime)
        {
            return;
        }

        protected override bool[] DetectCollisionByType(float deltaTime)
        {
            return new[] {false, false, false, false};
        }

        protected override void RenderNPCByType()
        {
            // Reassigning the callback each render replaces, rather than adds to, any previous
            // handler.
            Animator.AnimationCompleted = (x, y) => { _animationFinished = true; };
            // Both effects are hidden first so that only the Healing case turns them back on, and
            // they vanish as soon as the state changes.
            _potionMasterHealingEffect.gameObject.SetActive(false);
            _healingEffect.gameObject.SetActive(false);
            _healingEffect.transform.position = new Vector3(Animator.transform.position.x,
                Animator.transform.position.y, Animator.transform.position.z - 0.01f);
            _healingEffect.Sprite.FlipX = Animator.Sprite.FlipX;
            switch (NPCState)
            {
                case State.Disappearing:
                    Animator.Play("Disappearing");
                    break;
                case State.Healing:
                    _potionMasterHealingEffect.gameObject.SetActive(true);
                    _potionMasterHealingEffect.Play("PM Magic Effect");
                    // The launching effect and the "Magic Launching" clip play in the first half
                    // of the healing; the second half plays "Magic Stopping" with only the
                    // potion-master effect shown.
                    if (!_showEffectTwo)
                    {
                        _healingEffect.gameObject.SetActive(true);
                        _healingEffect.Play("Magic Launching Effect");
                        Animator.Play("Magic Launching");
                    }
                    else
                    {
                        Animator.Play("Magic Stopping");
                    }
                    break;
                case State.Speaking:
                    Animator.Play("Magic Charging");
                    break;
                case State.Standing:
                    Animator.Play("Standing");
                    break;
            }
        }
    }
}
