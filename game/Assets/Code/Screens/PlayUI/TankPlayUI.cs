/*
 * Adds a fire button to the standard play UI: a PlayUIButton fed by the serialized fire zone and
 * the shared X action calls the car's projectile binding on each press, and only while the base
 * UI's actionsActive value is true.
 */
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.LORVARELLib.Extensions;
using TimeReturnGame.Scripts.Actors;
using UnityEngine;

namespace Assets.Code.Screens.PlayUI {
public class TankPlayUI : StandardPlayUI {
  [SerializeField] GameObject _fireButton;

  public class Init : StandardPlayUI.Init {
    public Init(
      TankPlayUI backing, StandardPlayUIConstructorParams parameters, CarProjectileBinding projectileBinding
    ) : base(backing, parameters) {
      var fire = new PlayUIButton(
        backing, backing._fireButton.ToSingleton(), InputController.playerActions.x.ToSingleton(),
        canHandleActions: () => actionsActive.value
      );
      fire.onDown.subscribe(backing.gameObject, _ => projectileBinding.fire());
    }
  }
}
}
