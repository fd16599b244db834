/*
 * Runs a scripted scene in which a dead owner is revived by a fairy and then runs off with his
 * dog. UpdateNPC advances three parts in a fixed order on each update: the owner's state machine
 * in NPCState, the dog clone in _dogState and the fairy clone in _fairyState. The owner's
 * transitions drive the other two by writing _dogState and _fairyState, and the dog's escape also
 * reads the owner's StateTime. RenderNPCByType plays the owner's clips and installs the callback
 * that sets _animationFinished. UpdateNPC always returns 0.
 */
using Assets.Scripts.SoundAssets;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Assets.Scripts.NPC
{
    /*
     * Dog Barking
     * Dog Crying
     * Dog Escaping
     * Dog ignoring
     * Dog Looking
     * Owner Dead
     * Owner Escaping
     * Owner Recovered
     * Owner Recovering
     * Owner Smiling
     * Owner Standing up
     * ChargingEffectAttackC
     */

    public class IndyDog : NPC
    {
        private bool _animationFinished;
        private int _deadGuyState;
        private tk2dSpriteAnimator _dog;
        private int _dogState; // 0 = Cries, 1 = Barks, 2 = Look Owner, 3 = Ignores Owner, 4 = Escapes
        /// <summary>
        /// Set by the dog clone's completion callback; the owner clears it each time it moves the
        /// dog to a new state.
        /// </summary>
        private bool _dogAnimationFinished;
        private tk2dSpriteAnimator _fairy;
        private tk2dSpriteAnimator _effectFairy;
        private int _fairyState; // 0 = Idle, 1 = follows Owner, 2 = follows dog, 3 = escapes.
        /// <summary>
        /// Reset only when the fairy enters state 2, where it limits the sideways drift to the
        /// first half second.
        /// </summary>
        private float _fairyStateTime;
        /// <summary>
        /// Phase for the fairy's bobbing. It grows by deltaTime / 3 on every update and by a
        /// further deltaTime / 2 in states 2 and 3.
        /// </summary>
        private float _sineTime;

        /* ************************************************* */
        /*                     METHODS                       */
        /* ************************************************* */

        #region Methods

        /// <summary>
        /// Constructor for the npc.
        /// </summary>
        public IndyDog(bool hide)
        {
            // hide never hides the owner. It hides the fairy, effect and dog clones and sets
            // ToBeDeleted.
            GameObject indyGameObject = GameObject.Find("IndyDog");

            Animator = indyGameObject.GetComponent<tk2dSpriteAnimator>();
            Animator.gameObject.SetActive(true);
            Animator.Play("Owner Dead");

            NPCState = State.Dead;
            PositionX = Animator.transform.position.x;
            PositionY = Animator.transform.position.y;

            // The object named Fäy serves only as a template. Its animator is replaced by a clone
            // at +400 in x and y from the owner and 0.01 higher in z.
            GameObject fairyGameObject = GameObject.Find("Fäy");
            _fairy = fairyGameObject.GetComponent<tk2dSpriteAnimator>();

            _fairy = UnityEngine.Object.Instantiate(_fairy, 
                new Vector3(Animator.transform.position.x + 400.0f, Animator.transform.position.y + 400.0f,
                Animator.transform.position.z + 0.01f), Animator.transform.rotation) as tk2dSpriteAnimator;

            _fairy.gameObject.SetActive(!hide);
            _fairy.Play("Standing");

            // Copies the fairy clone, so it has the fairy's clips. It is moved onto the fairy and
            // shown while the fairy charges.
            _effectFairy = UnityEngine.Object.Instantiate(_fairy,
                new Vector3(Animator.transform.position.x + 400.0f, 
                    Animator.transform.position.y + 400.0f,
                    Animator.transform.position.z + 0.01f), Animator.transform.rotation) as tk2dSpriteAnimator;

            _effectFairy.gameObject.SetActive(!hide);
            _effectFairy.Play("ChargingEffectAttackC");

            _dog = UnityEngine.Object.Instantiate(Animator,
                new Vector3(Animator.transform.position.x,
                    Animator.transform.position.y,
                    Animator.transform.position.z + 0.01f), Animator.transform.rotation) as tk2dSpriteAnimator;

            _dog.Play("Dog Crying");
            // Set once here, unlike the owner's callback, which is replaced on every render.
            _dog.AnimationCompleted = (sprite, clip) =>
            {
                _dogAnimationFinished = true;
            };

            _dog.gameObject.SetActive(!hide);
            ToBeDeleted = hide;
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
            // The owner goes first, so the _dogState and _fairyState values its transitions write
            // take effect on the same update.
            UpdateDeadGuy(player);
            UpdateDog(player);
            UpdateFairy(player, deltaTime);

            return 0;
        }

        private void UpdateDeadGuy(Player player)
        {
            // Dead
            if (NPCState == State.Dead)
            {
                VelocityX = 0.0f;
                // Entry 0 of MainGameScript2.NPCObtained is set on every update spent in the Dead
                // state.
                MainGameScript2.NPCObtained[0] = true;

                // Timeline: after 17 seconds the fairy starts flying toward the owner. After 23
                // seconds the owner starts recovering and the dog turns to look, and the long
                // healing sound runs until Recovering ends.
                if (StateTime > 17.0f)
                {
                    _fairyState = 1;
                }

                if (StateTime > 23.0f)
                {
                    NPCState = State.Recovering;
                    StateTime = 0.0f;
                    _dogState = 2;
                    SoundAssets.SoundAssets.PlaySound("healingLong");
                    _dogAnimationFinished = false;
                }
            }
                // Recovering
            else if (NPCState == State.Recovering)
            {
                VelocityX = 0.0f;

                // Waits for the Owner Recovering clip to complete, then stops the healing sound.
                if (_animationFinished)
                {
                    _animationFinished = false;
                    NPCState = State.Recovered;
                    StateTime = 0.0f;
                    SoundAssets.SoundAssets.StopSounds();
                }
            }
                // Recovered
            else if (NPCState == State.Recovered)
            {
                VelocityX = 0.0f;

                if (StateTime > 2.5f)
                {
                    // After 2.5 seconds in Recovered, the fairy switches to bobbing with a fresh
                    // _fairyStateTime.
                    _fairyStateTime = 0.0f;
                    _fairyState = 2;
                    NPCState = State.StandingUp;
                    StateTime = 0.0f;
                }
            }
                // StandingUp
            else if (NPCState == State.StandingUp)
            {
                VelocityX = 0.0f;

                if (_animationFinished)
                {
                    NPCState = State.Smiling;
                    StateTime = 0.0f;
                    _animationFinished = false;
                }
            }
                // Smiling
            else if (NPCState == State.Smiling)
            {
                VelocityX = 0.0f;

                if (_animationFinished)
                {
                    _dogState = 3;
                    // ListeningToCat has no case in RenderNPCByType, so the owner's animator is
                    // left on its current clip for these 2 seconds.
                    NPCState = State.ListeningToCat;
                    StateTime = 0.0f;
                    _animationFinished = false;
                    _dogAnimationFinished = false;
                }
            }
            else if (NPCState == State.ListeningToCat)
            {
                if (StateTime > 2.0f)
                {
                    // Starts the escape: the owner moves at VelocityX -80, the fairy flies off,
                    // and the dog starts running 0.5 seconds into this state.
                    _dogState = 4;
                    NPCState = State.Running;
                    StateTime = 0.0f;
                    _animationFinished = false;
                    _fairyState = 3;
                }
            }
                // Running
            else if (NPCState == State.Running)
            {
                // Running has no exit.
                VelocityX = -80.0f;
            }
        }

        private void UpdateDog(Player player)
        {
            // While the owner is still dead, the dog cries until the player passes the 140 by 100
            // check and stands more than 30 units to the right of the dog; then it barks. For
            // example, with the dog at x 500 and the player at 540, 530 < 540, so it barks.
            if (_dogState == 0)
            {
                _dog.Play("Dog Crying");

                // This zeroes the owner's VelocityX, not the dog's; the dog only moves through
                // direct transform changes.
                VelocityX = 0.0f;

                if (Collisions.CompareRelativePosition(_dog.transform.position.x, _dog.transform.position.y,
                    player.PositionX, player.PositionY,
                    140.0f, 100.0f, true) && _dog.transform.position.x +
                    30.0f < player.PositionX)
                {
                    _dogState = 1;
                }
            }
            else if (_dogState == 1)
            {
                _dog.Play("Dog Barking");

                // It goes back to crying when the check with false passes or the player is no
                // longer more than 30 units to the right. For example, with the dog at 500 and the
                // player at 520, 530 > 520.
                if (Collisions.CompareRelativePosition(_dog.transform.position.x, _dog.transform.position.y,
                    player.PositionX, player.PositionY,
                    140.0f, 100.0f, false) || _dog.transform.position.x +
                    30.0f > player.PositionX)
                {
                    _dogState = 0;
                }
            }
            else if (_dogState == 2)
            {
                // Play is only called until the dog's clip completes; states 2 and 3 never change
                // _dogState themselves.
                if (!_dogAnimationFinished)
                {
                    _dog.Play("Dog Looking");
                }
            }
            else if (_dogState == 3)
            {
                if (!_dogAnimationFinished)
                {
                    _dog.Play("Dog Ignoring");
                }
            }
            else if (_dogState == 4)
            {
                // Reads the owner's StateTime, which is reset on entering Running. The 1-unit step
                // is per update, not scaled by deltaTime.
                if (StateTime > 0.5f)
                {
                    _dog.Play("Dog Escaping");
                    _dog.transform.position = new Vector3(_dog.transform.position.x - 1.0f,
                        _dog.transform.position.y,
                        _dog.transform.position.z);
                }
            }
        }

        private void UpdateFairy(Player player, float deltaTime)
        {
            _sineTime += deltaTime / 3.0f;
            _fairyStateTime += deltaTime;

            if (_fairyState == 0)
            {

            }
            else if (_fairyState == 1) // follows Owner
            {
                // Steps 1 unit left and 1 down per update until within 10 units of the owner in x;
                // the y gap is not checked. Starting 400 to the right of an owner that stays still
                // before Running, this takes 390 updates.
                if (Math.Abs(_fairy.transform.position.x - PositionX) > 10.0f)
                {
                    _fairy.transform.position = new Vector3(_fairy.transform.position.x - 1.0f,
                        _fairy.transform.position.y - 1.0f,
                        _fairy.transform.position.z);
                }
                else
                {
                    // Once in place the fairy charges, with the effect clone laid over it, while
                    // the owner is Recovering. Otherwise it stands with the effect hidden.
                    if (NPCState == State.Recovering)
                    {
                        _fairy.Play("ChargingB");

                        _effectFairy.transform.position = _fairy.transform.position;
                        _effectFairy.gameObject.SetActive(true);
                        _effectFairy.Play("ChargingEffectAttackC");
                    }
                    else
                    {
                        _fairy.Play("Standing");
                        _effectFairy.gameObject.SetActive(false);
                    }
                }
            }
            else if (_fairyState == 2) // follows dog
            {
                // incY simplifies to 0.05 * sine, so the fairy bobs by at most 0.05 units per
                // update. During the first half second of this state it also drifts 0.1 right per
                // update.
                float sine = (float)Math.Sin(2 * Math.PI * _sineTime);
                _sineTime += deltaTime / 2.0f;
                var incY = (20 * sine - 15 * sine) / 100.0f;

                if (_fairyStateTime < 0.5f)
                {
                    _fairy.transform.position = new Vector3(_fairy.transform.position.x + 0.1f,
                        _fairy.transform.position.y + incY,
                        _fairy.transform.position.z);
                }
                else
                {
                    _fairy.transform.position = new Vector3(_fairy.transform.position.x,
                       _fairy.transform.position.y + incY,
                       _fairy.transform.position.z);
                }
            }
            else if (_fairyState == 3) // Escaping
            {
                // Escape path: +1 in x per update, and +1 in y plus three times the same bob, so y
                // changes by between 0.85 and 1.15 per update.
                float sine = (float) Math.Sin(2*Math.PI*_sineTime);
                _sineTime += deltaTime/2.0f;
                var incY = (20*sine - 15*sine)/100.0f;

                _fairy.transform.position = new Vector3(_fairy.transform.position.x + 1.0f,
                        _fairy.transform.position.y + 1.0f + incY * 3.0f,
                        _fairy.transform.position.z);
            }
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

        /// <summary>
        /// This method renders the npc depending of its current state.
        /// </summary>
        protected override void RenderNPCByType()
        {
            // Replaced on every render; only this callback sets _animationFinished for the owner's
            // clips.
            Animator.AnimationCompleted = (sprite, clip) =>
            {
                _animationFinished = true;
            };

            // States without a case, such as ListeningToCat, leave the animator's current clip
            // unchanged.
            switch (NPCState)
            {
                case State.Dead:
                    Animator.Play("Owner Dead");
                    break;
                case State.Recovering:
                    Animator.Play("Owner Recovering");
                    break;
                case State.Recovered:
                    Animator.Play("Owner Recovered");
                    break;
                case State.StandingUp:
                    Animator.Play("Owner Standing Up");
                    break;
                case State.Smiling:
                    Animator.Play("Owner Smiling");
                    break;
                case State.Running:
                    Animator.Play("Owner Escaping");
                    break;
            }
        } 

        #endregion
    }
}
