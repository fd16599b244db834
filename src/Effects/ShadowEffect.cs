using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Effects
{
  /// <summary>
  /// A trail of after-images: clones of an animator that replay where it was a moment ago.
  /// </summary>
  public class ShadowEffect
  {
    private readonly tk2dSpriteAnimator[] _copies;
    private readonly float _sampleInterval;
    private readonly float _copySpacing;
    private readonly List<Sample> _samples = new List<Sample>();
    private float _time;
    private float _sinceLastSample;

    /// <param name="animator">The animator the trail follows.</param>
    /// <param name="sampleInterval">Seconds between two recordings of the animator's pose.</param>
    /// <param name="copies">Number of after-images.</param>
    /// <param name="copySpacing">Seconds each after-image lags behind the previous one.</param>
    /// <param name="fade">Makes each older after-image more transparent.</param>
    public ShadowEffect(tk2dSpriteAnimator animator, float sampleInterval, int copies, float copySpacing, bool fade)
    {
      _sampleInterval = sampleInterval;
      _copySpacing = copySpacing;
      _copies = new tk2dSpriteAnimator[copies];
      for (int i = 0; i < copies; i++)
      {
        _copies[i] = Object.Instantiate(animator, animator.transform.position, animator.transform.rotation);
        _copies[i].gameObject.SetActive(false);
        if (fade)
        {
          Color color = _copies[i].Sprite.color;
          _copies[i].Sprite.color = new Color(color.r, color.g, color.b, color.a * (copies - i) / (copies + 1));
        }
      }
    }

    public void Update(float deltaTime, tk2dSpriteAnimator animator)
    {
      _time += deltaTime;
      _sinceLastSample += deltaTime;
      if (_samples.Count == 0 || _sinceLastSample >= _sampleInterval)
      {
        _sinceLastSample = 0;
        _samples.Add(new Sample(_time, animator));
      }

      for (int i = 0; i < _copies.Length; i++)
        Show(_copies[i], FindSample(_time - (i + 1) * _copySpacing), i);

      // Samples older than the last copy's lag are never shown again.
      float oldestNeeded = _time - _copies.Length * _copySpacing;
      while (_samples.Count > 1 && _samples[1].Time <= oldestNeeded)
        _samples.RemoveAt(0);
    }

    /// <summary>
    /// Hides the trail and forgets the recorded poses, so it starts again from the animator.
    /// </summary>
    public void HideAll()
    {
      foreach (tk2dSpriteAnimator copy in _copies)
        copy.gameObject.SetActive(false);
      _samples.Clear();
    }

    // The newest pose recorded at or before the given time, or null while the trail is shorter.
    private Sample FindSample(float time)
    {
      for (int i = _samples.Count - 1; i >= 0; i--)
      {
        if (_samples[i].Time <= time) return _samples[i];
      }
      return null;
    }

    private static void Show(tk2dSpriteAnimator copy, Sample sample, int index)
    {
      if (sample == null || sample.Clip == null)
      {
        copy.gameObject.SetActive(false);
        return;
      }
      copy.gameObject.SetActive(true);
      // Each older copy is drawn a little further back.
      copy.transform.position = new Vector3(sample.Position.x, sample.Position.y, sample.Position.z + 0.01f * (index + 1));
      copy.Sprite.FlipX = sample.FlipX;
      copy.Sprite.FlipY = sample.FlipY;
      copy.Play(sample.Clip, sample.ClipTime, tk2dSpriteAnimator.DefaultFps);
    }

    private class Sample
    {
      public readonly float Time;
      public readonly Vector3 Position;
      public readonly tk2dSpriteAnimationClip Clip;
      public readonly float ClipTime;
      public readonly bool FlipX;
      public readonly bool FlipY;

      public Sample(float time, tk2dSpriteAnimator animator)
      {
        Time = time;
        Position = animator.transform.position;
        Clip = animator.CurrentClip;
        ClipTime = animator.ClipTimeSeconds;
        FlipX = animator.Sprite.FlipX;
        FlipY = animator.Sprite.FlipY;
      }
    }
  }
}
