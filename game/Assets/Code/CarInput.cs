/*
 * Immutable pair of drive mode and tilt that BaseCar reads in FixedUpdate.
 */
namespace Assets.Code {
public struct CarInput {
  public readonly BaseCar.DriveMode driveMode;
  public readonly float tilt;

  public CarInput(BaseCar.DriveMode driveMode, float tilt) {
    this.driveMode = driveMode;
    this.tilt = tilt;
  }
}
}
