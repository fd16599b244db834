using System;

namespace Assets.Scripts
{
  /// <summary>
  /// Collisions against the tile map. The layers in SOLID_LAYERS stop a character; the id of the
  /// tile under the feet tells the surface: SNOW, BLOOD, ICE or SLIPPERY, any other id is plain.
  /// </summary>
  public static class Collisions
  {
    public static readonly string[] SOLID_LAYERS = { "Walls", "Platfs" };
    public const int SNOW = 1;
    public const int BLOOD = 2;
    public const int ICE = 3;
    public const int SLIPPERY = 4;

    // Edges are pulled in by this much so that a box resting against a tile does not count it.
    private const float SKIN = 0.01f;

    /// <summary>
    /// Tests this frame's move against the solid tiles before the position is integrated: a
    /// velocity that would enter a tile is stopped and the character placed against it. Returns
    /// the contacts Left, Right, Top, Bottom.
    /// </summary>
    public static bool[] CheckCollisionWallsGeneral(float deltaTime, Character character)
    {
      var contacts = new bool[4];
      var map = MainGameScript2.tileMap;
      if (map == null) return contacts;

      float halfWidth = character.Width / 2;
      float halfHeight = character.Height / 2;
      float size = map.tileSize;
      float originX = map.transform.position.x;
      float originY = map.transform.position.y;

      float moveX = character.VelocityX * deltaTime;
      if (moveX != 0)
      {
        float edge = character.PositionX + (moveX > 0 ? halfWidth : -halfWidth) + moveX;
        int column = ColumnOf(map, edge);
        if (SolidInColumn(map, column, character.PositionY - halfHeight + SKIN, character.PositionY + halfHeight - SKIN))
        {
          character.PositionX = moveX > 0 ? originX + column * size - halfWidth : originX + (column + 1) * size + halfWidth;
          character.VelocityX = 0;
          contacts[moveX > 0 ? 1 : 0] = true;
        }
      }

      float moveY = character.VelocityY * deltaTime;
      int floorRow = int.MinValue;
      if (moveY != 0)
      {
        float edge = character.PositionY + (moveY > 0 ? halfHeight : -halfHeight) + moveY;
        int row = RowOf(map, edge);
        if (SolidInRow(map, row, character.PositionX - halfWidth + SKIN, character.PositionX + halfWidth - SKIN))
        {
          character.PositionY = moveY > 0 ? originY + row * size - halfHeight : originY + (row + 1) * size + halfHeight;
          character.VelocityY = 0;
          contacts[moveY > 0 ? 2 : 3] = true;
          if (moveY < 0 == character.NormalGravity) floorRow = row;
        }
      }

      character.Grounded = floorRow != int.MinValue;
      return contacts;
    }

    /// <summary>
    /// Sets the surface flags from the tile under a grounded player's feet. The start calls it
    /// before each update: Player reads the flags while it moves and jumps, before its own
    /// collision check, and clears them at the end of the update.
    /// </summary>
    public static void CheckSurface(Player player)
    {
      var map = MainGameScript2.tileMap;
      if (map == null || !player.Grounded) return;

      float feet = player.NormalGravity ? player.PositionY - player.Height / 2 - SKIN : player.PositionY + player.Height / 2 + SKIN;
      int surface = TileAt(map, ColumnOf(map, player.PositionX), RowOf(map, feet));
      player.IsInSnow = surface == SNOW;
      player.IsInBlood = surface == BLOOD;
      player.IsInIce = surface == ICE;
      player.IsInSlipping = surface == SLIPPERY;
    }

    /// <summary>
    /// True when this frame's move toward the character's floor (down, or up under inverted
    /// gravity) takes the middle of its feet into a solid tile. Nothing is moved or stopped, and a
    /// wall beside it does not count: for a flier that only needs to know when it lands.
    /// </summary>
    public static bool MeetsFloor(float deltaTime, Character character)
    {
      var map = MainGameScript2.tileMap;
      float moveY = character.VelocityY * deltaTime;
      if (map == null || moveY == 0 || moveY < 0 != character.NormalGravity) return false;

      float feet = character.PositionY + (moveY > 0 ? character.Height / 2 : -character.Height / 2) + moveY;
      return TileAt(map, ColumnOf(map, character.PositionX), RowOf(map, feet)) >= 0;
    }

    public static bool CompareRelativePosition(float x1, float y1, float x2, float y2, float dx, float dy, bool inside)
    {
      bool close = Math.Abs(x1 - x2) < dx && Math.Abs(y1 - y2) < dy;
      return inside ? close : !close;
    }

    public static bool CRPBetweenChars(Character a, Character b, float dx, float dy)
    {
      return CompareRelativePosition(a.PositionX, a.PositionY, b.PositionX, b.PositionY, dx, dy, true);
    }

    private static bool SolidInColumn(tk2dTileMap map, int column, float bottom, float top)
    {
      for (int row = RowOf(map, bottom); row <= RowOf(map, top); row++)
        if (TileAt(map, column, row) >= 0) return true;
      return false;
    }

    private static bool SolidInRow(tk2dTileMap map, int row, float left, float right)
    {
      for (int column = ColumnOf(map, left); column <= ColumnOf(map, right); column++)
        if (TileAt(map, column, row) >= 0) return true;
      return false;
    }

    private static int RowOf(tk2dTileMap map, float y)
    {
      return (int)Math.Floor((y - map.transform.position.y) / map.tileSize);
    }

    private static int ColumnOf(tk2dTileMap map, float x)
    {
      return (int)Math.Floor((x - map.transform.position.x) / map.tileSize);
    }

    /// <summary>The id of the first solid layer's tile at that cell, or -1.</summary>
    private static int TileAt(tk2dTileMap map, int column, int row)
    {
      foreach (var layer in SOLID_LAYERS)
      {
        int tile = map.GetTile(column, row, map.GetLayerIndex(layer));
        if (tile >= 0) return tile;
      }
      return -1;
    }
  }
}
