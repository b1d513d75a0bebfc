/*
 * Empty class with no fields, methods or behaviour.
 */
namespace Assets.Code.Init {
  public class AdsInitPart {}
}
