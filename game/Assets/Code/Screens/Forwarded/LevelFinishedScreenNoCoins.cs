/*
 * This level-end screen variant pushes the plain home event from its home button. When shown, it
 * plays the completion or failure presentation, refreshes timers, and then runs the inherited
 * interstitial, rate-us and button reveal. prepareForShowing only builds this sequence into
 * workflow, and onEnter starts it.
 */
using System;
using Assets.Code.Cars;
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.Models;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Utils;
using Assets.Code.World;
using Assets.modules.module_sounds;
using DG.Tweening;
using JetBrains.Annotations;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Code.Screens.Forwarded {
  public class LevelFinishedScreenNoCoins : LevelFinishedScreen {
    /// <summary>
    /// Of the passed dependencies, only the world binding and the ads future reach the Init.
    /// </summary>
    public override LevelFinishedScreenBase.Init createScreen(
      IObserver<ScreenEvent> eventStream, 
      WorldModel world,
      IGameSpecificConfig config,
      GameConfigCommon commonConfig,
      LORVARELAnalytics analytics,
      Option<GameCoinsModel> coinsModelOpt,
      Option<SoundInfo> watchAdToGetMoreCoinsSound, 
      Future<LORVARELAds> adsF,
      CarMaterialFactory carMaterialFactory
    ) => new Init(this, eventStream, world.binding, adsF);

    public new class Init : LevelFinishedScreen.Init {
      protected override ScreenEvent onHomeClicked => ScreenEventHomeClicked.instance;

      public Init(
        LevelFinishedScreenNoCoins backing, IObserver<ScreenEvent> eventStream, WorldBinding world, 
        Future<LORVARELAds> adsF
      ) : base(backing, eventStream, world, adsF) {}

      public override void prepareForShowing(
        LevelId levelId, LevelCompletedData data, 
        Option<AdvancedLevelResult> advancedResult,
        bool firstPlayExperience
      ) {
        // The base call must come first. It picks the win or lose panel, hides the buttons and
        // stores the state that the later button reveal reads.
        base.prepareForShowing(levelId, data, advancedResult, firstPlayExperience);
        
        // On a finished level, timers and stars run together after the complete screen, and this
        // step ends once both futures have completed. On a failed level, only the timers follow
        // the failed screen.
        Future<Unit> fromCompleteness() =>
          data.levelFinished 
              // Player finished the level
            ? showCompleteScreen().flatMap(_ => refreshTimers(data).zip(showStars(), (__, ___) => F.unit))
              // Player lost the level
            : showFailedScreen().flatMap(_ => refreshTimers(data));

        // The sequence is stored rather than run, so nothing animates until the screen is entered.
        // Each prepare call replaces the previous sequence.
        workflow = () => 
          fromCompleteness().flatMap(_ => showInterstitialAndButtonsAndRateUs());
      }

      /// <summary>
      /// This runs the workflow built by the latest prepareForShowing, so prepareForShowing must
      /// come before onEnter. The base entry logic runs before the workflow starts.
      /// </summary>
      public override void onEnter() {
        base.onEnter();
        // Start screen workflow.
        workflow();
      }
    }
  }
}
