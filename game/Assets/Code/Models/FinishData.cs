/*
 * Immutable race result: the finishing place and whether it was first.
 */
namespace Assets.Code.Models {
public struct FinishData {
  public readonly uint place;
  public readonly bool isFirstPlace;

  public FinishData(uint place, bool isFirstPlace) {
    this.place = place;
    this.isFirstPlace = isFirstPlace;
  }
}
}
