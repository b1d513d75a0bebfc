/*
 * Runs a loop timed per frame: Day, then a transition, then Night, then another transition, and
 * back to Day. Starting a transition plays each active transition's tween, and finishing one
 * enters the next state. Entering a state logs it, kills creatures of spawners that list that
 * state, and starts the spawners set to run on it. The constructor enters Day before the timer
 * starts.
 */
using System;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.unity_serialization;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

namespace Code.Blocks {
  public class DayCycle : IDisposable {
    public enum DayCycleState : byte { Day, Night }

    [Serializable] public class DayCycleStateOption : UnityOption<DayCycleState> {}

    readonly float dayDuration, nightDuration, transitionDuration;
    readonly CreatureSpawner[] spawners;
    readonly BlockGridManager grid;
    readonly ActiveInstanceTracker<DayCycleTransitions> transitions;
    readonly IDisposable timer;
    DayCycleState current;
    bool inTransition;
    float elapsed;

    public DayCycle(
      float dayDuration, float nightDuration, float transitionDuration,
      CreatureSpawner[] spawners, BlockGridManager grid,
      ActiveInstanceTracker<DayCycleTransitions> transitions
    ) {
      this.dayDuration = dayDuration;
      this.nightDuration = nightDuration;
      this.transitionDuration = transitionDuration;
      this.spawners = spawners;
      this.grid = grid;
      this.transitions = transitions;
      enter(DayCycleState.Day);
      timer = ASync.EveryFrame(() => {
        tick(Time.deltaTime);
        return true;
      });
    }

    float currentDuration =>
      inTransition ? transitionDuration : current == DayCycleState.Day ? dayDuration : nightDuration;

    void tick(float deltaTime) {
      elapsed += deltaTime;
      // A while loop rather than an if, so one long frame can pass several phases. With day 10,
      // transition 2 and elapsed 9.5, a 3.5-second frame gives 13. That ends the day with 3 left,
      // then ends the transition with 1 left and enters Night.
      while (elapsed >= currentDuration) {
        elapsed -= currentDuration;
        if (inTransition) {
          inTransition = false;
          enter(current == DayCycleState.Day ? DayCycleState.Night : DayCycleState.Day);
        }
        else {
          inTransition = true;
          foreach (var transition in transitions.active)
            transition.funTweenManager.manager.play(current == DayCycleState.Day);
        }
      }
    }

    void enter(DayCycleState state) {
      Log.d.info($"Day cycle: {state}");
      current = state;
      foreach (var spawner in spawners) {
        foreach (var killState in spawner.killUponState.value)
          if (killState == state) spawner.killCreatures();
        // Spawners get a getter for current rather than its value, so they see later state
        // changes.
        if (spawner.runOn == state) spawner.start(() => current, grid);
      }
    }

    public void Dispose() => timer.Dispose();
  }
}
