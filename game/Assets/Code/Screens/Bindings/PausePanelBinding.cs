/*
 * Exposes the pause and resume buttons and the panel object for PlayUI.Init to wire; it has no
 * logic of its own.
 */
using com.beltelor.LORVARELLib.Components;
using UnityEngine;

namespace Assets.Code.Screens.Bindings {
public class PausePanelBinding : MonoBehaviour {
  [SerializeField] UIClickForwarder _pauseButton, _resumeButton;
  [SerializeField] GameObject _panel;
  public UIClickForwarder pauseButton => _pauseButton;
  public UIClickForwarder resumeButton => _resumeButton;
  public GameObject panel => _panel;
}
}
