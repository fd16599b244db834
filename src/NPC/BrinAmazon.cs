/*
 * Runs a chained amazon NPC that is freed by a player shot. She then charges left across the
 * level, killing enemies from EnemyList and clearing tiles on the way. She waits for the player,
 * gives a goodbye kiss and charges off to the right. UpdateNPC moves NPCState forward using
 * StateTime, VelocityX and _animationFinished. RenderNPCByType plays each state's clip and
 * installs the completion callback that sets _animationFinished. A cloned animator shows the
 * chains and switches to their broken clip once the Unchained clip ends. UpdateNPC always returns
 * 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.NPC
{
    /*
     * BrinAmazon
     * Chained chains
     * Charging Loop
     * Charging Start
     * Goodbye kiss
     * Standing
     * Standing up
     * Trapped
     * Unchained
     * Unchained chains
     * Waiting
     */

    public class BrinAmazon : NPC
    {
        /// <summary>
        /// Cloned from Brin's animator at 0.01 higher z and left active for the NPC's whole life,
        /// first intact and later broken.
        /// </summary>
        private tk2dSpriteAnimator _chains; // Brin's chains gameObject
        private bool _animationFinished;
        private int _state; // 0 = Charging left, 1 = charging right.
        private bool _activate;
        /// <summary>
        /// Enemies the charge can kill. The list starts empty and can be replaced through
        /// EnemyList; it has to be non-null by the time ChargingLoop runs.
        /// </summary>
        private List<Enemy> _enemyList = new List<Enemy>();
        private bool _effectFinished;
        /// <summary>
        /// Start x, the reference for where the charges end: 2200 units to the left for the first
        /// charge and 100 units to the right for the second.
        /// </summary>
        private float _initialPositionX;
        /// <summary>
        /// x at the last tile clearing; the next clearing happens once Brin is more than 16 units
        /// to the left of it.
        /// </summary>
        private float _lastPositionXCheck;

        /* ************************************************* */
        /*                     METHODS                       */
        /* ************************************************* */

        #region Methods
        
        public BrinAmazon()
        {
            GameObject brinGameObject = GameObject.Find("BrinAmazon");

            Animator = brinGameObject.GetComponent<tk2dSpriteAnimator>();
            Animator.gameObject.SetActive(true);
            Animator.Play("Trapped");

            _chains = UnityEngine.Object.Instantiate(Animator, 
                new Vector3(Animator.transform.position.x,
                    Animator.transform.position.y,
                    Animator.transform.position.z + 0.01f), Animator.transform.rotation) as tk2dSpriteAnimator;
            _chains.Play("Chained Chains");
            _chains.gameObject.SetActive(true);

            NPCState = State.Trapped;
            PositionX = Animator.transform.position.x;
            PositionY = Animator.transform.position.y;
            _initialPositionX = PositionX;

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
                // Activation only sets _activate and resets the timer; the state stays Trapped.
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
                    // Only the four listed shot types free her. Every overlapping shot of those
                    // types in this update is marked Collided, and each hit sets entry 11 of
                    // MainGameScript2.NPCObtained.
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
                                MainGameScript2.NPCObtained[11] = true;
                            }
                        }
                    }
                }
                // Unchained
                else if (NPCState == State.Unchained)
                {
                    if (_animationFinished)
                    {
                        // The chains switch to their broken clip only after Brin's own Unchained
                        // clip has completed.
                        _chains.Play("Unchained Chains");
                        NPCState = State.StandingUp;
                        StateTime = 0.0f;
                        _animationFinished = false;
                    }
                }
                // StandingUp
                else if (NPCState == State.StandingUp)
                {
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
                    if (StateTime > 2.0f)
                    {
                        NPCState = State.ChargingStart;
                        StateTime = 0.0f;
                        _animationFinished = false;
                    }
                }
                // ChargingStart
                else if (NPCState == State.ChargingStart)
                {
                    if (_animationFinished)
                    {
                        NPCState = State.ChargingLoop;
                        StateTime = 0.0f;
                        _animationFinished = false;
                        // Starts the tile-clearing reference at the charge's starting x, and the
                        // dash sound plays once per charge.
                        _lastPositionXCheck = PositionX;
                        SoundAssets.SoundAssets.PlaySound("dash");
                    }
                }
                // ChargingLoop
                else if (NPCState == State.ChargingLoop)
                {
                    // The first charge moves only while the CRPWithMe check with 260 by 400
                    // passes; otherwise VelocityX is zeroed and she waits in place. The second
                    // charge, with _state 1, ignores the player.
                    if (CRPWithMe(player, 260.0f, 400.0f, true) || _state == 1)
                    {
                        if (_state == 0)
                        {
                            VelocityX = -300.0f;
                        }
                        else if (_state == 1)
                        {
                            VelocityX = 300.0f;
                        }

                        // Check collisions with enemies
                        foreach (Enemy e in _enemyList)
                        {
                            // Each enemy that passes the 30 by 50 CRPWithMe check and is not
                            // already dying is killed with Die(false, true); the Dying test keeps
                            // an enemy from being killed twice.
                            if (CRPWithMe(e, 30.0f, 50.0f, true))
                            {
                                if (e.Dying == false)
                                {
                                    e.Die(false, true);
                                }
                            }
                        }

                        // Destroy tiles
                        if (_lastPositionXCheck > PositionX + 16.0f)
                        {
                            // Calls SetTileRange for a 2 by 2 block of Platfs with -1 at her x and
                            // 8 below her y, each time she is more than 16 units left of the last
                            // check. For example, with the check at 1000 and x at 983, 1000 > 999,
                            // so tiles are cleared and 983 becomes the new check. Rightward motion
                            // never meets this test.
                            MainGameScript2.SetTileRange(PositionX, PositionY - 8.0f, 2, 2, "Platfs", -1);
                            _lastPositionXCheck = PositionX;
                        }
                        
                        // Past 2200 units left of the start, the first charge stops and switches
                        // to Waiting. Any live enemy within a wider 200 by 200 CRPWithMe check is
                        // killed.
                        if (PositionX < _initialPositionX - 2200.0f && _state == 0)
                        {
                            VelocityX = 0.0f;
                            NPCState = State.Waiting;
                            StateTime = 0.0f;
                            _animationFinished = false;

                            foreach (Enemy e in _enemyList)
                            {
                                if (CRPWithMe(e, 200.0f, 200.0f, true))
                                {
                                    if (e.Dying == false)
                                    {
                                        e.Die(false, true);
                                    }
                                }
                            }
                        }
                        else if (PositionX > _initialPositionX + 100.0f && _state == 1)
                        {
                            // On the second charge, past 100 units right of the start, she is
                            // pushed to z 10 and stopped. VelocityX is set to 300 at the top of
                            // each update and zeroed here again, and no state change follows.
                            Animator.transform.position = new Vector3(Animator.transform.position.x,
                                Animator.transform.position.y, 10.0f);
                            VelocityX = 0.0f; 
                        }
                    }
                    else
                    {
                        VelocityX = 0.0f;
                    }
                }
                // Waiting
                else if (NPCState == State.Waiting)
                {
                    // Faces right while waiting; the kiss starts when the player passes the close
                    // 64 by 50 check.
                    FacesRight = true;

                    if (CRPWithMe(player, 64.0f, 50.0f, true))
                    {
                        NPCState = State.GoodByeKiss;
                        StateTime = 0.0f;
                        _animationFinished = false;
                    }
                }
                // GoodByeKiss
                else if (NPCState == State.GoodByeKiss)
                {
                    FacesRight = true;

                    if (_animationFinished)
                    {
                        NPCState = State.ChargingStart;
                        StateTime = 0.0f;
                        _animationFinished = false;
                        // _state changes only here, and this state is reachable only after the
                        // first charge, so it goes from 0 to 1 once and the next ChargingLoop runs
                        // rightward.
                        _state++;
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
            // Replaced on every render; this is the only place _animationFinished becomes true.
            Animator.AnimationCompleted = (sprite, clip) =>
            {
                _animationFinished = true;
            };

            switch (NPCState)
            {
                case State.Trapped:
                    Animator.Play("Trapped");
                    break;
                case State.Unchained:
                    Animator.Play("Unchained");
                    break;
                case State.StandingUp:
                    Animator.Play("Standing up");
                    break;
                case State.Standing:
                    Animator.Play("Standing");
                    break;
                case State.ChargingStart:
                    Animator.Play("Charging Start");
                    break;
                case State.ChargingLoop:
                    Animator.Play("Charging Loop");
                    break;
                case State.Waiting:
                    Animator.Play("Waiting");
                    break;
                case State.GoodByeKiss:
                    Animator.Play("Goodbye Kiss");
                    break;
            }
        }

        #endregion

        #region Properties
        
        /// <summary>
        /// Gives outside code the enemy list checked during charging; the setter swaps the whole
        /// list rather than merging.
        /// </summary>
        public List<Enemy> EnemyList
        {
            get { return _enemyList; }
            set { _enemyList = value; }
        }

        #endregion
    }
}
