// Stand-in for UnityEngine's built-in components and assets (plain: no rendering, no collision solving).
namespace UnityEngine;

/// <summary>
/// Unlike Unity, this stub applies no gravity: simulate only integrates forces added through
/// AddForce. A Unity Rigidbody2D also falls under the project gravity, scaled by gravityScale.
/// </summary>
public class Camera : Behaviour {
  public float orthographicSize { get; set; } = 5;
  float unitsPerPixel => 2 * orthographicSize / Screen.height;

  public Vector3 ScreenToWorldPoint(Vector3 p) {
    var c = transform.position;
    return new(c.x + (p.x - Screen.width / 2f) * unitsPerPixel, c.y + (p.y - Screen.height / 2f) * unitsPerPixel, c.z + p.z);
  }

  public Vector3 WorldToScreenPoint(Vector3 p) {
    var c = transform.position;
    return new((p.x - c.x) / unitsPerPixel + Screen.width / 2f, (p.y - c.y) / unitsPerPixel + Screen.height / 2f, p.z - c.z);
  }
}

public enum ForceMode2D { Force, Impulse }

public class Rigidbody2D : Component {
  Vector2 force;
  float torque;
  public Vector2 velocity { get; set; }
  public float angularVelocity { get; set; }
  public float mass { get; set; } = 1;
  public float drag { get; set; }

  public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force) {
    if (mode == ForceMode2D.Impulse) velocity += f / mass;
    else force += f;
  }

  public void AddTorque(float t) => torque += t;

  internal void simulate(float dt) {
    velocity = (velocity + force / mass * dt) * (1 / (1 + drag * dt));
    angularVelocity += torque * Mathf.Rad2Deg * dt;
    (force, torque) = (Vector2.zero, 0);
    transform.position += (Vector3)(velocity * dt);
    transform.rotation = Quaternion.Euler(0, 0, angularVelocity * dt) * transform.rotation;
  }
}

public class Collision2D {
  public GameObject gameObject;
  public ContactPoint2D[] contacts;
}

public struct ContactPoint2D {
  public Vector2 normal;
}

public class ParticleSystem : Component {
  bool emitting = true;
  public bool isPlaying { get; private set; }
  public EmissionModule emission => new(this);
  public void Play() => isPlaying = true;
  public void Stop() => isPlaying = false;

  public struct EmissionModule {
    readonly ParticleSystem system;
    internal EmissionModule(ParticleSystem system) => this.system = system;
    public bool enabled { get => system.emitting; set => system.emitting = value; }
  }
}

public class Sprite : Object { }

public class Texture : Object { }

public class Texture2D : Texture {
  /// <summary>
  /// This stub throws the width and height away. In Unity the texture keeps them as its size.
  /// </summary>
  public Texture2D(int width, int height) { }
}

public class SpriteRenderer : Component {
  public Sprite sprite { get; set; }
  public int sortingOrder { get; set; }
  public Color color { get; set; } = Color.white;
}

public class AudioSource : Behaviour {
  bool paused;
  public bool ignoreListenerVolume { get; set; }
  public float volume { get; set; } = 1;
  public bool isPlaying { get; private set; }
  public void Play() => (isPlaying, paused) = (true, false);
  public void Stop() => (isPlaying, paused) = (false, false);
  public void Pause() => (isPlaying, paused) = (false, isPlaying);
  public void UnPause() => (isPlaying, paused) = (isPlaying || paused, false);
}

public class Canvas : Behaviour { }
