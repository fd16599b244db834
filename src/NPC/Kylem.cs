/*
 * Plays a scripted sequence with Kylem across three scene animators. It starts with a background
 * swing that follows the camera, moves to a run from a spider clone, and ends with a swing on the
 * banana animator that reports a drop. UpdateNPC dispatches on NPCState, and each hand-off
 * reassigns this.Animator, so later position and clip calls act on the new animator. Animators are
 * moved one unit along z as they take over or step aside. RenderNPCByType picks the clips and,
 * while Kylem is running, restarts the spider's attack every two seconds.
 */
namespace Assets.Scripts.NPC
{
    using System;
    using System.Collections.Generic;
    using Assets.Scripts.SoundAssets;
    using UnityEngine;

    public class Kylem : NPC
    {
        private const float _parallaxXFactor = 0.2f;
        private const float _parallaxYFactor = 0.2f;

        /// <summary>
        /// Animators found by name in the scene. The background one is the first Animator, and the
        /// running and banana ones take over later.
        /// </summary>
        private tk2dSpriteAnimator _runningAnimator;
        private tk2dSpriteAnimator _bananaAnimator;
        private tk2dSpriteAnimator _spider;
        private tk2dSpriteAnimator _cat;
        private tk2dSpriteAnimator _catTail;
        /// <summary>
        /// Base position for the camera-following swing. MoveWithTheFlow moves its X right after
        /// each swing clip.
        /// </summary>
        private float _saveInitialPosX;
        private float _saveInitialPosY;
        private bool _swingingFarOver = false;
        private bool _alreadyRunning = false;
        private bool _activateSwingingNear = false;
        private bool _bananaDropped = false;
        private System.Random random = new System.Random();

        /// <summary>
        /// Lets RenderNPCByType start SwingingFar only once per cycle. MoveWithTheFlow sets it
        /// again when the clip completes.
        /// </summary>
        private bool _playAgain = true;

        public Kylem()
        {
            GameObject backgroundObject = GameObject.Find("KylemBackGround");
            this.Animator = backgroundObject.GetComponent<tk2dSpriteAnimator>();

            GameObject runningObject = GameObject.Find("KylemRunning");
            this._runningAnimator = runningObject.GetComponent<tk2dSpriteAnimator>();

            GameObject bananaObject = GameObject.Find("KylemBanana");
            this._bananaAnimator = bananaObject.GetComponent<tk2dSpriteAnimator>();

            GameObject spiderObject = GameObject.Find("Spider");
            this._spider = spiderObject.GetComponent<tk2dSpriteAnimator>();

            // The field is replaced by a clone of the found spider, placed 30 left of, 14 below
            // and 1 further on z than the running animator. Only the clone is moved, parented and
            // checked for hits afterwards.
            this._spider = UnityEngine.Object.Instantiate(this._spider, new Vector3(this._runningAnimator.transform.position.x - 30,
                this._runningAnimator.transform.position.y - 14, this._runningAnimator.transform.position.z + 1),
                this._runningAnimator.transform.rotation) as tk2dSpriteAnimator;
            this._spider.Play("Attack");

            this.Animator.gameObject.SetActive(true);
            this.Animator.Play("SwingingFar");
            this.NPCState = State.SwingingFar;
            // Banana pushed 1 along z now; SwingingNear pulls it back by 1 when it activates.
            this._bananaAnimator.transform.position = new Vector3(this._bananaAnimator.transform.position.x,
                this._bananaAnimator.transform.position.y, this._bananaAnimator.transform.position.z + 1);
            this.PositionX = this.Animator.transform.position.x;
            this.PositionY = this.Animator.transform.position.y;
            this._saveInitialPosX = this.PositionX;
            this._saveInitialPosY = this.PositionY;
        }

        private void SwingingFar(Player player)
        {
            if (!this._swingingFarOver)
            {
                // The hand-off happens once the player's gravity is not normal. The background
                // sprite is hidden and stopped, and this.Animator becomes the running animator,
                // whose own position is then adopted.
                if (!player.NormalGravity)
                {
                    this._swingingFarOver = true;
                    this.Animator.gameObject.SetActive(false);
                    this.Animator.Stop();
                    this.Animator.transform.position = new Vector3(this.PositionX, this.PositionY, this.Animator.transform.position.z + 1);
                    this.NPCState = State.Running;
                    this.Animator = this._runningAnimator;
                    this.Animator.transform.position = new Vector3(this.Animator.transform.position.x, this.Animator.transform.position.y, this.Animator.transform.position.z + 1);
                    this.PositionX = this.Animator.transform.position.x;
                    this.PositionY = this.Animator.transform.position.y;

                }
                else
                {
                    // Follows the camera at 0.8 of its movement. If the camera has moved 100 since
                    // the start, X is the saved base plus 80.
                    this.PositionX = this._saveInitialPosX + (MainGameScript2.actualCameraX - MainGameScript2.initCameraX) * 0.8f;
                }
                this.Animator.transform.position = new Vector3(this.PositionX, this.PositionY, this.Animator.transform.position.z);

            }
        }

        private void EscapeFromSpider(float deltaTime, Player player, List<Shot> shotList)
        {
            // Advances StateTime here. The Running case in RenderNPCByType resets it after 2 s, so
            // it cycles between 0 and 2 while Kylem runs.
            this.StateTime += deltaTime;
            // The run starts once the player is more than 220 to the right and more than 50 away
            // vertically. _alreadyRunning keeps it from starting twice.
            if (player.PositionX > this.PositionX + 220 &&
                Math.Abs(player.PositionY - this.PositionY) > 50 && !this._alreadyRunning)
            {
                this.VelocityX = 220;
                this.Animator.transform.position = new Vector3(this.Animator.transform.position.x, this.Animator.transform.position.y, this.Animator.transform.position.z - 1);
                this._alreadyRunning = true;
                this._spider.transform.position = new Vector3(this._spider.transform.position.x,
                    this._spider.transform.position.y,
                    this._spider.transform.position.z - 1);

                // Parenting makes the spider move with the running sprite, so the lines below only
                // add a lunge offset.
                this._spider.transform.parent = this.Animator.transform;
                this.StateTime = 0;
                // The obtained entry is marked only if the player's gravity is normal at the
                // moment the run starts.
                if (player.NormalGravity)
                {
                    MainGameScript2.NPCObtained[7] = true;
                }
            }
            if (this._alreadyRunning)
            {
                // The offset grows per call and is not scaled by deltaTime. At StateTime 0.5 the
                // spider moves 0.4 right per frame; after 1 s it moves back by StateTime times
                // 0.3, for example 0.45 per frame at 1.5 s.
                if (this.StateTime < 1)
                {
                    this._spider.transform.position = new Vector3(this._spider.transform.position.x + (this.StateTime * 0.8f),
                        this._spider.transform.position.y,
                        this._spider.transform.position.z);
                }
                else
                {
                    this._spider.transform.position = new Vector3(this._spider.transform.position.x - (this.StateTime * 0.3f),
                    this._spider.transform.position.y,
                    this._spider.transform.position.z);
                }
                // Once Kylem is 500 from the player he is marked for deletion.
                if (Math.Abs(this.PositionX - player.PositionX) > 500)
                {
                    this.NPCState = State.Sleeping;
                    this.ToBeDeleted = true;
                }
                // Hits are checked only while running. A hit moves the state to Stopping, so this
                // method is not called again.
                this.CheckIfSpiderKill(shotList);

            }

        }

        public override int UpdateNPC(float deltaTime, Player player, List<Shot> shotList)
        {
            int returnValue = 0;
            if (this.NPCState == State.SwingingFar)
            {
                this.SwingingFar(player);
            }
            else if (this.NPCState == State.Running)
            {
                this.EscapeFromSpider(deltaTime, player, shotList);
            }
            else if (this.NPCState == State.Stopping)
            {
                // Slows by 1 per update, not per second, so stopping from 220 takes 220 updates.
                this.VelocityX--;
                if (this.VelocityX <= 0)
                {
                    this.VelocityX = 0;
                    this.NPCState = State.Standing;
                }
            }
            else if (this.NPCState == State.Standing)
            {
                // Once the player is more than 244 away on either side, a cat and its tail are
                // created from the KylemRunning object at the running animator's position.
                if (player.PositionX > this.PositionX + 244 || player.PositionX + 244 < this.PositionX)
                {
                    this.NPCState = State.ListeningToCat;
                    this._cat = this.InstantiateAnimator("KylemRunning", this._runningAnimator.transform.position.x,
                        this._runningAnimator.transform.position.y, this._runningAnimator.transform.position.z);
                    this._catTail = this.InstantiateAnimator("KylemRunning", this._runningAnimator.transform.position.x,
                        this._runningAnimator.transform.position.y, this._runningAnimator.transform.position.z);
                }
            }
            else if (this.NPCState == State.ListeningToCat)
            {
                // At more than 330 away, the running sprite and the cat are pushed back on z. The
                // banana animator then takes over, and Play followed by Stop leaves its Swinging
                // clip still until SwingingNear activates it.
                if (player.PositionX > this.PositionX + 330 || player.PositionX + 330 < this.PositionX)
                {
                    this._runningAnimator.transform.position = new Vector3(this._runningAnimator.transform.position.x,
                        this._runningAnimator.transform.position.y,
                        this._runningAnimator.transform.position.z + 1);
                    if (this._cat != null)
                    {
                        this._cat.transform.position = new Vector3(this._cat.transform.position.x,
                            this._cat.transform.position.y,
                            this._cat.transform.position.z + 1);
                        this._catTail.transform.position = new Vector3(this._catTail.transform.position.x,
                            this._catTail.transform.position.y,
                            this._catTail.transform.position.z + 1);
                    }
                    this.NPCState = State.SwingingNear;
                    this.Animator = this._bananaAnimator;
                    this.StateTime = 0;
                    this.Animator.Play("Swinging");
                    this.Animator.Stop(); 
                }
            }
            else if (this.NPCState == State.SwingingNear)
            {
                returnValue = this.SwingingNear(deltaTime, player);
            }

            return returnValue;
        }

        private int SwingingNear(float deltaTime, Player player)
        {
            // The swing starts once the player is more than 150 to the right. The banana is then
            // brought 1 forward on z, undoing the constructor's push.
            if (player.PositionX > this.PositionX + 150 && !this._activateSwingingNear)
            {
                this._activateSwingingNear = true;
                this.StateTime = 0;
                this._bananaAnimator.transform.position = new Vector3(this._bananaAnimator.transform.position.x,
                    this._bananaAnimator.transform.position.y, this._bananaAnimator.transform.position.z - 1);
            }
            if (this._activateSwingingNear)
            {
                this.StateTime += deltaTime;
                // The swing follows a 1.5 s cosine wave. At clip time 0 VelocityY is -300, at
                // 0.375 it is 0 and at 0.75 it is +300, while VelocityX stays 300.
                float swingCosine = (float)Math.Cos(Math.PI * 2 * (this.Animator.ClipTimeSeconds / 1.5f));
                this.VelocityY = -swingCosine * 300;
                this.VelocityX = 300;
                // Returns 1 on the single frame when clip time first passes 0.5. Every other call
                // returns 0.
                if (this.Animator.ClipTimeSeconds > 0.5 && !this._bananaDropped)
                {
                    this._bananaDropped = true;
                    return 1;
                }
                else if(this.Animator.ClipTimeSeconds >= 1.5f)
                {
                    this.ToBeDeleted = true;
                }
            }
            return 0;
        }

        private void CheckIfSpiderKill(List<Shot> shotList)
        {
            // The first shot whose rectangle overlaps the spider ends the chase. The break keeps
            // the score and sound to one award per call.
            for(int i = 0; i < shotList.Count; i++)
            {
                Shot shot = shotList[i];
                if (shot.GetRect().Overlaps(this.GetSpiderRect()))
                {
                    this.NPCState = State.Stopping;
                    this._spider.Play("Dying");
                    // When the Dying clip finishes, the spider is brought 1 forward on z.
                    this._spider.AnimationCompleted = delegate (tk2dSpriteAnimator x, tk2dSpriteAnimationClip y)
                    {
                        this._spider.transform.position = new Vector3(this._spider.transform.position.x,
                        this._spider.transform.position.y,
                        this._spider.transform.position.z - 1);
                    };
                    MainGameScript2._score += 100;
                    SoundAssets.PlaySound("enemyDead");
                    break;
                }
            }
        }

        private Rect GetSpiderRect()
        {
            // A rectangle centred on the spider's transform and sized to its current sprite's
            // bounds. At (100, 50) with 20 by 10 bounds it starts at (90, 45).
            Rect rect = new Rect
            {
                x = this._spider.transform.position.x - (this._spider.Sprite.CurrentSprite.GetBounds().size.x / 2),
                y = this._spider.transform.position.y - (this._spider.Sprite.CurrentSprite.GetBounds().size.y / 2),
                width = this._spider.Sprite.CurrentSprite.GetBounds().size.x,
                height = this._spider.Sprite.CurrentSprite.GetBounds().size.y
            };
            return rect;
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
            switch (this.NPCState)
            {
                case State.SwingingFar:
                    // Starts the swing clip only when _playAgain is set. Calling Play every frame
                    // would otherwise restart the clip before MoveWithTheFlow could fire.
                    if (this._playAgain)
                    {
                        this.Animator.Play("SwingingFar");
                        this.Animator.AnimationCompleted = MoveWithTheFlow;
                        this._playAgain = false;
                    }

                    break;
                case State.Running:
                    this.Animator.Play("Running");
                    // Every 2 s of running, this resets the StateTime that EscapeFromSpider uses
                    // for the lunge and restarts the spider's attack with its sound.
                    if (this.StateTime > 2 && this._alreadyRunning)
                    {
                        this.StateTime = 0;
                        this._spider.Play("Attack");
                        SoundAssets.PlaySound("spider");
                    }
                    break;
                case State.Stopping:
                    this.Animator.Play("Stopping");
                    break;
                case State.Standing:
                    this.Animator.Play("StandingA");
                    break;
                case State.ListeningToCat:
                    this.Animator.Play("StandingC");
                    this._cat.Play("StandingCCat");
                    this._catTail.Play("StandingCCatTail");
                    break;
                case State.SwingingNear:
                    if (this._activateSwingingNear)
                    {
                        this.Animator.Play("Swinging");
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs each time a SwingingFar clip completes. It shifts the camera-following base 35 to
        /// the right and allows RenderNPCByType to play the clip again.
        /// </summary>
        private void MoveWithTheFlow(tk2dSpriteAnimator x, tk2dSpriteAnimationClip y)
        {
            this._saveInitialPosX += 35;
            this._playAgain = true;
        }
    }
}
