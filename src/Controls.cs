/*
 * Answers whether each game button is held right now by asking Rewired for player 0's state of the
 * matching action id; the host sets that state with Rewired.Keyboard.Hold.
 */
using Rewired;

namespace Assets.Scripts
{
  /// <summary>The buttons of the first player, read through Rewired.</summary>
  public static class Controls
  {
    private static bool IsPressed(int action)
    {
      // GetButton stays true on every frame the button is held, not just the frame it goes down.
      return ReInput.players.GetPlayer(0).GetButton(action);
    }

    public static bool IsFirePressed()
    {
      return IsPressed(RewiredConsts.Action.Fire);
    }

    public static bool IsJumpPressed()
    {
      return IsPressed(RewiredConsts.Action.Jump);
    }

    public static bool IsUpPressed()
    {
      return IsPressed(RewiredConsts.Action.Up);
    }

    public static bool IsDownPressed()
    {
      return IsPressed(RewiredConsts.Action.Down);
    }

    public static bool IsLeftPressed()
    {
      return IsPressed(RewiredConsts.Action.Left);
    }

    public static bool IsRightPressed()
    {
      return IsPressed(RewiredConsts.Action.Right);
    }

    public static bool IsChangeWeaponLeftPressed()
    {
      return IsPressed(RewiredConsts.Action.WeaponLeft);
    }

    public static bool IsChangeWeaponRightPressed()
    {
      return IsPressed(RewiredConsts.Action.WeaponRight);
    }
  }
}
