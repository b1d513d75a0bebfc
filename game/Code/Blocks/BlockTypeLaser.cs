/*
 * A separate asset type, creatable from the asset menu, with no members beyond those of BlockType.
 */
using UnityEngine;

namespace Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/Laser Block Type")]
  public class BlockTypeLaser : BlockType {}
}
