/*
 * Drives the level-end screen. The serialized buttons and the win and lose panels live on the
 * MonoBehaviour, while the nested Init wires their clicks into the screen event stream and runs
 * the button reveal. Subclasses create an Init through createScreen. A caller first runs
 * prepareForShowing, which shows the win or lose panel, hides every button and stores the state.
 * Later, showButtons reads that state, activates the matching button set and scales the buttons in
 * one after another. It returns a future that completes when the last button has appeared.
 */
using System;
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.Models;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Utils;
using Assets.Code.World;
using Assets.modules.module_sounds;
using Assets.modules.screen_controller;
using DG.Tweening;
using JetBrains.Annotations;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.animations;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.Serialization;
using com.beltelor.LORVARELGame;

namespace Assets.Code.Screens.Forwarded {
  /// <summary>
  /// The win and lose variants of the home and restart buttons each sit on their own panel. The
  /// next button is scaled in only on a win. In the first-play experience, the continue pair
  /// replaces all of the others.
  /// </summary>
  public abstract class LevelFinishedScreenBase : ScreenBehaviour {
    [SerializeField, FormerlySerializedAs("restart"), NotNull] 
    protected UIClickForwarder restartOnWin;
    [SerializeField, FormerlySerializedAs("restart2"), NotNull]
    protected UIClickForwarder restartOnLose;
    [SerializeField, FormerlySerializedAs("home"), NotNull]
    protected UIClickForwarder homeOnWin;
    [SerializeField, FormerlySerializedAs("home2"), NotNull]
    protected UIClickForwarder homeOnLose;
    [SerializeField, NotNull] 
    protected UIClickForwarder next;
    [SerializeField, NotNull]
    protected UIClickForwarder continueOnWin;
    [SerializeField, NotNull]
    protected UIClickForwarder continueOnLose;
    [SerializeField, NotNull] 
    GameObject wonGO;
    [SerializeField, NotNull] 
    GameObject lostGO;

    public abstract Init createScreen(
      IObserver<ScreenEvent> eventStream, 
      WorldModel world,
      IGameSpecificConfig config,
      GameConfigCommon commonConfig,
      LORVARELAnalytics analytics,
      Option<GameCoinsModel> coinsModelOpt,
      Option<SoundInfo> watchAdToGetMoreCoinsSound, 
      Future<LORVARELAds> adsF,
      CarMaterialFactory carMaterialFactory
    );

    /// <summary>
    /// The constructor subscribes every button click, so each instance pushes events for the
    /// buttons of its own backing object. Subclasses supply the home event and the presentation
    /// that comes before the buttons.
    /// </summary>
    public abstract class Init : DefaultScreen, IUsableScreen<ScreensEnum> {
      readonly LevelFinishedScreenBase backing;
      protected Future<LORVARELAds> adsF;

      /// <summary>
      /// These are pushed by showInterstitialAd and showRateUsDialog, and outside code observes
      /// them through showInterstitial and showRateUs to show the ad or the dialog.
      /// </summary>
      readonly Subject<Unit> _showInterstitial = new Subject<Unit>();
      readonly Subject<Unit> _showRateUs = new Subject<Unit>();
      /// <summary>
      /// This is protected so that subclasses can push a chosen car skin. It is exposed as
      /// selectNewCar.
      /// </summary>
      protected readonly Subject<CarsSkinModel> _selectNewCar = new Subject<CarsSkinModel>();

      protected Init(
        LevelFinishedScreenBase backing,
        IObserver<ScreenEvent> eventStream,
        Future<LORVARELAds> adsF
      ) : base(ScreensEnum.LevelFinished) {
        this.backing = backing;
        this.adsF = adsF;
        // With testing shortcuts enabled, pressing R restarts the level.
        IObservable<Unit> testRestart = TestingShortcuts.enabled
          ? Observable.everyFrame.filter(_ => Input.GetKeyDown(KeyCode.R))
          : Observable<Unit>.empty;
        // Both restart buttons and the R key feed one stream, so any of them pushes the same
        // restart event.
        backing.restartOnWin.onClick.joinDiscard(backing.restartOnLose.onClick)
          .joinDiscard(testRestart)
        .subscribe(
          backing.gameObject,
          _ => { eventStream.push(ScreenEventRestartClicked.instance); }
        );
        backing.next.onClick
          .subscribe(backing.gameObject, _ => { eventStream.push(ScreenEventNextLevelClicked.instance); });
        // The home event comes from the subclass through onHomeClicked, so each variant chooses
        // which event home sends.
        backing.homeOnWin.onClick.join(backing.homeOnLose.onClick)
          .subscribe(backing.gameObject, _ => { eventStream.push(onHomeClicked); });
        backing.continueOnWin.onClick.join(backing.continueOnLose.onClick)
          .subscribe(backing.gameObject, _ => { eventStream.push(ScreenEventContinueClicked.instance); });
      }

      public override GameObject gameObject => backing.optInvoke(_ => _.gameObject);
      protected abstract ScreenEvent onHomeClicked { get; }

      public IObservable<Unit> showInterstitial => _showInterstitial;
      public IObservable<Unit> showRateUs => _showRateUs;
      public IObservable<CarsSkinModel> selectNewCar => _selectNewCar;

      /// <summary>
      /// canPlayNextLevel holds whether the level was won. It decides which button set is scaled
      /// in.
      /// </summary>
      struct State {
        public readonly bool firstPlayExperience;
        public readonly bool canPlayNextLevel;

        public State(bool firstPlayExperience, bool canPlayNextLevel) {
          this.firstPlayExperience = firstPlayExperience;
          this.canPlayNextLevel = canPlayNextLevel;
        }
      }

      /// <summary>
      /// This is captured in prepareForShowing and read by showButtons, so the reveal uses the
      /// values from the latest prepare call.
      /// </summary>
      State state;

      public virtual void prepareForShowing(
        LevelId levelId, LevelCompletedData data, 
        Option<AdvancedLevelResult> advancedResult,
        bool firstPlayExperience
      ) {
        var won = data.levelFinishedAndWon;
        backing.wonGO.SetActive(won);
        backing.lostGO.SetActive(!won);
        // Because active is false here, every button is hidden until showButtons runs, whatever
        // mode is passed.
        setButtonsActive(firstPlayExperience, false);
        state = new State(firstPlayExperience, won);
      }

      protected Future<Unit> showButtons() => 
        activateButtons(state.firstPlayExperience, state.canPlayNextLevel);

      protected Future<Unit> showInterstitialAndButtonsAndRateUs() {
        showInterstitialAd();
        showRateUsDialog();
        return showButtons();
      }

      protected void showInterstitialAd() => _showInterstitial.push(F.unit);
      protected void showRateUsDialog() => _showRateUs.push(F.unit);
      
      /// <summary>
      /// For example, firstPlayExperience false and active true give regular true and tutorial
      /// false: home, restart and next show, and both continue buttons hide. With active false,
      /// both flags are false and all seven buttons hide.
      /// </summary>
      void setButtonsActive(bool firstPlayExperience, bool active) {
        var regular = active && !firstPlayExperience;
        backing.homeOnWin.gameObject.SetActive(regular);
        backing.homeOnLose.gameObject.SetActive(regular);
        backing.restartOnWin.gameObject.SetActive(regular);
        backing.restartOnLose.gameObject.SetActive(regular);
        backing.next.gameObject.SetActive(regular);
        var tutorial = active && firstPlayExperience;
        backing.continueOnWin.gameObject.SetActive(tutorial);
        backing.continueOnLose.gameObject.SetActive(tutorial);
      }

      Future<Unit> activateButtons(bool firstPlayExperience, bool canPlayNextLevel) {
        setButtonsActive(firstPlayExperience, true);
        return onButtonsActivated(firstPlayExperience, canPlayNextLevel);
      }

      /// <summary>
      /// Only the continue button for the result is scaled in. The other one is active but stays at
      /// zero scale.
      /// </summary>
      Future<Unit> onFirstPlayExperienceButtonsActivated(bool won)
      {
        backing.continueOnWin.transform.localScale = Vector3.zero;
        backing.continueOnLose.transform.localScale = Vector3.zero;
        var forwarder = won ? backing.continueOnWin : backing.continueOnLose;

        return Future<Unit>.async(promise => 
          animateIn(forwarder, () => {
            setSinScaleActive(forwarder, true);
            promise.complete(F.unit);
          })
        );
      }
      
      /// <summary>
      /// The buttons of both panels are zeroed first and then animated in sequence, each starting
      /// when the previous one finishes. On a win, home, restart and next take 3 × 0.15 s = 0.45 s
      /// before the future completes. On a loss, home and restart take 0.30 s. The next button is
      /// active on a loss too, but it stays at zero scale.
      /// </summary>
      Future<Unit> onRegularButtonsActivated(bool won)
      {
        backing.homeOnWin.transform.localScale = Vector3.zero;
        backing.homeOnLose.transform.localScale = Vector3.zero;
        backing.restartOnWin.transform.localScale = Vector3.zero;
        backing.restartOnLose.transform.localScale = Vector3.zero;
        backing.next.transform.localScale = Vector3.zero;
      
        return Future<Unit>.async(promise => {
          if (won)
            animateIn(backing.homeOnWin, () =>
              animateIn(backing.restartOnWin, () =>
                animateIn(backing.next, () => {
                  setSinScaleActive(backing.next, true);
                  promise.complete(F.unit);
                })
              )
            );
          else
            animateIn(backing.homeOnLose, () =>
              animateIn(backing.restartOnLose, () => {
                setSinScaleActive(backing.restartOnLose, true);
                promise.complete(F.unit);
              })
            );
        });
      }

      Future<Unit> onButtonsActivated(bool firstPlayExperience, bool canPlayNextLevel) {
        // This stops any pulse left from a previous showing, so after this reveal only the last
        // button to appear pulses.
        setSinScaleActive(backing.next, false);
        setSinScaleActive(backing.restartOnLose, false);
        setSinScaleActive(backing.continueOnWin, false);
        setSinScaleActive(backing.continueOnLose, false);
        return firstPlayExperience 
          ? onFirstPlayExperienceButtonsActivated(canPlayNextLevel) : onRegularButtonsActivated(canPlayNextLevel);
      }

      /// <summary>
      /// The button grows from its current scale to full size over 0.15 seconds. When onComplete is
      /// given, it runs after the tween ends, which is how the reveals chain one after another.
      /// </summary>
      static void animateIn(UIClickForwarder button, TweenCallback onComplete = null) {
        var tween = 
          button.transform.DOScale(Vector3.one, 0.15f);
        if (onComplete != null)
          tween.OnComplete(onComplete);
        tween.Play();
      }

      static void setSinScaleActive(UIClickForwarder button, bool enabled) {
        // This toggles each SinusoidScale component found on the button. A button without one is
        // left unchanged.
        foreach (var sin in button.gameObject.GetComponentSafe<SinusoidScale>()) sin.enabled = enabled;
      }
    } 
  }
}
