/*
 * Back pedal binding whose Pedal pairs a button image with code events for press and release, both
 * empty by default; enable activates the object. BackButtonBindingOption wraps it as a
 * serializable optional reference.
 */
using System;
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELLib.unity_serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.PlayUI {
public class BackButtonBinding : MonoBehaviour {
  [Serializable] public class Pedal {
    public Image button;
    public CodeEvent[] buttonPressed = CodeEvent.empty, buttonReleased = CodeEvent.empty;
  }

  [SerializeField] Pedal _backButton;
  public Pedal backButton => _backButton;

  public void enable() => gameObject.SetActive(true);
}

[Serializable] public class BackButtonBindingOption : UnityOption<BackButtonBinding> { }
}
