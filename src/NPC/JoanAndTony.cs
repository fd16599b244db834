/*
 * Drives a scene of two seated characters, Joan and Tony, and a goban between them. The
 * constructor takes Joan's animator from the scene and clones it four times, for Tony, the board
 * and the two stone bowls. UpdateNPC moves NPCState from idle through GobanFlying, FightingA and
 * PickingUpCrane to Standing. RenderNPCByType picks each sprite's clip from that state.
 * _animationFinished and _tonyAnimationFinished are set only by the completion handlers installed
 * in RenderNPCByType, and UpdateNPC reads and clears them, so a clip's end reaches the logic only
 * after a render pass has installed those handlers.
 */
namespace Assets.Scripts.NPC
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class JoanAndTony : NPC
    {

        private bool _tonyAnimationFinished = false;
        private bool _animationFinished = false;
        private int _state = 0;
        private bool _activate = false;
        /// <summary>
        /// Each clone is an Instantiate copy of Joan's animator. It starts with her clip library
        /// and is pointed at its own clip right after creation.
        /// </summary>
        private tk2dSpriteAnimator _tony;
        private tk2dSpriteAnimator _goban;
        private tk2dSpriteAnimator _gokeJoan;
        private tk2dSpriteAnimator _gokeTony;
        private bool _tonyPlays = false, _joanPlays = false, _turnTony = false;
        /// <summary>
        /// Grows only on frames when the player is in range and is never reset, so two seconds
        /// spread over several approaches also trigger the scene.
        /// </summary>
        private float _playerNearTime = 0;
        /// <summary>
        /// Enemies the attack in FightingA may kill; it is filled from outside through EnemyList.
        /// </summary>
        private List<Enemy> _enemyList = new List<Enemy>();

        public JoanAndTony()
        {
            GameObject gameObject = GameObject.Find("JoanAndTony");
            this.Animator = gameObject.GetComponent<tk2dSpriteAnimator>();
            this.Animator.gameObject.SetActive(true);
            this.Animator.Play("JoanThinking");
            this.NPCState = State.Standing;
            this.PositionX = this.Animator.transform.position.x;
            this.PositionY = this.Animator.transform.position.y;


            // Placed 0.01 nearer on z than Joan so it sorts apart from her. Tony is moved back to
            // this spot every render.
            this._tony = UnityEngine.Object.Instantiate(this.Animator, new Vector3(this.Animator.transform.position.x,
               this.Animator.transform.position.y, this.Animator.transform.position.z - .01f),
               this.Animator.transform.rotation) as tk2dSpriteAnimator;
            this._tony.Play("TonyThinking");
            this._tony.gameObject.SetActive(true);

            this._goban = UnityEngine.Object.Instantiate(this.Animator, new Vector3(this.Animator.transform.position.x,
               this.Animator.transform.position.y, this.Animator.transform.position.z - .01f),
               this.Animator.transform.rotation) as tk2dSpriteAnimator;
            this._goban.Play("GobanNormal");
            this._goban.gameObject.SetActive(true);

            this._gokeJoan = UnityEngine.Object.Instantiate(this.Animator, new Vector3(this.Animator.transform.position.x,
               this.Animator.transform.position.y, this.Animator.transform.position.z - .01f),
               this.Animator.transform.rotation) as tk2dSpriteAnimator;
            this._gokeJoan.Play("GokeJoan");
            this._gokeJoan.gameObject.SetActive(true);

            this._gokeTony = UnityEngine.Object.Instantiate(this.Animator, new Vector3(this.Animator.transform.position.x,
               this.Animator.transform.position.y, this.Animator.transform.position.z - .01f),
               this.Animator.transform.rotation) as tk2dSpriteAnimator;
            this._gokeTony.Play("GokeTony");
            this._gokeTony.gameObject.SetActive(true);



        }

        public override int UpdateNPC(float deltaTime, Player player, List<Shot> shotList)
        {
            // Stays 0 on every call except the one frame of activation, when it becomes 5.
            int returnValue = 0;
            if (!this._activate)
            {
                // The player must be within the 150 by 100 reach of CRPWithMe for the timer to
                // run.
                if (this.CRPWithMe(player, 150, 100, true))
                {
                    this._playerNearTime += deltaTime;
                    // Set on the first near frame, before the two-second wait ends, so a player
                    // who walks away early still has this entry marked.
                    MainGameScript2.NPCObtained[3] = true;
                    if(this._playerNearTime > 2)
                    {
                        this._activate = true;
                        this.NPCState = State.GobanFlying;
                        this.StateTime = 0;
                        this._animationFinished = false;
                        returnValue = 5;
                    } 
                }
            }
            else if (this.NPCState == State.GobanFlying)
            {
                // The board rises 60 units a second for 0.3 s and then falls 60 units a second until
                // 0.7 s, drifting right at 30. A frame with StateTime exactly 0.3 skips both branches
                // and ends the flight early.
                if (this.StateTime < 0.3f)
                {
                    this._goban.transform.position = new Vector3(this._goban.transform.position.x + 30f * deltaTime,
                    this._goban.transform.position.y + 60f * deltaTime,
                    this._goban.transform.position.z);
                }
                else if (this.StateTime > .3f && this.StateTime < 0.7f)
                {
                    this._goban.transform.position = new Vector3(this._goban.transform.position.x + 30f * deltaTime,
                    this._goban.transform.position.y - 60f * deltaTime,
                    this._goban.transform.position.z);
                }
                else
                {
                    this.NPCState = State.FightingA;
                    this.StateTime = 0;
                    this._animationFinished = false;
                }
            }

            else if (this.NPCState == State.FightingA)
            {
                // The board is pinned 0.1 above Joan every frame of the fight, which ends the
                // drift it had while flying.
                this._goban.transform.position = new Vector3(this.Animator.transform.position.x,
                  this.Animator.transform.position.y + .1f, this.Animator.transform.position.z);
                // After a 0.3 s lead-in, each frame kills any listed enemy within 60 by 60 that is
                // not already dying. This repeats every frame until the 1.5 s mark, so enemies
                // that arrive late are caught too.
                if(this.StateTime > 0.3f)
                {
                    for(int i = 0; i < this._enemyList.Count; i++)
                    {
                        Enemy enemy = this._enemyList[i];
                        if (this.CRPWithMe(enemy, 60, 60, true) && !enemy.Dying)
                        {
                            enemy.Die(false, true);
                            
                        }
                    }
                }
                if (this.StateTime > 1.5f)
                {
                    this.NPCState = State.PickingUpCrane;
                    this.StateTime = 0;
                    this._animationFinished = false;
                }
            }
            else if (this.NPCState == State.PickingUpCrane)
            {
                // Waits for Joan's JoanSettingGoban clip to end (RenderNPCByType plays it in this
                // state) and for the player to be within 240 by 200. Clearing both finish flags
                // here keeps an old completion from ending the first play in Standing.
                if (this._animationFinished && this.CRPWithMe(player, 240, 200, false))
                {
                    this.NPCState = State.Standing;
                    this.StateTime = 0;
                    this._animationFinished = false;
                    this._tonyAnimationFinished = false;
                }
            }
            else if(this.NPCState == State.Standing)
            {
                // Joan and Tony take turns playing. StateTime is reset when a turn starts, not
                // when it ends, so the ten seconds include the clip itself. For example, if Joan's
                // clip lasts 3 s, Tony starts 7 s after she stops.
                if(!this._tonyPlays && !this._joanPlays)
                {
                    if(this.StateTime > 10 && !this._turnTony)
                    {
                        this._joanPlays = true;
                        this.StateTime = 0;
                        this._turnTony = true;
                    }
                    else if (this.StateTime > 10 && this._turnTony)
                    {
                        this._tonyPlays = true;
                        this.StateTime = 0;
                        this._turnTony = false;
                    }
                }
                else if(this._joanPlays && this._animationFinished)
                {
                    this._joanPlays = false;
                    this._animationFinished = false;
                }
                else if (this._tonyPlays && this._tonyAnimationFinished)
                {
                    this._tonyPlays = false;
                    this._tonyAnimationFinished = false;
                }
            }
            return returnValue;
        }

        protected override void ApplyGravityByType(float deltaTime)
        {
        }

        protected override bool[] DetectCollisionByType(float deltaTime)
        {
            return new bool[4];
        }

        protected override void RenderNPCByType()
        {
            // Both handlers are assigned again on every render, each replacing the one before, so
            // each animator keeps only a single handler.
            this.Animator.AnimationCompleted = delegate(tk2dSpriteAnimator x, tk2dSpriteAnimationClip y)
            {
                this._animationFinished = true;
            };
            this._tony.AnimationCompleted = delegate (tk2dSpriteAnimator x, tk2dSpriteAnimationClip y)
            {
                this._tonyAnimationFinished = true;
            };


            this._tony.gameObject.SetActive(true);
            


            this._tony.transform.position = new Vector3(this.Animator.transform.position.x,
                this.Animator.transform.position.y, this.Animator.transform.position.z - .01f);
            // Copies Joan's horizontal flip so Tony always faces the same way she does.
            this._tony.Sprite.FlipX = this.Animator.Sprite.FlipX;
            // The board and bowls are switched on every frame. PickingUpCrane below switches the
            // bowls, and at first the board, off again in the same pass.
            this._gokeJoan.gameObject.SetActive(true);
            this._gokeTony.gameObject.SetActive(true);
            this._goban.gameObject.SetActive(true);
            switch (this.NPCState)
            {
                case State.SummoningStart:
                    this.Animator.Play("JoanSurprised");
                    this._tony.Play("TonySurprised");
                    break;
                case State.GobanFlying:
                    this.Animator.Play("JoanSurprised");
                    this._tony.Play("TonySurprised");
                    this._goban.Play("GobanFlipping");
                    break;
                case State.FightingA:
                    this.Animator.Play("JoanAttacking");
                    this._tony.Play("TonySurprised");
                    this._goban.Play("GobanFlipped");
                    break;
                case State.PickingUpCrane:
                    // Before Joan's setting clip ends, the board and both bowls are hidden. After
                    // it ends, only the empty board is shown while both gather stones.
                    if (!this._animationFinished)
                    {
                        this._goban.gameObject.SetActive(false);
                        this._gokeJoan.gameObject.SetActive(false);
                        this._gokeTony.gameObject.SetActive(false);
                        this.Animator.Play("JoanSettingGoban");
                        this._tony.Play("TonyPickingUpStones");
                    }
                    else
                    {
                        this._goban.gameObject.SetActive(true);
                        this._goban.Play("GobanNormalEmpty");
                        this._gokeJoan.gameObject.SetActive(false);
                        this._gokeTony.gameObject.SetActive(false);
                        this.Animator.Play("JoanPickingUpStones");
                        this._tony.Play("TonyPickingUpStones");
                    }
                    break;
                case State.Standing:
                    this._goban.Play("GobanNormal");
                    if (!this._tonyPlays)
                    {
                        this._tony.Play("TonyThinking");
                    } 
                    else
                    {
                        this._tony.Play("TonyPlaying");
                    }
                    if (!this._joanPlays)
                    {
                        this.Animator.Play("JoanThinking");
                    }
                    else
                    {
                        this.Animator.Play("JoanPlaying");
                    }
                    break;
            }
        }

        /// <summary>
        /// Setting this replaces the list object the fight reads; it does not copy it.
        /// </summary>
        public List<Enemy> EnemyList { get => _enemyList; set => _enemyList = value; }
    }
}
