/*
 * Upgrade asset for the backpack, whose initial value and levels are plain uint numbers.
 */
using UnityEngine;

namespace Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/Upgradable Backpack")]
  public class UpgradableBackpack : Upgradable<uint, uint> {}
}
