/*
 * A block that always reports itself as moving and carries a pressure direction shown read-only in
 * the inspector.
 */
using AdvancedInspector;
using UnityEngine;

namespace Code.Blocks {
  public class LiquidBlock : Block {
    public enum Pressure : byte {
      None, ToLeft, ToRight
    }

    public override bool isMovingBlock { get { return true; } }

    [Inspect, ReadOnly] public Pressure pressure;
  }
}
