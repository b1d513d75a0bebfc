/*
 * Empty class with no fields or methods of its own.
 */
namespace Assets.Code.Models {
  public class UnlockedFeatures {}
}
