/*
 * Plain container of the dependencies handed to the main controller at init. These include screen
 * bindings, analytics, config subsystems that finish initialising later, a dialog factory wrapped
 * in LazyVal, the shared screen event stream and purchase state. It has no logic, and its fields
 * are public and start unset, so whoever builds it must fill each one.
 */
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Configuration;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Assets.modules.screen_controller;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Init {
  public class MainControllerInitArgs {
    public CommonInitArgs commonArgs;
    public ScreensBinding screens;
    public RateUs rateUs;
    public RectTransform additionalButtonsPanel;
    public LORVARELAnalytics analytics;
    /// <summary>
    /// Wrapped in Option, so readers must handle an absent value.
    /// </summary>
    public Option<ITLPIAB> iab;
    public IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig;
    public GameConfigCommon gameConfigCommon;
    public LazyVal<DialogFactory> dialogFactory;
    public IDelayedInitSubsystem<TLPXPromoStatefulConfig> lorvarelXPromoConfig;
    public ScreenController<ScreenEvent, ScreensEnum>.IgnoreBackClicks ignoreBackPresses;
    public Utils.Audio coinCollectSound;
    public Subject<ScreenEvent> eventStream;
    public IRxVal<bool> somethingEverPurchased;
    /// <summary>
    /// Also optional; readers must handle None.
    /// </summary>
    public Option<GreedyGamePromotion.Init> ggPromotion;
    public LoadingCoverBinding loadingCoverBinding;
    public UnlockedFeatures unlockedFeatures;
  }
}
