/*
 * Describes a spawned creature: its kind, the transform of its body and the events run when it
 * dies. A spawner hands itself in through setCreatureSpawnerRef, and on disable the creature tells
 * that spawner to lower its live count and drop it from its set.
 */
using AdvancedInspector;
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Functional;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Code.Blocks {
  public class Creature : MonoBehaviour, IMB_OnDisable {
    public enum CreatureType : byte {
      Chicken, Cow, Creeper, DogCat, Pig, Sheep, Skeleton
    }

    [SerializeField] CreatureType _type;
    public CreatureType type { get { return _type; } }
    
    [SerializeField, NotNull, FormerlySerializedAs("bodyTransform")] Transform _bodyTransform;
    public Transform bodyTransform { get { return _bodyTransform; } }

    [SerializeField, CreateDerived, FormerlySerializedAs("dieEvt")]
    CodeEvent[] _dieEvt;
    public CodeEvent[] dieEvt { get { return _dieEvt; } }

    /// <summary>
    /// Stays empty until setCreatureSpawnerRef is called, so a creature placed without a spawner
    /// reports nothing on disable.
    /// </summary>
    Option<CreatureSpawner> creatureSpawnerRef;

    public void setCreatureSpawnerRef(CreatureSpawner reference) {
      creatureSpawnerRef = F.some(reference);
    }

    public void OnDisable() {
      // Iterating the option runs the body once when a spawner is set and not at all otherwise.
      foreach (var c in creatureSpawnerRef) {
        c.decrementCount();
        c.removeCreature(this);
      }
    }
  }
}
