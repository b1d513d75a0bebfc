// Stand-in for the maker's library com.beltelor.LORVARELLib: reactive values and operators on System.IObservable.
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Reactive {
  public interface ISubscription : IDisposable { }

  public class Subscription(Action onDispose) : ISubscription {
    public void Dispose() {
      var a = onDispose;
      onDispose = null;
      a?.Invoke();
    }
  }

  public interface IRxVal<out A> : IObservable<A> {
    A value { get; }
  }

  public interface IRxRef<A> : IRxVal<A> {
    new A value { get; set; }
  }

  public class Subject<A> : IObservable<A>, IObserver<A> {
    readonly List<IObserver<A>> observers = new List<IObserver<A>>();

    public IDisposable Subscribe(IObserver<A> o) {
      observers.Add(o);
      return new Subscription(() => observers.Remove(o));
    }

    public void OnNext(A a) {
      foreach (var o in observers.ToArray()) o.OnNext(a);
    }
    public void OnError(Exception e) => throw e;
    public void OnCompleted() { }
    public void push(A a) => OnNext(a);
  }

  public class RxRef<A>(A initial) : IRxRef<A> {
    readonly Subject<A> changes = new Subject<A>();
    A _value = initial;

    public A value {
      get => _value;
      set {
        if (EqualityComparer<A>.Default.Equals(_value, value)) return;
        _value = value;
        changes.push(value);
      }
    }

    public IDisposable Subscribe(IObserver<A> o) {
      var s = changes.Subscribe(o);
      o.OnNext(_value);
      return s;
    }
  }

  public static class RxRef {
    public static IRxRef<A> a<A>(A initial) => new RxRef<A>(initial);
  }

  public static class RxVal {
    public static IRxVal<A> a<A>(A value) => new RxRef<A>(value);
  }

  class DerivedRxVal<A>(Func<A> compute, params IObservable<Functional.Unit>[] sources) : IRxVal<A> {
    readonly IObservable<Functional.Unit> sourceChanged = sources.joinAll();

    public A value => compute();

    public IDisposable Subscribe(IObserver<A> o) {
      var last = Option<A>.None;
      return sourceChanged.subscribe(_ => {
        var v = compute();
        if (last.isSome && EqualityComparer<A>.Default.Equals(last.get, v)) return;
        last = F.some(v);
        o.OnNext(v);
      });
    }
  }

  public static class RxValOps {
    static IObservable<Functional.Unit> ping<A>(IObservable<A> o) => ObservableOps.map(o, _ => F.unit);

    public static IRxVal<B> map<A, B>(this IRxVal<A> a, Func<A, B> f) =>
      new DerivedRxVal<B>(() => f(a.value), ping(a));
    public static IRxVal<C> zip<A, B, C>(this IRxVal<A> a, IRxVal<B> b, Func<A, B, C> f) =>
      new DerivedRxVal<C>(() => f(a.value, b.value), ping(a), ping(b));
    public static IRxVal<D> zip<A, B, C, D>(this IRxVal<A> a, IRxVal<B> b, IRxVal<C> c, Func<A, B, C, D> f) =>
      new DerivedRxVal<D>(() => f(a.value, b.value, c.value), ping(a), ping(b), ping(c));
  }

  class AnonObservable<A>(Func<IObserver<A>, IDisposable> subscribe) : IObservable<A> {
    public IDisposable Subscribe(IObserver<A> o) => subscribe(o);
  }

  class ActionObserver<A>(Action<A> onNext) : IObserver<A> {
    public void OnNext(A a) => onNext(a);
    public void OnError(Exception e) => throw e;
    public void OnCompleted() { }
  }

  public static class Observable {
    public static IObservable<Functional.Unit> everyFrame =>
      ObservableOps.create<Functional.Unit>(push => ASync.EveryFrame(() => {
        push(F.unit);
        return true;
      }));
  }

  public static class Observable<A> {
    public static IObservable<A> empty => ObservableOps.create<A>(_ => F.emptyDisposable);
  }

  public static class ObservableOps {
    internal static IObservable<A> create<A>(Func<Action<A>, IDisposable> subscribe) =>
      new AnonObservable<A>(o => subscribe(o.OnNext));

    public static ISubscription subscribe<A>(this IObservable<A> o, Action<A> onNext) {
      var s = o.Subscribe(new ActionObserver<A>(onNext));
      return s as ISubscription ?? new Subscription(s.Dispose);
    }

    public static void push<A>(this IObserver<A> o, A a) => o.OnNext(a);

    public static IObservable<B> map<A, B>(this IObservable<A> o, Func<A, B> f) =>
      create<B>(push => o.subscribe(a => push(f(a))));

    public static IObservable<A> filter<A>(this IObservable<A> o, Func<A, bool> p) =>
      create<A>(push => o.subscribe(a => { if (p(a)) push(a); }));

    public static IObservable<A> join<A>(this IObservable<A> o, IObservable<A> other) => new[] { o, other }.joinAll();

    public static IObservable<Functional.Unit> joinDiscard<A, B>(this IObservable<A> o, IObservable<B> other) =>
      o.map(_ => F.unit).join(other.map(_ => F.unit));

    public static IObservable<A> joinAll<A>(this IEnumerable<IObservable<A>> os) =>
      create<A>(push => {
        var subs = os.Select(o => o.subscribe(push)).ToArray();
        return new Subscription(() => { foreach (var s in subs) s.Dispose(); });
      });

    public static IRxVal<A> toRxVal<A>(this IObservable<A> o, A initial) {
      var rx = new RxRef<A>(initial);
      o.subscribe(a => rx.value = a);
      return rx;
    }

    public static Future<A> toFuture<A>(this IObservable<A> o) {
      var f = Future.async<A>(out var p);
      var s = o.subscribe(a => p.tryComplete(a));
      f.onComplete(_ => s.Dispose());
      return f;
    }

    public static IObservable<Tpl<A, A>> changes<A>(this IObservable<A> o) =>
      create<Tpl<A, A>>(push => {
        var previous = Option<A>.None;
        return o.subscribe(a => {
          foreach (var p in previous) push(F.t(p, a));
          previous = F.some(a);
        });
      });
  }
}
