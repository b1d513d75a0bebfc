/*
 * Wraps a coin count in a reactive reference seeded at construction.
 */
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Models {
  public class GameCoinsModel {
    public readonly IRxRef<uint> rx;

    public GameCoinsModel(uint coins) {
      rx = RxRef.a(coins);
    }
  }
}
