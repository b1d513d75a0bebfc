/*
 * Declares an empty configuration class with no members.
 */
namespace com.beltelor.LORVARELGame.Configuration {
  public class LORVARELConfig {}
}
