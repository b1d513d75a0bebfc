/*
 * Asset describing a kind of block: whether it can be destroyed, what placing one costs, and
 * optional mining data. The mining data holds block hit points, a best tool with a time class, an
 * optional block received when mined, an inventory cap (default 10) and a yield per mine (default
 * 1).
 */
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.unity_serialization;
using UnityEngine;

namespace Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/Block Type")]
  public class BlockType : ScriptableObject {
    [Serializable]
    public class Mineable {
      [Serializable] public class BlockOption : UnityOption<Block> {}

      [SerializeField] float _blockHp = 1;
      public float blockHp => _blockHp;

      [SerializeField] MiningTools.MiningTool _bestTool;
      [SerializeField] MiningTools.MiningTime _miningTime = MiningTools.MiningTime.Normal;
      /// <summary>
      /// Builds a new one-element array on every read, holding the single configured tool and time
      /// pair.
      /// </summary>
      public KeyValuePair<MiningTools.MiningTool, MiningTools.MiningTime>[] bestToolForMining =>
        new[] { new KeyValuePair<MiningTools.MiningTool, MiningTools.MiningTime>(_bestTool, _miningTime) };

      [SerializeField] BlockOption _obtainableBlock = new BlockOption();
      public BlockOption obtainableBlock => _obtainableBlock;

      [SerializeField] uint _maxSizeInInventory = 10;
      public uint maxSizeInInventory => _maxSizeInInventory;

      [SerializeField] uint _singleMineValue = 1;
      public uint singleMineValue => _singleMineValue;
    }

    [Serializable] public class MineableOption : UnityOption<Mineable> {}

    [SerializeField] bool _destroyable = true;
    public bool destroyable => _destroyable;

    [SerializeField] MineableOption _mineable = new MineableOption();
    public MineableOption mineable => _mineable;

    [SerializeField] uint _costToPlace = 1;
    public uint costToPlace => _costToPlace;
  }
}
