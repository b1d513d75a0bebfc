/*
 * Lists screen identifiers, and LevelFinished is the only value.
 */
namespace Assets.Code.Screens.enums {
  public enum ScreensEnum { LevelFinished }
}
