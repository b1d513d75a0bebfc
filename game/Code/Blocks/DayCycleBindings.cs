/*
 * Serializable settings for the day cycle: how long day, night and the transitions between them
 * last, and which creature spawners belong to it, exposed read-only.
 */
using System;
using com.beltelor.LORVARELLib.Tween.fun_tween.serialization.manager;
using com.beltelor.LORVARELLib.validations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Code.Blocks {
  [Serializable]
  public class DayCycleBindings {
    /// <summary>
    /// FormerlySerializedAs keeps values saved under the old unprefixed field names.
    /// </summary>
    [SerializeField, FormerlySerializedAs("dayDuration")] float _dayDuration;
    [SerializeField, FormerlySerializedAs("nightDuration")] float _nightDuration;
    [SerializeField, FormerlySerializedAs("transitionDuration")] float _transitionDuration;
    [SerializeField, FormerlySerializedAs("creatureSpawners")] CreatureSpawner[] _creatureSpawners;
    
    public float dayDuration { get { return _dayDuration; } }
    public float nightDuration { get { return _nightDuration; } }
    public float transitionDuration { get { return _transitionDuration; } }
    public CreatureSpawner[] creatureSpawners { get { return _creatureSpawners; } }
  }
}
