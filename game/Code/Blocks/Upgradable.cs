/*
 * A generic upgrade asset: an initial value, a list of priced levels, and a reactive level index.
 * The index is created on the first read of levelPref and starts at 0.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Code.Blocks {
  public abstract class Upgradable<TData, TDataWithPrice> : ScriptableObject {
    [SerializeField] TData _initialValue;
    public TData initialValue => _initialValue;

    [SerializeField] TDataWithPrice[] _levels;
    public IReadOnlyList<TDataWithPrice> levels => _levels;

    LazyVal<IRxRef<int>> _levelPref;
    public LazyVal<IRxRef<int>> levelPref => _levelPref ??= new LazyVal<IRxRef<int>>(() => RxRef.a(0));
  }
}
