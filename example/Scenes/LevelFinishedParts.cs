/*
 * attach needs a scene that already has a PlayScreen component on an object named "PlayScreen", as
 * a started DriveScene has. It gives that PlayScreen a newly built level-finished screen and sets
 * _wasLevelFinishedBefore to the opposite of firstPlay. It then prints the type name of every
 * event on the screen's event stream.
 */
using System;
using System.Linq;
using Assets.Code.Screens;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.animations;
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;
using UnityEngine.UI;

// The level-finished screen as its prefab is saved: won and lost views with their buttons, the timers and the stars.
// attach puts it into a drive scene's PlayScreen, as the game's save would say whether the level was ever finished.
public static class LevelFinishedParts {
  public static Scene attach(Scene s, bool firstPlay = false) {
    var playScreen = s["PlayScreen"].GetComponent<PlayScreen>();
    Host.set(playScreen, ("_levelFinished", build(s)), ("_wasLevelFinishedBefore", !firstPlay));
    playScreen.eventStream.subscribe(playScreen.gameObject, e => Console.WriteLine($"screen event: {e.GetType().Name}"));
    return s;
  }

  static LevelFinishedScreenNoCoins build(Scene s) {
    // Building the screen also turns TestingShortcuts on for the whole program.
    TestingShortcuts.enabled = true;
    var screen = s.go("LevelFinished");
    var won = s.go("WonView", screen);
    var lost = s.go("LostView", screen);
    var complete = s.go("Complete", screen);
    // Each button is a child of its view; pulses adds a SinusoidScale to it.
    UIClickForwarder button(string name, GameObject view, bool pulses = false) {
      var go = s.go(name, view);
      if (pulses) s.add<SinusoidScale>(go);
      return s.add<UIClickForwarder>(go);
    }
    // The restart and home buttons differ per view; the three stars sit under the Complete view.
    var levelFinished = s.add<LevelFinishedScreenNoCoins>(screen,
      ("restartOnWin", button("RestartOnWin", won)),
      ("restartOnLose", button("RestartOnLose", lost, pulses: true)),
      ("homeOnWin", button("HomeOnWin", won)),
      ("homeOnLose", button("HomeOnLose", lost)),
      ("next", button("Next", won, pulses: true)),
      ("continueOnWin", button("ContinueOnWin", won, pulses: true)),
      ("continueOnLose", button("ContinueOnLose", lost, pulses: true)),
      ("wonGO", won),
      ("lostGO", lost),
      ("_completeView", complete),
      ("_failedView", s.go("Failed", screen)),
      ("_time", s.add<Text>(s.go("LevelTime", screen))),
      ("_bestTime", s.add<Text>(s.go("BestTime", screen))),
      ("_stars", new[] { 1, 2, 3 }.Select(i => s.go($"Star{i}", complete)).ToArray())
    );
    screen.SetActive(false);
    return levelFinished;
  }
}
