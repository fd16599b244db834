// Stand-in for the 2D Toolkit sprite animator. The art is missing, so every clip is a blank
// placeholder made on first use: DefaultFrames frames at DefaultClipFps, unless SetClipLength gives
// the clip its own length. Every clip plays once; the host advances each active animator a frame
// with UpdateAnimation, and a clip that reaches its end calls AnimationCompleted once.
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteAnimationFrame
{
}

public class tk2dSpriteAnimationClip
{
  public string name;
  public float fps;
  public tk2dSpriteAnimationFrame[] frames;
}

public class tk2dSpriteAnimator : Component
{
  public static int DefaultFrames = 6;
  public static float DefaultClipFps = 12f;
  private static readonly Dictionary<string, tk2dSpriteAnimationClip> _clips = new Dictionary<string, tk2dSpriteAnimationClip>();

  private tk2dSpriteAnimationClip _currentClip;
  private float _clipTime;
  private float _fps;
  private bool _playing;

  public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

  // The default of 0 tells Play to keep the clip's own frame rate.
  public static float DefaultFps
  {
    get { return 0f; }
  }

  public static void SetClipLength(string clipName, int frames, float fps)
  {
    _clips[clipName] = new tk2dSpriteAnimationClip { name = clipName, frames = new tk2dSpriteAnimationFrame[frames], fps = fps };
  }

  public static void ResetClips()
  {
    _clips.Clear();
  }

  public tk2dBaseSprite Sprite
  {
    get { return gameObject.GetComponent<tk2dBaseSprite>() ?? gameObject.AddComponent<tk2dBaseSprite>(); }
  }

  public tk2dSpriteAnimationClip CurrentClip
  {
    get { return _currentClip; }
  }

  public float ClipTimeSeconds
  {
    get { return _clipTime; }
  }

  public float ClipFps
  {
    get { return _fps; }
  }

  public int CurrentFrame
  {
    get { return _currentClip == null ? 0 : Math.Min((int)(_clipTime * _fps), _currentClip.frames.Length - 1); }
  }

  public bool Playing
  {
    get { return _playing; }
  }

  public tk2dSpriteAnimationClip GetClipByName(string clipName)
  {
    tk2dSpriteAnimationClip clip;
    if (!_clips.TryGetValue(clipName, out clip))
    {
      clip = new tk2dSpriteAnimationClip { name = clipName, frames = new tk2dSpriteAnimationFrame[DefaultFrames], fps = DefaultClipFps };
      _clips[clipName] = clip;
    }
    return clip;
  }

  public bool IsPlaying(string clipName)
  {
    return _playing && _currentClip != null && _currentClip.name == clipName;
  }

  public void Play()
  {
    Play(_currentClip ?? GetClipByName(gameObject.name), 0f, DefaultFps);
  }

  // A clip that is playing keeps running; one that has ended starts again.
  public void Play(string clipName)
  {
    if (IsPlaying(clipName)) return;
    Play(GetClipByName(clipName), 0f, DefaultFps);
  }

  public void Play(tk2dSpriteAnimationClip clip, float clipStartTime, float overrideFps)
  {
    _currentClip = clip;
    _clipTime = clipStartTime;
    _fps = overrideFps > 0 ? overrideFps : clip.fps;
    _playing = true;
  }

  public void PlayFrom(float clipStartTime)
  {
    Play(_currentClip ?? GetClipByName(gameObject.name), clipStartTime, DefaultFps);
  }

  public void PlayFromFrame(int frame)
  {
    var clip = _currentClip ?? GetClipByName(gameObject.name);
    Play(clip, frame / clip.fps, DefaultFps);
  }

  public void Stop()
  {
    _playing = false;
  }

  public void UpdateAnimation(float deltaTime)
  {
    if (!_playing) return;

    _clipTime += deltaTime;
    if (_clipTime * _fps >= _currentClip.frames.Length)
    {
      _playing = false;
      if (AnimationCompleted != null)
        AnimationCompleted(this, _currentClip);
    }
  }

  // A copy starts with no callback and no clip running, as the engine's clones do.
  internal override void CopyTo(GameObject target)
  {
    base.CopyTo(target);
    var copy = target.GetComponent<tk2dSpriteAnimator>();
    copy.AnimationCompleted = null;
    copy._playing = false;
  }
}
