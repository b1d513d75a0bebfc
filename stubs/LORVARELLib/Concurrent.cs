// Stand-in for the maker's library com.beltelor.LORVARELLib: Future/Promise, ASync frame scheduling, CoroutineInterval.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Concurrent {
  public class Future<A> {
    List<Action<A>> listeners = new List<Action<A>>();
    public Option<A> value { get; private set; }
    public bool isCompleted => value.isSome;

    internal bool tryComplete(A a) {
      if (isCompleted) return false;
      value = F.some(a);
      var ls = listeners;
      listeners = null;
      foreach (var l in ls) l(a);
      return true;
    }

    public static Future<A> async(Action<Promise<A>> body) => async((p, _) => body(p));
    public static Future<A> async(Action<Promise<A>, Future<A>> body) {
      var f = Future.async<A>(out var p);
      body(p, f);
      return f;
    }

    public void onComplete(Action<A> f) {
      if (isCompleted) f(value.get); else listeners.Add(f);
    }

    public IDisposable onCompleteCancellable(Action<A> f) {
      var active = true;
      onComplete(a => { if (active) f(a); });
      return new Subscription(() => active = false);
    }

    public Future<B> map<B>(Func<A, B> f) => Future<B>.async(p => onComplete(a => p.complete(f(a))));
    public Future<B> flatMap<B>(Func<A, Future<B>> f) =>
      Future<B>.async(p => onComplete(a => f(a).onComplete(p.complete)));
    public Future<C> zip<B, C>(Future<B> other, Func<A, B, C> f) => flatMap(a => other.map(b => f(a, b)));

    public override string ToString() => $"Future({value})";
  }

  public class Promise<A>(Future<A> future) {
    public bool tryComplete(A a) => future.tryComplete(a);
    public void complete(A a) {
      if (!tryComplete(a)) throw new InvalidOperationException($"Promise already completed with {future.value}");
    }
  }

  public static class Future {
    public static Future<A> async<A>(out Promise<A> promise) {
      var f = new Future<A>();
      promise = new Promise<A>(f);
      return f;
    }

    public static Future<A> successful<A>(A a) => Future<A>.async(p => p.complete(a));

    public static Future<A[]> sequence<A>(this IEnumerable<Future<A>> futures) {
      var fs = futures.ToArray();
      var results = new A[fs.Length];
      var left = fs.Length;
      return Future<A[]>.async(p => {
        if (left == 0) p.complete(results);
        for (var i = 0; i < fs.Length; i++) {
          var index = i;
          fs[i].onComplete(a => {
            results[index] = a;
            if (--left == 0) p.complete(results);
          });
        }
      });
    }
  }

  class ASyncRunner : MonoBehaviour {
    static ASyncRunner instance;
    public static ASyncRunner get => instance ? instance : instance = new GameObject("LORVARELLib ASync").AddComponent<ASyncRunner>();
  }

  public static class ASync {
    internal static IDisposable start(MonoBehaviour behaviour, IEnumerator routine) {
      var c = behaviour.StartCoroutine(routine);
      return new Subscription(() => { if (behaviour && c != null) behaviour.StopCoroutine(c); });
    }

    static IEnumerator every(float seconds, Fn<bool> f) {
      do {
        var passed = 0f;
        do {
          yield return null;
          passed += Time.deltaTime;
        } while (passed < seconds - 1e-4f);
      } while (f());
    }

    static IEnumerator everyFrame(Fn<bool> f) {
      while (f()) yield return null;
    }

    static Fn<bool> once(Action a) => () => {
      a();
      return false;
    };

    public static IDisposable NextFrame(Action a) => NextFrame(ASyncRunner.get, a);
    public static IDisposable NextFrame(MonoBehaviour behaviour, Action a) => start(behaviour, every(0, once(a)));
    public static IDisposable WithDelay(float seconds, Action a, MonoBehaviour behaviour = null) =>
      start(behaviour ? behaviour : ASyncRunner.get, every(seconds, once(a)));
    public static IDisposable EveryFrame(Fn<bool> f) => EveryFrame(ASyncRunner.get, f);
    public static IDisposable EveryFrame(MonoBehaviour behaviour, Fn<bool> f) => start(behaviour, everyFrame(f));
    public static IDisposable EveryXSeconds(float seconds, MonoBehaviour behaviour, Fn<bool> f) =>
      start(behaviour, every(seconds, f));
  }

  public class CoroutineInterval(Duration duration) {
    public IEnumerator<Percentage> GetEnumerator() {
      for (var t = 0f; t < duration.seconds; t += Time.deltaTime) yield return new Percentage(t / duration.seconds);
      yield return new Percentage(1);
    }
  }
}
