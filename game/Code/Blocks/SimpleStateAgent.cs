/*
 * Drives a creature that randomly alternates between idling and walking left or right, with hit
 * and death reactions. stateController acts on the current state and schedules a timed transition,
 * which picks a new random state, sets its animation and calls stateController again. stop cancels
 * the timer and the walk, and die and hit call it before setting their state.
 */
using System;
using System.Collections;
using AdvancedInspector;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using JetBrains.Annotations;
using Spine.Unity;
using UnityEngine;
using static com.beltelor.LORVARELLib.Extensions.VectorExts;

namespace Code.Blocks {
  public class SimpleStateAgent : MonoBehaviour, IMB_Start, IMB_OnDisable {
    [SerializeField] [NotNull] Rigidbody2D body;
    [SerializeField] [NotNull] SkeletonAnimation spineAnimation;
    [SerializeField] FRange stateTime = new FRange(1, 5f);
    [SerializeField] float moveSpeed = 10f;
    [SerializeField] float hitDuration = 0.5f;
    [Inspect, ReadOnly] State _state = State.Idle;
    [SerializeField] StateAnimation[] stateAnimations;

    Option<Coroutine> maybeWalking = Option<Coroutine>.None;
    IDisposable _transition = F.emptyDisposable;

    /// <summary>
    /// All agents share this generator; each call passes it by ref so the advanced generator is
    /// stored back.
    /// </summary>
    static Rng rng = Rng.now;

    public void Start() => stateController();

    public void OnDisable() => stop();

    enum State : byte { Idle, Walking, Die, Hit }

    [UsedImplicitly]
    public void stop() {
      _transition.Dispose();
      foreach (var walking in maybeWalking) StopCoroutine(walking);
    }

    [UsedImplicitly]
    public void resume() => stateController();

    [UsedImplicitly]
    public void die() {
      stop();
      _state = State.Die;
      stateController();
    }

    [UsedImplicitly]
    public void hit() {
      stop();
      _state = State.Hit;
      stateController();
    }

    [Serializable] struct StateAnimation {
      public State state;
      public string name;
      public float timeScale;
    }

    void stateController() {
      // The duration is drawn from stateTime, 1 to 5 by default, and Die and Hit ignore it.
      var duration = rng.nextFloatInRange(stateTime, ref rng);
      switch (_state) {
        case State.Idle:
          animationTransition(duration);
          break;
        case State.Walking:
          walk(getRandomDirection());
          animationTransition(duration);
          break;
        case State.Die:
          // No transition is scheduled, so Die persists; resume only reapplies its animation.
          handleAnimation();
          break;
        case State.Hit:
          handleAnimation();
          // After hitDuration the agent returns to a random Idle or Walking state.
          animationTransition(hitDuration);
          break;
        default:
          Log.d.error("No such state exists");
          break;
      }
    }

    void animationTransition(float duration) {
      // Cancelling the old timer keeps at most one transition pending.
      _transition.Dispose();
      _transition = ASync.WithDelay(duration, delegate {
        _state = getRandomState();
        handleAnimation();
        stateController();
      }, this);
    }

    void handleAnimation() {
      foreach (var state in stateAnimations) {
        // Every matching entry is applied, so the last one wins; with none, the current animation
        // stays.
        if (state.state != _state) continue;
        
        spineAnimation.AnimationName = state.name;
        spineAnimation.timeScale = state.timeScale;
      }
    }

    static State getRandomState() => rng.nextBool(ref rng) ? State.Idle : State.Walking;

    static Vector2 getRandomDirection() => rng.nextBool(ref rng) ? Vector2.left : Vector2.right;

    void walk(Vector2 direction) {
      foreach (var walking in maybeWalking) StopCoroutine(walking);
      // Any earlier walk is stopped first so two coroutines do not both set the velocity.
      maybeWalking = StartCoroutine(walking(direction)).some();
      // A 180 degree turn about Y mirrors the skeleton to face right, and left uses no rotation.
      if (direction == Vector2.left)
        spineAnimation.transform.rotation = Quaternion.Euler(0, 0, 0);
      else if (direction == Vector2.right) 
        spineAnimation.transform.rotation = Quaternion.Euler(0, 180, 0);
    }

    IEnumerator walking(Vector2 direction) {
      // This reapplies the horizontal speed each frame and keeps the vertical velocity until the
      // state leaves Walking, then sets x velocity to zero.
      while (_state == State.Walking) {
        body.velocity = body.velocity.withX(moveSpeed * direction.x);
        yield return null;
      }
      body.velocity = body.velocity.withX(0);
    }
  }
}
