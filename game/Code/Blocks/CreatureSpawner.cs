/*
 * Spawns creatures on a timer while the day cycle is in one chosen state. start repeats a check
 * every spawnTimer seconds; when the state matches and fewer than maxSpawnedCreatures are alive,
 * it asks the grid manager for a position and places a random creature there. Each creature
 * registers back to this spawner, which is how count and spawnedCreatures shrink when it is
 * disabled.
 */
using System.Collections.Immutable;
using AdvancedInspector;
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.validations;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Code.Blocks {
  public class CreatureSpawner : MonoBehaviour {
    [SerializeField, FormerlySerializedAs("state")] DayCycle.DayCycleState _runOn;
    public DayCycle.DayCycleState runOn { get { return _runOn; } }

    [SerializeField] DayCycle.DayCycleStateOption _killUponState;
    public DayCycle.DayCycleStateOption killUponState { get { return _killUponState; } }

    [SerializeField, NotNull, NonEmpty] Creature[] creatures;

    [SerializeField] uint maxSpawnedCreatures;
    [SerializeField] float spawnTimer;
    [SerializeField] float distanceFromPlayer;
    [SerializeField] float distanceToSpawn;

    /// <summary>
    /// Seeded from the current time.
    /// </summary>
    Rng rng = Rng.now;
    /// <summary>
    /// Raised per spawn here and lowered by Creature.OnDisable through decrementCount.
    /// </summary>
    [Inspect, ReadOnly] int count;
    public ImmutableHashSet<Creature> spawnedCreatures { get; private set; }
      = ImmutableHashSet<Creature>.Empty;

    public void decrementCount() { count--; }

    public void removeCreature(Creature creature) {
      spawnedCreatures = spawnedCreatures.Remove(creature);
    }

    /// <summary>
    /// Fires every creature's die events and empties the set; count is not changed here.
    /// </summary>
    public void killCreatures() {
      foreach (var spawned in spawnedCreatures) {
        spawned.dieEvt.invoke();
      }
      spawnedCreatures = ImmutableHashSet<Creature>.Empty;
    }

    public void start(System.Fn<DayCycle.DayCycleState> getCurrentState,
      BlockGridManager manager
    ) {
      // The callback returns whether the current state still equals runOn. With a cap of 3 and
      // count at 3, a tick in the right state places nothing.
      ASync.EveryXSeconds(spawnTimer, this, () => {
        var currentState = getCurrentState();
        if (_runOn == currentState && count < maxSpawnedCreatures) spawnCreature(manager);
        return _runOn == currentState;
      });
    }

    void spawnCreature(BlockGridManager manager) {
      var toSpawnPos = manager.getMonsterSpawnPosition(distanceFromPlayer, distanceToSpawn);
      // Runs only when the manager found a position.
      foreach (var pos in toSpawnPos) {
        // Picks uniformly from creatures; unwrapping with get relies on the array being non-empty.
        var monsterType = creatures.random(ref rng).get;
        var creature = Instantiate(monsterType, pos, Quaternion.identity);
        creature.setCreatureSpawnerRef(this);
        creature.transform.SetParent(transform);
        spawnedCreatures = spawnedCreatures.Add(creature);
        count++;
      }
    }
  }
}
