/*
 * Scene component for one grid block. It carries its serialized BlockType, an optional effect
 * prefab, inspector event lists and a settable damage value. invokeOnPlaced registers the block
 * with a grid before it fires the placed events, so the grid already holds the block when those
 * events run. tryToInvokeInventoryIsFullEffect spawns one effect clone as a child and destroys it
 * after the configured delay.
 */
using System;
using System.Collections.Generic;
using AdvancedInspector;
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.unity_serialization;
using UnityEngine;

namespace Code.Blocks {
  public class Block : MonoBehaviour {
    [Serializable] public class EffectOption : UnityOption<GameObject> {}

    [SerializeField] BlockType _blockType;
    public BlockType blockType => _blockType;

    [SerializeField] EffectOption _inventoryIsFullEffect;
    public EffectOption inventoryIsFullEffect => _inventoryIsFullEffect;

    [SerializeField, CreateDerived] CodeEvent[] _onBlockMinedEvent = CodeEvent.empty;
    public CodeEvent[] onBlockMinedEvent => _onBlockMinedEvent;

    [SerializeField, CreateDerived] CodeEvent[] onPlacedEvent = CodeEvent.empty;

    [SerializeField] float inventoryIsFullEffectDuration = 1;

    GameObject shownEffect;

    public float damage { get; set; }

    public virtual bool isMovingBlock => false;

    public IEnumerable<SpriteRenderer> spriteRenderers => GetComponentsInChildren<SpriteRenderer>();

    public void invokeOnPlaced(BlockGridManager grid) {
      grid.add(this);
      onPlacedEvent.invoke();
    }

    public void tryToInvokeInventoryIsFullEffect(GameObject effect) {
      // Unity's bool check on shownEffect becomes false once the clone is destroyed, so a new
      // effect can only appear after the old one's delay has passed.
      if (shownEffect) return;
      var shown = shownEffect = effect.clone(transform.position, parent: transform);
      ASync.WithDelay(inventoryIsFullEffectDuration, () => Destroy(shown), this);
    }
  }
}
