/*
 * Block type that reports itself as a moving block.
 */
namespace Code.Blocks {
  public class SandBlock : Block {
    public override bool isMovingBlock => true;
  }
}
