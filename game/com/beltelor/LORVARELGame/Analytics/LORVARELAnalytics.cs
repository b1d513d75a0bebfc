/*
 * Declares an empty analytics class with no members.
 */
namespace com.beltelor.LORVARELGame.Analytics {
  public class LORVARELAnalytics {}
}
