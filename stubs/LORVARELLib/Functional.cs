// Stand-in for the maker's library com.beltelor.LORVARELLib: Option, F, Tpl, Unit, LazyVal and System.Fn.
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Reactive;

namespace System {
  public delegate A Fn<out A>();
}

namespace com.beltelor.LORVARELLib.Functional {
  public readonly struct Option<A> : IEquatable<Option<A>> {
    readonly A value;
    public readonly bool isSome;

    public Option(A value) {
      this.value = value;
      isSome = true;
    }

    public static Option<A> None => default;
    public Option<A> none => default;
    public bool isNone => !isSome;
    public A get => isSome ? value : throw new InvalidOperationException("Option.get on None");
    public A __unsafeGetValue => value;

    public IEnumerator<A> GetEnumerator() {
      if (isSome) yield return value;
    }

    public Option<B> map<B>(Func<A, B> f) => isSome ? new Option<B>(f(value)) : default;
    public Option<B> flatMap<B>(Func<A, Option<B>> f) => isSome ? f(value) : default;
    public Option<C> selectMany<B, C>(Func<A, Option<B>> f, Func<A, B, C> g) {
      var a = value;
      return flatMap(f).map(b => g(a, b));
    }
    public Option<A> filter(bool keep) => keep ? this : default;
    public bool exists(Func<A, bool> p) => isSome && p(value);
    public B fold<B>(B ifNone, Func<A, B> ifSome) => isSome ? ifSome(value) : ifNone;
    public B fold<B>(Func<B> ifNone, Func<A, B> ifSome) => isSome ? ifSome(value) : ifNone();
    public void voidFold(Action ifNone, Action<A> ifSome) {
      if (isSome) ifSome(value); else ifNone();
    }
    public A getOrElse(Func<A> orElse) => isSome ? value : orElse();

    public static Option<A> operator |(Option<A> a, Option<A> b) => a.isSome ? a : b;
    public static bool operator true(Option<A> o) => o.isSome;
    public static bool operator false(Option<A> o) => !o.isSome;

    public bool Equals(Option<A> o) => isSome == o.isSome && EqualityComparer<A>.Default.Equals(value, o.value);
    public override bool Equals(object o) => o is Option<A> other && Equals(other);
    public override int GetHashCode() => isSome ? EqualityComparer<A>.Default.GetHashCode(value) + 1 : 0;
    public override string ToString() => isSome ? $"Some({value})" : "None";
  }

  public readonly record struct Tpl<A, B>(A _1, B _2);

  public readonly struct Unit { }

  public class LazyVal<A>(Func<A> f) {
    readonly Lazy<A> lazy = new Lazy<A>(f);
    public A strict => lazy.Value;
  }

  public static class F {
    public static Tpl<A, B> t<A, B>(A a, B b) => new Tpl<A, B>(a, b);
    public static Option<A> some<A>(A a) => new Option<A>(a);
    public static Option<A> opt<A>(A a) where A : class => a == null ? default : new Option<A>(a);
    public static A[] emptyArray<A>() => Array.Empty<A>();
    public static IDisposable emptyDisposable => new Subscription(() => { });
    public static Unit unit => default;
    public static bool and2(bool a, bool b) => a && b;
  }

  public static class OptionExts {
    public static Option<A> some<A>(this A a) => new Option<A>(a);
    public static Option<A> opt<A>(this bool condition, A a) => condition ? new Option<A>(a) : default;
  }
}
