// Stand-in for the Unity engine's scene objects (Object, GameObject, Component, Transform,
// MonoBehaviour): a flat list of live objects, each with its components, found by name while active.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
  public class Object
  {
    public virtual string name { get; set; }

    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
    {
      GameObject source = original is Component ? (original as Component).gameObject : original as GameObject;
      var copy = new GameObject(source.name + "(Clone)");
      copy.SetActive(source.activeSelf);
      // Only this object's own components are copied and its children are not, unlike Unity, which
      // clones the whole hierarchy.
      foreach (var component in source.Components)
      {
        if (!(component is Transform))
          component.CopyTo(copy);
      }
      copy.transform.position = position;
      copy.transform.rotation = rotation;

      if (original is GameObject)
        return copy as T;
      return copy.Components.First(c => c.GetType() == original.GetType()) as T;
    }

    // A destroyed object takes its children with it.
    public static void Destroy(Object obj)
    {
      // Removal happens at once and the removed object does not then compare equal to null, unlike
      // Unity, which destroys at the end of the frame.
      if (obj is GameObject)
        GameObject.Live.RemoveAll(g => g.IsUnder(obj as GameObject));
      else if (obj is Component)
        (obj as Component).gameObject.Components.Remove(obj as Component);
    }

    public static T[] FindObjectsOfType<T>() where T : Component
    {
      return GameObject.Live.Where(g => g.activeInHierarchy).SelectMany(g => g.Components.OfType<T>()).ToArray();
    }
  }

  public class GameObject : Object
  {
    internal static readonly List<GameObject> Live = new List<GameObject>();
    internal readonly List<Component> Components = new List<Component>();
    private bool _active = true;

    public GameObject(string name)
    {
      this.name = name;
      AddComponent<Transform>();
      Live.Add(this);
    }

    public Transform transform
    {
      get { return GetComponent<Transform>(); }
    }

    public bool activeSelf
    {
      get { return _active; }
    }

    public bool activeInHierarchy
    {
      get { return _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
    }

    public void SetActive(bool value)
    {
      _active = value;
    }

    public T GetComponent<T>()
    {
      return Components.OfType<T>().FirstOrDefault();
    }

    public T AddComponent<T>() where T : Component, new()
    {
      var component = new T();
      component.gameObject = this;
      Components.Add(component);
      return component;
    }

    internal bool IsUnder(GameObject ancestor)
    {
      for (var t = transform; t != null; t = t.parent)
      {
        if (t.gameObject == ancestor) return true;
      }
      return false;
    }

    public static GameObject Find(string name)
    {
      return Live.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    }

    /// <summary>Removes every live object, as loading a new scene does.</summary>
    public static void DestroyAll()
    {
      Live.Clear();
    }
  }

  public class Component : Object
  {
    public GameObject gameObject { get; internal set; }

    public Transform transform
    {
      get { return gameObject.transform; }
    }

    public override string name
    {
      get { return gameObject.name; }
      set { gameObject.name = value; }
    }

    internal virtual void CopyTo(GameObject target)
    {
      var copy = (Component)MemberwiseClone();
      copy.gameObject = target;
      target.Components.Add(copy);
    }
  }

  public class Transform : Component
  {
    private Vector3 _localPosition;
    private Transform _parent;

    public Quaternion rotation { get; set; }

    public Vector3 position
    {
      get
      {
        if (_parent == null)
          return _localPosition;
        // World position is only the parent's position plus the local offset; Unity also applies
        // the parent's rotation and scale.
        var origin = _parent.position;
        return new Vector3(origin.x + _localPosition.x, origin.y + _localPosition.y, origin.z + _localPosition.z);
      }
      set
      {
        if (_parent == null)
        {
          _localPosition = value;
          return;
        }
        var origin = _parent.position;
        _localPosition = new Vector3(value.x - origin.x, value.y - origin.y, value.z - origin.z);
      }
    }

    // A child keeps its world position when parented, then moves with its parent.
    public Transform parent
    {
      get { return _parent; }
      set
      {
        var world = position;
        _parent = value;
        position = world;
      }
    }
  }

  public class MonoBehaviour : Component
  {
  }
}
