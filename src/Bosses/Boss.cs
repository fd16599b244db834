using UnityEngine;

namespace Assets.Scripts.Bosses
{
    /// <summary>
    /// Base of the bosses. The start runs each one every frame: BeginUpdate, FlowBoss, its
    /// velocity, RenderBoss; shots reach it through CollisionVsBossesByType.
    /// </summary>
    public abstract class Boss : Character
    {
        public const float INVINCIBILITY_WINDOW = 1f;

        // A boss starts Standing in the Intro flow.
        public enum States
        {
            Standing,
            Nothing,
            Empty,
            Intro,
            Walking,
            Angry,
            AngryGetHit,
            Attack,
            AttackAir,
            AttackBall,
            AttackDash,
            AttackDashDescending,
            AttackDashPreparing,
            AttackDashStopping,
            AttackDistanceA,
            AttackDistanceB,
            AttackDistanceC,
            AttackDistanceD,
            AttackDiveAscending,
            AttackDiveDescending,
            AttackDiveFail,
            AttackDiveSuccessLoop,
            AttackDiveSuccessStart,
            Dodge,
            Explosion,
            ExplosionPreparation,
            Hurting,
            LittleLaser,
            MegaAttackAFinish,
            MegaAttackALoop,
            MegaAttackAStart,
            MegaAttackBFinish,
            MegaAttackBLoop,
            MegaAttackBStart,
            PrepareAttackFire,
            PrepareAttackIce,
            PrepareBall,
            PrepareMegaAttackALoop,
            PrepareMegaAttackAStart,
            PrepareMegaAttackBLoop,
            PrepareMegaAttackBStart,
            Summon,
            Die,
            DieSecondPart
        }

        public enum FlowStates
        {
            Intro,
            Empty,
            Standing,
            Transition,
            Angry,
            Attack,
            AttackBall,
            AttackDistanceA,
            AttackDistanceB,
            AttackDistanceC,
            AttackDistanceCombo,
            AttackDistanceD,
            Dash,
            Dive,
            Explosion,
            Floating,
            MegaAttack,
            PrepareAttackFire,
            PrepareAttackIce,
            Summon,
            WalkingDown,
            WalkingLeft,
            WalkingRight,
            WalkingStraightUp,
            WalkingUp,
            Die,
            DieSecondPart
        }

        public enum BossEnemyType
        {
            BloodDemon,
            DragonHead,
            EvilCloud
        }

        public States State { get; set; }
        public FlowStates FlowState { get; set; }
        public float FlowTime { get; set; }
        public BossEnemyType BossType { get; set; }
        public bool BigEnemy { get; set; }
        public Counter LifeCounter { get; set; }
        public bool NoControl { get; set; }
        public float TheaterSceneMoveInX { get; set; }

        public abstract void BeingHit(Shot shot);

        public abstract void CollisionVsBossesByType(Shot shot);

        public abstract int FlowBoss(float delta, Player player, float xLeftBossWall, float xRightBossWall, float yMid);

        public abstract void RenderBoss(float delta, Player player);

        /// <summary>
        /// A hit leaves the boss invincible, and blinking, until INVINCIBILITY_WINDOW has passed on
        /// InvincibilityTime, which BeingHit restarts.
        /// </summary>
        public void UpdateInvincibility()
        {
            bool wasFlickering = Flicker;
            Invincible = InvincibilityTime < INVINCIBILITY_WINDOW;
            Flicker = Invincible && !Dying;
            if (wasFlickering && !Flicker && Render) Animator.gameObject.SetActive(true);
        }

        /// <summary>
        /// Starts the death: no more hits, and RenderBoss plays the dying clips. The flow goes to
        /// Die too, since most moves set their own State each frame and would replace it.
        /// </summary>
        public override void Die()
        {
            Dying = true;
            State = States.Die;
            StateTime = 0;
            FlowState = FlowStates.Die;
            FlowTime = 0;
            VelocityX = 0;
            VelocityY = 0;
        }

        /// <summary>Frees a caught player at (x, y) and gives it back control and drawing.</summary>
        protected void ReleasePlayer(Player player, float x, float y)
        {
            player.WasCaught = false;
            player.ActivateParalisis = false;
            player.Render = true;
            player.PositionX = x;
            player.PositionY = y;
            player.Animator.transform.position = new Vector3(x, y, player.Animator.transform.position.z);
            player.Animator.gameObject.SetActive(true);
        }
    }
}
