/*
 * Empty factory class with no fields or methods.
 */
namespace Assets.Code.Screens.Factories {
  public class DialogFactory {}
}
