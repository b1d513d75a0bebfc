// Stand-in for the maker's library com.beltelor.LORVARELLib: fun_tween eases, tweens, timelines and the managed player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace com.beltelor.LORVARELLib.Tween.fun_tween {
  public delegate float Ease(float t);

  public static class Eases {
    public static readonly Ease
      linear = t => t,
      quadOut = t => t * (2 - t),
      bounceOut = t =>
        t < 1 / 2.75f ? 7.5625f * t * t
        : t < 2 / 2.75f ? 7.5625f * (t -= 1.5f / 2.75f) * t + .75f
        : t < 2.5f / 2.75f ? 7.5625f * (t -= 2.25f / 2.75f) * t + .9375f
        : 7.5625f * (t -= 2.625f / 2.75f) * t + .984375f,
      bounceIn = t => 1 - bounceOut(1 - t),
      backIn = t => t * t * (2.70158f * t - 1.70158f);

    public static Ease punch(int vibrato, float elasticity) =>
      t => t >= 1 ? 0 : MathF.Sin(t * MathF.PI * (2 * vibrato + 1)) * MathF.Pow(1 - t, 1 + elasticity);
  }

  public abstract class TweenTimelineElement {
    public abstract float duration { get; }
    public abstract void setRelativeTimePassed(float t);
  }

  class Tween(float length, Ease ease, Action<float> apply) : TweenTimelineElement {
    public override float duration => length;
    public override void setRelativeTimePassed(float t) => apply(ease(length <= 0 ? 1 : Math.Clamp(t / length, 0, 1)));
  }

  public static class Tweener {
    static float lerp(float a, float b, float p) => a + (b - a) * p;
    static Vector3 lerp(Vector3 a, Vector3 b, float p) => a + (b - a) * p;

    public static TweenTimelineElement tweenFillAmount(Image image, float from, float to, Ease ease, float duration) =>
      new Tween(duration, ease, p => image.fillAmount = lerp(from, to, p));
    public static TweenTimelineElement tweenScaleRelative(Transform t, Vector3 multiplier, Ease ease, float duration) {
      var s = t.localScale;
      return tweenScale(t, s, new Vector3(s.x * multiplier.x, s.y * multiplier.y, s.z * multiplier.z), ease, duration);
    }
    public static TweenTimelineElement tweenScale(Transform t, Vector3 from, Vector3 to, Ease ease, float duration) =>
      new Tween(duration, ease, p => t.localScale = lerp(from, to, p));
    public static TweenTimelineElement tweenLocalRotation(Transform t, Vector3 from, Vector3 to, Ease ease, float duration) =>
      new Tween(duration, ease, p => t.localRotation = Quaternion.Euler(lerp(from, to, p)));
    public static TweenTimelineElement tweenLocalPosition(Transform t, Vector3 from, Vector3 to, Ease ease, float duration) =>
      new Tween(duration, ease, p => t.localPosition = lerp(from, to, p));
    public static TweenTimelineElement tweenColorAlpha(Graphic g, float from, float to, Ease ease, float duration) =>
      new Tween(duration, ease, p => g.color = g.color.withAlpha(lerp(from, to, p)));
  }

  public class TweenTimeline((float at, TweenTimelineElement element)[] elements, float length) : TweenTimelineElement {
    public override float duration => length;
    public override void setRelativeTimePassed(float t) {
      foreach (var (at, element) in elements)
        if (t >= at) element.setRelativeTimePassed(t - at);
    }

    public static Builder builder() => new Builder();
    public static Builder parallel(params TweenTimelineElement[] elements) =>
      elements.Aggregate(builder(), (b, e) => b.insert(0, e));

    public class Builder {
      readonly List<(float, TweenTimelineElement)> elements = new List<(float, TweenTimelineElement)>();
      float end;

      public Builder insert(float at, TweenTimelineElement element) {
        elements.Add((at, element));
        end = Math.Max(end, at + element.duration);
        return this;
      }

      public Builder append(TweenTimelineElement element) => insert(end, element);
      public TweenTimeline build() => new TweenTimeline(elements.OrderBy(e => e.Item1).ToArray(), end);
    }
  }

  public enum TweenTime : byte { OnUpdate, OnUpdateUnscaled }

  public class TweenManager(TweenTimelineElement tween, TweenTime time, TweenManager.Loop loop, float delay) {
    public sealed class Loop {
      internal readonly bool yoYo;
      Loop(bool yoYo) => this.yoYo = yoYo;
      public static readonly Loop single = new Loop(false), singleYoYo = new Loop(true);
    }

    readonly Subject<TweenManager> _onStart = new Subject<TweenManager>(), _onEnd = new Subject<TweenManager>();
    IDisposable playing = F.emptyDisposable;

    public IObservable<TweenManager> onEnd => _onEnd;

    public TweenManager addOnStartCallback(Action<TweenManager> f) {
      _onStart.subscribe(f);
      return this;
    }

    public TweenManager addOnEndCallback(Action<TweenManager> f) {
      _onEnd.subscribe(f);
      return this;
    }

    public TweenManager play(bool forwards = true) {
      stop();
      playing = ASync.start(ASyncRunner.get, run(forwards));
      return this;
    }

    public void stop() => playing.Dispose();

    float deltaTime => time == TweenTime.OnUpdate ? Time.deltaTime : Time.unscaledDeltaTime;

    IEnumerator run(bool forwards) {
      for (var waited = 0f; waited < delay - 1e-4f; waited += deltaTime) yield return null;
      _onStart.push(this);
      var d = tween.duration;
      foreach (var legForwards in loop.yoYo ? new[] { forwards, !forwards } : new[] { forwards })
        for (var passed = 0f; ; passed += deltaTime) {
          var done = passed >= d - 1e-4f;
          var at = done ? d : passed;
          tween.setRelativeTimePassed(legForwards ? at : d - at);
          if (done) break;
          yield return null;
        }
      _onEnd.push(this);
    }
  }

  public static class TweenManagerExts {
    public static TweenManager managed(this TweenTimelineElement tween, TweenManager.Loop loop = null) =>
      new TweenManager(tween, TweenTime.OnUpdate, loop ?? TweenManager.Loop.single, 0);
    public static TweenManager managed(this TweenTimelineElement tween, TweenTime time, float delay = 0) =>
      new TweenManager(tween, time, TweenManager.Loop.single, delay);
  }
}

namespace com.beltelor.LORVARELLib.Tween.fun_tween.serialization.manager {
  public class FunTweenManager : MonoBehaviour {
    [SerializeField] Graphic _target;
    [SerializeField] float _from, _to = 1, _duration = 1;
    [NonSerialized] TweenManager _manager;

    public TweenManager manager =>
      _manager ??= Tweener.tweenColorAlpha(_target, _from, _to, Eases.linear, _duration).managed();
  }
}
