// Stand-in for DOTween (DG.Tweening): DOScale tweens a transform's scale over time on the host's frame tick.
using UnityEngine;

namespace DG.Tweening;

public delegate void TweenCallback();

public abstract class Tween {
  internal TweenCallback onComplete;
  internal bool playing = true;
}

public class Tweener : Tween {
  readonly Transform target;
  readonly Vector3 to;
  readonly float duration;
  Vector3 from;
  float elapsed = -1;

  internal Tweener(Transform target, Vector3 to, float duration) {
    (this.target, this.to, this.duration) = (target, to, duration);
    Host.tickers.Add(tick);
  }

  bool tick() {
    if (!target) return false;
    if (!playing) return true;
    if (elapsed < 0) (from, elapsed) = (target.localScale, 0);
    elapsed += Time.deltaTime;
    var k = duration > 0 ? Mathf.Clamp01(elapsed / duration) : 1;
    target.localScale = Vector3.Lerp(from, to, 1 - (1 - k) * (1 - k));
    if (k < 1) return true;
    onComplete?.Invoke();
    return false;
  }
}

public static class ShortcutExtensions {
  public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) => new(target, endValue, duration);
}

public static class TweenSettingsExtensions {
  public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween {
    t.onComplete = action;
    return t;
  }
}

public static class TweenExtensions {
  public static T Play<T>(this T t) where T : Tween {
    t.playing = true;
    return t;
  }
}
