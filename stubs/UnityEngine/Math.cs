// Stand-in for UnityEngine's math types: Vector2, Vector3, Quaternion, Color, Rect, Mathf, Random.
using System;

namespace UnityEngine;

#pragma warning disable CS0660, CS0661
public struct Vector2 {
  public float x, y;
  public Vector2(float x, float y) { this.x = x; this.y = y; }

  public static Vector2 zero => default;
  public static Vector2 up => new(0, 1);
  public static Vector2 left => new(-1, 0);
  public static Vector2 right => new(1, 0);

  public float sqrMagnitude => x * x + y * y;
  public float magnitude => MathF.Sqrt(sqrMagnitude);
  public Vector2 normalized => magnitude > 1e-5f ? this / magnitude : zero;

  public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
  public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
  public static Vector2 operator -(Vector2 a) => new(-a.x, -a.y);
  public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
  public static Vector2 operator /(Vector2 a, float d) => new(a.x / d, a.y / d);
  public static bool operator ==(Vector2 a, Vector2 b) => (a - b).sqrMagnitude < 1e-10f;
  public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
  public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
  public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);

  public override string ToString() => $"({x:F2}, {y:F2})";
}

public struct Vector3 {
  public float x, y, z;
  public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
  public Vector3(float x, float y) : this(x, y, 0) { }

  public static Vector3 zero => default;
  public static Vector3 one => new(1, 1, 1);
  public static Vector3 up => new(0, 1, 0);
  public static Vector3 right => new(1, 0, 0);
  public static Vector3 forward => new(0, 0, 1);

  public float sqrMagnitude => x * x + y * y + z * z;
  public float magnitude => MathF.Sqrt(sqrMagnitude);
  public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

  public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
  public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
  public static Vector3 operator -(Vector3 a) => new(-a.x, -a.y, -a.z);
  public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
  public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);
  public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
  public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

  public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
  public static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
  public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
  public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}

public struct Quaternion {
  public float x, y, z, w;
  public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

  public static Quaternion identity => new(0, 0, 0, 1);
  public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);
  public static Quaternion Euler(float x, float y, float z) => axis(y, Vector3.up) * axis(x, Vector3.right) * axis(z, Vector3.forward);
  static Quaternion axis(float degrees, Vector3 a) {
    var half = degrees * Mathf.Deg2Rad / 2;
    var s = MathF.Sin(half);
    return new(a.x * s, a.y * s, a.z * s, MathF.Cos(half));
  }
  public static Quaternion Inverse(Quaternion q) => new(-q.x, -q.y, -q.z, q.w);

  public Vector3 eulerAngles => new(
    degrees(MathF.Asin(Mathf.Clamp(2 * (w * x - y * z), -1, 1))),
    degrees(MathF.Atan2(2 * (w * y + x * z), 1 - 2 * (x * x + y * y))),
    degrees(MathF.Atan2(2 * (w * z + x * y), 1 - 2 * (x * x + z * z))));
  static float degrees(float radians) => (radians * Mathf.Rad2Deg + 360) % 360;

  public static Quaternion operator *(Quaternion a, Quaternion b) => new(
    a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
    a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
    a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
    a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
  public static Vector3 operator *(Quaternion q, Vector3 v) {
    var u = new Vector3(q.x, q.y, q.z);
    var t = Vector3.Cross(u, v) * 2;
    return v + t * q.w + Vector3.Cross(u, t);
  }
}

public struct Color {
  public float r, g, b, a;
  public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
  public static Color white => new(1, 1, 1);
}

public struct Rect {
  public float x, y, width, height;
  public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
}

public static class Mathf {
  public const float PI = MathF.PI, Deg2Rad = PI / 180, Rad2Deg = 180 / PI;
  public static float Atan2(float y, float x) => MathF.Atan2(y, x);
  public static float Sign(float f) => f >= 0 ? 1 : -1;
  public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
  public static float Clamp01(float value) => Clamp(value, 0, 1);
  public static float InverseLerp(float a, float b, float value) => a != b ? Clamp01((value - a) / (b - a)) : 0;
  public static int CeilToInt(float f) => (int)MathF.Ceiling(f);
}

public static class Random {
  static readonly System.Random rng = new();
  public static float value => (float)rng.NextDouble();
  /// <summary>
  /// Because NextDouble is below 1, value never reaches 1 and this Range never returns max; Unity
  /// documents Random.value and the float Range as inclusive of 1 and of max.
  /// </summary>
  public static float Range(float min, float max) => min + value * (max - min);
  public static int Range(int min, int max) => min < max ? rng.Next(min, max) : min;
}
