/*
 * When all listed objects have been destroyed, fires the completion events once and removes this
 * component. Each object gets a destroy forwarder whose subscription is tied to this object's
 * lifetime; a shared counter goes down per destruction.
 */
using AdvancedInspector;
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELLib.Components.dispose;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Components.Forwarders;
using com.beltelor.LORVARELLib.Extensions;
using JetBrains.Annotations;
using UnityEngine;

namespace Code.Blocks {
  public class ItemsToCollect : MonoBehaviour, IMB_Start {
    [SerializeField, CreateDerived, NotNull]
    CodeEvent[] _onComplete = com.beltelor.LORVARELLib.Functional.F.emptyArray<CodeEvent>();
    [SerializeField] GameObject[] _list;

    public void Start() {
      // With an empty list the counter starts at zero and never reaches zero by decrementing, so
      // completion never fires.
      var left = _list.Length;
      var disposables = gameObject.asDisposableTracker();
      foreach (var go in _list) {
        go
          .EnsureComponent<OnDestroyForwarder>().onEvent.subscribe(disposables, _ => {
            left--;
            if (left == 0) {
              _onComplete.invoke();
              // Removes only this component, not its game object.
              Destroy(this);
            }
          });
      }
    }
  }
}
