namespace Assets.Scripts
{
  /// <summary>
  /// An enemy of the level. It has no behaviour of its own here: NPCs and the player's shots kill it.
  /// </summary>
  public class Enemy : Character
  {
    public Enemy(tk2dSpriteAnimator animator)
    {
      Animator = animator;
      PositionX = animator.transform.position.x;
      PositionY = animator.transform.position.y;
      Width = animator.Sprite.GetBounds().size.x;
      Height = animator.Sprite.GetBounds().size.y;
    }

    public override void Die()
    {
      Die(false, true);
    }

    /// <summary>Plays the dying clip; the enemy is gone when it ends.</summary>
    public void Die(bool givesScore, bool playSound)
    {
      if (Dying) return;

      Dying = true;
      if (givesScore) MainGameScript2._score += 100;
      if (playSound) SoundAssets.SoundAssets.PlaySound("enemyDie");
      Animator.Play("Dying");
      Animator.AnimationCompleted = (animator, clip) => { ToBeDeleted = true; };
    }
  }
}
