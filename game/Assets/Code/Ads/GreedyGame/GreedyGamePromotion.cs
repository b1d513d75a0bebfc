/*
 * Empty GreedyGamePromotion class holding an empty nested Init type.
 */
namespace Assets.Code.Ads.GreedyGame {
  public class GreedyGamePromotion {
    public class Init {}
  }
}
