/*
 * An ordered list of scene blocks, each with destroy events, that controls mining. canMineBlock
 * finds the first entry whose block still exists and allows only that block; once all listed
 * blocks are gone, it allows any block.
 */
using System;
using System.Linq;
using AdvancedInspector;
using Assets.modules.code_events.Events;
using UnityEngine;

namespace Code.Blocks {
  [Serializable]
  public class TutorialBlocks {
    [Serializable]
    public class BlockWithEvents {
      [SerializeField] Block _blockInScene;
      public Block blockInScene => _blockInScene;

      [SerializeField, CreateDerived] CodeEvent[] _onBlockDestroyed = CodeEvent.empty;
      public CodeEvent[] onBlockDestroyed => _onBlockDestroyed;
    }

    [SerializeField] BlockWithEvents[] _blocksWithEvents;
    public BlockWithEvents[] blocksWithEvents => _blocksWithEvents;

    public bool canMineBlock(Block block) {
      var next = _blocksWithEvents.FirstOrDefault(a => a.blockInScene);
      return next == null || next.blockInScene == block;
    }
  }
}
