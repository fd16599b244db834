/*
 * Builds and moves the game's hit boxes. InitializeNormalPotion and Fly set ShotType and a
 * velocity from the aim, then Launch swaps in a clone of the current animator and plays the
 * weapon's clip. MainGameScript2.Update calls Move once per frame, which applies
 * AddGravityToVelocity unless the shot is straight, then integrates the velocity. Finished and
 * Destroy both depend on _ownsAnimator, so a shot that never went through Launch never ends by its
 * clip and never destroys the animator it borrows.
 */
using System;
using UnityEngine;

namespace Assets.Scripts
{
  /// <summary>
  /// A hit box that flies or follows its owner. A shot made with the constructor alone uses its
  /// owner's animator (the player's and the fairy's dashes, which their owners move); the
  /// Initialize calls give it a copy of its own and the flight of its weapon.
  /// </summary>
  public class Shot : Character
  {
    /// <summary>
    /// Speeds are in world units per second; Fly gives each diagonal this same length.
    /// </summary>
    private const float POTION_SPEED = 160f;
    private const float LIGHTNING_SPEED = 400f;
    private const float ICE_FIRE_SPEED = 260f;
    private const float SONIC_BOOM_SPEED = 300f;

    /// <summary>
    /// Skips gravity in Move; it is set by the long constructor or by InitializeSonicBoomPlayer.
    /// </summary>
    private bool _straight;
    private bool _lastsOneClip;
    /// <summary>
    /// Set only by Launch; Finished and Destroy act only when it is true.
    /// </summary>
    private bool _ownsAnimator;

    public enum Type
    {
      Normal,
      Potion,
      LightningPotion,
      IceFirePotion,
      SonicBoomPlayer,
      PlayerDash,
      FairyDash,
      FairyPotion
    }

    public enum TypeOfDash
    {
      Normal,
      Lightning,
      IceFire,
      SonicBoomPlayer,
      Fairy
    }

    /// <summary>
    /// Keeps the given animator as is, with no clone; until Launch runs, Move and GetRect work on
    /// that animator.
    /// </summary>
    public Shot(tk2dSpriteAnimator animator, bool facesRight, bool normalGravity, float x, float y)
    {
      Animator = animator;
      FacesRight = facesRight;
      NormalGravity = normalGravity;
      PositionX = x;
      PositionY = y;
    }

    /// <summary>
    /// straight: the shot flies without gravity; lastsOneClip: it ends with its clip.
    /// </summary>
    public Shot(tk2dSpriteAnimator animator, bool facesRight, bool normalGravity, float x, float y,
      bool useNotCenteredShot, bool straight, bool lastsOneClip) : this(animator, facesRight, normalGravity, x, y)
    {
      UseNotCenteredShot = useNotCenteredShot;
      _straight = straight;
      _lastsOneClip = lastsOneClip;
    }

    public Type ShotType { get; set; }
    public TypeOfDash DashType { get; set; }
    public Vector2 InflictedDamagePosition { get; set; }
    public int FairyIndex { get; set; }
    public bool InflictedDamage { get; set; }
    public bool CollisionHappenedHere { get; set; }
    /// <summary>
    /// CheckHits sets this on a hit, and RemoveWhatIsDone then removes the shot; the dash shot is
    /// instead reset to false.
    /// </summary>
    public bool Collided { get; set; }

    /// <summary>True once a shot that lasts one clip has played it through.</summary>
    public bool Finished
    {
      // A shot still on a borrowed animator is never Finished; RemoveWhatIsDone drops the shot
      // once this is true.
      get { return _lastsOneClip && _ownsAnimator && !Animator.Playing; }
    }

    public void InitializeNormalPotion(float x, float y, float playerVelocityX, float playerVelocityY, ShootDirection direction)
    {
      ShotType = Type.Potion;
      float forward = FacesRight ? 1 : -1;
      float up = NormalGravity ? 1 : -1;
      // Half the player's speed carries over: facing right at player speed 40 gives vx = 160 + 20
      // = 180 and vy = 120.
      float vx = forward * POTION_SPEED + playerVelocityX / 2;
      float vy = up * 120f;

      if (direction == ShootDirection.Up)
      {
        vx = playerVelocityX / 2;
        vy = up * 2 * POTION_SPEED;
      }
      else if (direction == ShootDirection.UpLeft || direction == ShootDirection.UpRight)
      {
        // vx keeps the forward value from FacesRight; only the arc rises.
        vy = up * 260f;
      }
      else if (direction == ShootDirection.Down || direction == ShootDirection.DownLeft || direction == ShootDirection.DownRight)
      {
        vx = direction == ShootDirection.Down ? 0 : vx / 2;
        // playerVelocityY is added unflipped: with normal gravity and the player falling at -100,
        // vy = -60 - 100 = -160.
        vy = -up * 60f + playerVelocityY;
      }
      else if (direction == ShootDirection.Crouched)
      {
        vy = up * 60f;
      }
      Launch(x, y, vx, vy, "A Attacking Potion");
    }

    public void initializeLightning(float x, float y, bool facesRight, bool normalGravity, ShootDirection direction)
    {
      ShotType = Type.LightningPotion;
      Fly(x, y, facesRight, normalGravity, direction, LIGHTNING_SPEED, "A Attacking Lightning");
    }

    public void InitializeIceFire(float x, float y, bool facesRight, bool normalGravity, ShootDirection direction)
    {
      ShotType = Type.IceFirePotion;
      Fly(x, y, facesRight, normalGravity, direction, ICE_FIRE_SPEED, "A Attacking IceFire");
    }

    public void InitializeSonicBoomPlayer(float x, float y, bool facesRight, bool normalGravity, ShootDirection direction)
    {
      ShotType = Type.SonicBoomPlayer;
      _straight = true;
      Fly(x, y, facesRight, normalGravity, direction, SONIC_BOOM_SPEED, "A Attacking SonicBoom");
    }

    private void Fly(float x, float y, bool facesRight, bool normalGravity, ShootDirection direction, float speed, string clip)
    {
      FacesRight = facesRight;
      NormalGravity = normalGravity;
      float forward = facesRight ? 1 : -1;
      // Flips every vertical component when gravity is inverted.
      float up = normalGravity ? 1 : -1;
      // This is the speed per axis, so a diagonal keeps the full speed: 400 / √2 ≈ 282.8 on each
      // axis for lightning.
      float diagonal = speed / (float)Math.Sqrt(2);

      switch (direction)
      {
        case ShootDirection.Up:
          Launch(x, y, 0, up * speed, clip);
          break;
        case ShootDirection.Down:
          Launch(x, y, 0, -up * speed, clip);
          break;
        case ShootDirection.UpLeft:
          Launch(x, y, -diagonal, up * diagonal, clip);
          break;
        case ShootDirection.UpRight:
          Launch(x, y, diagonal, up * diagonal, clip);
          break;
        case ShootDirection.DownLeft:
          Launch(x, y, -diagonal, -up * diagonal, clip);
          break;
        case ShootDirection.DownRight:
          Launch(x, y, diagonal, -up * diagonal, clip);
          break;
        // Normal and Crouched both fly straight ahead along the facing.
        default:
          Launch(x, y, forward * speed, 0, clip);
          break;
      }
    }

    private void Launch(float x, float y, float vx, float vy, string clip)
    {
      PositionX = x;
      PositionY = y;
      VelocityX = vx;
      VelocityY = vy;
      // From here Animator is the clone, set 0.01 lower in z than its source; Move and Destroy act
      // on the clone.
      Animator = UnityEngine.Object.Instantiate(Animator, new Vector3(x, y, Animator.transform.position.z - 0.01f), Animator.transform.rotation);
      Animator.gameObject.SetActive(true);
      _ownsAnimator = true;
      // The copy takes the shot's facing and gravity.
      FacesRight = FacesRight;
      NormalGravity = NormalGravity;
      // Finished waits for this clip to end when the shot lasts one clip.
      Animator.Play(clip);
    }

    /// <summary>One frame of flight; only the potion falls.</summary>
    public void Move(float deltaTime)
    {
      // Velocity changes before the position step, so this frame's gravity already moves the shot.
      if (!_straight) AddGravityToVelocity(deltaTime);
      PositionX += VelocityX * deltaTime;
      PositionY += VelocityY * deltaTime;
      Animator.transform.position = new Vector3(PositionX, PositionY, Animator.transform.position.z);
    }

    /// <summary>Removes the copy that an Initialize call made; a dash shot's animator is its owner's.</summary>
    public void Destroy()
    {
      // A borrowed animator belongs to its owner, so it stays.
      if (_ownsAnimator) UnityEngine.Object.Destroy(Animator.gameObject);
    }

    public override Rect GetRect()
    {
      var bounds = Animator.Sprite.GetBounds();
      // With UseNotCenteredShot the box moves by the sprite bounds' centre. Without it, a 16×8
      // sprite at (100, 50) gives x = 92, y = 46.
      float x = UseNotCenteredShot ? PositionX + bounds.center.x : PositionX;
      float y = UseNotCenteredShot ? PositionY + bounds.center.y : PositionY;
      return new Rect { x = x - bounds.size.x / 2, y = y - bounds.size.y / 2, width = bounds.size.x, height = bounds.size.y };
    }
  }
}
