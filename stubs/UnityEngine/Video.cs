// Stand-in for UnityEngine.Video: a VideoPlayer that checks the file at its url and plays one frame per byte (it cannot decode video).
using System;
using System.IO;

namespace UnityEngine.Video;

public enum VideoAudioOutputMode { None, AudioSource, Direct, APIOnly }
public enum VideoRenderMode { CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly }
public enum VideoSource { VideoClip, Url }

public class VideoPlayer : Behaviour {
  public delegate void EventHandler(VideoPlayer source);
  public delegate void ErrorEventHandler(VideoPlayer source, string message);
  public event EventHandler loopPointReached, prepareCompleted;
  public event ErrorEventHandler errorReceived;

  bool preparing, missing;
  double position;

  public VideoAudioOutputMode audioOutputMode { get; set; }
  public ushort controlledAudioTrackCount { get; set; }
  public VideoRenderMode renderMode { get; set; }
  public VideoSource source { get; set; }
  public string url { get; set; }
  public float playbackSpeed { get; set; } = 1;
  public long frame { get; private set; }
  public ulong frameCount { get; private set; }
  public float frameRate { get; private set; }
  public bool isPrepared { get; private set; }
  public bool isPlaying { get; private set; }
  public Texture texture { get; private set; }

  /// <summary>
  /// Both do nothing in this stub, where Unity routes the video's audio tracks.
  /// </summary>
  public void EnableAudioTrack(ushort trackIndex, bool enabled) { }
  public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { }

  /// <summary>
  /// This only checks that the file exists, and prepareCompleted or errorReceived then fires on the
  /// next Update.
  /// </summary>
  public void Prepare() {
    var path = Uri.TryCreate(url, UriKind.Absolute, out var uri) && uri.IsFile ? uri.LocalPath : url;
    if (File.Exists(path)) (frameCount, frameRate, preparing) = ((ulong)new FileInfo(path).Length, 30, true);
    else missing = true;
  }

  public void Play() {
    if (!isPrepared) Prepare();
    isPlaying = true;
  }

  public void Stop() => (isPlaying, frame, position) = (false, 0, 0);

  void Update() {
    if (missing) {
      missing = false;
      errorReceived?.Invoke(this, $"Cannot read video {url}");
    } else if (preparing) {
      (preparing, isPrepared, texture) = (false, true, new Texture());
      prepareCompleted?.Invoke(this);
    } else if (isPlaying && isPrepared) {
      position += frameRate * Time.deltaTime * playbackSpeed;
      frame = (long)Math.Min(position, frameCount);
      if ((ulong)frame >= frameCount) {
        isPlaying = false;
        loopPointReached?.Invoke(this);
      }
    }
  }
}
