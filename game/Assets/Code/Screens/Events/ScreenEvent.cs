/*
 * Events a screen pushes when its buttons are clicked: restart, next level, continue and home.
 * Each sealed subclass has a private constructor and one static instance, so exactly one object
 * exists per event kind and events compare by reference.
 */
namespace Assets.Code.Screens.Events {
  public abstract class ScreenEvent {}

  public sealed class ScreenEventRestartClicked : ScreenEvent {
    public static readonly ScreenEventRestartClicked instance = new ScreenEventRestartClicked();
    ScreenEventRestartClicked() {}
  }

  public sealed class ScreenEventNextLevelClicked : ScreenEvent {
    public static readonly ScreenEventNextLevelClicked instance = new ScreenEventNextLevelClicked();
    ScreenEventNextLevelClicked() {}
  }

  public sealed class ScreenEventContinueClicked : ScreenEvent {
    public static readonly ScreenEventContinueClicked instance = new ScreenEventContinueClicked();
    ScreenEventContinueClicked() {}
  }

  public sealed class ScreenEventHomeClicked : ScreenEvent {
    public static readonly ScreenEventHomeClicked instance = new ScreenEventHomeClicked();
    ScreenEventHomeClicked() {}
  }
}
