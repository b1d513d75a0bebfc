/*
 * fire spawns the projectile prefab at the muzzle and sets its velocity along the muzzle's rotated
 * right direction, scaled by a speed that defaults to 15.
 */
using UnityEngine;

namespace TimeReturnGame.Scripts.Actors {
public class CarProjectileBinding : MonoBehaviour {
  [SerializeField] Rigidbody2D _projectile;
  [SerializeField] Transform _muzzle;
  [SerializeField] float _speed = 15;

  public void fire() {
    var projectile = Instantiate(_projectile, _muzzle.position, _muzzle.rotation);
    projectile.velocity = _muzzle.rotation * Vector3.right * _speed;
  }
}
}
