/*
 * On each Update, finds the grid cell under this object in the current block grid and sets the
 * reactive inWater value to whether that cell holds a LiquidBlock. With no current grid or an
 * empty cell, the loops do not run and it reports false.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code {
  public class WaterFloatBoat : MonoBehaviour, IMB_Update {
    readonly IRxRef<bool> _inWater = RxRef.a(false);
    public IRxVal<bool> inWater => _inWater;

    public void Update() {
      var inLiquid = false;
      foreach (var grid in global::Code.Blocks.BlockGridManager.current)
        foreach (var block in grid.getBlock(grid.worldToGridPos(transform.position)))
          inLiquid = block is global::Code.Blocks.LiquidBlock;
      _inWater.value = inLiquid;
    }
  }
}
