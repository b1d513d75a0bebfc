// Stand-in for the maker's library com.beltelor.LORVARELLib: extension methods on observables, collections, engine objects and vectors.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.Components.dispose;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Data.typeclasses;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using Object = UnityEngine.Object;

namespace com.beltelor.LORVARELLib.Extensions {
  public static class SubscribeExts {
    public static ISubscription subscribe<A>(this IObservable<A> o, IDisposableTracker tracker, Action<A> onNext) {
      var s = o.subscribe(onNext);
      tracker.track(s);
      return s;
    }

    public static ISubscription subscribe<A>(this IObservable<A> o, GameObject go, Action<A> onNext) =>
      o.subscribe(go.asDisposableTracker(), onNext);
  }

  public static class CollectionExts {
    public static B[] map<A, B>(this IEnumerable<A> xs, Func<A, B> f) => xs.Select(f).ToArray();

    public static Option<B> collectFirst<A, B>(this IEnumerable<A> xs, Func<A, Option<B>> f) {
      foreach (var x in xs) {
        var b = f(x);
        if (b.isSome) return b;
      }
      return default;
    }

    public static Option<A> random<A>(this IReadOnlyList<A> xs, ref Rng rng) =>
      xs.Count == 0 ? default : F.some(xs[rng.nextIntInRange(0, xs.Count, ref rng)]);

    public static A random<A>(this NonEmpty<ImmutableArray<A>> xs, ref Rng rng) =>
      xs.a[rng.nextIntInRange(0, xs.a.Length, ref rng)];

    public static Option<A> maxBy<A, B>(this IEnumerable<A> xs, Comparable<B> comparable, Func<A, B> f) {
      var max = Option<A>.None;
      foreach (var x in xs)
        if (max.isNone || comparable.compare(f(x), f(max.get)) > 0) max = F.some(x);
      return max;
    }

    public static A[] ToSingleton<A>(this A a) => new[] { a };
    public static void forSideEffects<A>(this A a) { }
  }

  public static class UnityObjectExts {
    static Option<A> alive<A>(A a) where A : Object => a ? F.some(a) : default;
    static Transform transformOf(Object o) => o is GameObject go ? go.transform : ((Component) o).transform;

    public static B optInvoke<A, B>(this A a, Func<A, B> f) where A : Object => a ? f(a) : default;

    public static A clone<A>(
      this A a, Vector3? position = null, Quaternion? rotation = null, Transform parent = null
    ) where A : Object {
      var t = transformOf(a);
      var copy = parent ? Object.Instantiate(a, parent) : Object.Instantiate(a, t.position, t.rotation);
      t = transformOf(copy);
      if (position.HasValue) t.position = position.Value;
      if (rotation.HasValue) t.rotation = rotation.Value;
      return copy;
    }

    public static A EnsureComponent<A>(this GameObject go) where A : Component {
      var c = go.GetComponent<A>();
      return c ? c : go.AddComponent<A>();
    }

    public static Option<A> GetComponentSafe<A>(this GameObject go) where A : Component => alive(go.GetComponent<A>());
    public static Option<A> GetComponentInChildrenOption<A>(this Component c) where A : Component =>
      alive(c.GetComponentInChildren<A>());
  }

  public static class VectorExts {
    public static Vector2 withX(this Vector2 v, float x) => new Vector2(x, v.y);
    public static Vector3 withZ(this Vector3 v, float z) => new Vector3(v.x, v.y, z);
    public static Vector3 addY(this Vector3 v, float y) => new Vector3(v.x, v.y + y, v.z);
    public static Color withAlpha(this Color c, float a) {
      c.a = a;
      return c;
    }
  }
}
