/*
 * Builds the interstitial view's object tree and starts the scene with the view inactive. It then
 * hands the view to an ad controller and starts either an image ad or a video ad. Every ad event
 * the controller reports is stored in reported and printed, and the outcome is printed when the
 * returned future completes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.LORVARELGameAds.lorvarel_adnet.controllers;
using com.beltelor.LORVARELGame.lorvarel_adnet.views;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using UnityEngine.UI;

// The in-house interstitial: its view as the prefab holds it, then the game's ad code showing an ad.
// Arguments: none for an image ad, or `video [FILE] [skippable]` for a video ad.
public class InterstitialScene : Scene {
  public LORVARELAdNetInterstitialAdView view;
  public readonly List<AdEvent> reported = new();
  /// <summary>
  /// Two 1×1 textures whose names let the output show which one the view is displaying.
  /// </summary>
  public readonly Texture2D ad = new(1, 1) { name = "ad" }, afterVideo = new(1, 1) { name = "after-video" };
  public Future<Unit> imageAd;
  public Future<LORVARELAdNetInterstitialController.VideoDisplayResult> videoAd;

  public static InterstitialScene build(params string[] args) {
    var s = new InterstitialScene();
    var viewGO = s.go("Interstitial");
    var background = s.go("Background", viewGO);
    ((RectTransform) background.transform).sizeDelta = new Vector2(800, 600);
    var close = s.go("Close", background);
    var timer = s.go("Timer", close);
    s.view = s.add<LORVARELAdNetInterstitialAdView>(viewGO,
      ("_canvas", s.add<Canvas>(viewGO)),
      ("_interstitialBackground", s.add<Image>(background)),
      ("_image", s.add<RawImage>(s.go("Ad", background))),
      ("_downloadGameButton", s.add<UIClickForwarder>(s["Ad"])),
      ("_exitButton", s.add<UIClickForwarder>(close)),
      ("_timerParent", timer),
      ("_timerCircle", s.add<Image>(s.go("TimerCircle", timer))),
      ("_timerText", s.add<Text>(s.go("TimerText", timer))),
      ("_interstitialAppearIn", new Duration(0.5f)),
      ("_interstitialShowFor", new Duration(1)),
      ("_interstitialCloseIn", new Duration(0.5f))
    );
    viewGO.SetActive(false);
    s.start();

    var controller = new LORVARELAdNetInterstitialController(s.view);
    ReportAdEvents report = e => {
      s.reported.Add(e);
      Console.WriteLine($"ad event: {e}");
    };
    var url = new Url("https://example.com/get-the-game");
    if (args.FirstOrDefault() == "video") {
      // The video file is the first argument after "video" that is not "skippable", so "video
      // skippable" with no file falls back to sampleVideo.
      var file = args.Skip(1).FirstOrDefault(a => a != "skippable") ?? sampleVideo();
      s.videoAd = controller.startDisplayVideo(
        report, new Uri(Path.GetFullPath(file)), s.afterVideo, url, args.Contains("skippable")
      );
      // Prints the name of the texture the view's image holds at completion, or an empty name if
      // it holds none.
      s.videoAd.onComplete(r => Console.WriteLine($"video ad: watched {r.videoWatched}, showing {s.view.image.texture?.name}"));
    } else {
      s.imageAd = controller.startDisplayImage(report, s.ad, url);
      s.imageAd.onComplete(_ => Console.WriteLine($"image ad closed, opened url {Application.lastOpenedUrl ?? "none"}"));
    }
    return s;
  }

  /// <summary>
  /// Writes a 90-byte file into the temp folder, replacing any earlier one, and returns its path.
  /// </summary>
  static string sampleVideo() {
    var path = Path.Combine(Path.GetTempPath(), "interstitial-sample.mp4");
    File.WriteAllBytes(path, new byte[90]);
    return path;
  }
}
