/*
 * Describes a screen object: its typed screen value, its GameObject and an onEnter hook.
 */
using UnityEngine;

namespace Assets.modules.screen_controller {
  public interface IUsableScreen<out TScreen> {
    TScreen screen { get; }
    GameObject gameObject { get; }
    void onEnter();
  }
}
