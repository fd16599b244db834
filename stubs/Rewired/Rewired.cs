// Stand-in for the Rewired input plug-in: player 0's buttons, fed by Keyboard, which the host (or a
// test) sets to the actions held this frame. RewiredConsts is the action list the plug-in's editor
// writes into a project.
using System.Collections.Generic;

namespace Rewired
{
  public static class Keyboard
  {
    private static readonly HashSet<int> _held = new HashSet<int>();

    public static void Hold(params int[] actionIds)
    {
      _held.Clear();
      _held.UnionWith(actionIds);
    }

    internal static bool IsHeld(int actionId)
    {
      return _held.Contains(actionId);
    }
  }

  public class Player
  {
    public bool GetButton(int actionId)
    {
      return Keyboard.IsHeld(actionId);
    }
  }

  public class PlayerHelper
  {
    private readonly Player _player = new Player();

    public Player GetPlayer(int playerId)
    {
      return _player;
    }
  }

  public static class ReInput
  {
    public static readonly PlayerHelper players = new PlayerHelper();
  }
}

namespace RewiredConsts
{
  public static class Action
  {
    public const int Fire = 0;
    public const int Jump = 1;
    public const int Up = 2;
    public const int Down = 3;
    public const int Left = 4;
    public const int Right = 5;
    public const int WeaponLeft = 6;
    public const int WeaponRight = 7;
  }
}
