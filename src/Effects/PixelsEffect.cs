using System;
using UnityEngine;

namespace Assets.Scripts.Effects
{
  /// <summary>
  /// A burst of small sprites cloned from a scene template. Each pixel starts near the origin given
  /// to Update with a random speed, slows down by its drag, falls under gravity and disappears at
  /// the end of its lifetime.
  /// </summary>
  public class PixelsEffect
  {
    private const float GRAVITY = 100f;
    // Drag factors are given per frame at this rate and are scaled to the real frame time.
    private const float DRAG_FRAME_RATE = 60f;

    private static readonly System.Random _random = new System.Random();

    private readonly Pixel[] _pixels;
    private readonly float _z;
    private readonly float _speedX, _dragX, _spreadX;
    private readonly float _speedY, _dragY, _spreadY;
    private readonly float _lifetime;
    private readonly bool _loop;
    private readonly bool _followOrigin;
    private bool _goUp;
    private Color _pixelColor = Color.white;
    private int _disappearedCounter;

    /// <param name="templateName">Scene object whose animator every pixel is cloned from.</param>
    /// <param name="z">Depth the pixels are drawn at.</param>
    /// <param name="numberOfParticles">How many pixels the burst has.</param>
    /// <param name="speedX">Largest starting horizontal speed, either way, in units per second.</param>
    /// <param name="dragX">Horizontal speed kept each frame (0.97 keeps 97%).</param>
    /// <param name="spreadX">Largest horizontal distance from the origin a pixel starts at.</param>
    /// <param name="speedY">Largest starting vertical speed, either way, in units per second.</param>
    /// <param name="dragY">Vertical speed kept each frame.</param>
    /// <param name="spreadY">Largest vertical distance from the origin a pixel starts at.</param>
    /// <param name="lifetime">Longest time in seconds a pixel lives; each lives between half and all of it.</param>
    /// <param name="normalGravity">Pixels fall down when true, up when false (see GoUp).</param>
    /// <param name="loop">A pixel that disappears starts again from the current origin.</param>
    /// <param name="followOrigin">Pixels move with the origin instead of staying where they started.</param>
    public PixelsEffect(string templateName, float z, int numberOfParticles, float speedX, float dragX, float spreadX,
      float speedY, float dragY, float spreadY, float lifetime, bool normalGravity, bool loop, bool followOrigin)
      : this(templateName, z, numberOfParticles, speedX, dragX, spreadX, speedY, dragY, spreadY, lifetime, false, loop,
        followOrigin, !normalGravity)
    {
    }

    /// <summary>
    /// A burst drawn just in front of the given animator. Parameters as in the other constructor.
    /// </summary>
    /// <param name="randomColor">Gives each pixel a random colour.</param>
    public PixelsEffect(string templateName, tk2dSpriteAnimator animator, int numberOfParticles, float speedX, float dragX,
      float spreadX, float speedY, float dragY, float spreadY, float lifetime, bool randomColor, bool loop, bool followOrigin)
      : this(templateName, animator.transform.position.z - 0.01f, numberOfParticles, speedX, dragX, spreadX, speedY, dragY,
        spreadY, lifetime, randomColor, loop, followOrigin, false)
    {
    }

    private PixelsEffect(string templateName, float z, int numberOfParticles, float speedX, float dragX, float spreadX,
      float speedY, float dragY, float spreadY, float lifetime, bool randomColor, bool loop, bool followOrigin, bool goUp)
    {
      _z = z;
      _speedX = speedX;
      _dragX = dragX;
      _spreadX = spreadX;
      _speedY = speedY;
      _dragY = dragY;
      _spreadY = spreadY;
      _lifetime = lifetime;
      _loop = loop;
      _followOrigin = followOrigin;
      _goUp = goUp;

      // Without the template the pixels still run, unseen, so callers waiting on them go on.
      GameObject templateObject = GameObject.Find(templateName);
      tk2dSpriteAnimator template = templateObject == null ? null : templateObject.GetComponent<tk2dSpriteAnimator>();

      _pixels = new Pixel[numberOfParticles];
      for (int i = 0; i < numberOfParticles; i++)
      {
        _pixels[i] = new Pixel();
        if (template == null) continue;

        _pixels[i].Animator = UnityEngine.Object.Instantiate(template, new Vector3(0, 0, z), Quaternion.identity);
        _pixels[i].Animator.gameObject.SetActive(false);
        if (randomColor)
          _pixels[i].Animator.Sprite.color = new Color(Random01(), Random01(), Random01());
      }
    }

    public int NumberOfParticles
    {
      get { return _pixels.Length; }
    }

    public int DisappearedCounter
    {
      get { return _disappearedCounter; }
    }

    public bool GoUp
    {
      get { return _goUp; }
      set { _goUp = value; }
    }

    public Color PixelColor
    {
      get { return _pixelColor; }
      set
      {
        _pixelColor = value;
        foreach (Pixel pixel in _pixels)
        {
          if (pixel.Animator != null) pixel.Animator.Sprite.color = value;
        }
      }
    }

    /// <summary>
    /// Moves the pixels. x, y is the origin: where unborn pixels start and, when following it,
    /// what every pixel's position is relative to.
    /// </summary>
    public void Update(float deltaTime, float x, float y)
    {
      float keptX = (float)Math.Pow(_dragX, deltaTime * DRAG_FRAME_RATE);
      float keptY = (float)Math.Pow(_dragY, deltaTime * DRAG_FRAME_RATE);
      float gravity = _goUp ? GRAVITY : -GRAVITY;

      foreach (Pixel pixel in _pixels)
      {
        if (pixel.Gone) continue;
        if (!pixel.Born) Launch(pixel, x, y);

        pixel.Age += deltaTime;
        if (pixel.Age >= pixel.Lifetime)
        {
          if (_loop)
          {
            Launch(pixel, x, y);
          }
          else
          {
            Disappear(pixel);
            continue;
          }
        }

        pixel.VelocityX *= keptX;
        pixel.VelocityY = pixel.VelocityY * keptY + gravity * deltaTime;
        pixel.X += pixel.VelocityX * deltaTime;
        pixel.Y += pixel.VelocityY * deltaTime;

        if (pixel.Animator != null)
        {
          pixel.Animator.transform.position = _followOrigin
            ? new Vector3(x + pixel.X, y + pixel.Y, _z)
            : new Vector3(pixel.X, pixel.Y, _z);
          pixel.Animator.gameObject.SetActive(true);
        }
      }
    }

    /// <summary>
    /// Removes every pixel still shown; they count as disappeared.
    /// </summary>
    public void HideAll()
    {
      foreach (Pixel pixel in _pixels)
      {
        if (!pixel.Gone) Disappear(pixel);
      }
    }

    private void Launch(Pixel pixel, float x, float y)
    {
      pixel.Born = true;
      pixel.Age = 0;
      pixel.Lifetime = _lifetime * (0.5f + 0.5f * Random01());
      pixel.X = RandomSigned(_spreadX) + (_followOrigin ? 0 : x);
      pixel.Y = RandomSigned(_spreadY) + (_followOrigin ? 0 : y);
      pixel.VelocityX = RandomSigned(_speedX);
      pixel.VelocityY = RandomSigned(_speedY);
    }

    private void Disappear(Pixel pixel)
    {
      pixel.Gone = true;
      _disappearedCounter++;
      if (pixel.Animator == null) return;
      pixel.Animator.gameObject.SetActive(false);
      UnityEngine.Object.Destroy(pixel.Animator.gameObject);
    }

    private static float Random01()
    {
      return (float)_random.NextDouble();
    }

    private static float RandomSigned(float range)
    {
      return (Random01() * 2f - 1f) * range;
    }

    private class Pixel
    {
      public tk2dSpriteAnimator Animator;
      public bool Born;
      public bool Gone;
      public float Age;
      public float Lifetime;
      public float X;
      public float Y;
      public float VelocityX;
      public float VelocityY;
    }
  }
}
