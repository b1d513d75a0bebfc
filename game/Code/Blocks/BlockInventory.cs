/*
 * A block inventory backed by UI slots, each pairing a block prefab with a count label, a
 * selection marker and a button. Init keeps per-type counts, tracks the selected block and redraws
 * every slot after each change. Clicking a slot selects its block, redraws, and then pushes that
 * block on inventoryTouch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Code.Blocks {
  public class BlockInventory : MonoBehaviour {
    [Serializable]
    public class Slot {
      [SerializeField] Block _block;
      public Block block => _block;

      [SerializeField] Text _count;
      [SerializeField] GameObject _selected;

      [SerializeField] UIClickForwarder _button;
      public UIClickForwarder button => _button;

      public void show(uint count, bool selected) {
        _count.text = count.ToString();
        _selected.SetActive(selected);
      }
    }

    [SerializeField] Slot[] _slots;

    public class Init {
      readonly BlockInventory backing;
      readonly Dictionary<BlockType, uint> amounts = new Dictionary<BlockType, uint>();
      readonly Subject<Block> _inventoryTouch = new Subject<Block>();
      public IObservable<Block> inventoryTouch => _inventoryTouch;
      public Option<Block> selected { get; private set; }

      public Init(BlockInventory backing) {
        this.backing = backing;
        foreach (var slot in backing._slots) {
          slot.button.onClick.subscribe(backing.gameObject, _ => {
            selected = slot.block.some();
            refresh();
            _inventoryTouch.push(slot.block);
          });
        }
        refresh();
      }

      uint amount(BlockType type) => amounts.TryGetValue(type, out var count) ? count : 0;

      public bool hasAmountOfBlocks(BlockType type, uint count) => amount(type) >= count;

      public void addBlocks(BlockType type, uint count) {
        amounts[type] = amount(type) + count;
        refresh();
      }

      public void takeBlocks(BlockType type, uint count) {
        // This is uint subtraction: taking 3 when 2 are held wraps to 4294967295 under C#'s
        // default unchecked arithmetic, so check hasAmountOfBlocks before calling.
        amounts[type] = amount(type) - count;
        refresh();
      }

      public Option<Block> blockPrefab(BlockType type) =>
        F.opt(backing._slots.FirstOrDefault(s => s.block.blockType == type)).map(s => s.block);

      void refresh() {
        foreach (var slot in backing._slots)
          slot.show(amount(slot.block.blockType), selected.exists(b => b == slot.block));
      }
    }
  }
}
