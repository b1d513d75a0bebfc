/*
 * Exposes two inspector-set values as read-only: whether tilt-control colours are in use, and the
 * colour to use.
 */
using UnityEngine;

namespace Assets.Code {
public class WorldBinding : MonoBehaviour {
  [SerializeField] bool _tiltControlsColorsBeingUsed;
  [SerializeField] Color _tiltControlsColor;
  public bool tiltControlsColorsBeingUsed => _tiltControlsColorsBeingUsed;
  public Color tiltControlsColor => _tiltControlsColor;
}
}
