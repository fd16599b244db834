// Stand-in for the 2D Toolkit tile map: a grid of tile ids per named layer (-1 is empty), tile
// (0, 0) at the map's position and rows counted upward.
using System.Collections.Generic;
using UnityEngine;

public class tk2dTileMap : Component
{
  public int width;
  public int height;
  public float tileSize = 16f;
  private readonly List<string> _layerNames = new List<string>();
  private readonly List<int[,]> _layers = new List<int[,]>();

  public int AddLayer(string layerName)
  {
    var tiles = new int[width, height];
    for (int x = 0; x < width; x++)
      for (int y = 0; y < height; y++)
        tiles[x, y] = -1;
    _layerNames.Add(layerName);
    _layers.Add(tiles);
    return _layers.Count - 1;
  }

  public int GetLayerIndex(string layerName)
  {
    return _layerNames.IndexOf(layerName);
  }

  public int GetTile(int x, int y, int layer)
  {
    if (layer < 0 || x < 0 || y < 0 || x >= width || y >= height) return -1;
    return _layers[layer][x, y];
  }

  public void SetTile(int x, int y, int layer, int tile)
  {
    if (layer < 0 || x < 0 || y < 0 || x >= width || y >= height) return;
    _layers[layer][x, y] = tile;
  }

  public bool GetTileAtPosition(Vector3 position, out int x, out int y)
  {
    x = (int)System.Math.Floor((position.x - transform.position.x) / tileSize);
    y = (int)System.Math.Floor((position.y - transform.position.y) / tileSize);
    return x >= 0 && y >= 0 && x < width && y < height;
  }
}
