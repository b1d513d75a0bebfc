/*
 * Empty class with no members, used by CommonInitArgs as a field type.
 */
namespace Assets.Code.Cars.Customizable {
  public class CarMaterialFactory {}
}
