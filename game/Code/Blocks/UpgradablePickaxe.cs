/*
 * Upgrade asset for the pickaxe, whose values are mining speed data.
 */
using UnityEngine;

namespace Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/Upgradable Pickaxe")]
  public class UpgradablePickaxe : Upgradable<MiningSpeedData, MiningSpeedDataWithPrice> {}
}
