/*
 * Tests the level-finished screen and the screens init arguments by building a scene through
 * StandardScene and LevelFinishedParts and driving it with text commands via exec. Each test calls
 * play, which rebuilds the scene and records every event the PlayScreen emits into a shared list,
 * so assertions can compare the exact order of button clicks. Host.reset in the constructor clears
 * engine state before each test, and the "engine" collection keeps these tests from running in
 * parallel with other tests in that collection.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using Assets.Code.Cars.Customizable;
using Assets.Code.GameType;
using Assets.Code.Init;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Events;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("engine")]
public class ScreensTests {
  public ScreensTests() => Host.reset();

  /// <summary>
  /// xUnit creates a new instance for each test, so this list starts empty every time and holds
  /// only that test's events, in the order they were emitted.
  /// </summary>
  readonly List<ScreenEvent> events = new();
  Scene s;
  PlayScreen playScreen;

  void play(bool firstPlay = false) {
    s = LevelFinishedParts.attach(StandardScene.build(), firstPlay);
    playScreen = s["PlayScreen"].GetComponent<PlayScreen>();
    // Appends every emitted screen event, so later Equal checks catch both extra events and events
    // in the wrong order.
    playScreen.eventStream.subscribe(playScreen.gameObject, events.Add);
  }

  /// <summary>
  /// Holds Go and then collides three times; the lost-level tests depend on this ending the level
  /// as a loss.
  /// </summary>
  void loseAllHp() {
    s.exec("hold Go 2");
    for (var i = 0; i < 3; i++) s.exec("collide Car -1 0");
  }

  bool shown(string name) => s[name].activeInHierarchy;
  /// <summary>
  /// Reads only the x scale, as the pop-in progress of a widget: 0 means not yet grown, 1 means
  /// fully shown.
  /// </summary>
  float scale(string name) => s[name].transform.localScale.x;

  [Fact]
  public void wonLevelShowsCompleteTimersStarsThenButtonsOneAfterAnother() {
    play();
    s.exec("hold Go 6");
    Assert.Equal(PlayScreen.PlayState.FINISHED, playScreen.playState.value);
    var screen = playScreen.levelFinished.get;
    int interstitials = 0, rateUs = 0;
    screen.showInterstitial.subscribe(s.root, _ => interstitials++);
    screen.showRateUs.subscribe(s.root, _ => rateUs++);
    Assert.True(shown("WonView") && shown("Complete") && !shown("LostView") && !shown("Failed"));
    while (interstitials == 0) Host.step();
    Assert.Equal(1, rateUs);
    Assert.Equal(new[] { 1f, 1f, 1f }, new[] { scale("Star1"), scale("Star2"), scale("Star3") });
    Assert.Matches(@"^0:0\d\.\d\d$", s["LevelTime"].GetComponent<Text>().text);
    Assert.Equal(s["LevelTime"].GetComponent<Text>().text, s["BestTime"].GetComponent<Text>().text);
    // After another 0.2 s, HomeOnWin is at full scale while Next is still 0. One second later Next
    // is about 1, which shows the buttons appearing one after another.
    Host.run(0.2f);
    Assert.Equal(1, scale("HomeOnWin"));
    Assert.Equal(0, scale("Next"));
    Host.run(1);
    Assert.InRange(scale("Next"), 0.9f, 1.1f);
    Assert.False(shown("ContinueOnWin"));
    // The extra running time fires neither the interstitial nor rate-us a second time.
    Assert.Equal((1, 1), (interstitials, rateUs));
    foreach (var button in new[] { "Next", "RestartOnWin", "HomeOnWin" }) s.exec("tap " + button);
    Assert.Equal(new ScreenEvent[] {
      ScreenEventNextLevelClicked.instance, ScreenEventRestartClicked.instance, ScreenEventHomeClicked.instance
    }, events);
  }

  [Fact]
  public void lostLevelShowsFailedViewWithoutStarsAndLostButtons() {
    play();
    loseAllHp();
    Host.run(2);
    Assert.True(shown("LostView") && shown("Failed") && !shown("WonView") && !shown("Complete"));
    // A lost level shows "-" as the best time instead of a formatted time.
    Assert.Equal("-", s["BestTime"].GetComponent<Text>().text);
    Assert.True(shown("HomeOnLose") && shown("RestartOnLose") && !shown("ContinueOnLose"));
    s.exec("tap RestartOnLose");
    s.exec("tap HomeOnLose");
    Assert.Equal(new ScreenEvent[] { ScreenEventRestartClicked.instance, ScreenEventHomeClicked.instance }, events);
  }

  [Fact]
  public void firstPlayShowsOnlyContinue() {
    play(firstPlay: true);
    s.exec("hold Go 6");
    Host.run(2);
    Assert.True(shown("ContinueOnWin"));
    Assert.False(shown("Next") || shown("HomeOnWin") || shown("RestartOnWin"));
    s.exec("tap ContinueOnWin");
    Assert.Equal(new ScreenEvent[] { ScreenEventContinueClicked.instance }, events);
  }

  [Fact]
  public void withTestingShortcutsRRestarts() {
    play();
    loseAllHp();
    // The R shortcut emits a restart event even though no restart button was tapped.
    s.exec("key R");
    Assert.Equal(new ScreenEvent[] { ScreenEventRestartClicked.instance }, events);
  }

  [Fact]
  public void screensInitArgsHoldTheMainControllersValuesAndShowTheLoadingTextImage() {
    var text = Host.add<Image>(new GameObject("LoadingText"));
    // Passes the image under _loadingText, so the last assertion can see what construction assigns
    // to it.
    var cover = Host.add<LoadingCoverBinding>(new GameObject("LoadingCover"), ("_loadingText", text));
    var models = new ModelsInitPart { wModels = ImmutableArray.Create(new WorldModel(null)), gamePrefs = new GamePrefs() };
    var args = new MainControllerInitArgs {
      commonArgs = new CommonInitArgs { modelsInitPart = models, carMaterialFactory = new CarMaterialFactory() },
      screens = Host.add<ScreensBinding>(new GameObject("Screens")), rateUs = new RateUs(),
      eventStream = new Subject<ScreenEvent>(), loadingCoverBinding = cover, unlockedFeatures = new UnlockedFeatures()
    };
    var gameData = new DataForGameType { loadingTextImage = new Sprite() };
    // Most arguments are null or default. Only the values taken from args, models and gameData are
    // checked.
    var sipa = new ScreensInitPartArgs(args, gameData, null, null, null, default, true, false, null, null);
    Assert.Equal(models.wModels, sipa.wModels);
    Assert.Same(models.gamePrefs, sipa.gamePrefs);
    Assert.Same(args.commonArgs.carMaterialFactory, sipa.carMaterialFactory);
    Assert.Same(args.screens, sipa.screens);
    Assert.Same(args.rateUs, sipa.rateUs);
    Assert.Same(args.eventStream, sipa.eventStream);
    Assert.Same(args.unlockedFeatures, sipa.unlockedFeatures);
    Assert.True(sipa.useParentalGate);
    // Building the init args has the side effect of putting the game type's loading text sprite on
    // the cover's image.
    Assert.Same(gameData.loadingTextImage, text.sprite);
  }
}
