/*
 * Drives the car forward every frame until it passes the level's finish. It then latches finished
 * to true and holds the input at Nothing with zero tilt.
 */
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Cars {
public class CarAutoPlay : MonoBehaviour {
  [SerializeField] BaseCar _car;
  [SerializeField] Level _level;
  readonly IRxRef<bool> _finished = RxRef.a(false);
  public IRxVal<bool> finished => _finished;

  public void Update() {
    if (_level.reachedFinish(_car.transform)) _finished.value = true;
    _car.input = new CarInput(_finished.value ? BaseCar.DriveMode.Nothing : BaseCar.DriveMode.Forward, 0);
  }
}
}
