/*
 * Empty configuration class with no fields or methods.
 */
namespace Assets.Code.Configuration {
  public class GameConfigCommon {}
}
