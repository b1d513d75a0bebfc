/*
 * Registers itself in a shared static tracker while enabled, so other code can reach the active
 * instance and its tween manager.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Tween.fun_tween.serialization.manager;
using JetBrains.Annotations;
using UnityEngine;

namespace Code.Blocks {
  public class DayCycleTransitions : MonoBehaviour, IMB_OnEnable, IMB_OnDisable {
    public static readonly ActiveInstanceTracker<DayCycleTransitions> active =
      new ActiveInstanceTracker<DayCycleTransitions>();

    [SerializeField, NotNull] FunTweenManager _funTweenManager;
    public FunTweenManager funTweenManager { get { return _funTweenManager; } }

    /// <summary>
    /// The matching enable and disable calls keep the tracker in step with this component's state.
    /// </summary>
    public void OnEnable() { active.onEnable(this); }
    public void OnDisable() { active.onDisable(this); }
  }
}
