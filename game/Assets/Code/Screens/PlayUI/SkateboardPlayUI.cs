/*
 * Sets up the skateboard's play controls: a jump with a cooldown, an invulnerability button that
 * spends collectibles for a timed boost, tilt buttons and a collectibles bar. The Init constructor
 * looks up SkateboardAnimations and SkateboardCar, and if either is missing it logs an error and
 * returns before any other wiring. The car's state feeds an animation state machine. That state
 * then pauses the car, stops it when it is knocked down, drives the car's sounds and blanks
 * carInput. Unity's Update is forwarded to Init's onUpdate, which counts down the jump cooldown.
 */
using System;
using Assets.Code.Cars;
using Assets.modules.legacy_block_bar;
using InControl;
using JetBrains.Annotations;
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;
using static com.beltelor.LORVARELLib.Logger.Log;

namespace Assets.Code.Screens.PlayUI {
public class SkateboardPlayUI : StandardPlayUI {
  [SerializeField]
  float jumpForce = 30f;

  [SerializeField]
  float jumpCooldown = 1f;

  [SerializeField]
  float invulnerabilityDuration = 5f;

  [SerializeField]
  Vector2 jumpDirection = Vector2.up;

  [SerializeField]
  uint maxCollectibles = 5;

  [SerializeField, NotNull]
  UIClickForwarder jumpButton;

  [SerializeField, NotNull]
  UIClickForwarder invulnerabilityButton;

  [SerializeField, NotNull]
  DualButtonModule skateboardTilt;

  [SerializeField, NotNull]
  BlockBar collectiblesBar;

  [SerializeField, NotNull]
  Image invulnerabilityButtonImage;

  [SerializeField, NotNull]
  GameObject invulnerabilityContainer;

  [SerializeField]
  Color inactiveInvulnerabilityColor;

  [SerializeField]
  Color activeInvulnerabilityColor;

  [SerializeField]
  CarSpeedParameters invulnerabilityBoostParams;

  public void Update() {
    onUpdate?.Invoke();
  }

  event Action onUpdate;

  public class Init : StandardPlayUI.Init {
    /// <summary>
    /// While the board is knocked down, input becomes the Nothing drive mode. If animsInit was
    /// never set because of an early return, the comparison is false and the normal input is used.
    /// </summary>
    public override CarInput carInput =>
      animsInit?.animState.value == SkateboardAnimState.KnockedDown
        ? new CarInput(BaseCar.DriveMode.Nothing, 0)
        : this._carInput;

    float currentJumpCooldown;
    readonly SkateboardAnimations.Init animsInit;

    public Init(
      SkateboardPlayUI backing,
      StandardPlayUIBase.StandardPlayUIConstructorParams parameters,
      BaseCarWithWheels car,
      IRxRef<uint> collectiblesCount
    ) : base(backing, parameters) {
      // Animations are only searched for on a player car's sprites, so a non-player car takes the
      // error path.
      var maybeSkateboardAnims = car.maybePlayerCar
        .flatMap(pCar => pCar.sprites.GetComponentInChildrenOption<SkateboardAnimations>());
      var maybeSkateboardCar = F.opt(car as SkateboardCar);

      if (maybeSkateboardAnims.isNone) {
        d.error($"Component '{nameof(SkateboardAnimations)}' not found.");
        // Returning here also skips hooking onUpdate, so the jump and invulnerability controls are
        // never wired.
        return;
      }

      if (maybeSkateboardCar.isNone) {
        d.error($"Car is not '{nameof(SkateboardCar)}'.");
        return;
      }

      var skateboardAnims = maybeSkateboardAnims.get;
      var skateboardCar = maybeSkateboardCar.get;

      var maxCollectibles = backing.maxCollectibles;

      backing.collectiblesBar.maxActions = maxCollectibles;
      backing.invulnerabilityButtonImage.color = backing.inactiveInvulnerabilityColor;
      collectiblesCount.subscribe(
        backing.gameObject, collectibleCount => {
          // The bar is capped at the maximum; with a count of 7 and a maximum of 5, it shows 5
          // blocks.
          backing.collectiblesBar.activeActions =
            collectibleCount < maxCollectibles ? (int) collectibleCount : (int) maxCollectibles;
          // The button only shows the active color once the collectibles reach the maximum.
          backing.invulnerabilityButtonImage.color =
            collectibleCount >= maxCollectibles
              ? backing.activeInvulnerabilityColor
              : backing.inactiveInvulnerabilityColor;
        }
      );
      var isInvulnerable = RxRef.a(false);
      // Snapshot of the car's speed parameters before any boost, restored when invulnerability
      // ends.
      var initialCarParams = new CarSpeedParameters(skateboardCar);
      var invulnerabilityButton = new PlayUIButton(
        backing,
        backing.invulnerabilityButton.gameObject.ToSingleton(),
        InputController.playerActions.y.ToSingleton(),
        canHandleActions: () => actionsActive.value && !(collectiblesCount.value < maxCollectibles)
      );
      this.actionsActive.subscribe(backing.gameObject, isActive => backing.invulnerabilityContainer.SetActive(isActive));
      invulnerabilityButton.onClick.subscribe(
        backing.gameObject, _ => {
          // Presses during invulnerability are ignored, so collectibles are not spent twice and
          // the restore timer is not stacked.
          if (isInvulnerable.value) return;
          // Every collected item is spent, even a count above the maximum.
          collectiblesCount.value = 0;
          isInvulnerable.value = true;
          backing.invulnerabilityBoostParams.apply(skateboardCar);
          ASync.WithDelay(
            backing.invulnerabilityDuration, () => {
              initialCarParams.apply(skateboardCar);
              isInvulnerable.value = false;
            }, backing
          );
        }
      );
      // Each change of the flag is passed on to the car.
      isInvulnerable.subscribe(
        backing.gameObject, skateboardCar.setInvulnerabilityState
      );

      this.animsInit = new SkateboardAnimations.Init(
        skateboardAnims,
        go.onDown.map(_ => true)
          .join(go.onUp.map(_ => false))
          .toRxVal(false),
        skateboardCar.isRailing,
        skateboardCar.obstacleHit,
        skateboardCar.carVelocity,
        isInvulnerable
      );

      animsInit.animState.subscribe(
        backing.gameObject, state => {
          // Both KnockedDown and StandingUp pause the car, but velocity is only zeroed when the
          // board is not invulnerable, so an invulnerable board keeps its momentum.
          var stateToPause = state == SkateboardAnimState.KnockedDown || state == SkateboardAnimState.StandingUp;
          skateboardCar.setKnockedDownState(stateToPause);
          if (stateToPause && !isInvulnerable.value) {
            car.body.velocity = Vector3.zero;
          }
        }
      );
      // changes() gives pairs of the previous and new state, so sounds can react to the transition
      // itself.
      animsInit.animState.changes()
         .subscribe(backing.gameObject, tpl => {
           var (prevState, state) = tpl;
           skateboardCar.soundControl(prevState, state);
         });

      // This loop runs only when a PlayScreen instance is present.
      foreach (var level in PlayScreen.instance) {
        level.pauseState.subscribe(backing.gameObject, isPaused => {
            skateboardCar.pauseSounds(isPaused == PlayUI.PauseState.PAUSED);
        });
      }

      (new DualButtonModule.Init(
        backing, backing.skateboardTilt,
        InputController.playerActions.left.ToSingleton(),
        InputController.playerActions.right.ToSingleton(),
        () => tiltActive.value
      )).forSideEffects();

      var jumpButton = new PlayUIButton(
        backing,
        backing.jumpButton.gameObject.ToSingleton(),
        new[] { InputController.playerActions.x, InputController.playerActions.zeroKey },
        canHandleActions: () => actionsActive.value
      );

      jumpButton.onDown.subscribe(
        backing.gameObject, _ => {
          bool isKnockedDown = animsInit.animState.value == SkateboardAnimState.KnockedDown;
          // A jump needs the board not knocked down, the wheels on the ground and the cooldown
          // elapsed. The direction is normalized, so jumpForce alone sets the size of the impulse;
          // for example, (0,2) becomes (0,1), and times 30 gives 30 upward.
          if (!isKnockedDown && !car.wheelsInAir && currentJumpCooldown <= 0) {
            car.body.AddForce(backing.jumpDirection.normalized * backing.jumpForce, ForceMode2D.Impulse);
            currentJumpCooldown = backing.jumpCooldown;
          }
        }
      );

      // The cooldown field starts at 0, so a jump is possible straight away.
      backing.onUpdate += onUpdate;
    }

    void onUpdate() {
      // The value can go negative; the jump check only needs it to be <= 0.
      currentJumpCooldown -= Time.deltaTime;
    }
  }
}
}
