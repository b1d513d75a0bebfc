/*
 * Declares an empty Audio class with no members.
 */
namespace Assets.Code.Utils {
  public class Audio {}
}
