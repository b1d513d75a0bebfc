/*
 * Each frame turns parent about z so its x axis points from target toward parent; a target to the
 * right gives dir (-1, 0) and 180 degrees.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;

namespace Code.Blocks {

  public class FinishLineIndicator : MonoBehaviour, IMB_Update {
    [SerializeField] Transform parent;

    [SerializeField] Transform target;

    public void Update() { lookAt(target.position); }

    void lookAt(Vector3 pos) {
      var dir = parent.position - pos;
      var angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
      parent.rotation = Quaternion.Euler(0, 0, angle);
    }
  }
}
