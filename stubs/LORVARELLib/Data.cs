// Stand-in for the maker's library com.beltelor.LORVARELLib: small data types, Rng, typeclasses and NonEmpty.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELLib.Data {
  public readonly struct Rng {
    readonly ulong state;
    public Rng(ulong seed) => state = seed == 0 ? 0x9E3779B97F4A7C15 : seed;
    static ulong created;
    public static Rng now => new Rng((ulong) DateTime.Now.Ticks ^ ++created * 0x9E3779B97F4A7C15);

    ulong next(ref Rng rng) {
      var x = state;
      x ^= x << 13;
      x ^= x >> 7;
      x ^= x << 17;
      rng = new Rng(x);
      return x;
    }

    float nextFloat(ref Rng rng) => (next(ref rng) >> 40) / (float) (1 << 24);
    public float nextFloatInRange(FRange range, ref Rng rng) => range.from + (range.to - range.from) * nextFloat(ref rng);
    public bool nextBool(ref Rng rng) => next(ref rng) >> 63 == 1;
    public int nextIntInRange(int from, int toExclusive, ref Rng rng) =>
      from + (int) (next(ref rng) % (ulong) (toExclusive - from));
    public override string ToString() => $"Rng({state})";
  }

  [Serializable]
  public struct FRange {
    public float from, to;
    public FRange(float from, float to) {
      this.from = from;
      this.to = to;
    }
    public override string ToString() => $"[{from}, {to}]";
  }

  public readonly record struct Percentage(float value);
  public readonly record struct Point2D(int x, int y);
  public readonly record struct Duration(float seconds);

  public readonly record struct Url(string url) {
    public override string ToString() => url;
  }

  public static class DataExts {
    public static Duration seconds(this float seconds) => new Duration(seconds);
  }

  public static class Str {
    public static string s<A>(A a) => $"{a}";
  }

  public class ActiveInstanceTracker<A> {
    readonly List<A> _active = new List<A>();
    readonly Subject<A> enabled = new Subject<A>();
    public IReadOnlyList<A> active => _active;

    public void onEnable(A a) {
      _active.Add(a);
      enabled.push(a);
    }

    public void onDisable(A a) => _active.Remove(a);

    public void track(IDisposableTracker tracker, Action<A> onActive) {
      foreach (var a in _active.ToArray()) onActive(a);
      tracker.track(enabled.subscribe(onActive));
    }
  }
}

namespace com.beltelor.LORVARELLib.Data.typeclasses {
  public class Comparable<A>(Comparison<A> comparison) {
    public int compare(A a, A b) => comparison(a, b);
  }

  public static class Comparable {
    public static readonly Comparable<int> integer = new Comparable<int>((a, b) => a.CompareTo(b));
  }
}

namespace com.beltelor.LORVARELLib.Collection {
  public readonly struct NonEmpty<A>(A a) {
    public readonly A a = a;
  }

  public static class NonEmptyExts {
    public static Option<NonEmpty<ImmutableArray<A>>> toNonEmpty<A>(this ImmutableArray<A> array) =>
      array.IsDefaultOrEmpty ? default : F.some(new NonEmpty<ImmutableArray<A>>(array));
  }
}
