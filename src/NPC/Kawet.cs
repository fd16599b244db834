/*
 * Runs a character who hides in a chest until the player touches it, follows the player for a few
 * seconds, and then settles into pacing and sneezing. _state holds the phase: 0 is the chest, 1 is
 * following, 2 is standing up and 3 is pacing and sneezing. NPCState holds the pose within that
 * phase. UpdateNPC advances both, sets VelocityX and plays sounds, and RenderNPCByType maps
 * NPCState to a clip. _animationFinished is set only by the completion handler that
 * RenderNPCByType installs, so the Surprise and Sneezing steps depend on render passes running.
 */
namespace Assets.Scripts.NPC
{
    using System;
    using System.Collections.Generic;
    using Assets.Scripts.SoundAssets;
    using UnityEngine;

    public class Kawet : NPC
    {
        private const float WALKING_SPEED = 30;
        private const float RUNNING_SPEED = 130;
        /// <summary>
        /// Horizontal reach for the touch check; TOUCH_DISTANCE_Y is the vertical one.
        /// </summary>
        private const float TOUCH_DISTANCE_X = 5;
        private const float TOUCH_DISTANCE_Y = 20;
        private const float WALK_DISTANCE = 30;
        private const float RUN_DISTANCE = 100;

        /// <summary>
        /// Phase counter read only in UpdateNPC. It runs 0, 1, 2, 3, and from phase 3 the random
        /// sneeze sends it back to 2.
        /// </summary>
        private int _state = 0;
        private bool _animationFinished = false;
        private bool _walkingRight;
        /// <summary>
        /// Left end of the pacing range in phase 3. The right end is 270 units further on.
        /// </summary>
        private float _originalX; 

        private bool _soundedAlready = false;
        private System.Random random = new System.Random();

        /// <summary>
        /// Opened-chest sprite, kept hidden until the player first touches the chest.
        /// </summary>
        tk2dSpriteAnimator _chest;

        public Kawet()
        {
            GameObject gameObject = GameObject.Find("Kawet");
            this.Animator = gameObject.GetComponent<tk2dSpriteAnimator>();
            this.Animator.gameObject.SetActive(true);
            this.Animator.Play("Chest");
            this.NPCState = NPC.State.Chest;
            this.PositionX = this.Animator.transform.position.x;
            this.PositionY = this.Animator.transform.position.y;
            this._originalX = this.PositionX;


            // Cloned 0.01 further on z than the character and left in place when the character
            // moves away.
            this._chest = UnityEngine.Object.Instantiate(this.Animator, new Vector3(this.Animator.transform.position.x,
               this.Animator.transform.position.y, this.Animator.transform.position.z + .01f), 
               this.Animator.transform.rotation) as tk2dSpriteAnimator;
            this._chest.Play("Chest Opened");
            this._chest.gameObject.SetActive(false);
        }

        public override int UpdateNPC(float deltaTime, Player player, List<Shot> shotList)
        {
            if (this._state == 0)
            {
                if(this.NPCState == State.Chest)
                {
                    // Touching needs the player within 5 horizontally and 20 vertically.
                    if(this.CRPWithMe(player, Kawet.TOUCH_DISTANCE_X, Kawet.TOUCH_DISTANCE_Y, true))
                    {
                        this.NPCState = State.Surprise;
                        this.StateTime = 0;
                        this._animationFinished = false;
                        SoundAssets.PlaySound("bastonazo");
                        this._chest.gameObject.SetActive(true);
                        MainGameScript2.NPCObtained[4] = true;
                    }
                }
                else if (this.NPCState == State.Surprise &&
                        this._animationFinished)
                {
                    this.NPCState = State.Standing;
                    this.StateTime = 0;
                    this._animationFinished = false;
                    this._state = 1;
                }
            }
            else if (this._state == 1)
            {
                // Always turns to face the player, even when standing still.
                if(player.PositionX < this.PositionX)
                {
                    this.FacesRight = false;
                }
                else
                {
                    this.FacesRight = true;
                }

                // Distance bands set the gait. Under 5 he stops, under 30 he walks, and over 100
                // he runs. Between 30 and 100 nothing here changes, so he keeps the last gait. For
                // example, a gap of 50 reached while running keeps him running at 130.
                if(Math.Abs(player.PositionX - this.PositionX) < 5)
                {
                    this.VelocityX = 0;
                    this.NPCState = State.Standing;
                }
                else if(Math.Abs(player.PositionX - this.PositionX) < Kawet.WALK_DISTANCE)
                {
                    this.NPCState = State.Walking;
                    if (this.FacesRight)
                    {
                        this.VelocityX = Kawet.WALKING_SPEED;
                    } else
                    {
                        this.VelocityX = -Kawet.WALKING_SPEED;
                    }
                }else if (Math.Abs(player.PositionX - this.PositionX) > Kawet.RUN_DISTANCE)
                {
                    this.NPCState = State.Running;
                    if (this.FacesRight)
                    {
                        this.VelocityX = Kawet.RUNNING_SPEED;
                    }
                    else
                    {
                        this.VelocityX = -Kawet.RUNNING_SPEED;
                    }
                }

                // Band changes never reset StateTime, so following lasts about 4 s from when phase
                // 1 began.
                if(this.StateTime > 4)
                {
                    this._state = 2;
                    this.NPCState = State.StandingUp;
                    this._animationFinished = false;
                    this.StateTime = 0;
                }
            } else if(this._state == 2)
            {
                if(this.NPCState == State.StandingUp)
                {
                    this.VelocityX = 0;
                    // A half-second pause while standing up, then the sneeze starts and the phase
                    // moves to 3.
                    if(this.StateTime > 0.5)
                    {
                        this.NPCState = State.Sneezing;
                        this.StateTime = 0;
                        this._animationFinished = false;
                        this._state = 3;
                    }
                }
            }else if(this._state == 3)
            {
                if(this.NPCState == State.Sneezing)
                {
                    this.VelocityX = 0;
                    // The sound waits 0.05 s into the sneeze and plays once per sneeze. The flag
                    // is cleared when the clip ends or a new sneeze breaks in.
                    if(this.StateTime > 0.05f && !this._soundedAlready)
                    {
                        SoundAssets.PlaySound("atchisKawet");
                        this._soundedAlready = true;
                    }
                    if (this._animationFinished)
                    {
                        this.NPCState = State.Standing;
                        this.StateTime = 0;
                        this._animationFinished = false;
                        this._soundedAlready = false;
                    }
                }else if(this.NPCState == State.Standing)
                {
                    this.VelocityX = 0;
                    if (this.StateTime > 3)
                    {
                        this.NPCState = State.Walking;
                        this.StateTime = 0;
                    }
                }
                else if (this.NPCState == State.Walking)
                {
                    // The pacing turns around at the range limits. With _originalX at 100, walking
                    // left past 100 or right past 370 flips the direction.
                    if(this.PositionX < this._originalX && !this._walkingRight || 
                        this.PositionX > this._originalX + 270 && this._walkingRight)
                    {
                        this._walkingRight = !this._walkingRight;
                    }
                    if (this._walkingRight)
                    {
                        this.VelocityX = WALKING_SPEED;
                        this.FacesRight = true;
                    }
                    else
                    {
                        this.VelocityX = -WALKING_SPEED;
                        this.FacesRight = false;
                    }

                    // Each walk lasts 2 s, which is 60 units at 30 a second. The direction then
                    // flips before the 3 s stand, so walks alternate left and right even away from
                    // the limits.
                    if (this.StateTime > 2)
                    {
                        this._walkingRight = !this._walkingRight;
                        this.StateTime = 0;
                        this._animationFinished = false;
                        this.NPCState = State.Standing;
                    }
                }
                // Each phase-3 call has a 0.1% chance (10 in 10000) of starting a new sneeze, even
                // in the middle of one. At 60 calls a second that is about one sneeze every 17 s
                // on average, so the rate depends on the frame rate.
                if(random.NextDouble() * 10000 < 10)
                {
                    this._state = 2;
                    this.NPCState = State.StandingUp;
                    this._animationFinished = false;
                    this._soundedAlready = false;
                    this.StateTime = 0;
                }
            }
            return 0;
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
            // The handler is reassigned each render. It marks the end of whichever clip is
            // playing, which the Surprise and Sneezing steps wait for.
            this.Animator.AnimationCompleted = delegate (tk2dSpriteAnimator x, tk2dSpriteAnimationClip y)
            {
                this._animationFinished = true;
            };
            switch (this.NPCState)
            {
                case State.Chest:
                    this.Animator.Play("Chest");
                    break;
                case State.Surprise:
                    this.Animator.Play("Chest Surprise");
                    break;
                case State.Standing:
                    this.Animator.Play("StandingA");
                    break;
                case State.StandingUp:
                    this.Animator.Play("StandingB");
                    break;
                case State.Running:
                    this.Animator.Play("Running");
                    break;
                case State.Walking:
                    this.Animator.Play("Walking");
                    break;
                case State.Sneezing:
                    this.Animator.Play("Sneezing");
                    break;
            }
            
            
        }
    }
}
