/*
 * Runs the game without the engine loop, driven by a scene file and standard input. Main calls
 * Load once, prints the starting state, and then, for each command line, calls Run and prints
 * Status again. Load clears the previous objects and clip lengths, builds the scene from its
 * lines, fills the tile map and calls the game's Start. Run simulates whole frames in order: it
 * holds the buttons, sets the frame time, updates the game and then advances every animator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts;
using UnityEngine;

namespace Host
{
  /// <summary>
  /// Does the engine's part: builds the scene from a scene file, starts MainGameScript2, then for
  /// each line of standard input ("jump+right 30") holds those buttons for that many frames and
  /// prints what the frames show.
  /// </summary>
  public static class Program
  {
    /// <summary>
    /// Every simulated frame lasts 1/60 s, for the game update and the animators alike, so "right
    /// 60" holds Right for one second of game time.
    /// </summary>
    public const float FRAME = 1f / 60f;

    /// <summary>
    /// Maps command words to Rewired action ids; the lookup is case-sensitive, and an unknown word
    /// makes Run throw KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<string, int> _buttons = new Dictionary<string, int>
    {
      { "fire", RewiredConsts.Action.Fire },
      { "jump", RewiredConsts.Action.Jump },
      { "up", RewiredConsts.Action.Up },
      { "down", RewiredConsts.Action.Down },
      { "left", RewiredConsts.Action.Left },
      { "right", RewiredConsts.Action.Right },
      { "weaponleft", RewiredConsts.Action.WeaponLeft },
      { "weaponright", RewiredConsts.Action.WeaponRight }
    };

    public static int Main(string[] args)
    {
      if (args.Length != 1)
      {
        Console.Error.WriteLine("usage: Host SCENE_FILE < input");
        return 2;
      }

      var game = Load(File.ReadAllLines(args[0]));
      Console.WriteLine(Status(game));
      string line;
      while ((line = Console.ReadLine()) != null)
      {
        // Only a '#' in the first column marks a comment; an indented '#' is read as a button
        // name.
        if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // The frame count defaults to 1 and any further words are ignored, so "jump+right 30"
        // becomes Run(game, "jump+right", 30).
        Run(game, words[0], words.Length > 1 ? int.Parse(words[1]) : 1);
        Console.WriteLine(Status(game));
      }
      return 0;
    }

    /// <summary>Builds the scene's objects, tile map and settings, and starts the game script.</summary>
    public static MainGameScript2 Load(IEnumerable<string> sceneLines)
    {
      // Clearing objects and clip lengths first means a second Load does not see anything left
      // from the previous scene.
      GameObject.DestroyAll();
      tk2dSpriteAnimator.ResetClips();
      var game = new GameObject("Game").AddComponent<MainGameScript2>();
      // Rows are collected until the end of the file because the map's width and height depend on
      // every row of every layer.
      var layers = new List<KeyValuePair<string, List<string>>>();
      var map = new GameObject("TileMap").AddComponent<tk2dTileMap>();

      foreach (var raw in sceneLines)
      {
        var words = raw.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) continue;
        // Each word after the first becomes a number, and a non-numeric word becomes 0, so
        // numbers[i] always matches words[i + 1]. For "object Player 10 20 16 24" this gives x 10,
        // y 20, size 16 by 24 and, with no sixth number, z 0.
        var numbers = words.Skip(1).Select(w => float.TryParse(w, out float n) ? n : 0f).ToArray();

        switch (words[0])
        {
          case "object":
            var animator = new GameObject(words[1]).AddComponent<tk2dSpriteAnimator>();
            animator.transform.position = new Vector3(numbers[1], numbers[2], numbers.Length > 5 ? numbers[5] : 0);
            animator.Sprite.size = new Vector3(numbers[3], numbers[4], 0);
            break;
          case "player":
            game.lifes = (int)numbers[0];
            game.superLifes = (int)numbers[1];
            game.haveWeapon = (int)numbers[2];
            break;
          case "map":
            map.transform.position = new Vector3(numbers[0], numbers[1], 0);
            map.tileSize = numbers[2];
            break;
          case "layer":
            layers.Add(new KeyValuePair<string, List<string>>(words[1], new List<string>()));
            break;
          case "row":
            // A "row" line belongs to the most recent "layer" line; a row before any layer makes
            // Last() throw. A bare "row" adds an empty row, which still counts toward the height.
            layers.Last().Value.Add(words.Length > 1 ? words[1] : "");
            break;
          case "door":
            game.doors.Add(new MainGameScript2.DoorTuple { Door1 = new Vector2(numbers[0], numbers[1]), Door2 = new Vector2(numbers[2], numbers[3]) });
            break;
          case "arena":
            game.xLeftBossWall = numbers[0];
            game.xRightBossWall = numbers[1];
            game.yMidBoss = numbers[2];
            break;
          case "items":
            // The numbers (1 to 4) of the items the player holds; nothing in the level gives them.
            MainGameScript2.item1 = numbers.Contains(1);
            MainGameScript2.item2 = numbers.Contains(2);
            MainGameScript2.item3 = numbers.Contains(3);
            MainGameScript2.item4 = numbers.Contains(4);
            break;
          case "clip":
            tk2dSpriteAnimator.SetClipLength(words[1], (int)numbers[1], numbers[2]);
            break;
          default:
            // An unrecognised first word stops the whole load.
            throw new InvalidDataException("unknown scene line: " + raw);
        }
      }

      // Rows are written top first; tile row 0 is the bottom one.
      map.width = layers.SelectMany(l => l.Value).Select(r => r.Length).DefaultIfEmpty(0).Max();
      map.height = layers.Select(l => l.Value.Count).DefaultIfEmpty(0).Max();
      foreach (var layer in layers)
      {
        int index = map.AddLayer(layer.Key);
        for (int row = 0; row < layer.Value.Count; row++)
          for (int x = 0; x < layer.Value[row].Length; x++)
          {
            char c = layer.Value[row][x];
            // Each layer is flipped by its own row count: with 3 rows, file row 0 becomes tile row
            // 2. A '.' leaves the cell empty, a '#' gives tile 0, and a digit gives its value ('3'
            // gives 3, Collisions.ICE).
            if (c != '.') map.SetTile(x, layer.Value.Count - 1 - row, index, c == '#' ? 0 : c - '0');
          }
      }

      game.sceneTileMap = map;
      // The template is looked up by the name Player, so the scene file must declare it with an
      // object line.
      game.playerTemplate = GameObject.Find("Player").GetComponent<tk2dSpriteAnimator>();
      // Start runs only after the map, doors, arena and template are set.
      game.Start();
      return game;
    }

    /// <summary>Holds the buttons ("jump+right", or "none") for that many frames.</summary>
    public static void Run(MainGameScript2 game, string buttons, int frames)
    {
      // "none" holds no buttons; otherwise the names are split on '+'.
      var held = buttons == "none" ? new int[0] : buttons.Split('+').Select(b => _buttons[b]).ToArray();
      for (int i = 0; i < frames; i++)
      {
        // The buttons are held again before every update so that the game's Controls reads see
        // them during that frame.
        Rewired.Keyboard.Hold(held);
        Time.deltaTime = FRAME;
        game.Update();
        foreach (var animator in UnityEngine.Object.FindObjectsOfType<tk2dSpriteAnimator>())
          animator.UpdateAnimation(FRAME);
      }
    }

    public static string Status(MainGameScript2 game)
    {
      var player = game.Player;
      var lines = new List<string>
      {
        string.Format("player ({0:0.#}, {1:0.#}) {2} clip {3} hearts {4} super lives {5} weapon {6} score {7}{8}",
          player.PositionX, player.PositionY, player.PlayerState, player.Animator.CurrentClip == null ? "-" : player.Animator.CurrentClip.name,
          player.LifeCounter.CurrentLifes, player.SuperLifeCounter.CurrentLifes, player.AttackState, MainGameScript2._score,
          game.GameOver ? " GAME OVER" : "")
      };
      if (game.Fairy != null)
        lines.Add(string.Format("fairy ({0:0.#}, {1:0.#}) {2}", game.Fairy.PositionX, game.Fairy.PositionY, game.Fairy.State));
      foreach (var boss in game.Bosses)
        lines.Add(string.Format("boss {0} ({1:0.#}, {2:0.#}) {3} lives {4}", boss.BossType, boss.PositionX, boss.PositionY, boss.State, boss.LifeCounter.CurrentLifes));
      foreach (var npc in game.NPCs)
        lines.Add(string.Format("npc {0} ({1:0.#}, {2:0.#}) {3}", npc.GetType().Name, npc.PositionX, npc.PositionY, npc.NPCState));
      lines.Add("NPCs met (NPCObtained) " + string.Join(" ", Enumerable.Range(0, MainGameScript2.NPCObtained.Length).Where(i => MainGameScript2.NPCObtained[i])));
      lines.Add("enemies " + game.Enemies.Count + ", shots " + string.Join(" ", game.Shots.GroupBy(s => s.ShotType).Select(g => g.Key + " x" + g.Count())));
      // Each reported value prints with at most one decimal place, and each line is prefixed with
      // "| ".
      return string.Join(Environment.NewLine, lines.Select(l => "| " + l));
    }
  }
}
