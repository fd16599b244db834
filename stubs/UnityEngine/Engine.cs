// Stand-in for the Unity engine's services: Debug.Log, Time, Application's data path and the audio
// player. Log lines and sounds are written to standard output, where the host shows them.
using System;
using System.IO;

namespace UnityEngine
{
  public static class Debug
  {
    public static void Log(object message)
    {
      Console.WriteLine(message);
    }
  }

  public static class Time
  {
    public static float deltaTime { get; set; }
  }

  public static class Application
  {
    public static string persistentDataPath { get; set; } =
      Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PlatformGame");
  }

  public class AudioClip : Object
  {
  }

  public class AudioSource : Component
  {
    public AudioClip clip { get; set; }
    public float volume { get; set; } = 1f;
    public bool isPlaying { get; private set; }

    public void Play()
    {
      isPlaying = true;
      Console.WriteLine("sound: play {0} ({1:0.##})", clip.name, volume);
    }

    public void Stop()
    {
      if (!isPlaying) return;
      isPlaying = false;
      Console.WriteLine("sound: stop {0}", clip.name);
    }
  }
}
