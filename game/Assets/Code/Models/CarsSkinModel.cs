/*
 * Empty model class with no fields or methods.
 */
namespace Assets.Code.Models {
  public class CarsSkinModel {}
}
