// Stand-in for the Unity engine's value types (Vector2, Vector3, Quaternion, Rect, Bounds, Color):
// only the members this project calls.
namespace UnityEngine
{
  public struct Vector2
  {
    public float x;
    public float y;

    public Vector2(float x, float y)
    {
      this.x = x;
      this.y = y;
    }
  }

  public struct Vector3
  {
    public float x;
    public float y;
    public float z;

    public Vector3(float x, float y, float z)
    {
      this.x = x;
      this.y = y;
      this.z = z;
    }
  }

  public struct Quaternion
  {
    /// <summary>
    /// This Quaternion has no components, so identity is only the empty default; Unity's identity
    /// is (0, 0, 0, 1).
    /// </summary>
    public static Quaternion identity
    {
      get { return new Quaternion(); }
    }
  }

  public struct Rect
  {
    public float x;
    public float y;
    public float width;
    public float height;

    public bool Overlaps(Rect other)
    {
      return other.x < x + width && other.x + other.width > x && other.y < y + height && other.y + other.height > y;
    }
  }

  public struct Bounds
  {
    public Bounds(Vector3 center, Vector3 size)
    {
      this.center = center;
      this.size = size;
    }

    public Vector3 center { get; set; }
    public Vector3 size { get; set; }
  }

  public struct Color
  {
    public float r;
    public float g;
    public float b;
    public float a;

    public Color(float r, float g, float b, float a = 1f)
    {
      this.r = r;
      this.g = g;
      this.b = b;
      this.a = a;
    }

    public static Color white
    {
      get { return new Color(1f, 1f, 1f); }
    }

    public static Color black
    {
      get { return new Color(0f, 0f, 0f); }
    }
  }
}
