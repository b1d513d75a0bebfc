// Stand-in for UnityEngine's object model: Object (fake null), GameObject, Component, Behaviour, MonoBehaviour, Transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

#pragma warning disable CS0660, CS0661
public class Object {
  internal bool destroyed;
  public virtual string name { get; set; } = "";

  public static implicit operator bool(Object o) => o is not null && !o.destroyed;
  public static bool operator ==(Object a, Object b) {
    bool x = a, y = b;
    return x && y ? ReferenceEquals(a, b) : x == y;
  }
  public static bool operator !=(Object a, Object b) => !(a == b);

  public static T Instantiate<T>(T original) where T : Object => Host.clone(original, null);
  public static T Instantiate<T>(T original, Transform parent) where T : Object => Host.clone(original, parent);
  public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
    Host.clone(original, null, (position, rotation));

  /// <summary>
  /// Destroy tears down the object, its child objects and their components at once in this stub.
  /// Unity instead waits until after the current Update loop to destroy the object, so there it
  /// still reads as alive for the rest of that frame.
  /// </summary>
  public static void Destroy(Object o) {
    if (!o) return;
    if (o is GameObject g) {
      if (g.activeInHierarchy) Host.propagate(g, false);
      foreach (var x in g.tree().ToArray()) {
        foreach (var c in x.components.ToArray()) Host.end(c);
        x.destroyed = true;
        Host.all.Remove(x);
      }
      g.transform.parentT?.children.Remove(g.transform);
    } else if (o is Component c) {
      if (c.gameObject.activeInHierarchy) Host.disable(c);
      Host.end(c);
      c.gameObject.components.Remove(c);
    } else o.destroyed = true;
  }

  /// <summary>
  /// Empty in this stub, unlike Unity, where the object survives the loading of a new scene.
  /// </summary>
  public static void DontDestroyOnLoad(Object o) { }

  public static T[] FindObjectsOfType<T>() where T : Object =>
    Host.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.Prepend<Object>(g)).OfType<T>().ToArray();
}

public sealed class GameObject : Object {
  internal readonly List<Component> components = new();
  internal bool self = true;
  public Transform transform { get; }
  public GameObject gameObject => this;

  public GameObject(string name = "New Game Object") {
    this.name = name;
    // Every object gets a RectTransform here, while Unity gives a plain GameObject a Transform and
    // only UI objects a RectTransform.
    components.Add(transform = new RectTransform { gameObject = this });
    Host.all.Add(this);
  }

  public bool activeSelf => self;
  public bool activeInHierarchy => self && (transform.parentT is null || transform.parentT.gameObject.activeInHierarchy);

  public void SetActive(bool value) {
    var was = activeInHierarchy;
    self = value;
    Host.refresh(this, was);
  }

  public T AddComponent<T>() where T : Component => (T)Host.attach(this, typeof(T), []);
  public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
  public T[] GetComponents<T>() => components.OfType<T>().ToArray();
  public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
  public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
    tree().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();

  internal IEnumerable<GameObject> tree() => transform.children.ToArray().SelectMany(c => c.gameObject.tree()).Prepend(this);
}

public class Component : Object {
  internal bool awoken, started;
  public GameObject gameObject { get; internal set; }
  public Transform transform => gameObject.transform;
  public override string name { get => gameObject.name; set => gameObject.name = value; }
  public T GetComponent<T>() => gameObject.GetComponent<T>();
  public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
  public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
}

public class Behaviour : Component {
  bool _enabled = true;
  public bool enabled {
    get => _enabled;
    set {
      if (_enabled == value) return;
      _enabled = value;
      if (awoken && gameObject.activeInHierarchy) Host.send(this, value ? "OnEnable" : "OnDisable");
    }
  }
  public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
}

public class MonoBehaviour : Behaviour {
  public Coroutine StartCoroutine(IEnumerator routine) => Host.start(this, routine);
  public void StopCoroutine(Coroutine routine) => routine.done = true;
}

public sealed class Coroutine {
  internal MonoBehaviour owner;
  internal readonly Stack<IEnumerator> stack = new();
  internal Coroutine waitFor;
  internal bool done;
  internal int frame;

  internal void tick() {
    while (!done && stack.Count > 0) {
      if (waitFor is { done: false }) return;
      waitFor = null;
      var e = stack.Peek();
      if (!e.MoveNext()) stack.Pop();
      else if (e.Current is IEnumerator inner) stack.Push(inner);
      else if (e.Current is Coroutine other) waitFor = other;
      else return;
    }
    done = true;
  }
}

public class ScriptableObject : Object {
  public static T CreateInstance<T>() where T : ScriptableObject {
    var s = (T)Activator.CreateInstance(typeof(T), true);
    Host.fill(s);
    Host.send(s, "Awake");
    Host.send(s, "OnEnable");
    return s;
  }
}

public class Transform : Component, IEnumerable {
  [NonSerialized] internal Transform parentT;
  [NonSerialized] internal readonly List<Transform> children = new();
  public Vector3 localPosition { get; set; }
  public Quaternion localRotation { get; set; } = Quaternion.identity;
  public Vector3 localScale { get; set; } = Vector3.one;

  public Transform parent { get => parentT; set => SetParent(value); }
  public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

  public Vector3 position {
    get => parentT is null ? localPosition : parentT.position + parentT.rotation * localPosition;
    set => localPosition = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * (value - parentT.position);
  }
  public Quaternion rotation {
    get => parentT is null ? localRotation : parentT.rotation * localRotation;
    set => localRotation = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value;
  }
  public Vector3 up => rotation * Vector3.up;

  public void SetParent(Transform newParent, bool worldPositionStays = true) {
    var was = gameObject.activeInHierarchy;
    var (pos, rot) = (position, rotation);
    parentT?.children.Remove(this);
    parentT = newParent;
    newParent?.children.Add(this);
    if (worldPositionStays) (position, rotation) = (pos, rot);
    Host.refresh(gameObject, was);
  }
}

public class RectTransform : Transform {
  public Vector2 sizeDelta { get; set; }
  public Rect rect => new(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
}
