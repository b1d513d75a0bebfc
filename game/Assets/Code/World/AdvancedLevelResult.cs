/*
 * Declares an empty AdvancedLevelResult class with no members.
 */
namespace Assets.Code.World {
  public class AdvancedLevelResult {}
}
