/*
 * Empty controller class with no fields or methods.
 */
namespace Assets.Code.Screens.Dialogs.Unlock_dialog {
  public class CarUnlocksController {}
}
