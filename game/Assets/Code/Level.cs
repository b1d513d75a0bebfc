/*
 * Holds a finish transform and collectibles. reachedFinish compares x positions and is false when
 * no finish is set. collect destroys every remaining item within pickup distance of the car and
 * returns how many it took.
 */
using UnityEngine;

namespace Assets.Code {
public class Level : MonoBehaviour {
  [SerializeField] Transform _finish;
  [SerializeField] GameObject[] _collectibles;
  [SerializeField] float _pickupDistance = 1;

  public bool reachedFinish(Transform car) => _finish && car.position.x >= _finish.position.x;

  public uint collect(Transform car) {
    uint collected = 0;
    foreach (var item in _collectibles) {
      if (!item || (item.transform.position - car.position).magnitude > _pickupDistance) continue;
      Destroy(item);
      collected++;
    }
    return collected;
  }
}
}
