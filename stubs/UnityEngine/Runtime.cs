// Stand-in for UnityEngine's static services (Time, Input, Debug, Application, Screen) and attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine {
  public static class Time {
    public static float deltaTime { get; internal set; }
    public static float unscaledDeltaTime { get; internal set; }
    public static float time { get; internal set; }
    public static float unscaledTime { get; internal set; }
    public static int frameCount { get; internal set; }
    public static float fixedDeltaTime { get; set; } = 0.02f;
    public static float timeScale { get; set; } = 1;
  }

  public enum KeyCode {
    None, Space, Escape, Return, UpArrow, DownArrow, LeftArrow, RightArrow,
    A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9
  }

  public static class Input {
    internal static readonly HashSet<KeyCode> held = new(), down = new();
    public static bool GetKey(KeyCode key) => held.Contains(key);
    public static bool GetKeyDown(KeyCode key) => down.Contains(key);
  }

  public static class Debug {
    /// <summary>
    /// Settable here; read-only in Unity.
    /// </summary>
    public static bool isDebugBuild { get; set; }
  }

  public static class Application {
    public static string lastOpenedUrl { get; internal set; }
    /// <summary>
    /// Only records the url, where Unity opens it.
    /// </summary>
    public static void OpenURL(string url) => lastOpenedUrl = url;
  }

  public static class Screen {
    /// <summary>
    /// Fixed here, unlike Unity, which reports the current window size.
    /// </summary>
    public static int width => 1280;
    public static int height => 720;
  }

  public class SerializeField : Attribute { }

  public class HideInInspector : Attribute { }

  public class CreateAssetMenuAttribute : Attribute {
    public string menuName { get; set; }
  }
}

namespace UnityEngine.Serialization {
  public class FormerlySerializedAsAttribute : Attribute {
    public FormerlySerializedAsAttribute(string oldName) { }
  }
}
