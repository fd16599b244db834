using System;
using System.IO;
using Assets.Scripts;
using UnityEngine;
using Xunit;

// Every test drives the one engine stand-in and the game's static state, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
  /// <summary>
  /// Loads a scene as the host does, with fresh static state and settings in a folder of its own,
  /// and runs frames with buttons held, keeping what they printed (sounds and log lines).
  /// </summary>
  public class GameFixture
  {
    // A floor slab from y = -16 to 16 straddles the lower world line, with walls at both ends.
    public const string FLOOR =
      "map 0 -64 16\n" +
      "layer Walls\n" +
      "row #..................................#\n" +
      "row #..................................#\n" +
      "row #..................................#\n" +
      "row #..................................#\n" +
      "row #..................................#\n" +
      "row #..................................#\n" +
      "row ####################################\n" +
      "row ####################################\n" +
      "row #..................................#\n" +
      "row #..................................#\n" +
      "row ####################################\n";

    public const string PLAYER = "player 5 3 0\nobject Player 48 16 32 32\n";

    private readonly StringWriter _output = new StringWriter();

    /// <param name="saved">Written as the settings file before the start, which loads it.</param>
    public GameFixture(string scene, Settings saved = null)
    {
      Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid());
      MainGameScript2._score = 0;
      MainGameScript2._lastScore = 0;
      MainGameScript2.NPCObtained = new bool[13];
      MainGameScript2.item1 = MainGameScript2.item2 = MainGameScript2.item3 = MainGameScript2.item4 = false;
      if (saved != null) SaveLoad.SaveSettings(saved);
      SaveLoad.savedSettings = new Settings();
      Rewired.Keyboard.Hold();
      Game = Capture(() => Host.Program.Load(scene.Split('\n')));
    }

    public MainGameScript2 Game { get; private set; }

    public Player Player
    {
      get { return Game.Player; }
    }

    /// <summary>All that was printed since the scene was loaded.</summary>
    public string Output
    {
      get { return _output.ToString(); }
    }

    public void Run(string buttons, int frames)
    {
      Capture(() => { Host.Program.Run(Game, buttons, frames); return 0; });
    }

    /// <summary>Runs single frames with the buttons held until the condition holds; false if it never does.</summary>
    public bool RunUntil(string buttons, Func<bool> condition, int maxFrames)
    {
      for (int i = 0; i < maxFrames; i++)
      {
        if (condition()) return true;
        Run(buttons, 1);
      }
      return condition();
    }

    private T Capture<T>(Func<T> action)
    {
      var console = Console.Out;
      Console.SetOut(_output);
      try
      {
        return action();
      }
      finally
      {
        Console.SetOut(console);
      }
    }
  }
}
