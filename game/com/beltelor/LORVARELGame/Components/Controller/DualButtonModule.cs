/*
 * Turns two on-screen buttons into one axis value. Init wraps each image and its actions in a
 * PlayUIButton, maps that button's down and up events to a held flag that starts false, and zips
 * the two flags into outputRx. A serializable option type for the module is declared alongside it.
 */
using System;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.unity_serialization;
using Assets.Code.Screens.PlayUI;
using InControl;
using UnityEngine;
using UnityEngine.UI;

namespace com.beltelor.LORVARELGame.Components.Controller {
public class DualButtonModule : MonoBehaviour {
  [SerializeField] Image _leftImage, _rightImage;
  [SerializeField] Image[] _controllerTiltImages;
  public Image leftImage => _leftImage;
  public Image rightImage => _rightImage;
  public Image[] controllerTiltImages => _controllerTiltImages;

  public class Init {
    public readonly DualButtonModule backing;
    public readonly IRxVal<float> outputRx;

    public Init(MonoBehaviour owner, DualButtonModule backing, PlayerAction[] left, PlayerAction[] right, Fn<bool> canHandle) {
      this.backing = backing;
      IRxVal<bool> held(Image zone, PlayerAction[] actions) {
        var button = new PlayUIButton(owner, zone.gameObject.ToSingleton(), actions, canHandleActions: canHandle);
        return button.onDown.map(_ => true).join(button.onUp.map(_ => false)).toRxVal(false);
      }
      // Right counts as +1 and left as -1, so right alone gives 1, left alone gives -1, and both
      // or neither give 0.
      outputRx = held(backing._leftImage, left).zip(held(backing._rightImage, right), (l, r) => (r ? 1f : 0) - (l ? 1f : 0));
    }
  }
}

[Serializable] public class DualButtonOption : UnityOption<DualButtonModule> { }
}
