/*
 * Draws a bar of block images. Setting either property calls refresh, which activates slot i when
 * i < maxActions and enables its image when i < activeActions.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.modules.legacy_block_bar {
public class BlockBar : MonoBehaviour {
  [SerializeField] Image[] _blocks;
  uint _maxActions;
  int _activeActions;

  public uint maxActions { set { _maxActions = value; refresh(); } }
  public int activeActions { set { _activeActions = value; refresh(); } }

  void refresh() {
    for (var i = 0; i < _blocks.Length; i++) {
      _blocks[i].gameObject.SetActive(i < _maxActions);
      _blocks[i].enabled = i < _activeActions;
    }
  }
}
}
