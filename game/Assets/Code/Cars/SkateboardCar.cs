/*
 * Wheeled car for the skateboard mode. It publishes its horizontal velocity on every physics step
 * and pushes an obstacle hit whenever a hard hit lands while it is not invulnerable. The
 * knocked-down and invulnerable flags are set from outside, and knocked-down skips the driving
 * forces.
 */
using Assets.modules.module_sounds;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Cars {
public class SkateboardCar : BaseCarWithWheels {
  [SerializeField] SoundInfo _pushSound, _fallSound;
  readonly IRxRef<float> _carVelocity = RxRef.a(0f);
  readonly Subject<Unit> _obstacleHit = new Subject<Unit>();
  bool invulnerable, knockedDown;

  public IRxVal<bool> isRailing { get; } = RxVal.a(false);
  public IRxVal<float> carVelocity => _carVelocity;
  public IObservable<Unit> obstacleHit => _obstacleHit;

  public void setInvulnerabilityState(bool invulnerable) => this.invulnerable = invulnerable;
  public void setKnockedDownState(bool knockedDown) => this.knockedDown = knockedDown;

  public override void FixedUpdate() {
    if (!knockedDown) base.FixedUpdate();
    // Velocity is still published while the car is knocked down.
    _carVelocity.value = body.velocity.x;
  }

  protected override void onHardHit() {
    if (invulnerable) return;
    base.onHardHit();
    // Pushed after hp has already been reduced.
    _obstacleHit.push(F.unit);
  }

  public void soundControl(SkateboardAnimState previous, SkateboardAnimState current) {
    // The push sound plays only on entering Pushing, not while the car stays in it.
    if (current == SkateboardAnimState.KnockedDown) _fallSound.play(1);
    else if (current == SkateboardAnimState.Pushing && previous != SkateboardAnimState.Pushing) _pushSound.play(1);
  }

  public void pauseSounds(bool paused) {
    _pushSound.pause(paused);
    _fallSound.pause(paused);
  }
}
}
