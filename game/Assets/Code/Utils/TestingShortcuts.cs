/*
 * Holds a single static flag, enabled, which starts as false.
 */
namespace Assets.Code.Utils {
  public static class TestingShortcuts {
    public static bool enabled;
  }
}
