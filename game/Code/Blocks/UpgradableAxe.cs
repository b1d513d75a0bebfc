/*
 * Upgrade asset for the axe, whose values are mining speed data.
 */
using UnityEngine;

namespace Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/Upgradable Axe")]
  public class UpgradableAxe : Upgradable<MiningSpeedData, MiningSpeedDataWithPrice> {}
}
