/*
 * Empty interface that declares no members for implementers.
 */
namespace Assets.Code.Configuration {
  public interface IGameSpecificConfig {}
}
