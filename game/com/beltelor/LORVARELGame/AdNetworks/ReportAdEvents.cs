/*
 * Lists ad event kinds and declares a delegate type for reporting one of them.
 */
namespace com.beltelor.LORVARELGame.AdNetworks {
  public enum AdEvent { Shown, Clicked, Closed }

  public delegate void ReportAdEvents(AdEvent adEvent);
}
