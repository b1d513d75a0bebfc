/*
 * Tests an interstitial ad scene from InterstitialScene.build, which takes the ad kind and its
 * options as strings, by stepping Host and issuing tap commands. Each test checks the ordered list
 * of AdEvents the scene records, which named objects are active, whether the ad's futures have
 * completed and which URL was opened. The constructor resets Host, so every test starts at frame
 * zero with no objects.
 */
using System.Linq;
using com.beltelor.LORVARELGame.AdNetworks;
using UnityEngine;
using UnityEngine.Video;
using Xunit;

[Collection("engine")]
public class AdNetTests {
  public AdNetTests() => Host.reset();

  static bool visible(Scene s, string name) => s[name].activeInHierarchy;

  [Fact]
  public void imageAdAppearsThenCloseButtonAppearsAndClosesIt() {
    var s = InterstitialScene.build();
    // Shown is already recorded when build returns, before any frame has run.
    Assert.Equal([AdEvent.Shown], s.reported);
    Host.run(1.1f);
    Assert.True(visible(s, "Background"));
    Assert.True(visible(s, "Close"));
    // Close is active by 1.1 s but has zero width; 1.4 s later its x scale has grown to 1.
    Assert.Equal(0, s["Close"].transform.localScale.x);
    Host.run(1.4f);
    Assert.Equal(1, s["Close"].transform.localScale.x, 3);
    s.exec("tap Close");
    Host.run(1.1f);
    Assert.Equal([AdEvent.Shown, AdEvent.Closed], s.reported);
    Assert.False(visible(s, "Interstitial"));
    Assert.True(s.imageAd.isCompleted);
    // Closing opens no URL; reset sets lastOpenedUrl to null, so any value here would have come
    // from this test.
    Assert.Null(Application.lastOpenedUrl);
  }

  [Fact]
  public void downloadButtonReportsClickedOpensTheUrlAndCloses() {
    var s = InterstitialScene.build();
    Host.run(1.1f);
    s.exec("tap Ad");
    Host.run(1.1f);
    Assert.Equal([AdEvent.Shown, AdEvent.Clicked], s.reported);
    Assert.Equal("https://example.com/get-the-game", Application.lastOpenedUrl);
    Assert.False(visible(s, "Interstitial"));
    Assert.True(s.imageAd.isCompleted);
  }

  [Fact]
  public void clicksBeforeTheAdHasAppearedDoNothing() {
    var s = InterstitialScene.build();
    // Both taps land before the 1.1 s point at which the ad is shown, so neither has any effect.
    s.exec("tap Ad");
    s.exec("tap Close");
    Host.run(1.1f);
    Assert.Equal([AdEvent.Shown], s.reported);
    Assert.True(visible(s, "Ad"));
    Assert.False(s.imageAd.isCompleted);
  }

  [Fact]
  public void videoAdCountsDownThenShowsTheAfterVideoImage() {
    var s = InterstitialScene.build("video");
    Host.run(0.5f);
    Assert.Equal([AdEvent.Shown], s.reported);
    Assert.Same(s.view.image.texture, Host.roots.Single(g => g.name == "Video Player").GetComponent<VideoPlayer>().texture);
    Host.run(1);
    // The countdown reads 2 at 1.5 s and 1 at 2.5 s. By 3.5 s the video counts as watched and the
    // image shows the after-video texture.
    Assert.Equal("2", s.view.timerText.text);
    var fill = s.view.timerCircle.fillAmount;
    Assert.InRange(fill, 0.3f, 0.7f);
    Host.run(1);
    Assert.Equal("1", s.view.timerText.text);
    Assert.True(s.view.timerCircle.fillAmount < fill);
    Assert.False(s.videoAd.isCompleted);
    Host.run(1);
    Assert.True(s.videoAd.value.get.videoWatched);
    Assert.Same(s.afterVideo, s.view.image.texture);
  }

  [Fact]
  public void closeIsLockedWhileTheTimerRunsAndClosesAfterTheVideo() {
    var s = InterstitialScene.build("video");
    Host.run(1.5f);
    Assert.True(visible(s, "Timer"));
    s.exec("tap Close");
    Assert.Equal([AdEvent.Shown], s.reported);
    Host.run(2);
    Assert.False(visible(s, "Timer"));
    // The future is taken before the tap, so the check below sees this same object complete.
    var closed = s.videoAd.value.get.adClosed;
    s.exec("tap Close");
    Host.run(1.1f);
    Assert.Equal([AdEvent.Shown, AdEvent.Closed], s.reported);
    Assert.True(closed.isCompleted);
    Assert.False(visible(s, "Interstitial"));
  }

  [Fact]
  public void skippableVideoClosedEarlyIsNotWatched() {
    var s = InterstitialScene.build("video", "skippable");
    Host.run(1.1f);
    Assert.False(visible(s, "Timer"));
    s.exec("tap Close");
    Host.run(1.1f);
    Assert.False(s.videoAd.value.get.videoWatched);
    Assert.True(s.videoAd.value.get.adClosed.isCompleted);
  }

  [Fact]
  public void missingVideoFileIsNotWatchedAndClosesTheAd() {
    // A file that does not exist closes the ad within 0.5 s without reporting Shown, and the Video
    // Player root is removed.
    var s = InterstitialScene.build("video", "/nonexistent/ad.mp4");
    Host.run(0.5f);
    Assert.False(s.videoAd.value.get.videoWatched);
    Assert.True(s.videoAd.value.get.adClosed.isCompleted);
    Assert.Empty(s.reported);
    Assert.DoesNotContain(Host.roots, g => g.name == "Video Player");
    Assert.False(visible(s, "Interstitial"));
  }
}
