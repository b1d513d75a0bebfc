/*
 * Derives a skateboard animation state from reactive car values and sends each state's name to the
 * Spine skeleton. Init combines held-go, railing and velocity into a moving state. An obstacle hit
 * overrides that state with a timed KnockedDown then StandingUp sequence before returning to the
 * current moving state. All subscriptions are tied to the component's game object.
 */
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using Spine.Unity;
using UnityEngine;

namespace Assets.Code.Cars {
public enum SkateboardAnimState { Idle, Riding, Pushing, Railing, KnockedDown, StandingUp }

public class SkateboardAnimations : MonoBehaviour {
  [SerializeField] SkeletonAnimation _skeleton;
  [SerializeField] float _knockedDownDuration = 1.5f, _standUpDuration = 0.5f, _ridingSpeed = 0.1f;

  public class Init {
    readonly IRxRef<SkateboardAnimState> _animState = RxRef.a(SkateboardAnimState.Idle);
    public IRxVal<SkateboardAnimState> animState => _animState;

    public Init(
      SkateboardAnimations backing, IRxVal<bool> goHeld, IRxVal<bool> isRailing,
      IObservable<Unit> obstacleHit, IRxVal<float> carVelocity, IRxVal<bool> isInvulnerable
    ) {
      var owner = backing.gameObject;
      // Railing wins over pushing, and pushing wins over speed; with go released, a velocity of
      // -0.3 against the default 0.1 gives Riding.
      var moving = goHeld.zip(isRailing, carVelocity, (go, railing, velocity) =>
        railing ? SkateboardAnimState.Railing
        : go ? SkateboardAnimState.Pushing
        : Math.Abs(velocity) > backing._ridingSpeed ? SkateboardAnimState.Riding
        : SkateboardAnimState.Idle
      );
      bool down() => _animState.value == SkateboardAnimState.KnockedDown || _animState.value == SkateboardAnimState.StandingUp;
      moving.subscribe(owner, state => { if (!down()) _animState.value = state; });
      // Hits while invulnerable or already down are ignored, so a knock-down sequence never
      // restarts partway through.
      obstacleHit.subscribe(owner, _ => {
        if (isInvulnerable.value || down()) return;
        _animState.value = SkateboardAnimState.KnockedDown;
        ASync.WithDelay(backing._knockedDownDuration, () => {
          _animState.value = SkateboardAnimState.StandingUp;
          // Reads moving.value afresh because moving updates were dropped while the car was down.
          ASync.WithDelay(backing._standUpDuration, () => _animState.value = moving.value, backing);
        }, backing);
      });
      // The enum member's name becomes the animation name, so renaming a member changes which
      // animation plays.
      _animState.subscribe(owner, state => backing._skeleton.AnimationName = state.ToString());
    }
  }
}
}
