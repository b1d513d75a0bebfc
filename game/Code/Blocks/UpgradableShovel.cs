/*
 * Upgrade asset for the shovel, whose values are mining speed data.
 */
using UnityEngine;

namespace Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/Upgradable Shovel")]
  public class UpgradableShovel : Upgradable<MiningSpeedData, MiningSpeedDataWithPrice> {}
}
