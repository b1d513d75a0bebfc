/*
 * Base play UI controller holding the CarInput the play screen reads each frame and a tracker
 * disposed along with it. The constructor wires the pause panel to the live PlayScreen: the
 * buttons pause and resume, and the panel's visibility follows the pause state. With no PlayScreen
 * instance, nothing is wired.
 */
using Assets.Code.Screens.Bindings;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;

namespace Assets.Code.Screens.PlayUI {
public abstract class PlayUI : MonoBehaviour {
  public enum PauseState { RUNNING, PAUSED }

  public abstract class Init : IDisposable {
    protected readonly DisposableTracker tracker = new DisposableTracker();
    protected CarInput _carInput;
    public virtual CarInput carInput => _carInput;

    protected Init(PausePanelBinding pausePanel) {
      foreach (var screen in PlayScreen.instance) {
        var owner = pausePanel.gameObject;
        pausePanel.pauseButton.onClick.subscribe(owner, _ => screen.setPaused(true));
        pausePanel.resumeButton.onClick.subscribe(owner, _ => screen.setPaused(false));
        screen.pauseState.subscribe(owner, state => pausePanel.panel.SetActive(state == PauseState.PAUSED));
      }
    }

    public void Dispose() => tracker.Dispose();
  }
}
}
