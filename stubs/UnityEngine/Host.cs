// Stand-in for the Unity player loop: the scene loader, frame stepping, input delivery and message dispatch by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine;

public static class Host {
  internal static readonly List<GameObject> all = new();
  internal static readonly List<Coroutine> coroutines = new();
  internal static readonly List<Func<bool>> tickers = new();
  static readonly Dictionary<(Type, string), MethodInfo> methods = new();
  static readonly Dictionary<Type, FieldInfo[]> serialized = new();
  const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

  public static IEnumerable<GameObject> roots => all.Where(g => g.transform.parentT is null).ToArray();

  public static T add<T>(GameObject go, params (string name, object value)[] fields) where T : Component =>
    (T)attach(go, typeof(T), fields);

  public static void set(object target, params (string name, object value)[] fields) {
    foreach (var (name, value) in fields)
      if (!setMember(target, name, value)) throw new ArgumentException($"{target.GetType().Name} has no field {name}");
  }

  static bool setMember(object target, string name, object value) {
    for (var t = target.GetType(); t != null; t = t.BaseType) {
      if (t.GetField(name, Members) is { } f) {
        f.SetValue(target, value is IConvertible && f.FieldType.IsPrimitive ? Convert.ChangeType(value, f.FieldType) : value);
        return true;
      }
      if (t.GetProperty(name, Members) is { CanWrite: true } p) {
        p.SetValue(target, value);
        return true;
      }
    }
    return false;
  }

  public static void step(float dt = 1 / 60f) {
    Time.frameCount++;
    Time.unscaledDeltaTime = dt;
    // Every step overwrites fixedDeltaTime with the frame's scaled delta, and FixedUpdate below
    // runs at most once per step. Unity instead keeps fixedDeltaTime as a setting and runs
    // FixedUpdate zero or more times per frame on that fixed timestep.
    Time.deltaTime = Time.fixedDeltaTime = dt * Time.timeScale;
    Time.time += Time.deltaTime;
    Time.unscaledTime += dt;
    var cs = all.SelectMany(g => g.components).ToArray();
    foreach (var c in cs)
      if (runs(c) && !c.started) {
        c.started = true;
        send(c, "Start");
      }
    // Physics here is only Rigidbody2D.simulate, which detects no collisions. Contacts reach
    // scripts only through collide, whereas Unity's physics step finds and reports them itself.
    if (Time.deltaTime > 0) {
      each(cs, "FixedUpdate");
      foreach (var c in cs)
        if (c is Rigidbody2D body && body && body.gameObject.activeInHierarchy) body.simulate(Time.deltaTime);
    }
    each(cs, "Update");
    foreach (var t in tickers.ToArray())
      if (!t()) tickers.Remove(t);
    foreach (var co in coroutines.ToArray())
      if (co.frame != Time.frameCount) co.tick();
    coroutines.RemoveAll(co => co.done);
    each(cs, "LateUpdate");
    Input.down.Clear();
  }

  public static void run(float seconds, float dt = 1 / 60f) {
    for (var n = (int)Math.Ceiling(seconds / dt - 1e-4); n > 0; n--) step(dt);
  }

  public static void pointerDown(GameObject go, Vector2 screenPos) =>
    pointer<IPointerDownHandler>(go, screenPos, (h, e) => h.OnPointerDown(e));
  public static void pointerUp(GameObject go, Vector2 screenPos) =>
    pointer<IPointerUpHandler>(go, screenPos, (h, e) => h.OnPointerUp(e));
  public static void click(GameObject go) => pointer<IPointerClickHandler>(go, default, (h, e) => h.OnPointerClick(e));

  static void pointer<H>(GameObject go, Vector2 position, Action<H, PointerEventData> deliver) {
    foreach (var h in go.components.Where(c => c is Behaviour { isActiveAndEnabled: true }).OfType<H>().ToArray())
      deliver(h, new PointerEventData { position = position });
  }

  public static void key(KeyCode k, bool held) {
    if (held && Input.held.Add(k)) Input.down.Add(k);
    if (!held) Input.held.Remove(k);
  }

  public static void collide(GameObject go, GameObject other, bool enter, params Vector2[] normals) {
    if (!go.activeInHierarchy) return;
    var collision = new Collision2D { gameObject = other, contacts = normals.Select(n => new ContactPoint2D { normal = n }).ToArray() };
    foreach (var c in go.components.ToArray())
      if (c is MonoBehaviour && c) send(c, enter ? "OnCollisionEnter2D" : "OnCollisionExit2D", collision);
  }

  public static void reset() {
    foreach (var g in all.ToArray()) Object.Destroy(g);
    all.Clear();
    coroutines.Clear();
    tickers.Clear();
    Input.held.Clear();
    Input.down.Clear();
    Time.frameCount = 0;
    Time.time = Time.unscaledTime = Time.deltaTime = Time.unscaledDeltaTime = 0;
    Time.timeScale = 1;
    Application.lastOpenedUrl = null;
  }

  static bool runs(Component c) => c && c is Behaviour { enabled: true } && c.gameObject.activeInHierarchy;

  static void each(Component[] cs, string message) {
    foreach (var c in cs)
      if (c.started && runs(c)) send(c, message);
  }

  internal static void send(Object target, string message, object arg = null) {
    var type = target.GetType();
    if (!methods.TryGetValue((type, message), out var m)) {
      for (var t = type; m == null && t != typeof(Object); t = t.BaseType) m = t.GetMethod(message, Members);
      methods[(type, message)] = m;
    }
    m?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : [arg], null);
  }

  internal static Component attach(GameObject go, Type type, (string, object)[] fields) {
    if (typeof(Transform).IsAssignableFrom(type)) {
      set(go.transform, fields);
      return go.transform;
    }
    var c = (Component)Activator.CreateInstance(type, true);
    fill(c);
    c.gameObject = go;
    go.components.Add(c);
    set(c, fields);
    if (go.activeInHierarchy) enable(c);
    return c;
  }

  internal static void refresh(GameObject go, bool was) {
    if (go.activeInHierarchy != was) propagate(go, !was);
  }

  internal static void propagate(GameObject go, bool on) {
    foreach (var c in go.components.ToArray())
      if (!on) disable(c);
      else if (c) enable(c);
    foreach (var child in go.transform.children.ToArray())
      if (child.gameObject.self) propagate(child.gameObject, on);
  }

  static void enable(Component c) {
    if (!c.awoken) {
      c.awoken = true;
      send(c, "Awake");
    }
    if (c && c is Behaviour { enabled: true } && c.gameObject.activeInHierarchy) send(c, "OnEnable");
  }

  internal static void disable(Component c) {
    if (c.awoken && c is Behaviour { enabled: true }) send(c, "OnDisable");
    if (c is MonoBehaviour m) stop(m);
  }

  internal static void end(Component c) {
    if (c.awoken) send(c, "OnDestroy");
    c.destroyed = true;
    if (c is MonoBehaviour m) stop(m);
  }

  internal static Coroutine start(MonoBehaviour owner, IEnumerator routine) {
    if (!owner.gameObject.activeInHierarchy) return null;
    var co = new Coroutine { owner = owner, frame = Time.frameCount };
    co.stack.Push(routine);
    coroutines.Add(co);
    co.tick();
    return co;
  }

  internal static void stop(MonoBehaviour owner) {
    foreach (var co in coroutines)
      if (co.owner == (object)owner) co.done = true;
  }

  static FieldInfo[] fieldsOf(Type type) {
    if (serialized.TryGetValue(type, out var fs)) return fs;
    var list = new List<FieldInfo>();
    for (var t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
      list.AddRange(t.GetFields(Members).Where(f =>
        !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && !typeof(Delegate).IsAssignableFrom(f.FieldType) &&
        (f.IsPublic || f.IsDefined(typeof(SerializeField)) || t.Namespace?.StartsWith("UnityEngine") == true)));
    return serialized[type] = list.ToArray();
  }

  static bool plain(Type t) =>
    t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType && !typeof(Object).IsAssignableFrom(t) &&
    t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null;

  internal static void fill(object o, int depth = 0) {
    foreach (var f in fieldsOf(o.GetType())) {
      var t = f.FieldType;
      if (f.GetValue(o) != null || depth > 7) continue;
      if (t == typeof(string)) f.SetValue(o, "");
      else if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
      else if (t.IsClass && plain(t)) {
        var v = Activator.CreateInstance(t, true);
        fill(v, depth + 1);
        f.SetValue(o, v);
      }
    }
  }

  internal static T clone<T>(T original, Transform parent, (Vector3, Quaternion)? place = null) where T : Object {
    var map = new Dictionary<Object, Object>();
    var source = original as GameObject ?? ((Component)(Object)original).gameObject;
    var root = copyTree(source, map);
    root.name = source.name + "(Clone)";
    foreach (var (from, to) in map)
      if (from is Component) copyFields(from, to, map);
    root.transform.SetParent(parent, false);
    if (place is { } p) (root.transform.position, root.transform.rotation) = p;
    if (root.activeInHierarchy) propagate(root, true);
    return (T)map[original];
  }

  static GameObject copyTree(GameObject source, Dictionary<Object, Object> map) {
    var copy = new GameObject(source.name) { self = source.self };
    map[source] = copy;
    map[source.transform] = copy.transform;
    foreach (var c in source.components.Skip(1)) {
      var n = (Component)Activator.CreateInstance(c.GetType(), true);
      map[c] = n;
      n.gameObject = copy;
      copy.components.Add(n);
    }
    foreach (var child in source.transform.children) copyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
    return copy;
  }

  static void copyFields(object from, object to, Dictionary<Object, Object> map) {
    foreach (var f in fieldsOf(from.GetType())) f.SetValue(to, copyValue(f.GetValue(from), map));
  }

  static object copyValue(object v, Dictionary<Object, Object> map) {
    if (v is Object o) return map.GetValueOrDefault(o, o);
    if (v == null || v is string) return v;
    var t = v.GetType();
    if (v is Array a) {
      var array = (Array)a.Clone();
      for (var i = 0; i < array.Length; i++) array.SetValue(copyValue(a.GetValue(i), map), i);
      return array;
    }
    if (!t.IsDefined(typeof(SerializableAttribute), false) || t.IsClass && !plain(t)) return v;
    var copy = t.IsValueType ? v : Activator.CreateInstance(t, true);
    copyFields(v, copy, map);
    return copy;
  }
}
