using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using com.beltelor.LORVARELGame.Components.Controller;
using UnityEngine;
using UnityEngine.UI;

// One play scene as the Unity editor would have saved it, and the player's typed input.
public class Scene {
  public readonly GameObject root = new GameObject("Scene");
  readonly GameObject prefabs = new GameObject("Prefabs");
  readonly Dictionary<string, GameObject> named = new Dictionary<string, GameObject>();
  public Camera camera;
  public GameObject touchZone;

  public Scene() {
    root.SetActive(false);
    prefabs.SetActive(false);
  }

  public GameObject go(string name, GameObject parent = null) {
    var go = new GameObject(name);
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

  public GameObject this[string name] =>
    Host.roots.Where(r => r != prefabs).SelectMany(r => r.GetComponentsInChildren<Transform>())
      .Select(t => t.gameObject).FirstOrDefault(g => g.name == name || g.name == name + "(Clone)") ?? named[name];

  public void start() {
    root.SetActive(true);
    Host.step();
  }

  static float num(string s) => float.Parse(s, CultureInfo.InvariantCulture);

  public void exec(string line) {
    var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (a.Length == 0) return;
    switch (a[0]) {
      case "wait": Host.run(num(a[1])); break;
      case "tap": Host.click(this[a[1]]); Host.step(); break;
      case "hold" when a.Length == 3: hold(this[a[1]], Vector2.zero, num(a[2])); break;
      case "hold":
        hold(touchZone, camera.WorldToScreenPoint(new Vector3(num(a[1]), num(a[2]), 0)), num(a[3]));
        break;
      case "press":
        var action = InputController.playerActions.GetType().GetField(a[1]).GetValue(InputController.playerActions);
        ((InControl.PlayerAction) action).IsPressed = true;
        Host.run(num(a[2]));
        ((InControl.PlayerAction) action).IsPressed = false;
        Host.step();
        break;
      case "key":
        var key = Enum.Parse<KeyCode>(a[1]);
        Host.key(key, true);
        Host.step();
        Host.key(key, false);
        break;
      case "collide": Host.collide(this[a[1]], true, new Vector2(num(a[2]), num(a[3]))); Host.step(); break;
      case "leave": Host.collide(this[a[1]], false); Host.step(); break;
      default: throw new ArgumentException($"unknown command: {line}");
    }
  }

  void hold(GameObject go, Vector2 screenPos, float seconds) {
    Host.pointerDown(go, screenPos);
    Host.run(seconds);
    Host.pointerUp(go, screenPos);
    Host.step();
  }

  public List<string> snapshot() {
    var lines = new List<string>();
    void visit(Transform t, string path) {
      if (!t.gameObject.activeSelf) return;
      path = path + "/" + t.gameObject.name;
      var seen = new List<string>();
      foreach (var c in t.gameObject.GetComponents<Component>()) {
        switch (c) {
          case Text text: seen.Add($"text '{text.text}'"); break;
          case Image image when !image.enabled: seen.Add("image hidden"); break;
          case Image image when image.fillAmount < 1: seen.Add($"fill {image.fillAmount:0.00}"); break;
          case SpriteRenderer sr when sr.sprite: seen.Add($"sprite {sr.sprite.name}"); break;
          case Transform tr when Math.Round(tr.localRotation.eulerAngles.z) % 360 != 0:
            seen.Add($"turned {tr.localRotation.eulerAngles.z:0}"); break;
          case Rigidbody2D body: seen.Add($"at ({body.transform.position.x:0.0}, {body.transform.position.y:0.0})"); break;
        }
      }
      lines.Add(path + (seen.Count > 0 ? ": " + string.Join(", ", seen) : ""));
      foreach (Transform child in t) visit(child, path);
    }
    foreach (var r in Host.roots.Where(r => r != prefabs && !r.name.StartsWith("LORVARELLib"))) visit(r.transform, "");
    return lines;
  }
}
