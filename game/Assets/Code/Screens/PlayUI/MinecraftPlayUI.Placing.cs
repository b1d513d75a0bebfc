/*
 * Places the selected inventory block at a grid point, or crafts when a block already sits there.
 * An empty cell takes the selected block's prefab as it is. An occupied cell looks up a craftable
 * result from the two block types and gives up silently when none exists. Placing destroys the old
 * block, takes the block's cost from inventory and clears canPlaceBlocks.
 */
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using Code.Blocks;

namespace Assets.Code.Screens.PlayUI {
  public sealed partial class MinecraftPlayUI {
    public sealed partial class Init {
      void tryPlaceSelectedBlock(Point2D point) {
        foreach (var selected in blockInventory.selected) {
          var type = selected.blockType;
          var existingOpt = blockGridManager.getBlock(point);
          var prefabOpt = existingOpt.fold(
            selected.some(),
            existing => getCraftableBlock(type, existing.blockType).flatMap(blockInventory.blockPrefab)
          );
          if (prefabOpt.isNone) return;

          if (!canPlaceBlock(type)) {
            // The Invalid indicator fires only while canPlaceBlocks was still set, so repeated
            // failures don't repeat it.
            if (canPlaceBlocks) miningIndicator.invokeCompletion(BlockActionIndicator.CompletionState.Invalid);
            canPlaceBlocks = false;
            return;
          }

          canPlaceBlocks = false;
          foreach (var existing in existingOpt) {
            Log.d.info($"Crafted {prefabOpt.get.blockType.name} from {type.name} and {existing.blockType.name}");
            UnityEngine.Object.Destroy(existing.gameObject);
          }
          blockInventory.takeBlocks(type, type.costToPlace);
          instantiateBlock(prefabOpt.get, blockGridManager.gridToWorldPos(point));
        }
      }
    }
  }
}
