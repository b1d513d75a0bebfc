using System;
using UnityEngine;

namespace Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/Upgradable Backpack")]
  public class UpgradableBackpack : Upgradable<uint, UpgradableBackpack.CapacityWithPrice> {
    [Serializable]
    public class CapacityWithPrice {
      [SerializeField] uint _data;
      public uint data => _data;

      [SerializeField] uint _price;
      public uint price => _price;
    }
  }
}
