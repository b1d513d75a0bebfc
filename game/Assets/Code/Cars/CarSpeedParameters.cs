/*
 * Serializable copy of a car's maxSpeed and acceleration: one constructor reads them from a car,
 * and apply writes them back.
 */
using System;

namespace Assets.Code.Cars {
[Serializable]
public class CarSpeedParameters {
  public float maxSpeed, acceleration;

  public CarSpeedParameters() { }

  public CarSpeedParameters(BaseCar car) {
    maxSpeed = car.maxSpeed;
    acceleration = car.acceleration;
  }

  public void apply(BaseCar car) {
    car.maxSpeed = maxSpeed;
    car.acceleration = acceleration;
  }
}
}
