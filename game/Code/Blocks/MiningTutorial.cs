/*
 * Runs a mining tutorial that completes once its listed blocks are destroyed. Start attaches a
 * destroy forwarder to each block, fires that block's own event when it goes, and waits on the
 * destroy futures together before invoking onTutorialComplete. Enabled instances register in a
 * shared tracker.
 */
using System;
using AdvancedInspector;
using com.beltelor.LORVARELLib.Components.dispose;
using com.beltelor.LORVARELLib.Components.Forwarders;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.unity_serialization;
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.validations;
using JetBrains.Annotations;
using UnityEngine;

namespace Code.Blocks {
  [Serializable] public class UnityOptionMiningTutorial : UnityOption<MiningTutorial> {}
  
  public class MiningTutorial : MonoBehaviour, IMB_Start, IMB_OnDestroy, IMB_OnEnable, IMB_OnDisable {
    public static readonly ActiveInstanceTracker<MiningTutorial> instances = new ActiveInstanceTracker<MiningTutorial>();
    
    [SerializeField] [NotNull]
    private TutorialBlocks _tutorialBlocks;
    /// <summary>
    /// This is true only if the object is itself active and this component is enabled.
    /// </summary>
    public bool isEnabled => gameObject.activeSelf && enabled;
    public TutorialBlocks tutorialBlocks => _tutorialBlocks;

    [SerializeField] [NotNull] [CreateDerived]
    CodeEvent[] onTutorialComplete;

    IDisposable subscription = F.emptyDisposable;

    public void Start() {
      subscription = _tutorialBlocks.blocksWithEvents.map(te => {
        var destroyedForwarder = te.blockInScene.gameObject.EnsureComponent<OnDestroyForwarder>();

        destroyedForwarder.onEvent.subscribe(
          gameObject.asDisposableTracker(),
          _ => te.onBlockDestroyed.invoke()
        );
        // Each block contributes a future of its destruction, and sequence joins them so
        // completion waits on every block.
        return destroyedForwarder.onEvent.toFuture();
      }).sequence().onCompleteCancellable(_ => onTutorialComplete.invoke());
    }

    /// <summary>
    /// Disposing cancels the pending completion, so onTutorialComplete does not fire after this
    /// object is gone.
    /// </summary>
    public void OnDestroy() => subscription.Dispose();

    public void OnEnable() => instances.onEnable(this);

    public void OnDisable() => instances.onDisable(this);

    /// <summary>
    /// This deactivates rather than destroys, so OnDisable runs and removes the instance from the
    /// tracker.
    /// </summary>
    public void destroyTutorial() => gameObject.SetActive(false);
  }
}
