/*
 * Builds a Unity scene in code under an inactive root, drives it with typed text commands and then
 * describes the result. Objects are created with go or prefab and registered by name, and start
 * activates the root and advances one Host step. exec turns one command line (wait, tap, touch,
 * release, hold, press, key, collide, leave, move) into pointer, key, gamepad and collision calls
 * on Host. At most one finger stays held between commands. snapshot walks the active objects and
 * lists each one's visible state by path.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using com.beltelor.LORVARELGame.Components.Controller;
using UnityEngine;
using UnityEngine.UI;

// One play scene as the Unity editor would have saved it, and the player's typed input.
public class Scene {
  /// <summary>
  /// Stays inactive until start, so components added while the scene is being built don't run Awake
  /// or Start early.
  /// </summary>
  public readonly GameObject root = new GameObject("Scene");
  /// <summary>
  /// Never activated; objects under it are left out of hierarchy lookups and of snapshot, though
  /// named still holds them.
  /// </summary>
  readonly GameObject prefabs = new GameObject("Prefabs");
  /// <summary>
  /// Reusing a name overwrites the earlier entry.
  /// </summary>
  readonly Dictionary<string, GameObject> named = new Dictionary<string, GameObject>();
  public Camera camera;
  public GameObject touchZone;
  (GameObject go, Vector2 at)? finger;

  public Scene() {
    root.SetActive(false);
    prefabs.SetActive(false);
  }

  public GameObject go(string name, GameObject parent = null) {
    var go = new GameObject(name);
    // Unity's object truth test sends a null or destroyed parent to root.
    go.transform.SetParent((parent ? parent : root).transform);
    named[name] = go;
    return go;
  }

  public GameObject prefab(string name) => go(name, prefabs);

  public static T data<T>(params (string, object)[] fields) where T : new() {
    var t = new T();
    Host.set(t, fields);
    return t;
  }

  public T add<T>(GameObject go, params (string, object)[] fields) where T : Component => Host.add<T>(go, fields);

  /// <summary>
  /// Searches active live objects first and accepts an instantiated copy's "(Clone)" suffix.
  /// Inactive objects and prefabs are found only through named, and an unknown name throws.
  /// </summary>
  public GameObject this[string name] =>
    Host.roots.Where(r => r != prefabs).SelectMany(r => r.GetComponentsInChildren<Transform>())
      .Select(t => t.gameObject).FirstOrDefault(g => g.name == name || g.name == name + "(Clone)") ??
    named.GetValueOrDefault(name) ?? throw new ArgumentException($"no object named {name}");

  public void start() {
    root.SetActive(true);
    Host.step();
  }

  public void exec(string line) {
    var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // Parses with the invariant culture, so "1.5" works in any locale; a missing or bad token
    // throws.
    float num(int i) => i < a.Length && float.TryParse(a[i], NumberStyles.Float, CultureInfo.InvariantCulture, out var n)
      ? n : throw new ArgumentException($"{a[0]}: a number is missing");
    GameObject target() => a.Length > 1 ? this[a[1]] : throw new ArgumentException($"{a[0]}: an object name is missing");
    GameObject other(int i) => i < a.Length ? this[a[i]] : null;
    // If token 2 is a number, tokens 1 and 2 are a world x and y projected through camera onto
    // touchZone, as in "touch 2 3". Otherwise token 1 names the object to touch at the zero point.
    void touchAt() {
      if (a.Length < 3 || !float.TryParse(a[2], NumberStyles.Float, CultureInfo.InvariantCulture, out _)) touch(target(), Vector2.zero);
      else if (!touchZone) throw new ArgumentException("this scene has no play area to touch at a point");
      else touch(touchZone, camera.WorldToScreenPoint(new Vector3(num(1), num(2), 0)));
    }
    // A blank line does nothing.
    if (a.Length == 0) return;
    switch (a[0]) {
      case "wait": Host.run(num(1)); break;
      // Down and up happen on separate steps.
      case "tap": touch(target(), Vector2.zero); Host.step(); release(); Host.step(); break;
      case "touch": touchAt(); Host.step(); break;
      case "release": release(); Host.step(); break;
      // The last token is the duration and is cut off before touchAt reads the rest, so "hold 2 3
      // 1.5" holds world point (2, 3) for 1.5 seconds.
      case "hold":
        var seconds = num(a.Length - 1);
        Array.Resize(ref a, a.Length - 1);
        touchAt();
        Host.run(seconds);
        release();
        Host.step();
        break;
      case "press":
        // Token 1 is looked up by reflection as a public field on playerActions; anything that
        // isn't a PlayerAction throws.
        var action = InputController.playerActions.GetType().GetField(a.ElementAtOrDefault(1) ?? "")?.GetValue(InputController.playerActions)
          as InControl.PlayerAction ?? throw new ArgumentException($"press: unknown gamepad action {a.ElementAtOrDefault(1)}");
        var pressFor = num(2);
        action.IsPressed = true;
        Host.run(pressFor);
        action.IsPressed = false;
        Host.step();
        break;
      case "key":
        // Key names are case-insensitive; the key-up is not followed by a step.
        if (a.Length < 2 || !Enum.TryParse<KeyCode>(a[1], true, out var key)) throw new ArgumentException("key: unknown key");
        Host.key(key, true);
        Host.step();
        Host.key(key, false);
        break;
      // Tokens 2 and 3 give the contact point, and the optional token 4 gives the other object.
      case "collide": Host.collide(target(), other(4), true, new Vector2(num(2), num(3))); Host.step(); break;
      case "leave": Host.collide(target(), other(2), false); Host.step(); break;
      case "move": target().transform.position = new Vector3(num(2), num(3)); Host.step(); break;
      default: throw new ArgumentException($"unknown command: {line}");
    }
  }

  /// <summary>
  /// Any held finger is released first, so at most one pointer is down.
  /// </summary>
  void touch(GameObject go, Vector2 at) {
    release();
    Host.pointerDown(go, at);
    finger = (go, at);
  }

  void release() {
    // The finger is cleared before the Host calls, and every release also sends a click on the
    // same object.
    if (finger is not var (go, at)) return;
    finger = null;
    Host.pointerUp(go, at);
    Host.click(go);
  }

  public List<string> snapshot() {
    var lines = new List<string>();
    void visit(Transform t, string path) {
      // An inactive object hides its whole subtree.
      if (!t.gameObject.activeSelf) return;
      path = path + "/" + t.gameObject.name;
      var seen = new List<string>();
      foreach (var c in t.gameObject.GetComponents<Component>()) {
        switch (c) {
          case Text text: seen.Add($"text '{text.text}'"); break;
          case Image image when !image.enabled: seen.Add("image hidden"); break;
          // Switch arms are tried in order, so a disabled Image reports hidden and not its fill.
          case Image image when image.fillAmount < 1: seen.Add($"fill {image.fillAmount:0.00}"); break;
          case SpriteRenderer sr when sr.sprite: seen.Add($"sprite {sr.sprite.name}"); break;
          // The angle is rounded first, so 359.6 degrees rounds to 360 and counts as unturned.
          case Transform tr when Math.Round(tr.localRotation.eulerAngles.z) % 360 != 0:
            seen.Add($"turned {tr.localRotation.eulerAngles.z:0}"); break;
          case Rigidbody2D body: seen.Add($"at ({body.transform.position.x:0.0}, {body.transform.position.y:0.0})"); break;
          case ParticleSystem ps when ps.isPlaying && ps.emission.enabled: seen.Add("emitting"); break;
          case AudioSource audio when audio.isPlaying: seen.Add("playing"); break;
        }
        // Checked outside the switch so that a Text or Image can also report alpha.
        if (c is Graphic { color.a: < 1 } graphic) seen.Add($"alpha {graphic.color.a:0.00}");
        // Compared after formatting, so a scale of 0.999 prints as 1.00 and is left out.
        if (c is Transform { localScale: var scale } && $"scale ({scale.x:0.00}, {scale.y:0.00})" is var s && s != "scale (1.00, 1.00)") seen.Add(s);
      }
      lines.Add(path + (seen.Count > 0 ? ": " + string.Join(", ", seen) : ""));
      foreach (Transform child in t) visit(child, path);
    }
    // Roots whose names start with LORVARELLib are skipped.
    foreach (var r in Host.roots.Where(r => r != prefabs && !r.name.StartsWith("LORVARELLib"))) visit(r.transform, "");
    return lines;
  }
}
