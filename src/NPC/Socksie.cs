/*
 * Drives a cat NPC that shies away from the player until touched and then trails the player for
 * good. UpdateNPC picks one of two per-frame routines by _followingYou. Each routine only sets
 * NPCState, FacesRight and VelocityX from the player's position and facing. RenderNPCByType then
 * maps NPCState to an animation clip. The shared NPCState decides which branch runs on the next
 * frame. Horizontal movement is bounded by the LEFT_END and RIGHT_END x coordinates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.NPC
{
    public class Socksie : NPC
    {
        /// <summary>
        /// RIGHT_END and LEFT_END are the world-x turning points for the running cat. The other
        /// distances are horizontal gaps to the player, and the speeds are in units per second
        /// given to VelocityX.
        /// </summary>
        private const float RIGHT_END = 1445.0f;
        private const float LEFT_END = 374.0f;
        private const float STOP_RUNNING = 250.0f;
        private const float START_RUNNING_IF_SLEEPING = 50.0f;
        private const float START_RUNNING_IF_STANDING = 75.0f;
        private const float TOUCH_DISTANCE_X = 5.0f;
        private const float TOUCH_DISTANCE_Y = 20.0f;
        private const float WALK_DISTANCE = 30.0f;
        private const float RUN_DISTANCE = 100.0f;
        private const float WALKING_SPEED = 30.0f;
        private const float RUNNING_SPEED = 130.0f;

        /// <summary>
        /// Set once the player touches the walking cat. No shown code clears it, so the cat keeps
        /// following from then on.
        /// </summary>
        private bool _followingYou;
        /// <summary>
        /// Direction of the run between the two ends. It is kept across frames so a run continues
        /// the same way until an end is passed.
        /// </summary>
        private bool _goingRight = true;

        private System.Random random = new System.Random();

        public Socksie()
        {
            // GameObject.Find only returns active objects, so the scene must hold an active object
            // named "SocksieCat" or GetComponent is called on null.
            var originalGameObject = GameObject.Find("SocksieCat");
            Animator = originalGameObject.GetComponent<tk2dSpriteAnimator>();
            Animator.gameObject.SetActive(true);
            Animator.Play("Sleeping");
            NPCState = State.Sleeping;

            // The logical position is seeded from the scene transform so the state machine starts
            // where the sprite was placed.
            PositionX = Animator.transform.position.x;
            PositionY = Animator.transform.position.y;
        }

        public override int UpdateNPC(float deltaTime, Player player, List<Shot> shotList)
        {
            if (!_followingYou)
            {
                EscapesFromYou(player);
            }
            else
            {
                FollowsYou(player);
            }
            // Always returns 0.
            return 0;
        }

        private void EscapesFromYou(Player player)
        {
            // Sleeping cat holds still and only wakes straight into a run. With the cat at x 430
            // and the player at 400, the gap is 30 < 50, so it runs.
            if (NPCState == State.Sleeping)
            {
                VelocityX = 0.0f;
                VelocityY = 0.0f;
                if (Math.Abs(PositionX - player.PositionX) < START_RUNNING_IF_SLEEPING)
                {
                    NPCState = State.Running;
                }
            }
            else if (NPCState == State.Standing)
            {
                VelocityX = 0.0f;
                // The cat turns toward the player and starts walking only while the player faces
                // away from it. This is the left side with the player facing left, or the right
                // side with the player facing right.
                if (player.PositionX < PositionX)
                {
                    FacesRight = false;
                    if (!player.FacesRight)
                    {
                        NPCState = State.Walking;
                    }
                }
                else
                {
                    FacesRight = true;
                    if (player.FacesRight)
                    {
                        NPCState = State.Walking;
                    }
                }
                // Checked after the facing test, so a close player overrides a walk chosen just
                // above. A gap of 60 < 75 gives Running even if Walking was set.
                if (Math.Abs(PositionX - player.PositionX) < START_RUNNING_IF_STANDING)
                {
                    NPCState = State.Running;
                }
            }
            else if (NPCState == State.Walking)
            {
                // Touching needs both a horizontal gap under 5 and a vertical gap under 20. The
                // rest of this branch still runs this frame after the flag is set.
                if (Math.Abs(player.PositionX - PositionX) < TOUCH_DISTANCE_X &&
                    Math.Abs(player.PositionY - PositionY) < TOUCH_DISTANCE_Y)
                {
                    _followingYou = true;
                }

                // While walking, the cat moves toward the player at WALKING_SPEED. As soon as the
                // player turns to face it, the cat freezes to Standing, or bolts if it is within
                // 75.
                if (player.PositionX < PositionX)
                {
                    FacesRight = false;
                    VelocityX = -WALKING_SPEED;
                    if (player.FacesRight)
                    {
                        if (Math.Abs(PositionX - player.PositionX) < START_RUNNING_IF_STANDING)
                        {
                            NPCState = State.Running;
                        }
                        else
                        {
                            NPCState = State.Standing;
                        }
                    }
                }
                else
                {
                    FacesRight = true;
                    VelocityX = WALKING_SPEED;
                    if (!player.FacesRight)
                    {
                        if (Math.Abs(PositionX - player.PositionX) < START_RUNNING_IF_STANDING)
                        {
                            NPCState = State.Running;
                        }
                        else
                        {
                            NPCState = State.Standing;
                        }
                    }
                }
                // Walking past the right end forces a run, whose end check then turns the cat back
                // left.
                if (PositionX > RIGHT_END)
                {
                    NPCState = State.Running;
                }
            }
            else if (NPCState == State.Running)
            {
                // Reaching the running state at least once sets this entry in the shared
                // NPCObtained array.
                MainGameScript2.NPCObtained[2] = true;
                if (_goingRight)
                {
                    VelocityX = RUNNING_SPEED;
                }
                else
                {
                    VelocityX = -RUNNING_SPEED;
                }

                FacesRight = _goingRight;

                // Passing an end flips _goingRight, so the velocity is reversed on the next frame
                // and the cat bounces between LEFT_END and RIGHT_END.
                if (PositionX > RIGHT_END)
                {
                    _goingRight = false;
                }
                else if (PositionX < LEFT_END)
                {
                    _goingRight = true;
                }

                // Once more than 250 from the player, the run ends. A MyRandomMovement(2.0f)
                // result of 0 gives Standing and any other result gives Sleeping.
                if (Math.Abs(PositionX - player.PositionX) > STOP_RUNNING)
                {
                    if (this.MyRandomMovement(2.0f) == 0)
                    {
                        NPCState = State.Standing;
                    }
                    else
                    {
                        NPCState = State.Sleeping;
                    }
                }
            }
        }

        /// <summary>
        /// Steers the cat toward the player by horizontal gap. Under 5 it stands, under 30 it
        /// walks, and over 100 it runs. For a gap from 30 to 100 no branch matches, so the previous
        /// state and velocity carry over.
        /// </summary>
        private void FollowsYou(Player player)
        {
            if (player.PositionX < PositionX)
            {
                FacesRight = false;
            }
            else
            {
                FacesRight = true;
            }

            if (Math.Abs(player.PositionX - PositionX) < TOUCH_DISTANCE_X)
            {
                VelocityX = 0.0f;
                NPCState = State.Standing;
            }
            else if (Math.Abs(player.PositionX - PositionX) < WALK_DISTANCE)
            {
                NPCState = State.Walking;
                if (FacesRight)
                {
                    VelocityX = WALKING_SPEED;
                }
                else
                {
                    VelocityX = -WALKING_SPEED;
                }
            }
            else if (Math.Abs(player.PositionX - PositionX) > RUN_DISTANCE)
            {
                NPCState = State.Running;
                if (FacesRight)
                {
                    VelocityX = RUNNING_SPEED;
                }
                else
                {
                    VelocityX = -RUNNING_SPEED;
                }
            }

            // Past the right end, the cat stops if the player is further right. Otherwise it walks
            // left, which overrides any run chosen above.
            if (PositionX > RIGHT_END)
            {
                if (player.PositionX > PositionX)
                {
                    VelocityX = 0.0f;
                    NPCState = State.Standing;
                }
                else
                {
                    VelocityX = -WALKING_SPEED;
                    NPCState = State.Walking;
                }
            }
        }

        /// <summary>
        /// Empty override, so no type-specific gravity step is applied to this NPC.
        /// </summary>
        protected override void ApplyGravityByType(float deltaTime)
        {
            return;
        }

        protected override bool[] DetectCollisionByType(float deltaTime)
        {
            // A new bool array is all false, so this type reports no collisions in any of its four
            // slots.
            return new bool[4];
        }

        /// <summary>
        /// Restarts the clip for the current state each render. States without a case leave the
        /// current clip unchanged.
        /// </summary>
        protected override void RenderNPCByType()
        {
            switch (NPCState)
            {
                case State.Walking:
                    Animator.Play("Walking");
                    break;
                case State.Running:
                    Animator.Play("Running");
                    break;
                case State.Sleeping:
                    Animator.Play("Sleeping");
                    break;
                case State.Standing:
                    Animator.Play("StandingA");
                    break;
            }
        }
    }
}
