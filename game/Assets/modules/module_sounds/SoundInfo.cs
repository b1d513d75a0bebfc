/*
 * Wraps one AudioSource: play sets the volume and then starts the sound, and pause either pauses
 * or resumes it.
 */
using UnityEngine;

namespace Assets.modules.module_sounds {
public class SoundInfo : MonoBehaviour {
  [SerializeField] AudioSource _source;

  public void play(float volume) {
    _source.volume = volume;
    _source.Play();
  }

  public void pause(bool paused) {
    if (paused) _source.Pause();
    else _source.UnPause();
  }
}
}
