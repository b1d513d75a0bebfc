/*
 * Tweens local scale from its current value to a target over a set time, and stops when disabled.
 */
using System.Collections;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using JetBrains.Annotations;
using UnityEngine;

namespace Code.Blocks {
  public class ScaleTween : MonoBehaviour, IMB_OnDisable {
    [SerializeField] float duration;
    [SerializeField] Vector3 scale;
    Coroutine _tracker;
    Vector3 _startValue;

    [UsedImplicitly]
    public void invoke() {
      _startValue = transform.localScale;
      _tracker = StartCoroutine(scaleTween());
    }

    [UsedImplicitly]
    public void stop() { if (_tracker != null) StopCoroutine(_tracker); }

    public void OnDisable() { stop();  }

    IEnumerator scaleTween() {
      foreach (var el in new CoroutineInterval(duration.seconds())) {
        // The weight 1 - t moves from the start value toward the target: at t 0.25 the scale lies
        // a quarter of the way there.
        transform.localScale = Vector3.Lerp(scale, _startValue, 1 - el.value);
        yield return null;
      }
      transform.localScale = scale;
    }
  }
}
