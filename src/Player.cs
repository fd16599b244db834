/*
 * Runs the player character frame by frame. UpdatePlayer reads the position back from the animator
 * transform, turns button presses into movement, jumps, shots and weapon changes, and then runs
 * the jump/fall, hit, dash, gravity, grab and glitter handlers. After that it runs wall collisions
 * and adds velocity into position. Those handlers share _playerState and a set of flags
 * (_shooting, _crouched, _dashing, _slideDashActive, _pogoKickActive, _blockXVelocity), so the
 * order of calls inside UpdatePlayer decides which handler's state wins. RenderPlayer then picks a
 * clip from one of four per-weapon clip tables, and clip-completion callbacks feed back into those
 * flags. The constructor only measures sprites and builds the counters; Start must run before the
 * first update because it creates the body, arms and glitter sprites.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.SoundAssets;
using Rewired;
using UnityEngine;

namespace Assets.Scripts
{
  /// <summary>
  /// Player builds on Character, which supplies the position, velocity, Grounded, NormalGravity,
  /// Invincible, InvincibilityTime, Animator and Render members used throughout. Those inherited
  /// values are read and written directly here.
  /// </summary>
  public class Player : Character
  {
    /// <summary>
    /// Upper bound passed to the super-life Counter in the constructor; the starting count comes
    /// from the superLifes argument.
    /// </summary>
    public const int MAX_SUPERLIFES = 10;
    /// <summary>
    /// Seconds after a hit during which BeingPushedBackwards keeps the knockback going; it is
    /// compared against _stateTimeForBeingHit, which BeingHit resets to zero.
    /// </summary>
    private const float MAX_TIME_PUSH_BACK = 0.7f;
    private const int _actualSuperLifes = 3;
    /// <summary>
    /// Vertical speed of 50 that separates rising and falling from hovering at the top of an arc,
    /// both when choosing attack states and in ManageJumpAndFall. NormalFairyAttack also uses it as
    /// the fairy's vertical speed.
    /// </summary>
    private const float VY_LIMIT_SHOT = 50f;
    /// <summary>
    /// ManageGrabbed releases a grab once _grabbedTime passes this many seconds, if the press count
    /// has not freed the player first.
    /// </summary>
    public const float GRABBED_TIME_LIMIT = 5f;
    public const float GRABBED_TIME_LIMIT_FOR_BADUK = 3f;
    /// <summary>
    /// Sizes the three parallel glitter arrays below; every glitter loop iterates up to this count.
    /// </summary>
    private const int NUMBER_OF_GLITTERS = 3;


    /// <summary>
    /// Template animator passed to the constructor. Start hides it and clones it for the body, the
    /// arms and each glitter, and the attack methods pass it to new Shot objects as their sprite
    /// source.
    /// </summary>
    private tk2dSpriteAnimator _animReference = null;
    /// <summary>
    /// Overlay sprite parented to the body in Start. It is shown only for walking attacks, slides
    /// and pogo kicks, and every clip table hides it before choosing a clip.
    /// </summary>
    private tk2dSpriteAnimator _arms = null;
    /// <summary>
    /// Decorative sprites that orbit the player; they are only updated and shown while super mode
    /// or new game plus is on.
    /// </summary>
    private tk2dSpriteAnimator[] _glitter = new tk2dSpriteAnimator[NUMBER_OF_GLITTERS];
    /// <summary>
    /// Per-glitter phase in cycles. UpdateGlitter advances it every frame and feeds it to sin and
    /// cos, so each glitter keeps its own offset in the orbit.
    /// </summary>
    private float[] _sineTime = new float[NUMBER_OF_GLITTERS];
    /// <summary>
    /// Per-glitter depth. UpdateGlitter switches it between just above and just below the body's z
    /// near the ends of the horizontal swing.
    /// </summary>
    private float[] _glitterZ = new float[NUMBER_OF_GLITTERS];
    private int _numberOfUpdates = 0;
    /// <summary>
    /// Normal hearts counter. LifeCounter and Counter both read and write this same field.
    /// </summary>
    private Counter _counter = null;
    /// <summary>
    /// Extra-lives counter, capped at MAX_SUPERLIFES. CheckForLifeIncrease adds to it, and Die
    /// reads it to choose the death sound.
    /// </summary>
    private Counter _superLifeCounter = null;
    /// <summary>
    /// True from a successful shot until the attack clip completes (SetShootingToFalse) or a
    /// movement, jump or gravity change clears it. While it is set, most automatic state changes
    /// leave PlayerState alone so the attack pose stays.
    /// </summary>
    private bool _shooting = false;
    /// <summary>
    /// Set while down (after gravity inversion) is held on the ground. It blocks horizontal
    /// movement and makes Shooting pick AttackingCrouching.
    /// </summary>
    private bool _crouched = false;
    /// <summary>
    /// Intended facing, written by movement code and copied into FacesRight at the start of every
    /// RenderPlayer call.
    /// </summary>
    private bool _willFaceRight = true;
    /// <summary>
    /// Set by the grounded hit clip's completion callback. ManageBeingHit stops forcing the
    /// BeingHit state once it is true.
    /// </summary>
    private bool _animationBeingHitFinished = false;
    /// <summary>
    /// True from BeingHit until the knockback window ends in BeingPushedBackwards. It lets
    /// ManageBeingHit keep the hit pose up while Invincible.
    /// </summary>
    private bool _beingHitIsShown = false;
    /// <summary>
    /// Lets ManageBeingHit restart StateTime exactly once when the player lands after a hit. It is
    /// re-armed when invincibility ends.
    /// </summary>
    private bool _firstTimeGroundedAfterHit = true;
    private bool _goLeft = true;
    private bool _goRight = true;
    /// <summary>
    /// Collision size taken from the template sprite's bounds at construction. GetRect and GetRect2
    /// use it for width and height, while Width and Height give the fixed 17x32 box used for
    /// centering.
    /// </summary>
    private float _superWidth = 0f;
    private float _superHeight = 0f;
    /// <summary>
    /// The terrain flags IsInSnow, IsInBlood and IsInIce are set from outside during the frame and
    /// cleared by DeactivateThingsAtTheEndOfUpdate. Whatever reports the terrain must set them
    /// again every frame.
    /// </summary>
    private bool _isInSnow = false;
    private bool _isInBlood = false;
    private bool _isInIce = false;
    private bool _coreObtained = false;
    /// <summary>
    /// Set when a hit removes a heart. While it is true, BeingPushedBackwards overrides VelocityX
    /// each frame until MAX_TIME_PUSH_BACK has passed.
    /// </summary>
    private bool _pushedBack = false;
    /// <summary>
    /// When true, input handling is skipped and VelocityX is no longer reset each frame, so
    /// knockback and grab velocities carry over.
    /// </summary>
    private bool _noControl = false;
    private bool _dead = false;
    /// <summary>
    /// While set, MovingShootingJumping is skipped and ManageActivateParalisis snaps a grounded
    /// player back to Standing.
    /// </summary>
    private bool _activateParalisis = false;
    private bool _invisible = false;
    private bool _infinityLifes = false;
    /// <summary>
    /// Selected weapon. It picks the attack method, the dash damage type, the pixel effect color
    /// and the clip table (A to D) used to draw the player.
    /// </summary>
    private AttackStates _attackState = AttackStates.NormalPotion;
    /// <summary>
    /// Current animation and behaviour state. Several handlers write it in one update, and
    /// RenderPlayer draws whatever value the last one left.
    /// </summary>
    private PlayerStates _playerState = PlayerStates.Standing;
    /// <summary>
    /// Backing field for Grabbed. Its setter also manages NoControl, the grab timer and the press
    /// counter.
    /// </summary>
    private bool _grabbed = false;
    /// <summary>
    /// Seconds spent grabbed or caught, restarted by the Grabbed setter when a grab begins.
    /// </summary>
    private float _grabbedTime = 0;
    /// <summary>
    /// Distinct button presses counted while grabbed or caught. More than 40 frees the player.
    /// </summary>
    private int _grabbedPresses = 0;
    private Vector2 _changeBackgrounds = new Vector2(1000000, 1000000);
    private Vector2 _lavaStarts = new Vector2(1000000, 1000000);
    private Vector2 _lavaFinishes = new Vector2(1000000, 1000000);
    /// <summary>
    /// Press latches for jump, fire and the four directions. Each is set on the first frame a
    /// button is held and cleared once it is released, so an action fires once per press. Normal
    /// controls and grab mashing share these latches.
    /// </summary>
    private bool _jumpKeyPushed = false;
    private bool _shootKeyPushed = false;
    private bool _upPushed = false;
    private bool _downPushed = false;
    private bool _leftPushed = false;
    private bool _rightPushed = false;
    private bool _controlsInverted = false;
    /// <summary>
    /// Press latches for the two weapon-change buttons, used the same way so one press moves
    /// exactly one step through the weapon cycle.
    /// </summary>
    private bool _changeLeftPressed;
    private bool _changeRightPressed;
    /// <summary>
    /// Gate for drawing clips in RenderPlayer. The dying clip's completion callback clears it,
    /// after which no more clips are chosen.
    /// </summary>
    private bool _repeatAnimations = true;
    /// <summary>
    /// Seconds since the last IceFire shot. UpdatePlayer increases it every frame, and
    /// IceFireAttack compares it with its cooldown and resets it to zero.
    /// </summary>
    private float _lastIceFireShoot = 0;
    /// <summary>
    /// Unlock level from 0 to 3. It sets how many weapons ChangeAttack cycles through, and 3 or
    /// more also unlocks slide, double jump and pogo kick in Jumping.
    /// </summary>
    private int _haveWeapon = 0;
    /// <summary>
    /// Seconds since the last accepted hit. BeingPushedBackwards compares it with
    /// MAX_TIME_PUSH_BACK.
    /// </summary>
    private float _stateTimeForBeingHit = 0;
    /// <summary>
    /// Shot list handed in on each update. New shots are appended to it, and the attack methods
    /// count its entries by type to cap how many can be alive.
    /// </summary>
    private List<Shot> _shotList = null;
    private bool _wasCaught = false;
    /// <summary>
    /// Updated on every grounded frame, so it holds the most recent grounded position.
    /// </summary>
    private Vector2 _lastStandingPoint = new Vector2(0, 0);
    /// <summary>
    /// Jump stage: 0 after landing or a reset, 1 after a normal jump, 2 after a double jump and 3
    /// after a slide rebound. Jumping allows a double jump only at 0 or 1 and a pogo kick only at
    /// 2, so 3 blocks both.
    /// </summary>
    public int _jumps = 0;
    /// <summary>
    /// Set by the double-jump clip's completion callback. ManageJumpAndFall returns early while it
    /// is false during a double jump or pogo, then clears it.
    /// </summary>
    private bool _animationFinished = false;
    /// <summary>
    /// True during a slide or pogo kick. While it is set, normal shots are refused, ManageDash
    /// keeps the dash damage shot attached, and only hits passed with hitAlsoDashingCharacter land.
    /// </summary>
    private bool _dashing = false;
    /// <summary>
    /// Slide in progress. While it is set, ResetDoubleJumpBasedParameters does nothing, so landing
    /// does not cancel the slide.
    /// </summary>
    private bool _slideDashActive = false;
    /// <summary>
    /// Seconds since the slide started; ManageDash ends the slide after 0.4 seconds unless the
    /// player is slipping.
    /// </summary>
    private float _slideDashTimer = 0;
    private bool _pogoKickActive = false;
    /// <summary>
    /// Keeps Moving and the per-frame VelocityX reset from touching horizontal speed, so slide,
    /// pogo and rebound velocities stay until it is cleared.
    /// </summary>
    private bool _blockXVelocity = false;
    /// <summary>
    /// Damage object that rides with the player during a dash. Slide and PogoKick null it so
    /// ManageDash builds a fresh one.
    /// </summary>
    private Shot _playerShot = null;
    private bool _isInSlipping = false;
    private bool _checkCollisions = true;
    /// <summary>
    /// When false, UpdatePlayer skips ApplyGravity entirely; RevivePlayer turns it back on.
    /// </summary>
    private bool _applyGravityForPlayer = true;
    private int _attackingUpCounter = 0;
    private bool _potionsSilenced = false;
    /// <summary>
    /// When true, ApplyGravity still adds gravity but skips the check that flips gravity at the
    /// lower world boundary.
    /// </summary>
    private bool _stayUpPlayer = false;
    /// <summary>
    /// While set, the Waking case plays the revive clip instead of waking up. The revive clip's
    /// completion callback clears it.
    /// </summary>
    private bool _beingRevived = false;
    /// <summary>
    /// While set, the Waking case plays nothing and leaves the current clip running.
    /// </summary>
    private bool _waitForReviving = false;
    /// <summary>
    /// Read by the Grounded setter to suppress the landing dust effect.
    /// </summary>
    private bool _stompingFrozenEnemy = false;
    private bool _showGlitter = true;
    /// <summary>
    /// Seconds standing still without fire held. After 5 the state becomes Standing2 and the fairy
    /// rests, and after 7 the Standing2 clip is resumed from the current clip time.
    /// </summary>
    private float _standingTimer = 0;
    /// <summary>
    /// After-image trail, updated only in double-jump and dash states and hidden otherwise.
    /// </summary>
    private Effects.ShadowEffect _shadowEffect = null;
    private float _standingClipTime = 0;
    
    public const float ATTACK_UP_POTION_OFFSET = 5f;
    /// <summary>
    /// Horizontal walking speed. Slides use twice this value, diagonal pogo 1.4 times it, and the
    /// rebound mini jump pushes back at this speed.
    /// </summary>
    public static float MOVE_VELOCITY = 120f;
    /// <summary>
    /// Vertical launch speed for a normal jump and for the gravity-flip bounce. Double jump, mini
    /// jump and snow or blood jumps use fractions of it.
    /// </summary>
    public static float JUMPVELOCITY = 300f;
    public static int MAX_LIFES = 5;

    /// <summary>
    /// Particle burst shown on a weapon change. ChangeAttack hides the previous one and replaces
    /// it, and UpdatePlayer updates it while the player is alive.
    /// </summary>
    private Effects.PixelsEffect _pixelEffect = null;

    public int LifesBeforeBoss { get; set; }
    public int LifesAfterBoss { get; set; }
    public bool FairyIsDashing { get; set; }
    public bool IsTheaterScreen { get; set; }
    /// <summary>
    /// Chooses the airborne hit clip: 0 plays the weapon's own clip, and 1, 2 and 3 play the
    /// electricity, fire and ice clips. BeingHit and the grounded hit pose reset it to 0.
    /// </summary>
    public int ElementalDamage { get; set; }
  
    public bool ShowGlitter
    {
      get
      {
        return this._showGlitter;
      }

      set
      {
        this._showGlitter = value;
      }
    }

    /// <summary>
    /// Weapon order used by ChangeAttack. Each value also chooses a clip-name prefix: NormalPotion
    /// A, Lightning B, IceFire C, Dash D.
    /// </summary>
    public enum AttackStates
    {
      NormalPotion,
      Lightning,
      IceFire,
      Dash
    }

    /// <summary>
    /// Each state maps to one clip per weapon table. Intro, Paralized, PrepareDash, DashFinal,
    /// DashRebound and BeingBite play nothing, so whatever clip was already running stays on
    /// screen.
    /// </summary>
    public enum PlayerStates
    {
      Standing,
      Standing2,
      Walking,
      Jumping,
      DoubleJumping,
      Falling,
      MidAir,
      Intro,
      Attacking,
      AttackingWalking,
      AttackingJumping,
      AttackingFalling,
      AttackingMidAir,
      AttackingCrouching,
      Die,
      BeingHit,
      Paralized,
      Waking,
      PogoKick,
      PrepareDash,
      SlideDashing,
      DashFinal,
      DashRebound,
      Victory,
      Crouch,
      BeingBite,
      LookingUp,
      AttackingUp,
      AttackingWalkingUp,
      AttackingJumpingUp,
      AttackingFallingUp,
      AttackingMidAirUp,
      AttackingJumpingDown,
      AttackingFallingDown,
      AttackingMidAirDown,
      SuperBaduk
    }

    /// <summary>
    /// Only measures the template sprite and builds both life counters. No sprite is created until
    /// Start is called.
    /// </summary>
    public Player(tk2dSpriteAnimator animReference, int superLifes, int normalLifes)
    {
      this._animReference = animReference;
      // The template's current sprite size becomes the collision size used by GetRect and
      // GetRect2, independent of the fixed Width and Height set next.
      this._superWidth = animReference.Sprite.CurrentSprite.GetBounds().size.x;
      this._superHeight = animReference.Sprite.CurrentSprite.GetBounds().size.y;
      this.Width = 17f;
      this.Height = 32f;
      this.SuperLifeCounter = new Counter(MAX_SUPERLIFES, superLifes);
      this.LifeCounter = new Counter(MAX_LIFES, normalLifes);
    }

    /// <summary>
    /// The start point is treated as the sprite's lower-left corner: adding half the bounds turns
    /// it into the centre, which is how PositionX and PositionY are used everywhere else. Example:
    /// a 32x48 sprite started at (100, 50) is centred at (116, 74).
    /// </summary>
    public void Start(float startX, float startY)
    {
      startX += _animReference.Sprite.GetBounds().size.x / 2;
      startY += _animReference.Sprite.GetBounds().size.y / 2;

      // The template is hidden so only the clones made below are visible. The attack methods still
      // use it as their sprite source.
      this._animReference.gameObject.SetActive(false);

      this.Animator = UnityEngine.Object.Instantiate(_animReference, new Vector3(startX, startY, _animReference.transform.position.z),
        _animReference.transform.rotation) as tk2dSpriteAnimator;
      this.Animator.gameObject.SetActive(true);
      this.Animator.Play("A Standing");

      this._arms = UnityEngine.Object.Instantiate(_animReference, new Vector3(startX, startY, _animReference.transform.position.z),
        _animReference.transform.rotation) as tk2dSpriteAnimator;
      this._arms.gameObject.SetActive(false);
      // Parenting makes the arms overlay follow the body's transform without its own position
      // updates.
      this._arms.transform.parent = this.Animator.transform;
      this._arms.Play("A Walking Attack Arms");

      for (int i = 0; i < NUMBER_OF_GLITTERS; i++)
      {
        this._glitter[i] = UnityEngine.Object.Instantiate(_animReference, new Vector3(startX, startY, _animReference.transform.position.z),
          _animReference.transform.rotation) as tk2dSpriteAnimator;
        this._glitter[i].gameObject.SetActive(false);
        this._glitter[i].Play("A Glitter");
        // Each glitter starts at a z just below the body's. UpdateGlitter later switches it either
        // side of the body.
        this._glitterZ[i] = _animReference.transform.position.z - 0.01f;
        // Staggers the starting phases so the glitters are spread around the orbit: i=0 gives 0,
        // i=1 gives 0.5+0.333=0.833, and i=2 gives 1+0.667=1.667 cycles.
        this._sineTime[i] = i * 0.5f + i / 3f;
      }

      this.PositionX = startX;
      this.PositionY = startY;

      // Reads the first attach point of the body's current sprite, so that sprite must define at
      // least one.
      this.AttachPointX = Animator.Sprite.CurrentSprite.attachPoints[0].position.x;

      // The shadow effect copies the body animator; ManageShadow decides on each frame whether it
      // shows.
      this._shadowEffect = new Effects.ShadowEffect(this.Animator, 0.01f, 6, 0.05f, true);
    }

    /// <summary>
    /// The corner comes from the fixed 17x32 box around the centre, but the size comes from the
    /// template sprite bounds. If the sprite is larger than 17x32, the rectangle extends further
    /// right and up than it does left and down.
    /// </summary>
    public Rect GetRect()
    {
      Rect rectThis;
      rectThis = new Rect();

      rectThis.x = this.PositionX - this.Width / 2;
      rectThis.y = this.PositionY - this.Height / 2;
      rectThis.width = this._superWidth;
      rectThis.height = this._superHeight;

      return rectThis;
    }


    /// <summary>
    /// Hurtbox that shrinks with the pose: a moving pogo kick is inset 8 on each side, a double
    /// jump becomes a 16-wide strip centred on PositionX, and most states are inset 4. A walking
    /// attack follows the sprite's bounds centre and is 16 taller, inset 3.
    /// </summary>
    public Rect GetRectForGettingHit()
    {
      Rect rectThis;
      rectThis = new Rect();

      if (this.PlayerState == PlayerStates.PogoKick && VelocityX != 0)
      {
        // Example: with an actual width of 40, the box starts at PositionX-20+8 and is 24 wide,
        // leaving 8 pixels off each edge.
        rectThis.x = this.PositionX - this.GetActualWidth() / 2 + 8;
        rectThis.y = this.PositionY - this.GetActualHeight() / 2 + 8;

        rectThis.width = this.GetActualWidth() - 16;
        rectThis.height = this.GetActualHeight() - 16;
      }
      else if (this.PlayerState == PlayerStates.DoubleJumping)
      {
        rectThis.x = this.PositionX - 8;
        rectThis.y = this.PositionY - this.GetActualHeight() / 2 + 8;

        rectThis.width = 16;
        rectThis.height = this.GetActualHeight() - 16;
      }
      else if (this.PlayerState != PlayerStates.AttackingWalking)
      {
        rectThis.x = this.PositionX - this.GetActualWidth() / 2 + 4;
        rectThis.y = this.PositionY - this.GetActualHeight() / 2 + 4;

        rectThis.width = this.GetActualWidth() - 8;
        rectThis.height = this.GetActualHeight() - 8;
      }
      else
      {
        // The walking-attack box is centred on the sprite's bounds centre, not on PositionX. This
        // accounts for how far that pose's drawn sprite sits from the player's position.
        rectThis.x = this.PositionX + this.Animator.Sprite.GetBounds().center.x - this.GetActualWidth() / 2 + 3;
        rectThis.y = this.PositionY + this.Animator.Sprite.GetBounds().center.y - (this.GetActualHeight() + 16) / 2 + 3;

        rectThis.width = this.GetActualWidth() - 6;
        rectThis.height = this.GetActualHeight() + 16 - 6;
      }

      return rectThis;
    }

    /// <summary>
    /// Applies damage. It knocks the player up, locks control, restarts the hit timers and removes
    /// hearts one at a time until the requested count is gone or the player dies.
    /// </summary>
    public void BeingHit(int lifesLost, bool hitAlsoDashingCharacter, bool ignoreInvincible)
    {
      // A hit is accepted only when not Invincible, InvincibilityTime is above 2.2 and hearts
      // remain. ignoreInvincible skips all three checks.
      if ((!Invincible && InvincibilityTime > 2.2f && LifeCounter.CurrentLifes > 0) || ignoreInvincible)
      {
        // A slide or pogo kick ignores the hit unless the caller says it also hits dashing
        // characters. This check applies even when ignoreInvincible is set.
        if (_dashing && !hitAlsoDashingCharacter ) return;

        SoundAssets.SoundAssets.PlaySound("playerHurt");
        Invincible = true;
        // Called while Grounded still has its old value, so an airborne hit outside a slide
        // switches to Jumping here before BeingHit overrides it below.
        ResetDoubleJumpBasedParameters();
        ElementalDamage = 0;
        this.PlayerState = PlayerStates.BeingHit;
        this._shooting = false;
        this._animationBeingHitFinished = false;
        this.StateTime = 0f;
        this._beingHitIsShown = true;

        // The knock-up always points away from the current floor, so inverted gravity uses the
        // negative value.
        if (NormalGravity)
          VelocityY = 150f;
        else
          VelocityY = -150f;

        // Releasing the grab through the setter sets NoControl to false, so NoControl must be set
        // to true after it, as the next line does.
        this.Grabbed = false;
        this.NoControl = true;
        this.InvincibilityTime = 0f;
        this._stateTimeForBeingHit = 0f;
        // Example: with 2 hearts and lifesLost of 3, the first pass leaves 1 heart and the second
        // reaches 0, calls Die and breaks, so the third heart is never requested.
        for (int i = 0; i < lifesLost; i++)
        {
          int result = 0;
          if (this.LifeCounter.CurrentLifes > 0)
          {
            result = this.LifeCounter.LostLife();
            MainGameScript2.WriteMetrics(String.Format("LostHeart {0} {1}", this.PositionX, this.PositionY));

            if (result <= 0)
            {
              Die();
              // _pushedBack is set on death as well, so the dying player is still knocked back
              // until the push-back window closes.
              _pushedBack = true;
              break;
            }
            _pushedBack = true;
          }
        }
      }
    }

    /// <summary>
    /// Shortcut that always respects invincibility.
    /// </summary>
    public void BeingHit(int lifesLost, bool hitAlsoDashingCharacter)
    {
      BeingHit(lifesLost, hitAlsoDashingCharacter, false);
    }

    /// <summary>
    /// The Dead guard keeps repeated calls from logging the loss or restarting the dying state.
    /// This method does not change either life counter.
    /// </summary>
    public void Die()
    {
      if (!Dead)
      {
        // The music stops and the death jingle plays only when exactly one super life is left; the
        // jingle depends on the saved music setting.
        if (SuperLifeCounter.CurrentLifes == 1)
        {
          SoundAssets.SoundAssets.StopMusic();
          if (SaveLoad.savedSettings.musicType == 0)
          {
            SoundAssets.SoundAssets.PlaySound("playerDead");
          }
          else
          {
            SoundAssets.SoundAssets.PlaySound("playerDeadSuper", 0.3f);
          }
        }
        MainGameScript2.WriteMetrics(String.Format("LostLife {0} {1}", this.PositionX, this.PositionY));
        this.PlayerState = PlayerStates.Die;
        this.StateTime = 0f;
        this.NoControl = true;
        this.Dead = true;
      }


    }


    /// <summary>
    /// Per-frame driver. Input runs first, then the state and physics handlers, collisions and
    /// movement, and finally rendering. End-of-frame cleanup clears the terrain flags reported
    /// during the frame.
    /// </summary>
    public void UpdatePlayer(float deltaTime, List<Shot> shotList, Fairy fairy)
    {
      base.BeginUpdate(deltaTime);
      this._shotList = shotList;

      // The transform is treated as the source of truth, so anything that moved the animator since
      // the last frame is picked up before this frame's logic.
      this.PositionX = this.Animator.transform.position.x;
      this.PositionY = this.Animator.transform.position.y;

      // The first nine updates after creation only sync position and then return, so the rest of
      // the logic starts on the tenth frame. After 10000 updates the counter drops back to 10 so it
      // never overflows and the warm-up never repeats.
      this._numberOfUpdates++;
      if (this._numberOfUpdates > 10000)
        this._numberOfUpdates = 10;
      else if (this._numberOfUpdates < 10)
        return;

      // Horizontal speed is rebuilt from input each frame. It is kept only under knockback or grab
      // (NoControl), on ice for momentum, or during dashes (_blockXVelocity).
      if (!NoControl && !IsInIce && !_blockXVelocity)
        VelocityX = 0;

      this._stateTimeForBeingHit += deltaTime;
      this._lastIceFireShoot += deltaTime;

      // Knockback runs before input, and MovingShootingJumping returns early while NoControl is
      // set, so the pushback velocity is not overwritten.
      BeingPushedBackwards();
      MovingShootingJumping(deltaTime, fairy);

      this.ManageActivateParalisis();
      
      ManageJumpAndFall(deltaTime);
      ManageBeingHit(deltaTime);
      ManageDash(deltaTime);

      // Gravity runs after the jump, hit and dash handlers, so velocities they set this frame
      // already include this frame's gravity before moving.
      if (_applyGravityForPlayer) ApplyGravity(deltaTime);

      this.CheckForLifeIncrease();
      ManageGrabbed(deltaTime);
      ManageLastStandingPoint();

      // The glitter orbit is only computed in these modes, matching the condition under which
      // RenderGlitter shows it.
      if (MainGameScript2._activateSuperBaduk || MainGameScript2.newGamePlusActive)
        UpdateGlitter(deltaTime);

      if (this._pixelEffect != null && !Dead)
        this._pixelEffect.Update(deltaTime, this.PositionX, this.PositionY);

      ManageInvisibility();

      // While the shared flag is set, this overrides the state chosen earlier in the frame,
      // paralyses the player and holds a slow leftward drift of 6 every frame.
      if (MainGameScript2.fairyStopDashing)
      {
        PlayerState = PlayerStates.SuperBaduk;
        ActivateParalisis = true;
        VelocityX = -6;
      }

      // When collision checking is off, the four-entry result stays all false.
      bool[] boolsCollisions = new bool[4];
      if (_checkCollisions)
        boolsCollisions = Collisions.CheckCollisionWallsGeneral(deltaTime, this);

      // Plain Euler step. Example: VelocityX 120 at deltaTime 0.016 moves 1.92 pixels.
      PositionX += VelocityX * deltaTime;
      PositionY += VelocityY * deltaTime;

      ManageShadow(deltaTime);

      // Position is written to the transform before the clip is chosen, so the frame draws at the
      // integrated position.
      RenderPlayer(0);
      DeactivateThingsAtTheEndOfUpdate();
    }

    /// <summary>
    /// The after-image trail runs only in airborne-dash style states and is hidden as soon as the
    /// player leaves them.
    /// </summary>
    private void ManageShadow(float deltaTime)
    {
      if (PlayerState == PlayerStates.DoubleJumping || PlayerState == PlayerStates.DashFinal || PlayerState == PlayerStates.DashRebound || PlayerState == PlayerStates.PrepareDash || PlayerState == PlayerStates.SlideDashing || PlayerState == PlayerStates.PogoKick)
      {
        _shadowEffect.Update(deltaTime, this.Animator);
      }
      else
      {
        _shadowEffect.HideAll();
      }
    }

    /// <summary>
    /// While paralysed, a grounded player who is not shooting, or who landed in a falling attack,
    /// is snapped to Standing unless posing in Victory. This writes the field directly, without
    /// going through the property.
    /// </summary>
    private void ManageActivateParalisis()
    {
      if (ActivateParalisis)
      {
        if ((Grounded && !_shooting) || (Grounded && PlayerState == PlayerStates.AttackingFalling))
        {
          if (PlayerState != PlayerStates.Victory)
          {
            _playerState = PlayerStates.Standing;
            _shooting = false;
          }
        }
      }
    }

    /// <summary>
    /// Ends a black "invisible" period once InvincibilityTime has risen back above zero after
    /// DoPlayerInvincible made it negative. Colours return to white and the player is marked
    /// Invincible.
    /// </summary>
    private void ManageInvisibility()
    {
      if (InvincibilityTime > 0 && this._invisible)
      {
        Animator.Sprite.color = Color.white;
        Arms.Sprite.color = Color.white;
        this._invisible = false;
        Invincible = true;
      }
    }

    /// <summary>
    /// Moves each glitter on an ellipse around the body. Horizontal swing comes from sin of the
    /// phase, vertical bob from cos of half the phase, and even and odd glitters swing in opposite
    /// directions.
    /// </summary>
    private void UpdateGlitter(float deltaTime)
    {
      for (int i = 0; i < NUMBER_OF_GLITTERS; i++)
      {
        float resultGlitterX = 0;
        float resultGlitterY = 0;

        float startXGlitter = Animator.transform.position.x;
        // Glitters are stacked a quarter of Height apart. With Height 32: i=0 sits at y-8, i=1 at
        // y, and i=2 at y+8.
        float startYGlitter = Animator.transform.position.y - Height / 2 + Height / (NUMBER_OF_GLITTERS + 1) * i + 8;

        float sine = 0;
        float cosine = 0;

        sine = (float) Math.Sin(2 * Math.PI * this._sineTime[i]);
        // Halving the phase inside the cosine makes the vertical bob take twice as long as the
        // horizontal swing.
        cosine = (float) Math.Cos(2 * Math.PI * (this._sineTime[i] / 2));

        // The phase moves by 1.2 cycles per second, plus a tiny per-index drift that slowly shifts
        // the glitters against each other.
        this._sineTime[i] += deltaTime / 2 * 2.4f + 0.0002f * (i + 1);

        // 20 times sine minus 15 times sine is 5 times sine, and the 2.2 factor below scales it.
        // Example: sine 1 gives an X offset of 11 pixels, and sine -1 gives -11.
        float offsetX = 20f * sine - 15f * sine;
        float offsetY = 20f * cosine - 15f * cosine;

        // Depth changes only near the ends of the swing (|sine| above 0.9) and keeps its last
        // value in between, so a glitter crosses from one side of the body to the other at the
        // turning points.
        if (sine > 0.9f) _glitterZ[i] = this.Animator.transform.position.z + 0.01f;
        else if (sine < -0.9f) _glitterZ[i] = this.Animator.transform.position.z - 0.01f;

        resultGlitterX = startXGlitter + offsetX * 2.2f * (i % 2 == 0 ? 1 : -1);
        resultGlitterY = startYGlitter + offsetY;

        this._glitter[i].transform.position = new Vector3(resultGlitterX, resultGlitterY, _glitterZ[i]);
      }
    }

    /// <summary>
    /// Copies the integrated position to the transform and applies the pending facing. It draws a
    /// clip only while Render and _repeatAnimations are both true, and hides body, arms and glitter
    /// when Render is false.
    /// </summary>
    public void RenderPlayer(float accumulator)
    {
      this.Animator.transform.position = new Vector3(PositionX, PositionY, this.Animator.transform.position.z);
      this.FacesRight = _willFaceRight;

      if (Render && _repeatAnimations)
      {
        RenderPotionMaster();
      }

      if (!Render)
      {
        this.Animator.gameObject.SetActive(false);
        this._arms.gameObject.SetActive(false);
        HideGlitter();
      }
    }

    public void HideGlitter()
    {
      for (int i = 0; i < NUMBER_OF_GLITTERS; i++)
      {
        this._glitter[i].gameObject.SetActive(false);
      }
    }

    /// <summary>
    /// Recorded every grounded frame after gravity, so it holds the most recent position where the
    /// player stood.
    /// </summary>
    private void ManageLastStandingPoint()
    {
      if (Grounded)
      {
        this._lastStandingPoint = new Vector2(this.PositionX, this.PositionY);
      }
    }

    /// <summary>
    /// A grab ends after GRABBED_TIME_LIMIT seconds or after more than 40 presses. While grabbed on
    /// the ground the pose is Standing.
    /// </summary>
    private void ManageGrabbed(float deltaTime)
    {
      if (Grabbed)
      {
        if (Grounded) this.PlayerState = PlayerStates.Standing;
        this._grabbedTime += deltaTime;
        if (_grabbedTime > GRABBED_TIME_LIMIT)
        {
          this.Grabbed = false;
        }
        else if (_grabbedPresses > 40)
        {
          this.Grabbed = false;
          this._grabbedPresses = 0;
        }
        else
        {
          CaptureAllKindOfPushes();
        }
      }

      // Being caught has no time limit: only more than 40 presses end it. The timer still
      // increases here.
      if (WasCaught)
      {
        this._grabbedTime += deltaTime;
        if (_grabbedPresses > 40)
        {
          this.WasCaught = false;
          this._grabbedPresses = 0;
        }
        else
        {
          CaptureAllKindOfPushes();
        }
      }
    }

    /// <summary>
    /// Counts each new press of fire, jump or any direction once, using the same latches as normal
    /// controls. Example: 20 fire taps and 21 jump taps reach 41, which is above 40 and frees the
    /// player on the next ManageGrabbed.
    /// </summary>
    private void CaptureAllKindOfPushes()
    {
      if (Controls.IsFirePressed() && !_shootKeyPushed)
      {
        _shootKeyPushed = true;
        _grabbedPresses++;
      }
      else if (!Controls.IsFirePressed()) _shootKeyPushed = false;

      if (Controls.IsJumpPressed() && !_jumpKeyPushed)
      {
        _jumpKeyPushed = true;
        _grabbedPresses++;
      }
      else if (!Controls.IsJumpPressed()) _jumpKeyPushed = false;

      if (Controls.IsDownPressed() && !_downPushed)
      {
        _downPushed = true;
        _grabbedPresses++;
      }
      else if (!Controls.IsDownPressed()) _downPushed = false;

      if (Controls.IsUpPressed() && !_upPushed)
      {
        _upPushed = true;
        _grabbedPresses++;
      }
      else if (!Controls.IsUpPressed()) _upPushed = false;

      if (Controls.IsLeftPressed() && !_leftPushed)
      {
        _leftPushed = true;
        _grabbedPresses++;
      }
      else if (!Controls.IsLeftPressed()) _leftPushed = false;

      if (Controls.IsRightPressed() && !_rightPushed)
      {
        _rightPushed = true;
        _grabbedPresses++;
      }
      else if (!Controls.IsRightPressed()) _rightPushed = false;
    }

    /// <summary>
    /// These flags live for one frame only; the code that detects the terrain must set them again
    /// before the next update reads them.
    /// </summary>
    private void DeactivateThingsAtTheEndOfUpdate()
    {
      this.IsInIce = false;
      this.IsInSnow = false;
      this.IsInBlood = false;
      this.IsInSlipping = false;
    }

    /// <summary>
    /// Adds gravity and then flips it when the player's feet cross the world's lower boundary. Each
    /// flip happens only once per crossing because it checks the current NormalGravity first.
    /// </summary>
    protected override void ApplyGravity(float deltaTime)
    {
      if (!this.GravityWorks) return;

      AddGravityToVelocity(deltaTime);

      if (!_stayUpPlayer)
      {
        // Feet below POS_LOWER_WORLD invert gravity and launch at -JUMPVELOCITY (-300), away from
        // the new floor. Coming back above restores normal gravity with +300.
        if (this.PositionY - this.Height / 2 < MainGameScript2.POS_LOWER_WORLD)
        {
          if (NormalGravity)
          {
            // Clearing jump stage and dash flags before flipping lets the player double jump again
            // after the bounce. A slide in progress is left untouched.
            ResetDoubleJumpBasedParameters();
            NormalGravity = false;
            VelocityY = -JUMPVELOCITY;
            this._shooting = false;
          }
        }
        else
        {
          if (!NormalGravity)
          {
            ResetDoubleJumpBasedParameters();
            NormalGravity = true;
            VelocityY = JUMPVELOCITY;
            this._shooting = false;
          }
        }
      }
    }

    /// <summary>
    /// Player input is ignored entirely while control is locked, paralysed or dead; otherwise the
    /// order is movement, jump, shoot, weapon change.
    /// </summary>
    private void MovingShootingJumping(float deltaTime, Fairy fairy)
    {
      if (NoControl || ActivateParalisis || Dead) return;

      Moving(deltaTime, fairy);
      Jumping();
      Shooting(fairy, deltaTime);
      ChangingWeapon();
    }

    /// <summary>
    /// Each weapon-change button moves one step per press, using its own latch.
    /// </summary>
    private void ChangingWeapon()
    {
      if (Controls.IsChangeWeaponLeftPressed() && !_changeLeftPressed)
      {
        ChangeAttack(-1);
        _changeLeftPressed = true;
      }
      else if (!Controls.IsChangeWeaponLeftPressed())
      {
        _changeLeftPressed = false;
      }

      if (Controls.IsChangeWeaponRightPressed() && !_changeRightPressed)
      {
        ChangeAttack(1);
        _changeRightPressed = true;
      }
      else if (!Controls.IsChangeWeaponRightPressed())
      {
        _changeRightPressed = false;
      }
    }

    /// <summary>
    /// Cycles AttackState through the unlocked weapons and recolours the burst. Level 1 toggles
    /// between NormalPotion and Lightning, level 2 cycles three weapons, and level 3 cycles all
    /// four. At level 0 the weapon stays the same, but the burst still plays.
    /// </summary>
    private void ChangeAttack(int direction)
    {
      // The previous burst is hidden before it is replaced, so a quick series of changes leaves
      // only the newest burst visible.
      if (_pixelEffect != null) _pixelEffect.HideAll();

      _pixelEffect = new Effects.PixelsEffect("WhitePixel", -0.12f, 5, 120, 0.97f, 5, 20, 0.98f, 5, 0.1f, NormalGravity, false, true);

      if (_haveWeapon > 0)
      {
        if (_haveWeapon == 1)
        {
          // At level 1, any weapon other than NormalPotion goes back to NormalPotion, whichever
          // direction was pressed.
          if (AttackState == AttackStates.NormalPotion) AttackState = AttackStates.Lightning;
          else AttackState = AttackStates.NormalPotion;
        }
        else if (_haveWeapon == 2)
        {
          if (AttackState == AttackStates.NormalPotion)
          {
            // Example at level 2, stepping right: NormalPotion goes to Lightning, Lightning to
            // IceFire, and IceFire back to NormalPotion; stepping left runs the same cycle in
            // reverse.
            if (direction == 1) AttackState = AttackStates.Lightning;
            else AttackState = AttackStates.IceFire;
          }
          else if (AttackState == AttackStates.Lightning)
          {
            if (direction == 1) AttackState = AttackStates.IceFire;
            else AttackState = AttackStates.NormalPotion;
          }
          else if (AttackState == AttackStates.IceFire)
          {
            if (direction == 1) AttackState = AttackStates.NormalPotion;
            else AttackState = AttackStates.Lightning;
          }
        }
        else if (_haveWeapon == 3)
        {
          if (AttackState == AttackStates.NormalPotion)
          {
            if (direction == 1) AttackState = AttackStates.Lightning;
            else AttackState = AttackStates.Dash;
          }
          else if (AttackState == AttackStates.Lightning)
          {
            if (direction == 1) AttackState = AttackStates.IceFire;
            else AttackState = AttackStates.NormalPotion; 
          }
          else if (AttackState == AttackStates.IceFire)
          {
            if (direction == 1) AttackState = AttackStates.Dash;
            else AttackState = AttackStates.Lightning;
          }
          else if (AttackState == AttackStates.Dash)
          {
            if (direction == 1) AttackState = AttackStates.NormalPotion;
            else AttackState = AttackStates.IceFire;
          }
        }
      }

      // The burst colour matches the weapon that was selected after the change.
      if (AttackState == AttackStates.NormalPotion) _pixelEffect.PixelColor = NESColors.Red1;
      else if (AttackState == AttackStates.Lightning) _pixelEffect.PixelColor = NESColors.Violet1;
      else if (AttackState == AttackStates.IceFire) _pixelEffect.PixelColor = NESColors.Blue4;
      else if (AttackState == AttackStates.Dash) _pixelEffect.PixelColor = NESColors.Teal1;
    }

    /// <summary>
    /// The fairy charge logic runs every frame before the shot latch is checked. A player shot
    /// fires once per fire press and never during a dash.
    /// </summary>
    private void Shooting(Fairy fairy, float deltaTime)
    {
      ShootingFairy(fairy, deltaTime);

      if (Controls.IsFirePressed() && !_shootKeyPushed && !_dashing)
      {
        _shootKeyPushed = true;

        ShootDirection direction = DecideDirectionOfShoot();
        Shot shot = null;

        // Each attack method returns null when its shot cap or cooldown blocks it. The latch was
        // already set above, so holding fire does not retry until the button is released.
        if (AttackState == AttackStates.NormalPotion)
        {
          shot = NormalPotionAttack(direction);
        }
        else if (AttackState == AttackStates.Lightning)
        {
          shot = LightningAttack(direction);
        }
        else if (AttackState == AttackStates.IceFire)
        {
          shot = IceFireAttack(direction);
        }
        else if (AttackState == AttackStates.Dash && !_slideDashActive && !_pogoKickActive)
        {
          shot = SonicBoomPlayerAttack(direction);
        }

        if (shot != null)
        {
          this._shooting = true;

          if (!_crouched)
          {
            // Precedence is: rising fast, then falling fast, then any other airborne state, then
            // grounded. Example: VelocityY 120 under normal gravity picks a jumping attack even if
            // Grounded is still true.
            if (VelocityY > VY_LIMIT_SHOT && NormalGravity || VelocityY < -VY_LIMIT_SHOT && !NormalGravity)
            {
              if (IsAttackingUp(direction)) PlayerState = PlayerStates.AttackingJumpingUp;
              else if (IsAttackingDown(direction)) PlayerState = PlayerStates.AttackingJumpingDown;
              else PlayerState = PlayerStates.AttackingJumping;
            }
            else if ((VelocityY < -VY_LIMIT_SHOT && NormalGravity) || (VelocityY > VY_LIMIT_SHOT && !NormalGravity))
            {
              if (IsAttackingUp(direction)) PlayerState = PlayerStates.AttackingFallingUp;
              else if (IsAttackingDown(direction)) PlayerState = PlayerStates.AttackingFallingDown;
              else PlayerState = PlayerStates.AttackingFalling;
            }
            else if (!Grounded)
            {
              if (IsAttackingUp(direction)) PlayerState = PlayerStates.AttackingMidAirUp;
              else if (IsAttackingDown(direction)) PlayerState = PlayerStates.AttackingMidAirDown;
              else PlayerState = PlayerStates.AttackingMidAir;
            }
            else if (Grounded)
            {
              // The horizontal threshold is 20. Below it an upward shot uses AttackingUp, above it
              // (off ice) a walking attack is used, and at exactly 20 any direction gives plain
              // Attacking.
              if (IsAttackingUp(direction) && Math.Abs(VelocityX) < 20f)
              {
                PlayerState = PlayerStates.AttackingUp;
              }
              else if (Math.Abs(VelocityX) > 20f && !_isInIce)
              {
                if (IsAttackingUp(direction)) PlayerState = PlayerStates.AttackingWalkingUp;
                else PlayerState = PlayerStates.AttackingWalking;
              }
              else
              {
                PlayerState = PlayerStates.Attacking;
              }
            }
          }
          else
          {
            PlayerState = PlayerStates.AttackingCrouching;
          }

          // Walking attacks animate the arms overlay over the legs, so the arms clip restarts;
          // every other attack restarts the body clip.
          if (PlayerState == PlayerStates.AttackingWalking || PlayerState == PlayerStates.AttackingWalkingUp)
          {
            _arms.PlayFromFrame(0);
          }
          else
          {
            Animator.PlayFromFrame(0);
          }

          // The shot joins the list passed in by the caller, where the next attack's cap check
          // will count it.
          _shotList.Add(shot);
        }
      }
      else if (!Controls.IsFirePressed()) _shootKeyPushed = false;
    }

    /// <summary>
    /// Diagonal-up directions count as upward attacks for every weapon except IceFire, where only
    /// straight Up does. This matches IceFireAttack, which centres only straight vertical shots.
    /// </summary>
    private bool IsAttackingUp(ShootDirection direction)
    {
      bool isAttackingUp;

      if (direction == ShootDirection.Up || ((direction == ShootDirection.UpLeft ||
          direction == ShootDirection.UpRight) && AttackState != AttackStates.IceFire))
      {
        isAttackingUp = true;
      }
      else
      {
        isAttackingUp = false;
      }

      return isAttackingUp;
    }

    /// <summary>
    /// Any of the three downward directions counts as downward; Crouched does not.
    /// </summary>
    private bool IsAttackingDown(ShootDirection direction)
    {
      bool isAttackingDown;

      if (direction == ShootDirection.Down || direction == ShootDirection.DownLeft ||
          direction == ShootDirection.DownRight)
      {
        isAttackingDown = true;
      }
      else
      {
        isAttackingDown = false;
      }

      return isAttackingDown;
    }

    /// <summary>
    /// Holding fire charges the fairy while it is idle, active and following the player, and it
    /// switches to Charging after 0.2 seconds. Releasing fire launches a dash if the charge passed
    /// CHARGE_TIME, and the charge resets on every release.
    /// </summary>
    private void ShootingFairy(Fairy fairy, float deltaTime)
    {
      // Cleared at the start of each call, so it is true only on the release frame that launched a
      // normal fairy dash.
      FairyIsDashing = false;
      if (fairy == null)
        return;

      if (Controls.IsFirePressed() && !fairy.Dashing && fairy.State != Fairy.StateFairy.Healing && fairy.FairyActivated && fairy.MovingWithPlayer)
      {
        fairy.ChargeShot += deltaTime;
        if (fairy.ChargeShot > 0.2f)
        {
          // The charge sound starts only on the frame the fairy enters Charging, so it does not
          // restart every frame.
          if (fairy.State != Fairy.StateFairy.Charging)
          {
            SoundAssets.SoundAssets.PlaySoundFairy("charge", 1f);
          }
          fairy.State = Fairy.StateFairy.Charging;
        }
      }
      else
      {
        SoundAssets.SoundAssets.StopSoundFairy("charge");

        if (fairy.ChargeShot > Fairy.CHARGE_TIME)
        {
          if (fairy.ChargeShot > Fairy.CHARGE_TIME_SUPER && SaveLoad.savedSettings.fairyCheatCodeActive)// 5 seconds, cheat code
          {
            SoundAssets.SoundAssets.PlaySound("fairyShot");
            fairy.SuperDashing = true;
          }
          else
          {
            ShootDirection direction = DecideDirectionOfShoot();
            fairyAttack(direction, fairy.ChargeShot, fairy);
            FairyIsDashing = true;
          }
        }
        fairy.ChargeShot = 0;
      }
    }

    /// <summary>
    /// Every weapon branch sends the fairy on the same normal dash; the direction comes from the
    /// current input.
    /// </summary>
    private void fairyAttack(ShootDirection direction, float timeCharged, Fairy fairy)
    {
      Shot shot = null;

      if (AttackState == AttackStates.NormalPotion)
      {
        NormalFairyAttack(shot, direction, fairy);
      }
      else if (AttackState == AttackStates.Lightning)
      {
        NormalFairyAttack(shot, direction, fairy);
      }
      else if (AttackState == AttackStates.IceFire)
      {
        NormalFairyAttack(shot, direction, fairy);
      }
      else if (AttackState == AttackStates.Dash)
      {
        NormalFairyAttack(shot, direction, fairy);
      }

    }
      
    /// <summary>
    /// Starts a fairy dash only if the fairy is not already dashing. It restarts the fairy's timers
    /// and sets its vertical speed from the shot direction.
    /// </summary>
    private void NormalFairyAttack(Shot shot, ShootDirection direction, Fairy fairy)
    {
      if (!fairy.Dashing)
      {
        SoundAssets.SoundAssets.PlaySound("fairyShot");
        fairy.Dashing = true;
        fairy.FairyDashNumber++;
        fairy.State = Fairy.StateFairy.AttackingStart;
        fairy.DashingTime = 0;
        fairy.StateTime = 0f;
        fairy.DashingDirection = direction;
        // Crouched counts as downward here. Down and up are relative to the floor, so the sign of
        // VY_LIMIT_SHOT flips with gravity.
        if (direction == ShootDirection.Down || direction == ShootDirection.DownLeft || direction == ShootDirection.DownRight || direction == ShootDirection.Crouched)
        {
          if (NormalGravity)
          {
            fairy.VelocityY = -VY_LIMIT_SHOT;
          }
          else
          {
            fairy.VelocityY = VY_LIMIT_SHOT;
          }
        }
        else if (direction == ShootDirection.Up || direction == ShootDirection.UpLeft || direction == ShootDirection.UpRight)
        {
          if (NormalGravity)
          {
            fairy.VelocityY = VY_LIMIT_SHOT;
          }
          else
          {
            fairy.VelocityY = -VY_LIMIT_SHOT;
          }
        }
        else
        {
          // Normal shots send the fairy straight across with no vertical speed.
          fairy.VelocityY = 0;
        }
      }
    }

    /// <summary>
    /// One jump press picks the first move that applies: a normal jump, then a slide, then a double
    /// jump, then a pogo kick. The branches are tested in that order.
    /// </summary>
    private void Jumping()
    {
      if (Controls.IsJumpPressed() && !_jumpKeyPushed)
      {
        _jumpKeyPushed = true;
        // A normal jump works on the ground or within 0.05 seconds of leaving it. With weapon
        // level 3, holding down turns the press into a slide instead, and nothing happens during a
        // slide.
        if ((Grounded || TimeOutOfGround < 0.05) && (!CheckDownPressedInversion() || HaveWeapon < 3) && !_slideDashActive)
        {
          NormalJump(true);

          // The jump dust appears 12 pixels toward the floor, which is below under normal gravity
          // and above when inverted.
          new Effects.DustEffect("DustB", PositionX, NormalGravity ? PositionY - 12 : PositionY + 12,
            this.Animator.transform.position.z - 0.01f, FacesRight, NormalGravity);
        }
        else if (Grounded && CheckDownPressedInversion() && HaveWeapon >= 3)
        {
          Slide();
        }
        else if (HaveWeapon >= 3 && _jumps <= 1 && !_slideDashActive && !_pogoKickActive)
        {
          DoubleJump();
        }
        else if (_jumps == 2 && CheckDownPressedInversion() && !_slideDashActive && !_pogoKickActive)
        {
          PogoKick();
        }
      }
      else if (!Controls.IsJumpPressed()) _jumpKeyPushed = false;
    }

    /// <summary>
    /// When inverted Y is enabled and gravity is flipped, the up button counts as down, so "down"
    /// keeps meaning toward the current floor.
    /// </summary>
    private bool CheckDownPressedInversion()
    {
      bool returnValue = false;
      bool invertYAxisConfig = SaveLoad.savedSettings.invertYAxis == 1;

      if (!invertYAxisConfig || NormalGravity)
      {
        returnValue = Controls.IsDownPressed();
      }
      else
      {
        returnValue = Controls.IsUpPressed();
      }

      return returnValue;
    }

    /// <summary>
    /// Mirror of CheckDownPressedInversion: under inverted gravity with the setting on, the down
    /// button counts as up.
    /// </summary>
    private bool CheckUpPressedInversion()
    {
      bool returnValue = false;
      bool invertYAxisConfig = SaveLoad.savedSettings.invertYAxis == 1;

      if (!invertYAxisConfig || NormalGravity)
      {
        returnValue = Controls.IsUpPressed();
      }
      else
      {
        returnValue = Controls.IsDownPressed();
      }

      return returnValue;
    }

    /// <summary>
    /// Starts a ground slide at twice walking speed (240) in the facing direction. It locks
    /// horizontal input and marks the dash, and nulls _playerShot so ManageDash builds a fresh
    /// damage shot.
    /// </summary>
    private void Slide()
    {
      if (!this._slideDashActive)
      {
        if (FacesRight) VelocityX = 2f * MOVE_VELOCITY;
        else VelocityX = -2f * MOVE_VELOCITY;

        _playerState = PlayerStates.SlideDashing;
        _shooting = false;
        this._blockXVelocity = true;
        this._dashing = true;
        this._slideDashActive = true;

        SoundAssets.SoundAssets.PlaySound("dashPlayer");
        _playerShot = null;
      }
    }

    /// <summary>
    /// Launches downward toward the floor at full jump speed. If the player is already moving, it
    /// also adds a 1.4x (168) horizontal push in the facing direction, which makes the render use
    /// the diagonal clip.
    /// </summary>
    private void PogoKick()
    {
      if (NormalGravity) VelocityY = -JUMPVELOCITY;
      else VelocityY = JUMPVELOCITY;

      if (VelocityX != 0)
      {
        if (FacesRight) VelocityX = 1.4f * MOVE_VELOCITY;
        else VelocityX = -1.4f * MOVE_VELOCITY;
      }
      // Setting Grounded to false through the property here skips the landing reset that a true
      // value would trigger.
      this.Grounded = false;
      _playerState = PlayerStates.PogoKick;
      _shooting = false;
      this._blockXVelocity = true;
      this._dashing = true;
      this._pogoKickActive = true;

      SoundAssets.SoundAssets.PlaySound("dashPlayer");
      _playerShot = null;
    }

    /// <summary>
    /// Example: 300 normally, 150 in snow and 225 in blood. Snow is checked first, so it wins if
    /// both are set.
    /// </summary>
    private void NormalJump(bool sound)
    {
      float jumpVelocity = JUMPVELOCITY;

      if (IsInSnow)
        jumpVelocity = jumpVelocity / 2f;
      else if (IsInBlood)
        jumpVelocity *= 0.75f;

      if (NormalGravity) VelocityY = jumpVelocity;
      else VelocityY = -jumpVelocity;
      this.Grounded = false;
      // Stage 1 still allows the double jump.
      _jumps = 1;
      _playerState = PlayerStates.Jumping;
      _shooting = false;

      if (sound) SoundAssets.SoundAssets.PlaySound("playerJump");
    }

    /// <summary>
    /// While dashing, keeps a dash damage shot glued to the player and typed by the current weapon.
    /// It also times out slides and turns the player to face the direction of travel during slides
    /// and pogo kicks.
    /// </summary>
    private void ManageDash(float deltaTime)
    {
      if (_dashing)
      {
        // A new shot is built when none exists or when its animator is gone, so a dash shot that
        // another part of the game removed is replaced on the next frame.
        if (_playerShot == null || _playerShot.Animator == null)
        {
          _playerShot = new Shot(_arms, FacesRight, NormalGravity, this.PositionX, this.PositionY);
        }

        _playerShot.PositionX = this.PositionX;
        _playerShot.PositionY = this.PositionY;
        _playerShot.ShotType = Shot.Type.PlayerDash;
        _playerShot.UseNotCenteredShot = true;
        _playerShot.InflictedDamagePosition = CalculateInflictedDamagePosition();

        SelectTypeOfDash();

        if (this._slideDashActive)
        {
          _slideDashTimer += deltaTime;
          // A slide lasts 0.4 seconds. IsInSlipping is cleared every frame, so a slide on slippery
          // ground continues only while the terrain keeps reporting it.
          if (_slideDashTimer > 0.4f && !IsInSlipping)
          {
            ResetSlideDashParameters();
          }
          else if (VelocityX
                   == 0f)
          {
            // A slide that loses all horizontal speed ends at once and stops the playing sounds.
            ResetSlideDashParameters();
            SoundAssets.SoundAssets.StopSounds();
          }
        }
      }

      if (PlayerState == PlayerStates.SlideDashing || PlayerState == PlayerStates.PogoKick)
      {
        if (VelocityX > 0)
        {
          FacesRight = true;
          _willFaceRight = true;
        }
        else if (VelocityX < 0)
        {
          FacesRight = false;
          _willFaceRight = false;
        }
      }
    }

    /// <summary>
    /// Places the damage point 10 pixels ahead in each axis of motion. Example: VelocityX 240 and
    /// VelocityY -300 give (x+10, y-10); zero speed on an axis leaves it at the centre.
    /// </summary>
    private Vector2 CalculateInflictedDamagePosition()
    {
      float x = PositionX;
      float y = PositionY;

      if (VelocityX > 0f)
      {
        x += 10;
      }
      else if (VelocityX < 0)
      {
        x -= 10;
      }

      if (VelocityY > 0)
      {
        y += 10;
      }
      else if (VelocityY < 0f)
      {
        y -= 10;
      }

      return new Vector2(x, y);
    }

    /// <summary>
    /// Bounce after a dash hits something. A pogo kick turns into a silent normal jump, and a slide
    /// turns into a backward mini jump. Either way InvincibilityTime becomes 2.0 unless it is
    /// negative from DoPlayerInvincible.
    /// </summary>
    public void Rebound()
    { 
      if (_pogoKickActive)
      {
        ResetDoubleJumpBasedParameters();
        NormalJump(false);
      }
      else if (_slideDashActive)
      {
        ResetSlideDashParameters();
        MiniJump();
      }
      SoundAssets.SoundAssets.PlaySound("dashRebound");
      MainGameScript2.ActivateScreenShake(0.1f, 0.01f);
      // With InvincibilityTime at 2.0, BeingHit (which needs more than 2.2) still rejects hits
      // until the timer passes 2.2.
      if (this.InvincibilityTime >= 0f) this.InvincibilityTime = 2.0f;
    }

    /// <summary>
    /// Small hop (60) away from the facing direction at walking speed. _jumps of 3 blocks both
    /// double jump and pogo, and horizontal input stays locked until landing resets it.
    /// </summary>
    private void MiniJump()
    {
      if (NormalGravity) VelocityY = JUMPVELOCITY * 0.2f;
      else VelocityY = -JUMPVELOCITY * 0.2f;

      if (FacesRight) VelocityX = -MOVE_VELOCITY;
      else VelocityX = MOVE_VELOCITY;
      this.Grounded = false;
      _jumps = 3;
      _playerState = PlayerStates.Jumping;
      _shooting = false;
      this._blockXVelocity = true;
    }

    /// <summary>
    /// Clears jump stage and dash flags on landing, on a hit or on a gravity flip. It does nothing
    /// during a slide so the slide's own timer can end it. An airborne player switches to Jumping
    /// unless Waking or without control.
    /// </summary>
    private void ResetDoubleJumpBasedParameters()
    {
      if (!this._slideDashActive)
      {
        this._jumps = 0;
        this._blockXVelocity = false;
        this._dashing = false;
        this._pogoKickActive = false;
        if (!this.Grounded && _playerState != PlayerStates.Waking && !NoControl) _playerState = PlayerStates.Jumping;
      }
    }

    /// <summary>
    /// Ends a slide and unlocks movement, leaving the player Falling in the air or Crouch on the
    /// ground.
    /// </summary>
    private void ResetSlideDashParameters()
    {
      this._blockXVelocity = false;
      this._dashing = false;
      this._slideDashActive = false;
      this._slideDashTimer = 0;
      if (!this.Grounded) this._playerState = PlayerStates.Falling;
      else this._playerState = PlayerStates.Crouch;
    }

    /// <summary>
    /// Second jump at 0.75 of jump speed (225); stage 2 makes the pogo kick the only remaining air
    /// move.
    /// </summary>
    public void DoubleJump()
    {
      if (NormalGravity) VelocityY = JUMPVELOCITY * 0.75f;
      else VelocityY = -JUMPVELOCITY * 0.75f;
      this.Grounded = false;
      _jumps = 2;
      _playerState = PlayerStates.DoubleJumping;
      _shooting = false;

      SoundAssets.SoundAssets.PlaySound("doubleJump");
    }

    /// <summary>
    /// The dash shot's damage type follows the current weapon every frame, so changing weapon
    /// during a dash changes its type.
    /// </summary>
    private void SelectTypeOfDash()
    {
      if (AttackState == AttackStates.NormalPotion) _playerShot.DashType = Shot.TypeOfDash.Normal;
      else if (AttackState == AttackStates.Lightning) _playerShot.DashType = Shot.TypeOfDash.Lightning;
      else if (AttackState == AttackStates.IceFire) _playerShot.DashType = Shot.TypeOfDash.IceFire;
      else if (AttackState == AttackStates.Dash) _playerShot.DashType = Shot.TypeOfDash.SonicBoomPlayer;
    }

    /// <summary>
    /// Sets walking velocity and the movement-related poses from input. It also handles looking up
    /// (which checks doors), crouching, and the idle timer that sends the fairy to rest.
    /// </summary>
    private void Moving(float deltaTime, Fairy fairy)
    {
      // During dashes and rebounds the locked velocity must survive, so no movement or pose logic
      // runs.
      if (_blockXVelocity) return;

      // Captured before Move changes the state, so the dust check below fires only on the frame
      // walking starts from standing.
      bool standingPlayer = PlayerState == PlayerStates.Standing || PlayerState == PlayerStates.Standing2;
      if (Controls.IsLeftPressed())
      {
        // On ice, velocity is not reset each frame, so Move only adds speed from a standstill;
        // after that the direction button just turns the player and momentum carries on.
        if ((!_isInIce || VelocityX == 0) && !_crouched && _playerState != PlayerStates.DashRebound)
        {
          Move(false);
        }
        else
        {
          _willFaceRight = false;
        }
        if (Grounded && IsInIce && !_shooting)  PlayerState = PlayerStates.Walking;
        
        if (VelocityX != 0f && standingPlayer && PlayerState == PlayerStates.Walking)
        new Effects.DustEffect("Dust", PositionX, NormalGravity ? PositionY - 12 : PositionY + 12,
          this.Animator.transform.position.z - 0.01f, _willFaceRight, NormalGravity);

      }
      else if (Controls.IsRightPressed())
      {
        if ((!_isInIce || VelocityX == 0) && !_crouched && _playerState != PlayerStates.DashRebound)
        {
          Move(true);
        }
        else
        {
          _willFaceRight = true;
        }
        if (Grounded && IsInIce && !_shooting) PlayerState = PlayerStates.Walking;

        if (VelocityX != 0f && standingPlayer && PlayerState == PlayerStates.Walking)
          new Effects.DustEffect("Dust", PositionX, NormalGravity ? PositionY - 12 : PositionY + 12,
            this.Animator.transform.position.z - 0.01f, _willFaceRight, NormalGravity);

      }
      else if (Grounded && !_shooting || Grounded && PlayerState == PlayerStates.AttackingFalling)
      {
        _playerState = PlayerStates.Standing;
        _shooting = false;
      }
      
      if (CheckUpPressedInversion() && Grounded)
      {
        if (!_shooting && !Controls.IsLeftPressed() && !Controls.IsRightPressed()) PlayerState = PlayerStates.LookingUp;
        // The door check runs once per up press through the _upPushed latch, so holding up cannot
        // bounce between a door pair.
        if (!_upPushed)
        {
          _upPushed = true;

          ManageDoors(fairy);
        }
      }
      else if (!CheckUpPressedInversion()) _upPushed = false;

      // Crouching holds while down is pressed on the ground, but keeps an attack pose if one is
      // showing.
      if (CheckDownPressedInversion() && Grounded)
      {
        if (!_shooting) PlayerState = PlayerStates.Crouch;
        _crouched = true;
      }
      else
      {
        _crouched = false;
      }

      // The idle timer runs only while standing without fire. Example: after 5 seconds the state
      // becomes Standing2 and the fairy rests with RestTime reset once on entry; any other state
      // resets the timer and wakes the fairy.
      if (((PlayerState == PlayerStates.Standing) || PlayerState == PlayerStates.Standing2) && !Controls.IsFirePressed())
      {
        _standingTimer += deltaTime;
        if (_standingTimer > 5f)
        {
          PlayerState = PlayerStates.Standing2;
          if (fairy != null)
          {
            if (fairy.State != Fairy.StateFairy.Rest)
            {
              fairy.RestTime = 0;
            }
            fairy.State = Fairy.StateFairy.Rest;
          }
        }
      }
      else
      {
        if (fairy != null)
        {
          if (fairy.State == Fairy.StateFairy.Rest)
          {
            fairy.State = Fairy.StateFairy.Moving;
          }
        }
        _standingTimer = 0;
      }
    }

    /// <summary>
    /// Teleports between the two ends of each door pair when the player is within 7 pixels
    /// horizontally and 16 vertically of one end. The fairy is moved beside the player so it does
    /// not trail across the level.
    /// </summary>
    private void ManageDoors(Fairy fairy)
    {
      Dictionary<int, MainGameScript2.DoorTuple> doors = MainGameScript2.doorsDictionary;
      foreach (var door in doors)
      {
        if (Math.Abs(PositionX - door.Value.Door1.x) < 7)
        {
          if (Math.Abs(PositionY - door.Value.Door1.y) < 16)
          {
            SoundAssets.SoundAssets.PlaySound("littleDoor");
            PositionX = door.Value.Door2.x;
            PositionY = door.Value.Door2.y;
            if (fairy != null)
            {
              fairy.Animator.transform.position = new Vector3(PositionX - 10,
                PositionY + 8, fairy.Animator.transform.position.z);
            }
            // After jumping from Door1 to Door2, skipping the Door2 check keeps the same pair from
            // sending the player straight back.
            continue;
          }
        } 
        if (Math.Abs(PositionX - door.Value.Door2.x) < 7)
        {
          if (Math.Abs(PositionY - door.Value.Door2.y) < 16)
          {
            SoundAssets.SoundAssets.PlaySound("littleDoor");
            PositionX = door.Value.Door1.x;
            PositionY = door.Value.Door1.y;
            if (fairy != null)
            {
              fairy.Animator.transform.position = new Vector3(PositionX - 10,
                PositionY + 8, fairy.Animator.transform.position.z);
            }
          }
        }
      }
    }

    /// <summary>
    /// Adds one step of walking speed to VelocityX, which the update has already zeroed except on
    /// ice. Example: 120, or 60 in snow or blood.
    /// </summary>
    private void Move(bool moveRight)
    {
      if (moveRight)
      {
        VelocityX += MOVE_VELOCITY;
        _willFaceRight = true;
      }
      else
      {
        VelocityX -= MOVE_VELOCITY;
        _willFaceRight = false;
      }

      if (_isInSnow || _isInBlood)
        VelocityX *= 0.5f;

      // Grounded walking replaces a normal pose, a falling attack or a crouching attack. The
      // Invincible test sits outside the Grounded check, so while invincible Move sets Walking
      // even in the air.
      if (Grounded && (!_shooting ||
                       (_shooting && _playerState == PlayerStates.AttackingFalling) ||
                       (_shooting && _playerState == PlayerStates.AttackingCrouching)) || Invincible)
      {
        this._playerState = PlayerStates.Walking;
        if (_shooting) _shooting = false;
      }
    }

    /// <summary>
    /// Down beats up. Down on the ground means Crouched, and in the air it becomes a down diagonal
    /// when left or right is held. Up becomes a diagonal whether grounded or not.
    /// </summary>
    private ShootDirection DecideDirectionOfShoot()
    {
      ShootDirection direction = ShootDirection.Normal;

      if (CheckDownPressedInversion())
      {
        if (!Grounded)
        {
          if (Controls.IsLeftPressed())
            direction = ShootDirection.DownLeft;
          else if (Controls.IsRightPressed())
            direction = ShootDirection.DownRight;
          else
            direction = ShootDirection.Down;
        }
        else direction = ShootDirection.Crouched;
      }
      else if (CheckUpPressedInversion())
      {
        if (Controls.IsLeftPressed())
          direction = ShootDirection.UpLeft;
        else if (Controls.IsRightPressed())
          direction = ShootDirection.UpRight;
        else
          direction = ShootDirection.Up;          
      }
      else
      {
        direction = ShootDirection.Normal;
      }
      return direction;
    }

    /// <summary>
    /// Allows at most 3 live potions, or 4 in super mode or new game plus. PotionsSilenced mutes
    /// only the throw sound.
    /// </summary>
    private Shot NormalPotionAttack(ShootDirection direction)
    {
      Shot shot = null;

      if (_shotList.Where(x => x.ShotType == Shot.Type.Potion).Count() < 3
          || ((MainGameScript2._activateSuperBaduk || MainGameScript2.newGamePlusActive) && _shotList.Where(x => x.ShotType == Shot.Type.Potion).Count() < 4))
      {
        if (!_potionsSilenced)
          SoundAssets.SoundAssets.PlaySound("playerAttack");

        shot = new Shot(_animReference, FacesRight, NormalGravity, 0, 0);
        shot.InitializeNormalPotion(PositionX, PositionY, VelocityX, VelocityY, direction);
        shot.Animator.Play("A Attacking Potion");
      }

      return shot;
    }

    /// <summary>
    /// Allows at most 1 live lightning, or 2 in super mode or new game plus. Vertical and diagonal
    /// bolts start at the centre, and sideways bolts start 10 pixels ahead when facing right or 15
    /// when facing left.
    /// </summary>
    private Shot LightningAttack(ShootDirection direction)
    {
      Shot shot = null;

      if (_shotList.Where(x => x.ShotType == Shot.Type.LightningPotion).Count() < 1 ||
          ((MainGameScript2._activateSuperBaduk || MainGameScript2.newGamePlusActive) && _shotList.Where(x => x.ShotType == Shot.Type.LightningPotion).Count() < 2))
      {
        SoundAssets.SoundAssets.PlaySound("playerAttack");

        shot = new Shot(_animReference, FacesRight, NormalGravity, 0, 0, true, true, true);
        float x = 0;
        float y = PositionY;

        if (direction == ShootDirection.Down || direction == ShootDirection.Up ||
            direction == ShootDirection.DownLeft || direction == ShootDirection.DownRight ||
            direction == ShootDirection.UpLeft || direction == ShootDirection.UpRight)
        {
          x = PositionX;
        }
        else if (FacesRight)
        {
          x = PositionX + 10;
        }
        else
        {
          x = PositionX - 15;
        }

        // Vertical offsets are measured toward or away from the current floor, so they flip sign
        // under inverted gravity: 7 toward the floor when crouched, 10 away from it for upward
        // shots.
        if (direction == ShootDirection.Crouched)
        {
          if (NormalGravity) y = PositionY - 7;
          else y = PositionY + 7;
        }
        else if (direction == ShootDirection.Up || direction == ShootDirection.UpRight || direction == ShootDirection.UpLeft)
        {
          if (NormalGravity) y = PositionY + 10;
          else y = PositionY - 10;
        }

        shot.initializeLightning(x, y, FacesRight, NormalGravity, direction);
      }

      return shot;
    }

    /// <summary>
    /// Limited by a cooldown instead of a count: 0.25 seconds between shots, or 0.20 in super mode
    /// or new game plus. Only straight Up or Down start at the centre; diagonals use the ±10 side
    /// offset.
    /// </summary>
    private Shot IceFireAttack(ShootDirection direction)
    {
      Shot shot = null;

      if (_lastIceFireShoot > 0.25f || ((MainGameScript2._activateSuperBaduk || MainGameScript2.newGamePlusActive) && _lastIceFireShoot > 0.20f))
      {
        SoundAssets.SoundAssets.PlaySound("playerAttack");

        shot = new Shot(_animReference, FacesRight, NormalGravity, 0, 0, true, true, false);
        float x = 0;
        float y = 0;

        if (direction == ShootDirection.Down || direction == ShootDirection.Up)
        {
          x = PositionX;
        }
        else if (FacesRight)
        {
          x = PositionX + 10;
        }
        else
        {
          x = PositionX - 10;
        }

        if (direction == ShootDirection.Crouched)
        {
          if (NormalGravity) y = PositionY - 5;
          else y = PositionY + 5;
        }
        else if (direction == ShootDirection.Up)
        {
          if (NormalGravity) y = PositionY + 5;
          else y = PositionY - 5;
        }
        else
        {
          y = PositionY;
        }

        shot.InitializeIceFire(x, y, FacesRight, NormalGravity, direction);

        // The cooldown timer restarts only when a shot is actually created.
        _lastIceFireShoot = 0;
      }

      return shot;
    }

    /// <summary>
    /// Allows at most 3 live sonic booms, or 4 in super mode or new game plus. The shot starts at
    /// the player's centre, lowered 7 pixels toward the floor when crouched.
    /// </summary>
    private Shot SonicBoomPlayerAttack(ShootDirection direction)
    {
      Shot shot = null;

      if (_shotList.Where(x => x.ShotType == Shot.Type.SonicBoomPlayer).Count() < 3 ||
          ((MainGameScript2._activateSuperBaduk || MainGameScript2.newGamePlusActive) && _shotList.Where(x => x.ShotType == Shot.Type.SonicBoomPlayer).Count() < 4))
      {
        SoundAssets.SoundAssets.PlaySound("sonicBoomPlayer");

        shot = new Shot(_animReference, FacesRight, NormalGravity, 0, 0);
        float x = PositionX;
        float y = PositionY;

        if (direction == ShootDirection.Crouched)
        {
          if (NormalGravity)
            y = PositionY - 7;
          else
            y = PositionY + 7;
        }

        shot.InitializeSonicBoomPlayer(x, y, FacesRight, NormalGravity, direction);
      }

      return shot;
    }

    /// <summary>
    /// Sets the airborne pose from vertical speed. Below -50 (toward the floor) it is Falling, at
    /// 50 or above it is Jumping, and in between while Jumping or Victory in the air it is MidAir.
    /// Shooting, paralysed, waking and crouched states are left alone.
    /// </summary>
    private void ManageJumpAndFall(float deltaTime)
    {
      // While dead or waking, any jump, dash or fall pose is turned into Die so the death or wake
      // sequence is not replaced.
      if (Dead || _playerState == PlayerStates.Waking)
      {
        if (_playerState == PlayerStates.DoubleJumping || _playerState == PlayerStates.PogoKick
            || _playerState == PlayerStates.SlideDashing || _playerState == PlayerStates.Falling
            || _playerState == PlayerStates.Jumping ) _playerState = PlayerStates.Die;
        return;
      }

      // During a double jump or pogo kick, velocity-based poses wait until _animationFinished is
      // set. An active pogo kick also keeps forcing the PogoKick state each frame.
      if (_playerState == PlayerStates.DoubleJumping || _playerState == PlayerStates.PogoKick || _pogoKickActive)
      {
        if (_pogoKickActive) _playerState = PlayerStates.PogoKick;
        if (!_animationFinished)
        {
          return;
        }

        _animationFinished = false;
      }

      if ((VelocityY < -VY_LIMIT_SHOT && NormalGravity) || (VelocityY > VY_LIMIT_SHOT && !NormalGravity))
      {
        if (!_shooting && _playerState != PlayerStates.Paralized && _playerState != PlayerStates.Waking && !_crouched)
          _playerState = PlayerStates.Falling;
      }
      else if (((_playerState == PlayerStates.Jumping || _playerState == PlayerStates.Victory) && _playerState != PlayerStates.MidAir && !Grounded &&
                VelocityY > -VY_LIMIT_SHOT && VelocityY < VY_LIMIT_SHOT))
      {
        if (!_shooting && _playerState != PlayerStates.Paralized && _playerState != PlayerStates.Waking &&
            !_crouched)
          _playerState = PlayerStates.MidAir;
      }
      else if ((VelocityY > VY_LIMIT_SHOT && NormalGravity) || (VelocityY < -VY_LIMIT_SHOT && !NormalGravity))
      {
        if (!_shooting && _playerState != PlayerStates.Paralized && _playerState != PlayerStates.Waking && !_crouched)
          _playerState = PlayerStates.Jumping;
      }
    }

    /// <summary>
    /// Keeps the hit pose while the hit is shown and invincibility lasts. Invincibility ends once
    /// InvincibilityTime passes 1.8, so between 1.8 and 2.2 the player is not invincible, yet
    /// BeingHit still rejects hits.
    /// </summary>
    private void ManageBeingHit(float deltaTime)
    {
     if (!_animationBeingHitFinished && Invincible && _beingHitIsShown && !Dead)
      {
        PlayerState = PlayerStates.BeingHit;

        if (Grounded && _firstTimeGroundedAfterHit)
        {
          this.StateTime = 0;
          _firstTimeGroundedAfterHit = false;
        }
      }

      if (InvincibilityTime > 1.8f && !Dead)
      {
        Invincible = false;
        _firstTimeGroundedAfterHit = true;
      }
    }

    /// <summary>
    /// Knockback moves the player at 120 opposite the facing direction. Once MAX_TIME_PUSH_BACK has
    /// passed since the hit, it ends; a living player gets control back unless grabbed, and a dead
    /// one stops sliding.
    /// </summary>
    private void BeingPushedBackwards()
    {
      if (_pushedBack)
      {
        if (FacesRight && _goLeft)
        {
          VelocityX = -120f;
        }
        else if (_goRight)
        {
          VelocityX = 120f;
        }
      }

      if (this._stateTimeForBeingHit > MAX_TIME_PUSH_BACK)
      {
        if (Dead)
        {
          _pushedBack = false;
          VelocityX = 0;
        }
        else
        {
          if (!Grabbed) this.NoControl = false;
          _pushedBack = false;
          _beingHitIsShown = false;
        }
      }
    }

    /// <summary>
    /// Grants one super life the first time the score reaches 10000, 30000, 80000 and 130000,
    /// except in boss rush. Only one branch runs per frame, and _lastScore jumps to the current
    /// score.
    /// </summary>
    private void CheckForLifeIncrease()
    {
      if (!MainGameScript2.bossRushActive)
      {
        // Example: _lastScore 9000 and _score 35000 grant one life here and set _lastScore to
        // 35000. On the next frame the 30000 branch no longer matches, so that jump yields a
        // single life.
        if (MainGameScript2._lastScore < 10000 && MainGameScript2._score >= 10000)
        {
          this.SuperLifeCounter.GainLife(1);
          SoundAssets.SoundAssets.PlaySound("1up");
          MainGameScript2._lastScore = MainGameScript2._score;
        }
        else if (MainGameScript2._lastScore < 30000 && MainGameScript2._score >= 30000)
        {
          this.SuperLifeCounter.GainLife(1);
          SoundAssets.SoundAssets.PlaySound("1up");
          MainGameScript2._lastScore = MainGameScript2._score;
        }
        else if (MainGameScript2._lastScore < 80000 && MainGameScript2._score >= 80000)
        {
          this.SuperLifeCounter.GainLife(1);
          SoundAssets.SoundAssets.PlaySound("1up");
          MainGameScript2._lastScore = MainGameScript2._score;
        }
        else if (MainGameScript2._lastScore < 130000 && MainGameScript2._score >= 130000)
        {
          this.SuperLifeCounter.GainLife(1);
          SoundAssets.SoundAssets.PlaySound("1up");
          MainGameScript2._lastScore = MainGameScript2._score;
        }
      }
    }

    /// <summary>
    /// In boss rush this paralyses the player and sets InvincibilityTime to -20.
    /// </summary>
    public void ParalizeForBossRush()
    {
      if (MainGameScript2.bossRushActive)
      {
        ActivateParalisis = true;
        InvincibilityTime = -20;
      }
    }

    /// <summary>
    /// Chooses the clip table from the weapon: NormalPotion uses A clips, Lightning B, IceFire C
    /// and Dash D. Glitter visibility is refreshed afterwards.
    /// </summary>
    private void RenderPotionMaster()
    {
      if (AttackState == AttackStates.NormalPotion)
      {
        TakeNormalPotionColour();
      }
      else if (AttackState == AttackStates.Lightning)
      {
        TakeLightningColour();
      }
      else if (AttackState == AttackStates.IceFire)
      {
        TakeIceFireColour();
      }
      else if (AttackState == AttackStates.Dash)
      {
        TakeDashColour();
      }

      RenderGlitter();
    }

    /// <summary>
    /// Glitter shows only for a living player in super mode or new game plus; otherwise every
    /// glitter sprite is hidden.
    /// </summary>
    private void RenderGlitter()
    {
      for (int i = 0; i < NUMBER_OF_GLITTERS; i++)
      {
        if ((MainGameScript2._activateSuperBaduk && !Dead) || (MainGameScript2.newGamePlusActive && !Dead))
        {
          this._glitter[i].gameObject.SetActive(true);
          this._glitter[i].Play("A Glitter");
        }
        else
        {
          this._glitter[i].gameObject.SetActive(false);
        }
      }
    }

    /// <summary>
    /// Plays the A clip for the current state. The arms overlay is hidden first and only the
    /// walking-attack and slide cases turn it back on. Attack cases hook SetShootingToFalse so
    /// _shooting clears when the clip completes. The return value is always null.
    /// </summary>
    private object TakeNormalPotionColour()
    {
      tk2dSpriteAnimationClip clip = null;

      if (PlayerState != PlayerStates.AttackingWalking || PlayerState != PlayerStates.AttackingWalkingUp)
        _arms.gameObject.SetActive(false);

      switch (_playerState)
      {
        case PlayerStates.Standing:

          Animator.Play("A Standing");

          break;
        case PlayerStates.Standing2:

          // For the first 7 seconds of idling the Standing2 clip is played by name; after that it
          // is played from the current clip time.
          if (_standingTimer < 7f)
          {
            Animator.Play("A Standing2");
          }
          else
          {
            clip = Animator.GetClipByName("A Standing2");
            Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          }

          break;
        case PlayerStates.LookingUp:

          Animator.Play("A Looking Up");

          break;
        case PlayerStates.Walking:
          // Coming out of a walking attack, the walking clip picks up at the legs clip's time, so
          // the stride does not jump.
          if (Animator.IsPlaying("A Walking Attack Legs"))
          {
            float clipTime = Animator.ClipTimeSeconds;
            Animator.Play("A Walking");
            Animator.PlayFrom(clipTime);
          }
          else
          {
            clip = Animator.GetClipByName("A Walking");
            Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          }

          break;
        case PlayerStates.Jumping:

          Animator.Play("A Jumping");

          break;
        case PlayerStates.DoubleJumping:

          Animator.Play("A Double Jump");
          // This callback is what lets ManageJumpAndFall move on from the double-jump pose.
          Animator.AnimationCompleted =
            (x, y) => { _animationFinished = true; };

          break;
        case PlayerStates.Falling:

          Animator.Play("A Falling");

          break;
        case PlayerStates.MidAir:

          Animator.Play("A Midjump");

          break;
        case PlayerStates.Intro:
          break;
        case PlayerStates.Attacking:

          clip = Animator.GetClipByName("A Attacking");
          // Playing from the animator's current clip time lets a switch between attack poses in
          // mid-clip keep its place instead of restarting.
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;
        case PlayerStates.AttackingUp:

          clip = Animator.GetClipByName("A Attacking Up A");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;
        case PlayerStates.AttackingWalking:

          _arms.gameObject.SetActive(true);
          clip = Animator.GetClipByName("A Walking Attack Arms");
          _arms.Play(clip, _arms.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          _arms.AnimationCompleted = SetShootingToFalse;
          // The arms overlay copies the body's flip so it lines up when facing left or under
          // inverted gravity.
          _arms.Sprite.FlipX = Animator.Sprite.FlipX;
          _arms.Sprite.FlipY = Animator.Sprite.FlipY;

          // The legs clip starts only when it is not already playing, at the current time. The
          // legs keep cycling while the arms clip repeats over them.
          if (!Animator.IsPlaying("A Walking Attack Legs"))
          {
            float clipTime = Animator.ClipTimeSeconds;
            Animator.Play("A Walking Attack Legs");
            Animator.PlayFrom(clipTime);
          }

          break;

        case PlayerStates.AttackingWalkingUp:
          _arms.gameObject.SetActive(true);
          clip = Animator.GetClipByName("A Walking Attack Arms Up");
          _arms.Play(clip, _arms.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          _arms.AnimationCompleted = SetShootingToFalse;
          _arms.Sprite.FlipX = Animator.Sprite.FlipX;
          _arms.Sprite.FlipY = Animator.Sprite.FlipY;

          if (!Animator.IsPlaying("A Walking Attack Legs"))
          {
            float clipTime = Animator.ClipTimeSeconds;
            Animator.Play("A Walking Attack Legs");
            Animator.PlayFrom(clipTime);
          }

          break;

        case PlayerStates.AttackingJumping:
          clip = Animator.GetClipByName("A Jumping Attack");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;
        case PlayerStates.AttackingJumpingUp:
          clip = Animator.GetClipByName("A Jumping Attack Up");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;
        case PlayerStates.AttackingJumpingDown:
          clip = Animator.GetClipByName("A Jumping Attack Down");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;
        case PlayerStates.AttackingFalling:

          clip = Animator.GetClipByName("A Falling Attack");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;
        case PlayerStates.AttackingFallingUp:

          clip = Animator.GetClipByName("A Falling Attack Up");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;
        case PlayerStates.AttackingFallingDown:

          clip = Animator.GetClipByName("A Falling Attack Down");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;
        case PlayerStates.AttackingMidAir:

          clip = Animator.GetClipByName("A Midjump Attack");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;

        case PlayerStates.AttackingMidAirUp:

          clip = Animator.GetClipByName("A Midjump Attack Up");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;

        case PlayerStates.AttackingMidAirDown:

          clip = Animator.GetClipByName("A Midjump Attack Down");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;
        case PlayerStates.AttackingCrouching:

          clip = Animator.GetClipByName("A Crouching Attack");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;
        case PlayerStates.Die:

          Animator.Play("A Dying");
          // When the dying clip ends, the player is marked for deletion and clip selection stops.
          Animator.AnimationCompleted =
            (x, y) =>
            {
              this.ToBeDeleted = true;
              _repeatAnimations = false;
            };

          break;
        case PlayerStates.BeingHit:

          // In the air the hit clip depends on ElementalDamage, and values other than 0 to 3 leave
          // the clip unchanged. On the ground the floor hit clip plays until it completes, and its
          // callback sets _animationBeingHitFinished.
          if (!Grounded)
          {
            if (ElementalDamage == 0)
              Animator.Play("A Gethit");
            else if (ElementalDamage == 1)
              Animator.Play("Gethit Electricity");
            else if (ElementalDamage == 2)
              Animator.Play("Gethit Fire");
            else if (ElementalDamage == 3)
              Animator.Play("Gethit Ice");
          }
          else
          {
            if (!_animationBeingHitFinished)
              Animator.Play("A Gethit Floor");

            Animator.AnimationCompleted =
              (x, y) => { _animationBeingHitFinished = true; };
            ElementalDamage = 0;
          }


          break;
        case PlayerStates.Paralized:
          break;
        case PlayerStates.Waking:

          // While waiting, nothing plays. A revive plays first and clears BeingRevived when it
          // ends; the waking clip then plays, and its completion calls RevivePlayer.
          if (!_waitForReviving)
          {
            if (_beingRevived)
            {
              Animator.Play("Reviving");
              Animator.AnimationCompleted =
                (x, y) => { BeingRevived = false; };
            }
            else
            {
              Animator.Play("A Waking Up");
            
              Animator.AnimationCompleted = RevivePlayer;
            }
          }

          break;
        case PlayerStates.PogoKick:
          RenderPogoKick();
          break;
        case PlayerStates.PrepareDash:
          break;
        case PlayerStates.SlideDashing:
          _arms.gameObject.SetActive(true);
          FlipSpriteIfNecessary(_arms.Sprite);
          Animator.Play("A Slide");
          _arms.Play("A Slide Aura");
          break;
        case PlayerStates.DashFinal:
          break;
        case PlayerStates.DashRebound:
          break;
        case PlayerStates.Victory:

          Animator.Play("A Winpose");

          break;
        case PlayerStates.Crouch:

          Animator.Play("A Crouching");
          // Restarting at frame 3 on every frame holds the crouch pose past the first crouch-down
          // frames.
          Animator.PlayFromFrame(3);

          break;
        case PlayerStates.BeingBite:
          break;

        case PlayerStates.SuperBaduk:

          Animator.Play("A Struggling");

          break;

      }

      return null;
    }

    /// <summary>
    /// Same layout as the A table, using B clips for the Lightning weapon.
    /// </summary>
    private object TakeLightningColour()
    {
      tk2dSpriteAnimationClip clip = null;

      if (PlayerState != PlayerStates.AttackingWalking || PlayerState != PlayerStates.AttackingWalkingUp)
        _arms.gameObject.SetActive(false);

      switch (_playerState)
      {
        case PlayerStates.Standing:

          Animator.Play("B Standing");

          break;
        case PlayerStates.Standing2:

          if (_standingTimer < 7f)
          {
            Animator.Play("B Standing2");
          }
          else
          {
            clip = Animator.GetClipByName("B Standing2");
            Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          }
          
          break;
        case PlayerStates.LookingUp:

          Animator.Play("B Looking Up");

          break;
        case PlayerStates.Walking:
          if (Animator.IsPlaying("B Walking Attack Legs"))
          {
            float clipTime = Animator.ClipTimeSeconds;
            Animator.Play("B Walking");
            Animator.PlayFrom(clipTime);
          }
          else
          {
            clip = Animator.GetClipByName("B Walking");
            Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          }

          break;
        case PlayerStates.Jumping:

          Animator.Play("B Jumping");

          break;
        case PlayerStates.DoubleJumping:

          Animator.Play("B Double Jump");
          Animator.AnimationCompleted =
            (x, y) => { _animationFinished = true; };

          break;
        case PlayerStates.Falling:

          Animator.Play("B Falling");

          break;
        case PlayerStates.MidAir:

          Animator.Play("B Midjump");

          break;
        case PlayerStates.Intro:
          break;
        case PlayerStates.Attacking:

          clip = Animator.GetClipByName("B Attacking");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;
        case PlayerStates.AttackingUp:

          clip = Animator.GetClipByName("B Attacking Up A");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;
        case PlayerStates.AttackingWalking:

          _arms.gameObject.SetActive(true);
          clip = Animator.GetClipByName("B Walking Attack Arms");
          _arms.Play(clip, _arms.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          _arms.AnimationCompleted = SetShootingToFalse;
          _arms.Sprite.FlipX = Animator.Sprite.FlipX;
          _arms.Sprite.FlipY = Animator.Sprite.FlipY;

          if (!Animator.IsPlaying("B Walking Attack Legs"))
          {
            float clipTime = Animator.ClipTimeSeconds;
            Animator.Play("B Walking Attack Legs");
            Animator.PlayFrom(clipTime);
          }

          break;
        case PlayerStates.AttackingWalkingUp:
          _arms.gameObject.SetActive(true);
          clip = Animator.GetClipByName("B Walking Attack Arms Up");
          _arms.Play(clip, _arms.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          _arms.AnimationCompleted = SetShootingToFalse;
          _arms.Sprite.FlipX = Animator.Sprite.FlipX;
          _arms.Sprite.FlipY = Animator.Sprite.FlipY;

          if (!Animator.IsPlaying("B Walking Attack Legs"))
          {
            float clipTime = Animator.ClipTimeSeconds;
            Animator.Play("B Walking Attack Legs");
            Animator.PlayFrom(clipTime);
          }

          break;
        case PlayerStates.AttackingJumping:
          clip = Animator.GetClipByName("B Jumping Attack");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;
        case PlayerStates.AttackingJumpingUp:
          clip = Animator.GetClipByName("B Jumping Attack Up");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;
        case PlayerStates.AttackingJumpingDown:
          clip = Animator.GetClipByName("B Jumping Attack Down");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;
        case PlayerStates.AttackingFalling:

          clip = Animator.GetClipByName("B Falling Attack");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;
        case PlayerStates.AttackingFallingUp:

          clip = Animator.GetClipByName("B Falling Attack Up");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;
        case PlayerStates.AttackingFallingDown:

          clip = Animator.GetClipByName("B Falling Attack Down");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;
        case PlayerStates.AttackingMidAir:

          clip = Animator.GetClipByName("B Midjump Attack");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;
        case PlayerStates.AttackingMidAirUp:

          clip = Animator.GetClipByName("B Midjump Attack Up");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;

          break;
        case PlayerStates.AttackingMidAirDown:

          clip = Animator.GetClipByName("B Midjump Attack Down");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;

          break;
        case PlayerStates.AttackingCrouching:

          clip = Animator.GetClipByName("B Crouching Attack");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;
        case PlayerStates.Die:

          Animator.Play("B Dying");
          Animator.AnimationCompleted =
            (x, y) =>
            {
              this.ToBeDeleted = true;
              _repeatAnimations = false;
            };
          break;

        case PlayerStates.BeingHit:

          if (!Grounded)
          {
            if (ElementalDamage == 0)
              Animator.Play("B Gethit");
            else if (ElementalDamage == 1)
              Animator.Play("Gethit Electricity");
            else if (ElementalDamage == 2)
              Animator.Play("Gethit Fire");
            else if (ElementalDamage == 3)
              Animator.Play("Gethit Ice");
          }
          else
          {
            if (!_animationBeingHitFinished)
              Animator.Play("B Gethit Floor");

            Animator.AnimationCompleted =
              (x, y) => { _animationBeingHitFinished = true; };
            ElementalDamage = 0;
          }


          break;

        case PlayerStates.Paralized:

          break;

        case PlayerStates.Waking:

          if (!_waitForReviving)
          {
            if (_beingRevived)
            {
              Animator.Play("Reviving");
              Animator.AnimationCompleted =
                (x, y) => { BeingRevived = false; };
            }
            else
            {
              Animator.Play("B Waking Up");
              Animator.AnimationCompleted = RevivePlayer;
            }
          }

          break;

        case PlayerStates.PogoKick:

          RenderPogoKick();

          break;

        case PlayerStates.PrepareDash:
          break;
        case PlayerStates.SlideDashing:
          _arms.gameObject.SetActive(true);
          FlipSpriteIfNecessary(_arms.Sprite);
          Animator.Play("B Slide");
          _arms.Play("B Slide Aura");
          break;
        case PlayerStates.DashFinal:
          break;
        case PlayerStates.DashRebound:
          break;
        case PlayerStates.Victory:

          Animator.Play("B Winpose");

          break;
        case PlayerStates.Crouch:

          Animator.Play("B Crouching");
          Animator.PlayFromFrame(3);
          break;

        case PlayerStates.BeingBite:

          break;

        case PlayerStates.SuperBaduk:

          Animator.Play("B Struggling");

          break;

        default:
          break;

      }
      return null;
    }

    /// <summary>
    /// Same layout as the A table, using C clips for the IceFire weapon.
    /// </summary>
    private object TakeIceFireColour()
    {
      tk2dSpriteAnimationClip clip = null;

      if (PlayerState != PlayerStates.AttackingWalking || PlayerState != PlayerStates.AttackingWalkingUp)
        _arms.gameObject.SetActive(false);

      switch (_playerState)
      {
        case PlayerStates.Standing:

          Animator.Play("C Standing");

          break;
        case PlayerStates.Standing2:

          if (_standingTimer < 7f)
          {
            Animator.Play("C Standing2");
          }
          else
          {
            clip = Animator.GetClipByName("C Standing2");
            Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          }

          break;
        case PlayerStates.LookingUp:

          Animator.Play("C Looking Up");

          break;
        case PlayerStates.Walking:
          if (Animator.IsPlaying("C Walking Attack Legs"))
          {
            float clipTime = Animator.ClipTimeSeconds;
            Animator.Play("C Walking");
            Animator.PlayFrom(clipTime);
          }
          else
          {
            clip = Animator.GetClipByName("C Walking");
            Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          }

          break;
        case PlayerStates.Jumping:

          Animator.Play("C Jumping");

          break;
        case PlayerStates.DoubleJumping:

          Animator.Play("C Double Jump");
          Animator.AnimationCompleted =
            (x, y) => { _animationFinished = true; };

          break;
        case PlayerStates.Falling:

          Animator.Play("C Falling");

          break;
        case PlayerStates.MidAir:

          Animator.Play("C Midjump");

          break;
        case PlayerStates.Intro:
          break;
        case PlayerStates.Attacking:

          clip = Animator.GetClipByName("C Attacking");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;
        case PlayerStates.AttackingUp:

          clip = Animator.GetClipByName("C Attacking Up A");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;
        case PlayerStates.AttackingWalking:

          _arms.gameObject.SetActive(true);
          clip = Animator.GetClipByName("C Walking Attack Arms");
          _arms.Play(clip, _arms.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          _arms.AnimationCompleted = SetShootingToFalse;
          _arms.Sprite.FlipX = Animator.Sprite.FlipX;
          _arms.Sprite.FlipY = Animator.Sprite.FlipY;

          if (!Animator.IsPlaying("C Walking Attack Legs"))
          {
            float clipTime = Animator.ClipTimeSeconds;
            Animator.Play("C Walking Attack Legs");
            Animator.PlayFrom(clipTime);
          }

          break;
        case PlayerStates.AttackingWalkingUp:
          _arms.gameObject.SetActive(true);
          clip = Animator.GetClipByName("C Walking Attack Arms Up");
          _arms.Play(clip, _arms.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          _arms.AnimationCompleted = SetShootingToFalse;
          _arms.Sprite.FlipX = Animator.Sprite.FlipX;
          _arms.Sprite.FlipY = Animator.Sprite.FlipY;

          if (!Animator.IsPlaying("C Walking Attack Legs"))
          {
            float clipTime = Animator.ClipTimeSeconds;
            Animator.Play("C Walking Attack Legs");
            Animator.PlayFrom(clipTime);
          }

          break;

        case PlayerStates.AttackingJumping:
          clip = Animator.GetClipByName("C Jumping Attack");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;

        case PlayerStates.AttackingJumpingUp:
          clip = Animator.GetClipByName("C Jumping Attack Up");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;

        case PlayerStates.AttackingJumpingDown:
          clip = Animator.GetClipByName("C Jumping Attack Down");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;

        case PlayerStates.AttackingFalling:

          clip = Animator.GetClipByName("C Falling Attack");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;

        case PlayerStates.AttackingFallingUp:

          clip = Animator.GetClipByName("C Falling Attack Up");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;

        case PlayerStates.AttackingFallingDown:

          clip = Animator.GetClipByName("C Falling Attack Down");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;

        case PlayerStates.AttackingMidAir:

          clip = Animator.GetClipByName("C Midjump Attack");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;

        case PlayerStates.AttackingMidAirUp:

          clip = Animator.GetClipByName("C Midjump Attack Up");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;

          break;

        case PlayerStates.AttackingMidAirDown:

          clip = Animator.GetClipByName("C Midjump Attack Down");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;

          break;

        case PlayerStates.AttackingCrouching:

          clip = Animator.GetClipByName("C Crouching Attack");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;
        case PlayerStates.Die:

          Animator.Play("C Dying");
          Animator.AnimationCompleted =
            (x, y) =>
            {
              this.ToBeDeleted = true;
              _repeatAnimations = false;
            };
          break;

        case PlayerStates.BeingHit:

          if (!Grounded)
          {
            if (ElementalDamage == 0)
              Animator.Play("C Gethit");
            else if (ElementalDamage == 1)
              Animator.Play("Gethit Electricity");
            else if (ElementalDamage == 2)
              Animator.Play("Gethit Fire");
            else if (ElementalDamage == 3)
              Animator.Play("Gethit Ice");
          }
          else
          {
            if (!_animationBeingHitFinished)
              Animator.Play("C Gethit Floor");

            Animator.AnimationCompleted =
              (x, y) => { _animationBeingHitFinished = true; };
            ElementalDamage = 0;
          }


          break;

        case PlayerStates.Paralized:

          break;

        case PlayerStates.Waking:

          if (!_waitForReviving)
          {
            if (_beingRevived)
            {
              Animator.Play("Reviving");
              Animator.AnimationCompleted =
                (x, y) => { BeingRevived = false; };
            }
            else
            {
              Animator.Play("C Waking Up");
              Animator.AnimationCompleted = RevivePlayer;
            }
          }

          break;

        case PlayerStates.PogoKick:

          RenderPogoKick();

          break;

        case PlayerStates.PrepareDash:
          break;
        case PlayerStates.SlideDashing:
          _arms.gameObject.SetActive(true);
          FlipSpriteIfNecessary(_arms.Sprite);
          Animator.Play("C Slide");
          _arms.Play("C Slide Aura");
          break;
        case PlayerStates.DashFinal:
          break;
        case PlayerStates.DashRebound:
          break;
        case PlayerStates.Victory:

          Animator.Play("C Winpose");

          break;
        case PlayerStates.Crouch:

          Animator.Play("C Crouching");
          Animator.PlayFromFrame(3);

          break;

        case PlayerStates.BeingBite:

          break;

        case PlayerStates.SuperBaduk:

          Animator.Play("C Struggling");

          break;

        default:
          break;
      }
      return null;
    }

    /// <summary>
    /// Same layout as the A table, using D clips for the Dash weapon. Its up and down attack states
    /// reuse the plain attacking, jumping, falling and midjump attack clips, and the walking-up
    /// attack reuses the plain arms clip.
    /// </summary>
    private object TakeDashColour()
    {
      tk2dSpriteAnimationClip clip = null;

      if (PlayerState != PlayerStates.AttackingWalking || PlayerState != PlayerStates.AttackingWalkingUp)
        _arms.gameObject.SetActive(false);

      switch (_playerState)
      {
        case PlayerStates.Standing:

          Animator.Play("D Standing");

          break;
        case PlayerStates.Standing2:

          if (_standingTimer < 7f)
          {
            Animator.Play("D Standing2");
          }
          else
          {
            clip = Animator.GetClipByName("D Standing2");
            Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          }

          break;
        case PlayerStates.LookingUp:

          Animator.Play("D Looking Up");

          break;
        case PlayerStates.Walking:
          if (Animator.IsPlaying("D Walking Attack Legs"))
          {
            float clipTime = Animator.ClipTimeSeconds;
            Animator.Play("D Walking");
            Animator.PlayFrom(clipTime);
          }
          else
          {
            clip = Animator.GetClipByName("D Walking");
            Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          }

          break;
        case PlayerStates.Jumping:

          Animator.Play("D Jumping");

          break;
        case PlayerStates.DoubleJumping:

          Animator.Play("D Double Jump");
          Animator.AnimationCompleted =
            (x, y) => { _animationFinished = true; };

          break;
        case PlayerStates.Falling:

          Animator.Play("D Falling");

          break;
        case PlayerStates.MidAir:

          Animator.Play("D Midjump");

          break;
        case PlayerStates.Intro:
          break;
        case PlayerStates.Attacking:

          clip = Animator.GetClipByName("D Attacking");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;
        case PlayerStates.AttackingUp:

          clip = Animator.GetClipByName("D Attacking");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;
        case PlayerStates.AttackingWalking:

          _arms.gameObject.SetActive(true);
          clip = Animator.GetClipByName("D Walking Attack Arms");
          _arms.Play(clip, _arms.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          _arms.AnimationCompleted = SetShootingToFalse;
          _arms.Sprite.FlipX = Animator.Sprite.FlipX;
          _arms.Sprite.FlipY = Animator.Sprite.FlipY;

          if (!Animator.IsPlaying("D Walking Attack Legs"))
          {
            float clipTime = Animator.ClipTimeSeconds;
            Animator.Play("D Walking Attack Legs");
            Animator.PlayFrom(clipTime);
          }

          break;
        case PlayerStates.AttackingWalkingUp:
          _arms.gameObject.SetActive(true);
          clip = Animator.GetClipByName("D Walking Attack Arms");
          _arms.Play(clip, _arms.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          _arms.AnimationCompleted = SetShootingToFalse;
          _arms.Sprite.FlipX = Animator.Sprite.FlipX;
          _arms.Sprite.FlipY = Animator.Sprite.FlipY;

          if (!Animator.IsPlaying("D Walking Attack Legs"))
          {
            float clipTime = Animator.ClipTimeSeconds;
            Animator.Play("D Walking Attack Legs");
            Animator.PlayFrom(clipTime);
          }

          break;

        case PlayerStates.AttackingJumping:
          clip = Animator.GetClipByName("D Jumping Attack");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;
        case PlayerStates.AttackingJumpingUp:
          clip = Animator.GetClipByName("D Jumping Attack");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;
        case PlayerStates.AttackingJumpingDown:
          clip = Animator.GetClipByName("D Jumping Attack");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;
        case PlayerStates.AttackingFalling:

          clip = Animator.GetClipByName("D Falling Attack");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;
        case PlayerStates.AttackingFallingUp:

          clip = Animator.GetClipByName("D Falling Attack");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;
        case PlayerStates.AttackingFallingDown:

          clip = Animator.GetClipByName("D Falling Attack");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;
        case PlayerStates.AttackingMidAir:

          clip = Animator.GetClipByName("D Midjump Attack");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;

        case PlayerStates.AttackingMidAirUp:

          clip = Animator.GetClipByName("D Midjump Attack");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;

        case PlayerStates.AttackingMidAirDown:

          clip = Animator.GetClipByName("D Midjump Attack");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;

          break;

        case PlayerStates.AttackingCrouching:

          clip = Animator.GetClipByName("D Crouching Attack");
          Animator.Play(clip, Animator.ClipTimeSeconds, tk2dSpriteAnimator.DefaultFps);
          Animator.AnimationCompleted = SetShootingToFalse;
          break;
        case PlayerStates.Die:

          Animator.Play("D Dying");
          Animator.AnimationCompleted =
            (x, y) =>
            {
              this.ToBeDeleted = true;
              _repeatAnimations = false;
            };
          break;

        case PlayerStates.BeingHit:

          if (!Grounded)
          {
            if (ElementalDamage == 0)
              Animator.Play("D Gethit");
            else if (ElementalDamage == 1)
              Animator.Play("Gethit Electricity");
            else if (ElementalDamage == 2)
              Animator.Play("Gethit Fire");
            else if (ElementalDamage == 3)
              Animator.Play("Gethit Ice");
          }
          else
          {
            if (!_animationBeingHitFinished)
              Animator.Play("D Gethit Floor");

            Animator.AnimationCompleted =
              (x, y) => { _animationBeingHitFinished = true; };
            ElementalDamage = 0;
          }


          break;

        case PlayerStates.Paralized:

          break;

        case PlayerStates.Waking:

          if (!_waitForReviving)
          {
            if (_beingRevived)
            {
              Animator.Play("Reviving");
              Animator.AnimationCompleted =
                (x, y) => { BeingRevived = false; };
            }
            else
            {
              Animator.Play("D Waking Up");
              Animator.AnimationCompleted = RevivePlayer;
            }
          }

          break;

        case PlayerStates.PogoKick:

          RenderPogoKick();

          break;

        case PlayerStates.PrepareDash:
          break;
        case PlayerStates.SlideDashing:
          _arms.gameObject.SetActive(true);
          FlipSpriteIfNecessary(_arms.Sprite);
          Animator.Play("D Slide");
          _arms.Play("D Slide Aura");
          break;
        case PlayerStates.DashFinal:
          break;
        case PlayerStates.DashRebound:
          break;
        case PlayerStates.Victory:

          Animator.Play("D Winpose");

          break;
        case PlayerStates.Crouch:

          Animator.Play("D Crouching");
          Animator.PlayFromFrame(3);
          break;

        case PlayerStates.BeingBite:

          break;

        case PlayerStates.SuperBaduk:

          Animator.Play("D Struggling");

          break;

        default:
          break;
      }
      return null;
    }

    /// <summary>
    /// Shows the aura overlay and picks the pogo clips for the current weapon: vertical when there
    /// is no horizontal speed, diagonal otherwise.
    /// </summary>
    private void RenderPogoKick()
    {
      _arms.gameObject.SetActive(true);
      FlipSpriteIfNecessary(_arms.Sprite);
      if (this.AttackState == AttackStates.Dash)
      {
        if (this.VelocityX == 0)
        {
          Animator.Play("D Pogo Vert");
          _arms.Play("D Pogo Vert Aura");
        }
        else
        {
          Animator.Play("D Pogo Diag");
          _arms.Play("D Pogo Diag Aura");
        }
      }
      else if (this.AttackState == AttackStates.NormalPotion)
      {
        if (this.VelocityX == 0)
        {
          Animator.Play("A Pogo Vert");
          _arms.Play("A Pogo Vert Aura");
        }
        else
        {
          Animator.Play("A Pogo Diag");
          _arms.Play("A Pogo Diag Aura");
        }
      }
      else if (this.AttackState == AttackStates.Lightning)
      {
        if (this.VelocityX == 0)
        {
          Animator.Play("B Pogo Vert");
          _arms.Play("B Pogo Vert Aura");
        }
        else
        {
          Animator.Play("B Pogo Diag");
          _arms.Play("B Pogo Diag Aura");
        }
      }
      else if (this.AttackState == AttackStates.IceFire)
      {
        if (this.VelocityX == 0)
        {
          Animator.Play("C Pogo Vert");
          _arms.Play("C Pogo Vert Aura");
        }
        else
        {
          Animator.Play("C Pogo Diag");
          _arms.Play("C Pogo Diag Aura");
        }
      }
    }

    /// <summary>
    /// Completion callback for the waking clip. It re-enables gravity and control, clears Dead and
    /// sets InvincibilityTime to 1, and an airborne player switches to MidAir.
    /// </summary>
    public void RevivePlayer(tk2dSpriteAnimator x, tk2dSpriteAnimationClip y)
    {
      ApplyGravityForPlayer = true;
      this.NoControl = false;
      this.Dead = false;
      InvincibilityTime = 1f;

      if (!Grounded)
        PlayerState = PlayerStates.MidAir;
    }

    /// <summary>
    /// Completion callback hooked by every attack clip; it ends the shooting pose so automatic
    /// state changes can resume.
    /// </summary>
    public void SetShootingToFalse(tk2dSpriteAnimator x, tk2dSpriteAnimationClip y)
    {
      this._shooting = false;
    }

    /// <summary>
    /// During a slide the box drops to 15 high on the floor side. Example: PositionY 100 gives y
    /// from 84 to 99 under normal gravity and from 100 to 115 when inverted. Otherwise it is the
    /// sprite size less 2 in height.
    /// </summary>
    public override Rect GetRect2()
    {
      Rect rectThis;
      rectThis = new Rect();

      if (_slideDashActive)
      {
        if (NormalGravity)
        {
          rectThis.x = this.PositionX - this.Width / 2;
          rectThis.y = this.PositionY - this.Height / 2;
          rectThis.width = this._superWidth;
          rectThis.height = 15;
        }
        else
        {
          rectThis.x = this.PositionX - this.Width / 2;
          rectThis.y = this.PositionY - this.Height / 2 + 16;
          rectThis.width = this._superWidth;
          rectThis.height = 15;
        }
      }
      else
      {
        rectThis.x = this.PositionX - this.Width / 2;
        rectThis.y = this.PositionY - this.Height / 2;
        rectThis.width = this._superWidth;
        rectThis.height = this._superHeight - 2;
      }

      return rectThis;
    }

    /// <summary>
    /// Uses the fixed 17x32 box centred on the player, so it does not change with the sprite or
    /// pose.
    /// </summary>
    public Rect GetRectForObj()
    {
      Rect rectThis;
      rectThis = new Rect();

      rectThis.x = this.PositionX - this.Width / 2;
      rectThis.y = this.PositionY - this.Height / 2;
      rectThis.width = this.Width;
      rectThis.height = this.Height;

      return rectThis;
    }

    /// <summary>
    /// If InvincibilityTime is positive, it becomes -invincibilityTime, optionally painting the
    /// sprites black. Otherwise any black colouring is undone and InvincibilityTime becomes 4.
    /// Example: at 3, calling with (true, 10) gives -10; ManageInvisibility restores the colours
    /// once it rises above zero.
    /// </summary>
    public void DoPlayerInvincible(bool invisible, float invincibilityTime)
    {
      if (InvincibilityTime > 0)
      {
        if (invisible)
        {
          Animator.Sprite.color = Color.black;
          Arms.Sprite.color = Color.black;
          this._invisible = true;
        }

        InvincibilityTime = -invincibilityTime;
      }
      else
      {
        if (invisible)
        {
          Animator.Sprite.color = Color.white;
          Arms.Sprite.color = Color.white;
          this._invisible = false;
        }

        InvincibilityTime = 4f;
      }
    }

    #region Properties

    public bool WillFaceRight
    {
      get { return this._willFaceRight; }
      set { this._willFaceRight = value; }
    }

    public bool InfinityLifes
    {
      get { return this._infinityLifes; }
      set { this._infinityLifes = value; }
    }

    public bool Invisible
    {
      get { return this._invisible; }
      set { this._invisible = value; }
    }

    public bool IsInSnow
    {
      get { return this._isInSnow; }
      set { this._isInSnow = value; }
    }

    public tk2dSpriteAnimator Arms
    {
      get { return this._arms; }
      set { this._arms = value; }
    }

    public bool IsInBlood
    {
      get { return this._isInBlood; }
      set { this._isInBlood = value; }
    }

    public bool IsInIce
    {
      get { return this._isInIce; }
      set { this._isInIce = value; }
    }

    public bool CoreObtained
    {
      get { return this._coreObtained; }
      set { this._coreObtained = value; }
    }

    public bool NoControl
    {
      get { return this._noControl; }
      set { this._noControl = value; }
    }

    /// <summary>
    /// Entering a grab stops horizontal motion, takes control away and restarts the timer and press
    /// count. Leaving it gives control back. Writing the current value does nothing, so repeated
    /// true writes do not restart the timer.
    /// </summary>
    public bool Grabbed
    {
      get { return this._grabbed; }
      set
      {
        if (value != this._grabbed)
        {
          if (value == true)
          {
            VelocityX = 0;
            NoControl = true;
            this._grabbed = value;
            this._grabbedTime = 0;
            this._grabbedPresses = 0;
          }
          else if (value == false)
          {
            NoControl = false;
            this._grabbed = value;
          }
        }
      }
    }

    public float GrabbedTime
    {
      get { return this._grabbedTime; }
    }

    public bool Dead
    {
      get { return this._dead; }
      set { this._dead = value; }
    }

    public AttackStates AttackState
    {
      get { return this._attackState; }
      set { this._attackState = value; }
    }

    public PlayerStates PlayerState
    {
      get { return this._playerState; }
      set { this._playerState = value; }
    }

    public Counter LifeCounter
    {
      get { return this._counter; }
      set { this._counter = value; }
    }

    public Counter SuperLifeCounter
    {
      get { return this._superLifeCounter; }
      set { this._superLifeCounter = value; }
    }

    public bool ActivateParalisis
    {
      get { return this._activateParalisis; }
      set { this._activateParalisis = value; }
    }

    public Vector2 ChangeBackgrounds
    {
      get { return this._changeBackgrounds; }
      set { this._changeBackgrounds = value; }
    }

    public Vector2 LavaStarts
    {
      get { return this._lavaStarts; }
      set { this._lavaStarts = value; }
    }

    public Vector2 LavaFinishes
    {
      get { return this._lavaFinishes; }
      set { this._lavaFinishes = value; }
    }

    /// <summary>
    /// Weapon unlock level read by ChangeAttack and Jumping. Values above 3 cycle nothing in
    /// ChangeAttack but still unlock the level-3 moves.
    /// </summary>
    public int HaveWeapon
    {
      get { return this._haveWeapon; }
      set
      {
        this._haveWeapon = value;
      }
    }

    /// <summary>
    /// Second name for the heart counter; it shares _counter with LifeCounter.
    /// </summary>
    public Counter Counter
    {
      get { return this._counter; }
      set { this._counter = value; }
    }

    /// <summary>
    /// Each write of true restarts the press count, even when already caught.
    /// </summary>
    public bool WasCaught
    {
      get { return this._wasCaught; }
      set
      {
        if (value == true) { _grabbedPresses = 0; }
        this._wasCaught = value;
      }
    }

    public bool RepeatAnimations
    {
      get { return this._repeatAnimations; }
      set { this._repeatAnimations = value; }
    }

    /// <summary>
    /// Setting true resets jump stage and dash flags (unless sliding) and zeroes TimeOutOfGround.
    /// Dust appears only on the transition from air to ground, not when stomping a frozen enemy,
    /// and the last argument tells the effect whether the player is standing still.
    /// </summary>
    public override bool Grounded
    {
      get
      {
        return base.Grounded;
      }
      set
      {
        bool wasGrounded = base.Grounded;
        base.Grounded = value;
        if (base.Grounded)
        {
          ResetDoubleJumpBasedParameters();
          TimeOutOfGround = 0;

          if (!wasGrounded && !StompingFrozenEnemy)
          {
            new Effects.DustEffect("Dust", PositionX, NormalGravity ? PositionY - 12 : PositionY + 12,
              this.Animator.transform.position.z - 0.01f, FacesRight, NormalGravity, VelocityX == 0);
          }
        }
      }
    }

    public bool Dashing
    {
      get
      {
        return this._dashing;
      }

      set
      {
        this._dashing = value;
      }
    }

    public Shot PlayerShot
    {
      get
      {
        return this._playerShot;
      }

      set
      {
        this._playerShot = value;
      }
    }

    public bool IsInSlipping
    {
      get
      {
        return this._isInSlipping;
      }

      set
      {
        this._isInSlipping = value;
      }
    }

    public Vector2 LastStandingPoint
    {
      get
      {
        return _lastStandingPoint;
      }

      set
      {
        _lastStandingPoint = value;
      }
    }

    public bool CheckCollisions
    {
      get
      {
        return this._checkCollisions;
      }

      set
      {
        this._checkCollisions = value;
      }
    }

    public bool ApplyGravityForPlayer
    {
      get
      {
        return _applyGravityForPlayer;
      }

      set
      {
        _applyGravityForPlayer = value;
      }
    }

    public bool StayUpPlayer { get { return _stayUpPlayer; } set { _stayUpPlayer = value; } }

    public bool PotionsSilenced
    {
      get
      {
        return this._potionsSilenced;
      }

      set
      {
        _potionsSilenced = value;
      }
    }

    /// <summary>
    /// Setting true makes the currently held jump count as already used, so Jumping does nothing
    /// until the button is released and pressed again.
    /// </summary>
    public bool JumpKeyPushed
    {
      get
      {
        return _jumpKeyPushed;
      }

      set
      {
        _jumpKeyPushed = value;
      }
    }

    /// <summary>
    /// Same for fire: true blocks the next shot until release. The grab press counter uses this
    /// latch as well.
    /// </summary>
    public bool FireKeyPushed
    {
      get
      {
        return this._shootKeyPushed;
      }

      set
      {
        this._shootKeyPushed = value;
      }
    }

    public bool BeingRevived
    {
      get
      {
        return this._beingRevived;
      }

      set
      {
        this._beingRevived = value;
      }
    }

    public bool WaitForReviving
    {
      get
      {
        return this._waitForReviving;
      }

      set
      {
        this._waitForReviving = value;
      }
    }

    public bool StompingFrozenEnemy
    {
      get
      {
        return this._stompingFrozenEnemy;
      }

      set
      {
        this._stompingFrozenEnemy = value;
      }
    }

    #endregion
  }
}
