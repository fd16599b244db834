using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.SoundAssets
{
  /// <summary>
  /// Plays named clips. Plain sounds, the fairy's sounds and the music each live on their own
  /// scene object, so stopping one group never cuts the others.
  /// </summary>
  public static class SoundAssets
  {
    private const string MUSIC_OBJECT = "Music";

    private static readonly SoundGroup _sounds = new SoundGroup("Sounds");
    private static readonly SoundGroup _fairySounds = new SoundGroup("FairySounds");

    public static void PlaySound(string name)
    {
      PlaySound(name, 1f);
    }

    public static void PlaySound(string name, float volume)
    {
      _sounds.Play(name, volume);
    }

    public static void PlaySoundFairy(string name, float volume)
    {
      _fairySounds.Play(name, volume);
    }

    public static void StopSoundFairy(string name)
    {
      _fairySounds.Stop(name);
    }

    public static void StopSounds()
    {
      _sounds.StopAll();
    }

    public static void StopMusic()
    {
      GameObject music = GameObject.Find(MUSIC_OBJECT);
      if (music == null) return;
      AudioSource source = music.GetComponent<AudioSource>();
      if (source != null) source.Stop();
    }

    /// <summary>
    /// One AudioSource per clip name, all on one scene object made on first use.
    /// </summary>
    private class SoundGroup
    {
      private readonly string _objectName;
      private readonly Dictionary<string, AudioSource> _sources = new Dictionary<string, AudioSource>();
      private GameObject _holder;

      public SoundGroup(string objectName)
      {
        _objectName = objectName;
      }

      public void Play(string clipName, float volume)
      {
        Refresh();
        if (_holder == null) _holder = new GameObject(_objectName);

        AudioSource source;
        if (!_sources.TryGetValue(clipName, out source))
        {
          source = _holder.AddComponent<AudioSource>();
          source.clip = new AudioClip { name = clipName };
          _sources[clipName] = source;
        }
        source.volume = volume;
        source.Play();
      }

      public void Stop(string clipName)
      {
        Refresh();
        AudioSource source;
        if (_sources.TryGetValue(clipName, out source)) source.Stop();
      }

      public void StopAll()
      {
        Refresh();
        foreach (AudioSource source in _sources.Values)
          source.Stop();
      }

      // A scene change destroys the holder and its sources, so the cache is dropped when the
      // object found by name is no longer the one the sources were made on.
      private void Refresh()
      {
        GameObject holder = GameObject.Find(_objectName);
        if (holder == _holder) return;
        _holder = holder;
        _sources.Clear();
      }
    }
  }
}
