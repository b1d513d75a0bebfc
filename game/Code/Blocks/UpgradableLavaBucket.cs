/*
 * Upgrade asset for the lava bucket, whose values are mining speed data.
 */
using UnityEngine;

namespace Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/Upgradable LavaBucket")]
  public class UpgradableLavaBucket : Upgradable<MiningSpeedData, MiningSpeedDataWithPrice> {}
}
