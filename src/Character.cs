using System;
using UnityEngine;

namespace Assets.Scripts
{
  /// <summary>
  /// Base of everything that moves: position and velocity (centres, units per second, y up), the
  /// timers that BeginUpdate advances, gravity, and the helpers the characters share.
  /// </summary>
  public abstract class Character
  {
    public const float GRAVITY = 900f;
    public const float MAX_FALL_VELOCITY = 400f;

    private static readonly System.Random _random = new System.Random();

    private tk2dSpriteAnimator _animator;
    private bool _facesRight = true;
    private bool _normalGravity = true;
    private bool _grounded;
    private bool _render = true;
    private bool _gravityWorks = true;
    private float _invincibilityTime = 10f;
    private float _lastDeltaTime;

    public enum Align
    {
      left,
      center
    }

    public tk2dSpriteAnimator Animator
    {
      get { return _animator; }
      set { _animator = value; }
    }

    public float PositionX { get; set; }
    public float PositionY { get; set; }
    public float VelocityX { get; set; }
    public float VelocityY { get; set; }
    public float Width { get; set; }
    public float Height { get; set; }
    public float StateTime { get; set; }
    public bool Invincible { get; set; }
    public bool ToBeDeleted { get; set; }
    public float TimeOutOfGround { get; set; }
    public bool UseNotCenteredShot { get; set; }
    public float AttachPointX { get; set; }
    public bool Dying { get; set; }
    public bool Flicker { get; set; }
    public int FlickerCountdown { get; set; }
    public float TimeDebug { get; set; }

    public float InvincibilityTime
    {
      get { return _invincibilityTime; }
      set { _invincibilityTime = value; }
    }

    public bool Render
    {
      get { return _render; }
      set { _render = value; }
    }

    public bool GravityWorks
    {
      get { return _gravityWorks; }
      set { _gravityWorks = value; }
    }

    // Sprites face right unflipped.
    public bool FacesRight
    {
      get { return _facesRight; }
      set
      {
        _facesRight = value;
        if (_animator != null) _animator.Sprite.FlipX = !value;
      }
    }

    // Sprites stand upright unflipped.
    public bool NormalGravity
    {
      get { return _normalGravity; }
      set
      {
        _normalGravity = value;
        if (_animator != null) _animator.Sprite.FlipY = !value;
      }
    }

    public virtual bool Grounded
    {
      get { return _grounded; }
      set { _grounded = value; }
    }

    public virtual void BeginUpdate(float deltaTime)
    {
      _lastDeltaTime = deltaTime;
      StateTime += deltaTime;
      InvincibilityTime += deltaTime;
      TimeOutOfGround += deltaTime;

      // While Flicker is set the sprite is hidden one frame in every six.
      if (Flicker && _animator != null)
      {
        if (FlickerCountdown <= 0)
        {
          _animator.gameObject.SetActive(false);
          FlickerCountdown = 5;
        }
        else
        {
          _animator.gameObject.SetActive(true);
          FlickerCountdown--;
        }
      }
    }

    protected virtual void ApplyGravity(float deltaTime)
    {
      if (GravityWorks) AddGravityToVelocity(deltaTime);
    }

    protected void AddGravityToVelocity(float deltaTime)
    {
      if (!GravityWorks) return;

      if (NormalGravity)
        VelocityY = Math.Max(VelocityY - GRAVITY * deltaTime, -MAX_FALL_VELOCITY);
      else
        VelocityY = Math.Min(VelocityY + GRAVITY * deltaTime, MAX_FALL_VELOCITY);
    }

    public virtual Rect GetRect()
    {
      return new Rect { x = PositionX - Width / 2, y = PositionY - Height / 2, width = Width, height = Height };
    }

    public virtual Rect GetRect2()
    {
      return GetRect();
    }

    protected float GetActualWidth()
    {
      return _animator.Sprite.GetBounds().size.x;
    }

    protected float GetActualHeight()
    {
      return _animator.Sprite.GetBounds().size.y;
    }

    public virtual void Die()
    {
      Dying = true;
    }

    /// <summary>
    /// With inside, true when the two centres are closer than dx horizontally and dy vertically;
    /// without, true when they are not.
    /// </summary>
    public bool CRPWithMe(Character other, float dx, float dy, bool inside = true)
    {
      return Collisions.CompareRelativePosition(PositionX, PositionY, other.PositionX, other.PositionY, dx, dy, inside);
    }

    protected bool IamToTheRightSideOf(Character other)
    {
      return PositionX > other.PositionX;
    }

    protected int MyRandomMovement(float range)
    {
      return _random.Next((int)range);
    }

    /// <summary>
    /// Sets a velocity of the given speed toward the point, measured from the centre or from the
    /// left edge. With turn, the character also faces the point.
    /// </summary>
    protected void MoveTowards(float x, float y, bool turn, float speed, Align align)
    {
      float dx = x - AlignedX(align);
      float dy = y - PositionY;
      float distance = (float)Math.Sqrt(dx * dx + dy * dy);
      if (distance == 0)
      {
        VelocityX = 0;
        VelocityY = 0;
        return;
      }
      VelocityX = dx / distance * speed;
      VelocityY = dy / distance * speed;
      if (turn && dx != 0) FacesRight = dx > 0;
    }

    /// <summary>As MoveTowards, and both velocities are zero once this frame's step reaches the point.</summary>
    protected void MoveTowardsAndStop(float x, float y, bool turn, float speed, Align align)
    {
      MoveTowardsAndStopStrict(x, y, turn, speed, align, speed * _lastDeltaTime);
    }

    /// <summary>As MoveTowards, and both velocities are zero once the point is within margin on both axes.</summary>
    protected void MoveTowardsAndStopStrict(float x, float y, bool turn, float speed, Align align, float margin)
    {
      if (Math.Abs(x - AlignedX(align)) <= margin && Math.Abs(y - PositionY) <= margin)
      {
        VelocityX = 0;
        VelocityY = 0;
        return;
      }
      MoveTowards(x, y, turn, speed, align);
    }

    /// <summary>As MoveTowardsAndStop, each axis on its own, so the fairy settles beside a moving player.</summary>
    protected void MoveTowardsAndStopFairy(float x, float y, bool turn, float speed, Align align)
    {
      MoveTowards(x, y, turn, speed, align);
      float step = speed * _lastDeltaTime;
      if (Math.Abs(x - AlignedX(align)) <= step) VelocityX = 0;
      if (Math.Abs(y - PositionY) <= step) VelocityY = 0;
    }

    private float AlignedX(Align align)
    {
      return align == Align.left ? PositionX - Width / 2 : PositionX;
    }

    protected void FlipSpriteIfNecessary(tk2dBaseSprite sprite)
    {
      sprite.FlipX = !FacesRight;
      sprite.FlipY = !NormalGravity;
    }

    protected tk2dSpriteAnimator InstantiateAnimator(string name, float x, float y, float z)
    {
      var template = GameObject.Find(name).GetComponent<tk2dSpriteAnimator>();
      var animator = UnityEngine.Object.Instantiate(template, new Vector3(x, y, z), template.transform.rotation);
      animator.gameObject.SetActive(true);
      return animator;
    }

    protected void DeleteThis(GameObject gameObject)
    {
      UnityEngine.Object.Destroy(gameObject);
    }

    /// <summary>Starts the clip unless it is already the current one, even when it has ended.</summary>
    protected void PlayIfLoop(string clipName)
    {
      if (_animator.CurrentClip == null || _animator.CurrentClip.name != clipName) _animator.Play(clipName);
    }
  }
}
