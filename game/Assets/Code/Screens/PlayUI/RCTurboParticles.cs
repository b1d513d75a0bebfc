/*
 * Wraps a group of particle systems so the turbo effect can be started once and then switched on
 * or off through their emission modules.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;

namespace Assets.Code.Screens.PlayUI {
public class RCTurboParticles : MonoBehaviour, IMB_Awake {
  [SerializeField]
  ParticleSystem[] particles;

  ParticleSystem.EmissionModule[] emissions;

  public void Awake() {
    // Emission modules are cached here, and emission starts disabled.
    emissions = particles.map(p => p.emission);
    setEmission(enabled: false);
  }

  public void play() {
    foreach (var particle in particles) particle.Play();
  }

  public void setEmission(bool enabled) {
    for (var i = 0; i < emissions.Length; i++) {
      emissions[i].enabled = enabled;
    }
  }
}
}
