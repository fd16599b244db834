using UnityEngine;

namespace Assets.Scripts
{
  /// <summary>
  /// Entries of the NES palette, named by hue; the hex comment is the palette index.
  /// </summary>
  public static class NESColors
  {
    public static readonly Color Red1 = new Color(248 / 255f, 56 / 255f, 0f); // 0x16
    public static readonly Color Violet1 = new Color(216 / 255f, 0f, 204 / 255f); // 0x14
    public static readonly Color Blue4 = new Color(60 / 255f, 188 / 255f, 252 / 255f); // 0x21
    public static readonly Color Teal1 = new Color(0f, 232 / 255f, 216 / 255f); // 0x2C
    public static readonly Color White = new Color(252 / 255f, 252 / 255f, 252 / 255f); // 0x30
  }
}
