/*
 * Upgrade asset for the water bucket, whose values are mining speed data.
 */
using UnityEngine;

namespace Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/Upgradable WaterBucket")]
  public class UpgradableWaterBucket : Upgradable<MiningSpeedData, MiningSpeedDataWithPrice> {}
}
