// Stand-in for the 2D Toolkit sprite and its definition. The art is missing: a sprite's bounds are
// the size that the scene gives its object, centred on it, and clones keep that size.
using UnityEngine;

public class tk2dBaseSprite : Component
{
  public Vector3 size;
  public bool FlipX { get; set; }
  public bool FlipY { get; set; }
  public Color color { get; set; } = Color.white;

  public Bounds GetBounds()
  {
    return new Bounds(new Vector3(0, 0, 0), size);
  }

  public tk2dSpriteDefinition CurrentSprite
  {
    get { return new tk2dSpriteDefinition(GetBounds()); }
  }
}

public class tk2dSpriteDefinition
{
  private readonly Bounds _bounds;

  public class AttachPoint
  {
    public Vector3 position;
  }

  public AttachPoint[] attachPoints = { new AttachPoint() };

  public tk2dSpriteDefinition(Bounds bounds)
  {
    _bounds = bounds;
  }

  public Bounds GetBounds()
  {
    return _bounds;
  }
}
