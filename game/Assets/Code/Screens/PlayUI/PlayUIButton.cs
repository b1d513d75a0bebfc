/*
 * Merges on-screen touch zones and InControl actions into one button state, and reports each
 * change of that state as events. Each zone's hold stream changes a shared count of held zones. A
 * callback passed to ASync.EveryFrame also calls refresh, so key presses and the gate function are
 * noticed even when no zone changes. Going down plays the optional sound and pushes onDown; going
 * up pushes onUp and then onClick.
 */
using System.Linq;
using Assets.modules.module_sounds;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using InControl;
using UnityEngine;

namespace Assets.Code.Screens.PlayUI {
public class PlayUIButton {
  public PlayerAction[] actions;
  readonly Fn<bool> canHandleActions;
  readonly SoundInfo sound;
  readonly Subject<Unit> _onDown = new Subject<Unit>(), _onUp = new Subject<Unit>(), _onClick = new Subject<Unit>();
  public IObservable<Unit> onDown => _onDown;
  public IObservable<Unit> onUp => _onUp;
  public IObservable<Unit> onClick => _onClick;
  public bool isDown { get; private set; }
  /// <summary>
  /// Number of zones whose last reported position was Some; refresh treats any value above zero as
  /// pressed.
  /// </summary>
  int zonesHeld;

  public PlayUIButton(
    MonoBehaviour owner, GameObject[] zones, PlayerAction[] actions, SoundInfo sound = null, Fn<bool> canHandleActions = null
  ) {
    this.actions = actions;
    this.sound = sound;
    this.canHandleActions = canHandleActions ?? (() => true);
    foreach (var zone in zones) {
      var held = false;
      zone.EnsureComponent<UIHoldForwarder>().isHeldDown.subscribe(owner.gameObject, position => {
        // Skips a repeated value, so each zone adds at most 1 to zonesHeld and takes it back only
        // once; two Some positions in a row cannot push the count to 2.
        if (position.isSome == held) return;
        held = position.isSome;
        zonesHeld += held ? 1 : -1;
        refresh();
      });
    }
    ASync.EveryFrame(owner, () => {
      refresh();
      return true;
    });
  }

  void refresh() {
    // A false gate forces the button up even while zones or keys are held, which ends a press with
    // onUp and onClick.
    var down = canHandleActions() && (zonesHeld > 0 || actions.Any(action => action.IsPressed));
    if (down == isDown) return;
    isDown = down;
    if (down) {
      if (sound) sound.play(1);
      _onDown.push(F.unit);
    }
    else {
      _onUp.push(F.unit);
      // A click is any change from down to up, including one caused by the gate turning false.
      _onClick.push(F.unit);
    }
  }
}
}
