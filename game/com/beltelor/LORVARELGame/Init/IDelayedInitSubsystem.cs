/*
 * A generic interface with no members.
 */
namespace com.beltelor.LORVARELGame.Init {
  public interface IDelayedInitSubsystem<T> {}
}
