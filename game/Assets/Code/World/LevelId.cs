/*
 * Declares an empty LevelId class with no members.
 */
namespace Assets.Code.World {
  public class LevelId {}
}
