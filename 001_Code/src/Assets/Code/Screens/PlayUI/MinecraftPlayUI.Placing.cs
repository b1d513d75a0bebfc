using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Logger;
using Code.Blocks;

namespace Assets.Code.Screens.PlayUI {
  public sealed partial class MinecraftPlayUI {
    public sealed partial class Init {
      void tryPlaceSelectedBlock(Point2D point) {
        if (!canPlaceBlocks) return;
        foreach (var selected in blockInventory.selected) {
          var type = selected.blockType;
          canPlaceBlocks = false;
          if (!canPlaceBlock(type)) {
            miningIndicator.invokeCompletion(BlockActionIndicator.CompletionState.Invalid);
            return;
          }

          var position = blockGridManager.gridToWorldPos(point);
          var prefab = selected;
          foreach (var existing in blockGridManager.getBlock(point)) {
            var resultOpt = getCraftableBlock(type, existing.blockType).flatMap(blockInventory.blockPrefab);
            if (resultOpt.isNone) {
              canPlaceBlocks = true;
              return;
            }
            prefab = resultOpt.get;
            UnityEngine.Object.Destroy(existing.gameObject);
            Log.d.info($"Crafted {prefab.blockType.name} from {type.name} and {existing.blockType.name}");
          }

          blockInventory.takeBlocks(type, type.costToPlace);
          instantiateBlock(prefab, position);
        }
      }
    }
  }
}
