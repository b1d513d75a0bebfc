/*
 * Runs the RC car's play screen: a turbo button that briefly swaps the car's speed parameters,
 * turns on exhaust particles and plays a sound, limited by a cooldown shown as an image fill, and
 * reports the finishing place. The MonoBehaviour holds serialized settings and relays Unity's
 * Update to an event. All the wiring happens in the nested Init's constructor, which subscribes
 * its onUpdate to that event and hooks into the play state. The cooldown counts down in onUpdate,
 * and an every-frame callback starts a turbo when the button is down and the cooldown has run out.
 * Finish data goes out through a subject that the finish counter consumes.
 */
using AdvancedInspector;
using Assets.Code.Cars;
using Assets.Code.Screens.PlayUI;
using Assets.Code.Utils;
using Assets.modules.module_sounds;
using InControl;
using JetBrains.Annotations;
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;
using static com.beltelor.LORVARELLib.Logger.Log;

namespace Assets.Code.Screens.PlayUI {
public class RCPlayUI : StandardPlayUI, IMB_Update {
  const string TURBO_GROUP = "Turbo";

  [SerializeField, Group(TURBO_GROUP)]
  float turboDuration;
  [SerializeField, Group(TURBO_GROUP)]
  float turboCooldown;
  [SerializeField, NotNull, Group(TURBO_GROUP)]
  UIClickForwarder turbo;
  [SerializeField, NotNull, Group(TURBO_GROUP)]
  CarSpeedParameters turboParameters;
  [SerializeField, NotNull, Group(TURBO_GROUP)]
  Image turboImage;
  [SerializeField, NotNull, Group(TURBO_GROUP)]
  SoundInfo turboSound;
  [SerializeField, NotNull]
  FinishPlaceCounter finishCounter;
  [SerializeField, NotNull, Group(TURBO_GROUP)]
  RCTurboParticles defaultTurboParticles;
  [SerializeField, Group(TURBO_GROUP)]
  Vector2 defaultTurboParticlesOffset;
  [SerializeField]
  bool requireFirstPlace;

  /// <summary>
  /// Update only forwards to the event, so the Init object can react to frames without being a
  /// MonoBehaviour itself.
  /// </summary>
  public void Update() => onUpdate?.Invoke();
  event System.Action onUpdate;

  public class Init : StandardPlayUI.Init {
    public IObservable<Models.FinishData> onRCFinished => _onRCFinished;
    readonly Subject<Models.FinishData> _onRCFinished = new Subject<Models.FinishData>();
    readonly RCPlayUI backing;

    public Init(
      RCPlayUI backing, StandardPlayUIBase.StandardPlayUIConstructorParams parameters,
      IRxVal<PlayScreen.PlayState> playState
    ) : base(backing, parameters) {
      this.backing = backing;
      backing.onUpdate += onUpdate;
      // Unsubscribing is registered with the tracker, so the per-frame handler does not outlive
      // this Init.
      tracker.track(new Subscription(() => {
        if (d.isDebug()) d.debug($"Unsubscribing from handlers: {this}");
        backing.onUpdate -= onUpdate;
      }));

      // Place starts at 1, and each auto-played car that reports true adds one; for example, two
      // AI cars finishing first make the player third.
      uint place = 1;

      // The search is delayed by one frame, so only CarAutoPlay objects that exist at that point
      // are counted.
      ASync.NextFrame(backing, () => {
        var autoPlays = FindObjectsOfType<CarAutoPlay>();
        foreach (var autoPlay in autoPlays) autoPlay.finished.subscribe(
          backing.gameObject, b => { if (b) place++; }
        );
      });

      playState.subscribe(
        backing.gameObject, state => {
          if (state != PlayScreen.PlayState.FINISHED) return;
          // When requireFirstPlace is off, every result counts as first place; when it is on, only
          // place 1 does.
          var isFirstPlace = !backing.requireFirstPlace || place <= 1;
          _onRCFinished.push(new Models.FinishData(place, isFirstPlace));
        }
      );

      backing.finishCounter.init(onRCFinished);

      // parameters.car must be a Car here, because the cast throws otherwise.
      var car = (Car) parameters.car;

      // Snapshot of the car's speed parameters taken before any turbo, and restored when each
      // turbo ends.
      var initialParameters = new CarSpeedParameters(car);

      // Only player cars get particles: first look under the player sprites, then under the car,
      // and otherwise instantiate the default at the body placement spot with the configured
      // offset.
      var maybeRcParticles = car.maybePlayerCar.map(playerCar => {
        var rcParticles = (
          car.maybePlayerCar
             .flatMap(_ => _.sprites.GetComponentInChildrenOption<RCTurboParticles>())
          || car.GetComponentInChildrenOption<RCTurboParticles>()
        ).getOrElse(() => {
          var particles = UnityEngine.Object.Instantiate(
            backing.defaultTurboParticles,
            playerCar.sprites.bodyPlacement.placementSpot.transform
          );
          particles.transform.localPosition = backing.defaultTurboParticlesOffset;
          return particles;
        });
        // The system is started once and emission is turned off, so a turbo only has to toggle
        // emission.
        rcParticles.play();
        rcParticles.setEmission(enabled: false);
        return rcParticles;
      });

      var turboButton = new PlayUIButton(
        backing,
        backing.turbo.gameObject.ToSingleton(),
        InputController.playerActions.x.ToSingleton(),
        canHandleActions: () => actionsActive.value
      );

      tracker.track(ASync.EveryFrame(
        backing, () => {
          // cooldownLeft starts at 0, so the first press works at once; each turbo resets it to
          // the full cooldown.
          if (turboButton.isDown && cooldownLeft <= 0) {
            cooldownLeft = backing.turboCooldown;
            backing.turboParameters.apply(car);
            foreach (var rcParticles in maybeRcParticles) rcParticles.setEmission(enabled: true);
            if (backing.turboSound) backing.turboSound.play(1);
            ASync.WithDelay(
              backing.turboDuration, () => {
                initialParameters.apply(car);
                foreach (var rcParticles in maybeRcParticles)
                  rcParticles.setEmission(enabled: false);
              }, backing
            );
          }

          return true;
        }
      ));
    }

    float cooldownLeft;

    void onUpdate() {
      // The value keeps dropping below zero, which is harmless because the checks only test for <=
      // 0.
      cooldownLeft -= Time.deltaTime;

      // Fill goes from 0 just after a turbo to 1 when it is ready again; with a cooldown of 4 and
      // 1 second left, the fill is 0.75. InverseLerp clamps, so negative values give 1.
      backing.turboImage.fillAmount =
        Mathf.InverseLerp(backing.turboCooldown, 0, cooldownLeft);
    }
  }
}
}
