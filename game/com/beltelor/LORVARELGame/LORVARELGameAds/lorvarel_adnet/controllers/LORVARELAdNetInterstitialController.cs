/*
 * Shows a full-screen interstitial ad, either a static image or a video that is replaced by an
 * image when it ends, and reports its shown, closed and clicked events. Both public entry points
 * go through startDisplay. It resets the view, plays a randomly picked entry animation, enables
 * the buttons when that ends, and on a button press plays the matching exit animation, runs the
 * caller's cleanup and completes its future. The video path builds a persistent VideoPlayer, waits
 * for it to prepare and only then calls startDisplay. It passes a reactive close-button state that
 * switches from Timer to Visible when playback ends.
 */
using System;
using System.Collections.Immutable;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Data.typeclasses;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Tween.fun_tween;
using UnityEngine;
using UnityEngine.Video;
using Rng = com.beltelor.LORVARELLib.Data.Rng;
using com.beltelor.LORVARELGame.lorvarel_adnet.views;

namespace com.beltelor.LORVARELGame.LORVARELGameAds.lorvarel_adnet.controllers {
  public class LORVARELAdNetInterstitialController {
    /// <summary>
    /// Result of a video ad. videoWatched is true only when playback reached its end, or hit an
    /// error after preparing, before the ad was closed.
    /// </summary>
    public struct VideoDisplayResult : IEquatable<VideoDisplayResult> {
      public readonly bool videoWatched;
      /**
       * This future will be completed when the ad window is closed (when it fades out).
       */
      public readonly Future<Unit> adClosed;

      public VideoDisplayResult(bool videoWatched, Future<Unit> adClosed) {
        this.videoWatched = videoWatched;
        this.adClosed = adClosed;
      }

      public override string ToString() =>
        $"{nameof(VideoDisplayResult)}(videoWatched: {videoWatched}, adClosed: {adClosed})";

      /// <summary>
      /// The 397 multiplier runs in an unchecked block, so overflow wraps instead of throwing.
      /// </summary>
      public override int GetHashCode() {
        unchecked {
          var hashCode = 0;
          hashCode = (hashCode * 397) ^ videoWatched.GetHashCode();
          hashCode = (hashCode * 397) ^ adClosed.GetHashCode();
          return hashCode;
        }
      }

      public bool Equals(VideoDisplayResult other) =>
        videoWatched.Equals(other.videoWatched) && adClosed.Equals(other.adClosed);

      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        return obj is VideoDisplayResult && Equals((VideoDisplayResult)obj);
      }

      public static bool operator ==(VideoDisplayResult left, VideoDisplayResult right) =>
        left.Equals(right);

      public static bool operator !=(VideoDisplayResult left, VideoDisplayResult right) =>
        !left.Equals(right);
    }
    
    private readonly LORVARELAdNetInterstitialAdView view;
    /// <summary>
    /// Re-reads view.exitButton on every access instead of caching the observable.
    /// </summary>
    private IObservable<Unit> onExitClick => view.exitButton.onClick;

    /// <summary>
    /// Pairs an entry animation with its exit counterpart so one display always leaves the way it
    /// came in; both take a duration in seconds.
    /// </summary>
    private struct StartToEndAnimation : IEquatable<StartToEndAnimation> {
      public readonly TimedSequence start, end;

      public StartToEndAnimation(TimedSequence start, TimedSequence end) {
        this.start = start;
        this.end = end;
      }

      public override string ToString() => 
        $"{nameof(StartToEndAnimation)}(start: {start}, end: {end})";

      public override int GetHashCode() {
        unchecked {
          var hashCode = 0;
          hashCode = (hashCode * 397) ^ (start == null ? 0 : start.GetHashCode());
          hashCode = (hashCode * 397) ^ (end == null ? 0 : end.GetHashCode());
          return hashCode;
        }
      }

      public bool Equals(StartToEndAnimation other) =>
        start.Equals(other.start) && end.Equals(other.end);

      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        return obj is StartToEndAnimation && Equals((StartToEndAnimation)obj);
      }

      public static bool operator ==(StartToEndAnimation left, StartToEndAnimation right) => 
        left.Equals(right);

      public static bool operator !=(StartToEndAnimation left, StartToEndAnimation right) => 
        !left.Equals(right);
    };
    
    /// <summary>
    /// Returns one of the three animation pairs at random on each call, advancing a shared Rng kept
    /// in the closure.
    /// </summary>
    private readonly Fn<StartToEndAnimation> getRandomAnimation;

    /// <summary>
    /// Visible lets the exit and download buttons act, Hidden hides the exit button, and Timer
    /// shows the countdown while exit clicks are ignored.
    /// </summary>
    private enum CloseButtonState {
      Visible,
      Hidden,
      Timer
    }

    public LORVARELAdNetInterstitialController(LORVARELAdNetInterstitialAdView view) {
      this.view = view;

      
      // The array has three entries, so the non-empty conversion always holds a value.
      var animations =
        ImmutableArray.Create(
          new StartToEndAnimation(
            time => fadeTween(0, 1, time),
            time => fadeTween(1, 0, time)
          ),
          new StartToEndAnimation(
            scaleUpAndSpinInterstitial,
            scaleDownAndSpinInterstitial
          ),
          new StartToEndAnimation(
            dropInInterstitial,
            dropOutInterstitial
          )
        ).toNonEmpty().__unsafeGetValue;

      // Rng is a value seeded from the current time; random(ref r) writes the advanced state back
      // into the captured variable, so successive calls do not repeat the same draw.
      var r = Rng.now;
      getRandomAnimation = () => animations.random(ref r);
    }

    /// <summary>
    /// The returned future completes with videoWatched true when the video ends first, or false
    /// when the ad is closed first or the video fails to prepare.
    /// </summary>
    public Future<VideoDisplayResult> startDisplayVideo(
      ReportAdEvents report, 
      Uri videoPath, Texture2D afterVideo, 
      Url urlForClick, bool allowSkipping
    ) {
      // p completes the result future f; f.isCompleted is later checked to tell whether the video
      // already reported its end.
      return Future<VideoDisplayResult>.async((p, f) => {
        resetStateBeforeDisplay();
        // Next frame required to setup video texture begore displaying it
        // otherwise we'll get glitchy, black initial image
        ASync.NextFrame(() => {
          var gameObject = new GameObject("Video Player");
          // Keeps the player alive across scene loads; it is destroyed only by the display cleanup
          // or by the unprepared-error path.
          UnityEngine.Object.DontDestroyOnLoad(gameObject);
          var videoPlayer = gameObject.AddComponent<VideoPlayer>();
          var audioSource = gameObject.AddComponent<AudioSource>();
          // Audio is routed into a dedicated AudioSource that ignores the listener volume, so the
          // global AudioListener volume does not silence the ad.
          videoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;
          videoPlayer.controlledAudioTrackCount = 1;
          videoPlayer.EnableAudioTrack(0, true);
          videoPlayer.SetTargetAudioSource(0, audioSource);
          audioSource.ignoreListenerVolume = true;
          // With APIOnly the frames are only exposed through videoPlayer.texture, which is
          // assigned to the view once preparation completes.
          videoPlayer.renderMode = VideoRenderMode.APIOnly; 
          videoPlayer.source = VideoSource.Url;
          videoPlayer.url = $"{videoPath}";
          // Unskippable videos start in Timer state, which shows the countdown and blocks closing
          // until playback ends.
          var exitAllowed = RxRef.a(
            allowSkipping 
              ? CloseButtonState.Visible 
              : CloseButtonState.Timer
          );
          // adClosed completes once the ad window is gone; it is handed back inside every
          // VideoDisplayResult.
          var adClosed = Future.async<Unit>(out var adClosedPromise);
          var timerUpdateRoutine = !allowSkipping ? ASync.EveryFrame(() => {
            // Example: at frame 150 of 600 at 30 fps, completion is 1 - 150/600 = 0.75 and
            // timeLeft is ceil(450 / 30) = 15 seconds. Returning true keeps the routine running
            // until it is disposed.
            var completion = 1f - (float) videoPlayer.frame / videoPlayer.frameCount;
            view.timerCircle.fillAmount = completion;
            var timeLeft = Mathf.CeilToInt( ((long) videoPlayer.frameCount - videoPlayer.frame) / videoPlayer.frameRate );
            view.timerText.text = Str.s(timeLeft);
            // In debug builds holding S plays the video at ten times speed.
            if (Debug.isDebugBuild)
              videoPlayer.playbackSpeed = Input.GetKey(KeyCode.S) ? 10 : 1;
            return true;
          }) : F.emptyDisposable;

          // Shows the after-video image, unlocks closing and stops the countdown. tryComplete
          // returns false if the ad was already closed and the result already reported.
          Action videoEndedOrError = () => {
            view.image.texture = afterVideo;
            exitAllowed.value = CloseButtonState.Visible;
            timerUpdateRoutine.Dispose();
            if (p.tryComplete(new VideoDisplayResult(true, adClosed)) == false) {
              Log.d.error("Video ended after being closed");
            }
          };
          videoPlayer.loopPointReached += (a) => videoEndedOrError();
          // http://answers.unity3d.com/questions/1264015/unity-53f1-videoplayer-throws-an-error-for-valid-m.html
          videoPlayer.errorReceived += (a, message) => {
            Log.d.log(
              Log.Level.ERROR,
              new LogEntry(
                "Video playback error received",
                ImmutableArray.Create(F.t("message", message)),
                ImmutableArray<Tpl<string, string>>.Empty,
                default(Option<Backtrace>),
                default(Option<UnityEngine.Object>)
              )
            );
            // A prepared player is already on screen, so the error is handled like a normal end.
            // Otherwise startDisplay was never called, so this branch must itself tear down the
            // player, hide the view and complete both futures.
            if (videoPlayer.isPrepared) videoEndedOrError();
            else {
              timerUpdateRoutine.Dispose();
              UnityEngine.Object.Destroy(gameObject);
              view.gameObject.SetActive(false);
              adClosedPromise.complete(F.unit);
              p.complete(new VideoDisplayResult(false, adClosed));
            }
          };
          // Runs startDisplay only after the player is ready, with a cleanup that stops the video
          // and destroys its object once the exit animation finishes.
          videoPlayer.prepareCompleted += _ => {
            videoPlayer.Play();
            audioSource.Play();
            view.image.texture = videoPlayer.texture;
            startDisplay(report, urlForClick, () => {
              videoPlayer.Stop();
              view.image.texture = null;
              UnityEngine.Object.Destroy(gameObject);
            }, exitAllowed).onComplete(__ => {
              // Runs when the ad has fully closed. If the video had not already reported its end,
              // the user left early and the result is false.
              timerUpdateRoutine.Dispose();
              adClosedPromise.complete(F.unit);
              // Video never finished playing. Most likely user skipped it before it ended.
              if (!f.isCompleted) {
                p.complete(new VideoDisplayResult(false, adClosed));
              }
            });
          };
          // Preparation ends in either prepareCompleted or errorReceived, which drive the rest of
          // the flow.
          videoPlayer.Prepare();
        });
      });
    }

    /// <summary>
    /// The image is closable as soon as the entry animation ends, since its close state is fixed at
    /// Visible; the future completes after the exit animation.
    /// </summary>
    public Future<Unit> startDisplayImage(
      ReportAdEvents report, Texture2D adTexture, Url urlForClick
    ) {
      view.image.texture = adTexture;
      return startDisplay(report, urlForClick, () => {
        view.image.texture = null;
      }, RxVal.a(CloseButtonState.Visible));
    }

    #region Display helper methods

    /// <summary>
    /// Undoes whatever the previous exit animation left behind: alpha 0, scale 0, a spun rotation
    /// or an off-screen position. The background, exit button and timer stay hidden until the entry
    /// animation and close state turn them on.
    /// </summary>
    private void resetStateBeforeDisplay() {
      view.gameObject.SetActive(true);
      view.canvas.gameObject.SetActive(true);
      view.interstitialBackground.gameObject.SetActive(false);
      view.exitButton.gameObject.SetActive(false);
      view.timerParent.gameObject.SetActive(false);

      view.interstitialBackground.color = view.interstitialBackground.color.withAlpha(1);
      view.image.color = view.image.color.withAlpha(1);

      view.interstitialBackground.transform.localScale = Vector3.one;
      view.interstitialBackground.transform.localRotation = Quaternion.identity;
      view.interstitialBackground.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Returns a future that completes when we click the "download game" button
    /// and the ad has finished playing out.
    /// </summary>
    private Future<Unit> startDisplay(
      ReportAdEvents report, Url urlForClick, Action cleanup,
      IRxVal<CloseButtonState> closeState
    ) {
      return Future<Unit>.async(p => {
        report(AdEvent.Shown);

        resetStateBeforeDisplay();

        var downloadButtonEnabled = false;

        // tracker holds the close-state subscriptions for the whole display; localTracker holds
        // only the button clicks so they can be dropped as soon as closing begins.
        var tracker = new DisposableTracker();
        var closeButtonEnabled = RxRef.a(false);
        // The exit button is active only after the entry animation finished and while the state is
        // not Hidden; each activation pops it in from scale zero over 0.3 seconds.
        RxValOps.zip(
          closeButtonEnabled, closeState.map(s => s != CloseButtonState.Hidden), F.and2
        ).subscribe(tracker, active => {
          view.exitButton.gameObject.SetActive(active);
          if (active) {
            view.exitButton.transform.localScale = Vector3.zero;
            scaleUpTween(view.exitButton.transform, 0.3f)
              .managed(TweenTime.OnUpdateUnscaled, view.interstitialShowFor.seconds)
              .play();
          }
        });

        closeState.subscribe(tracker, state => { 
          view.timerParent.SetActive(state == CloseButtonState.Timer);
        });
        
        // The same pair supplies the exit animation in decline, so each display leaves with the
        // counterpart of its entry.
        var animation = getRandomAnimation();
        animation.start(view.interstitialAppearIn.seconds)
          .managed()
          .addOnStartCallback(_ => view.interstitialBackground.gameObject.SetActive(true))
          .addOnEndCallback(_ => {
            downloadButtonEnabled = true;
            closeButtonEnabled.value = true;
          })
          .play();
        
        var localTracker = new DisposableTracker();

        onExitClick.subscribe(localTracker, _ => {
          // In Timer state the exit button is visible but inert, so an unskippable video cannot be
          // closed early.
          if (closeState.value != CloseButtonState.Visible) return;
          report(AdEvent.Closed);
          decline();
        });

        view.downloadGameButton.onClick.subscribe(localTracker, _ => {
          // Clicks are ignored until the entry animation has finished and closing is allowed.
          if (!downloadButtonEnabled || closeState.value != CloseButtonState.Visible) return;
          report(AdEvent.Clicked);
          Application.OpenURL(Str.s(urlForClick));
          decline();
        });

        // Disposing localTracker first stops repeated clicks during the exit animation from
        // reporting or declining twice. Setting closeButtonEnabled to false hides the exit button
        // through the zip above. Cleanup runs before the future completes, so the video is already
        // destroyed when the callbacks in startDisplayVideo run.
        void decline() {
          localTracker.Dispose();
          closeButtonEnabled.value = false;
          downloadButtonEnabled = false;
          animation.end(view.interstitialCloseIn.seconds)
            .managed()
            .addOnEndCallback(_ => {
              tracker.Dispose();
              cleanup();
              p.complete(F.unit);
              view.gameObject.SetActive(false);
            })
            .play();
        }
      });
    }

    private static TweenTimelineElement scaleUpTween(
      Transform transform, float duration
    ) => Tweener.tweenScale(
      transform, Vector3.zero, Vector3.one, Eases.quadOut, duration
    );
    
    private static TweenTimelineElement scaleDownTween(
      Transform transform, float duration
    ) => Tweener.tweenScale(
      transform, Vector3.one, Vector3.zero, Eases.quadOut, duration
    );

    /// <summary>
    /// Rotates around Z by times full turns; a negative count spins the other way, so -2 is two
    /// turns backward.
    /// </summary>
    private static TweenTimelineElement spinTween(
      Transform transform, int times, float duration
    ) => Tweener.tweenLocalRotation(
      transform, Vector3.zero, new Vector3(0, 0, times) * 360, Eases.quadOut, duration
    );
    
    /// <summary>
    /// Starts 1.5 rect heights above centre; for an 800-unit tall rect it falls from y = 1200 to 0
    /// with a bounce.
    /// </summary>
    private static TweenTimelineElement dropFromAboveScreen(
      RectTransform transform, float duration
    ) => Tweener.tweenLocalPosition(
      transform, 
      Vector3.zero.addY(transform.rect.height * 1.5f), Vector3.zero, 
      Eases.bounceOut, duration
    );
    
    /// <summary>
    /// Mirrors the drop in, leaving 1.5 rect heights below centre with a back-in ease.
    /// </summary>
    private static TweenTimelineElement dropBelowScreen(
      RectTransform transform, float duration
    ) => Tweener.tweenLocalPosition(
      transform, 
      Vector3.zero, Vector3.zero.addY(-transform.rect.height * 1.5f), 
      Eases.backIn, duration
    );

    /// <summary>
    /// Builds an animation lasting the given number of seconds.
    /// </summary>
    private delegate TweenTimelineElement TimedSequence(float time);
    
    /// <summary>
    /// Scale-up and a two-turn backward spin run together from time 0, followed by a punch from
    /// scale 1 to 1.125. Its oscillation count is time * 7 truncated, so 0.5 seconds gives 3, and
    /// the whole sequence lasts about twice time.
    /// </summary>
    private TimedSequence scaleUpAndSpinInterstitial => time =>
      TweenTimeline.builder()
        .insert(0, scaleUpTween(view.interstitialBackground.transform, time))
        .insert(0, spinTween(view.interstitialBackground.transform, -2, time))
        .append(
          Tweener.tweenScale(
            view.interstitialBackground.transform, Vector3.one, Vector3.one * 1.125F, 
            Eases.punch((int)(time * 7), 0.7f), time
          )
        )
        .build();
    
    /// <summary>
    /// Shrinks to zero while spinning two turns forward, the reverse of the entry.
    /// </summary>
    private TimedSequence scaleDownAndSpinInterstitial => time =>
      TweenTimeline
        .parallel(
          scaleDownTween(view.interstitialBackground.transform, time),
          spinTween(view.interstitialBackground.transform, 2, time)
        )
        .build();

    /// <summary>
    /// Fades the ad image and its background together so they keep the same alpha throughout.
    /// </summary>
    private TweenTimelineElement fadeTween(float from, float to, float duration) =>
      TweenTimeline.parallel(
          Tweener.tweenColorAlpha(view.image, from, to, Eases.linear, duration), 
          Tweener.tweenColorAlpha(view.interstitialBackground, from, to, Eases.linear, duration)
        )
        .build();
    
    /// <summary>
    /// Drops the background in from above the screen with a bounce; dropOutInterstitial below sends
    /// it off the bottom.
    /// </summary>
    private TimedSequence dropInInterstitial => time =>
        dropFromAboveScreen(view.interstitialBackground.rectTransform, time);
    
    private TimedSequence dropOutInterstitial => time =>
        dropBelowScreen(view.interstitialBackground.rectTransform, time);
    
    #endregion
  }
}
