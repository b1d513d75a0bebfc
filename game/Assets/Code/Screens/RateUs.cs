/*
 * Declares the RateUs class, which has no members.
 */
namespace Assets.Code.Screens {
  public class RateUs {}
}
