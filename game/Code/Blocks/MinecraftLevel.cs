/*
 * Level subtype that exposes the day-cycle bindings and the optional mining tutorial set in the
 * inspector.
 */
using AdvancedInspector;
using Assets.Code;
using JetBrains.Annotations;
using UnityEngine;

namespace Code.Blocks {
  public class MinecraftLevel : Level {
    [SerializeField] [NotNull] private DayCycleBindings _dayCycleBindings;
    public DayCycleBindings dayCycleBindings => _dayCycleBindings;

    [SerializeField] UnityOptionMiningTutorial _miningTutorial;
    public UnityOptionMiningTutorial miningTutorial => _miningTutorial;
  }
}
