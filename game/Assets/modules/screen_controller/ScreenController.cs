/*
 * A generic ScreenController that holds only an empty nested IgnoreBackClicks class.
 */
namespace Assets.modules.screen_controller {
  public class ScreenController<TEvent, TScreen> {
    public class IgnoreBackClicks {}
  }
}
