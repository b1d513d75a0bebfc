/*
 * Inspector settings for a block grid, with defaults of cell size 1, fall interval 0.25 seconds
 * and car size 2x1, plus a crafting table reference. args combines these settings with runtime
 * objects into BlockGridManager.Args.
 */
using System;
using Assets.Code;
using UnityEngine;

namespace Code.Blocks {
  [Serializable]
  public class BlockGridManagerParameters {
    [SerializeField] Vector2 _origin;
    [SerializeField] float _cellSize = 1;
    [SerializeField] float _fallInterval = 0.25f;
    [SerializeField] Vector2 _carSize = new Vector2(2, 1);

    [SerializeField] BlocksCraftingTable _craftingTable;
    public BlocksCraftingTable craftingTable => _craftingTable;

    public BlockGridManager.Args args(CreatureSpawner[] creatureSpawners, BaseCar car, MinecraftLevel level) =>
      new BlockGridManager.Args(_origin, _cellSize, _fallInterval, _carSize, creatureSpawners, car, level);
  }
}
