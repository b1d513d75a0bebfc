/*
 * Shows exactly one of two objects, the down one or the up one, as asked.
 */
using UnityEngine;

namespace Assets.Code.Screens.PlayUI {
public class UIDownUp : MonoBehaviour {
  [SerializeField] GameObject _up, _down;

  public void setIsDownForced(bool isDown) {
    _up.SetActive(!isDown);
    _down.SetActive(isDown);
  }
}
}
