/*
 * Level-end screen that reveals its parts with a pop-in scale animation chained through futures.
 * prepareForShowing hides the complete and failed views, both timers and every star, and stores
 * the result data. The protected helpers each return a future that completes when their animation
 * ends. prepareForShowing must run before showStars, which reads the stored data.
 */
using System;
using Assets.Code.Screens.Events;
using Assets.Code.World;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Forwarded {
  public abstract class LevelFinishedScreen : LevelFinishedScreenBase {
    [SerializeField] GameObject _completeView, _failedView;
    [SerializeField] Text _time, _bestTime;
    [SerializeField] GameObject[] _stars;

    public new abstract class Init : LevelFinishedScreenBase.Init {
      readonly LevelFinishedScreen backing;
      LevelCompletedData data;
      protected Fn<Future<Unit>> workflow;

      protected Init(
        LevelFinishedScreen backing, IObserver<ScreenEvent> eventStream, WorldBinding world,
        Future<LORVARELAds> adsF
      ) : base(backing, eventStream, adsF) {
        this.backing = backing;
      }

      public override void prepareForShowing(
        LevelId levelId, LevelCompletedData data,
        Option<AdvancedLevelResult> advancedResult,
        bool firstPlayExperience
      ) {
        base.prepareForShowing(levelId, data, advancedResult, firstPlayExperience);
        this.data = data;
        backing._completeView.SetActive(false);
        backing._failedView.SetActive(false);
        backing._time.gameObject.SetActive(false);
        backing._bestTime.gameObject.SetActive(false);
        foreach (var star in backing._stars) star.SetActive(false);
      }

      protected Future<Unit> showCompleteScreen() => appear(backing._completeView);
      protected Future<Unit> showFailedScreen() => appear(backing._failedView);

      protected Future<Unit> refreshTimers(LevelCompletedData data) {
        backing._time.text = format(data.time);
        // A missing best time shows a dash.
        backing._bestTime.text = data.bestTime.fold("-", format);
        return appear(backing._time.gameObject).flatMap(_ => appear(backing._bestTime.gameObject));
      }

      protected Future<Unit> showStars() => showStars(0);

      /// <summary>
      /// Stars appear one after another, each starting when the previous one finishes scaling; 2
      /// stars with 3 star objects shows the first two.
      /// </summary>
      Future<Unit> showStars(int index) =>
        index < data.stars && index < backing._stars.Length
          ? appear(backing._stars[index]).flatMap(_ => showStars(index + 1))
          : Future.successful(F.unit);

      /// <summary>
      /// 75.5 seconds formats as 1:15.50; whole hours are dropped from the minutes field.
      /// </summary>
      static string format(float seconds) => TimeSpan.FromSeconds(seconds).ToString(@"m\:ss\.ff");

      static Future<Unit> appear(GameObject go) => Future<Unit>.async(promise => {
        go.SetActive(true);
        go.transform.localScale = Vector3.zero;
        // Scales from zero to full size over 0.3 seconds and completes the promise when the tween
        // ends.
        go.transform.DOScale(Vector3.one, 0.3f).OnComplete(() => promise.complete(F.unit)).Play();
      });
    }
  }
}
