/*
 * Serializable data: a sprite for a mining speed entry, and a wrapper that holds one such entry.
 */
using System;
using UnityEngine;

namespace Code.Blocks {
  [Serializable]
  public class MiningSpeedData {
    [SerializeField] Sprite _visual;
    public Sprite visual => _visual;
  }

  [Serializable]
  public class MiningSpeedDataWithPrice {
    [SerializeField] MiningSpeedData _data;
    public MiningSpeedData data => _data;
  }
}
