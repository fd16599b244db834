/*
 * The aim of a shot; Shot turns each value into a launch velocity.
 */
namespace Assets.Scripts
{
  public enum ShootDirection
  {
    Normal,
    Crouched,
    Up,
    Down,
    UpLeft,
    UpRight,
    DownLeft,
    DownRight
  }
}
