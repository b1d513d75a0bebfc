/*
 * Forwards a button's clicks and shows one of two visuals, with setEnabled activating exactly one
 * of them. A click never changes the visuals by itself, so subscribers must call setEnabled.
 */
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace Assets.Code.Screens.Bindings {
  public class ToggleBinding : MonoBehaviour {
    [SerializeField] UIClickForwarder _button;
    [SerializeField] GameObject _enabledVisual, _disabledVisual;

    public IObservable<Unit> uiClick => _button.onClick;

    public void setEnabled(bool enabled) {
      _enabledVisual.SetActive(enabled);
      _disabledVisual.SetActive(!enabled);
    }
  }
}
