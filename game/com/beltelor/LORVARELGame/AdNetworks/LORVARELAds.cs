/*
 * Declares an empty ads class with no members.
 */
namespace com.beltelor.LORVARELGame.AdNetworks {
  public class LORVARELAds {}
}
