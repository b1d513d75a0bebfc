/*
 * Enums for mining tools and mining times. toMultiplier maps VeryFast to 0.25, Fast to 0.5, Normal
 * to 1 and Slow to 2; any other value also gives 1.
 */
namespace Code.Blocks {
  public static class MiningTools {
    public enum MiningTool : byte { Pickaxe, Axe, Shovel, WaterBucket, LavaBucket }

    public enum MiningTime : byte { VeryFast, Fast, Normal, Slow }

    public static float toMultiplier(this MiningTime time) {
      switch (time) {
        case MiningTime.VeryFast: return 0.25f;
        case MiningTime.Fast: return 0.5f;
        case MiningTime.Slow: return 2;
        default: return 1;
      }
    }
  }
}
