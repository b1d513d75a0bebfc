using System;
using System.Linq;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.animations;
using UnityEngine;
using UnityEngine.UI;

// The level-finished screen as its prefab is saved: won and lost views with their buttons, the timers and the stars.
public static class LevelFinishedParts {
  public static LevelFinishedScreenNoCoins build(Scene s, GameObject parent) {
    TestingShortcuts.enabled = true;
    var screen = s.go("LevelFinished", parent);
    var won = s.go("WonView", screen);
    var lost = s.go("LostView", screen);
    var complete = s.go("Complete", screen);
    UIClickForwarder button(string name, GameObject view, bool pulses = false) {
      var go = s.go(name, view);
      if (pulses) s.add<SinusoidScale>(go);
      return s.add<UIClickForwarder>(go);
    }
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
