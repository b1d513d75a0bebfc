/*
 * Inspector values for a tank cannon: its transform, its target graphics, and a rotation range
 * that defaults to -30 to 30, all exposed as read-only.
 */
using UnityEngine;

namespace TimeReturnGame.Scripts.Cars {
public class TankCannonBinding : MonoBehaviour {
  [SerializeField] GameObject _cannonTargetGraphics;
  [SerializeField] float _minRotateBy = -30, _maxRotateBy = 30;
  [SerializeField] Transform _cannon;
  public GameObject cannonTargetGraphics => _cannonTargetGraphics;
  public float minRotateBy => _minRotateBy;
  public float maxRotateBy => _maxRotateBy;
  public Transform cannon => _cannon;
}
}
