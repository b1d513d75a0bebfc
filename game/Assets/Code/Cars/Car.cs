/*
 * Plain wheeled car that adds nothing to its base class.
 */
namespace Assets.Code.Cars {
public class Car : BaseCarWithWheels { }
}
