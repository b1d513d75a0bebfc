/*
 * Declares an interface with no members.
 */
namespace com.beltelor.LORVARELGame.tlpiab {
  public interface ITLPIAB {}
}
