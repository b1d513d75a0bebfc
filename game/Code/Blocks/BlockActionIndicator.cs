/*
 * Drives the on-screen feedback for a block action, such as mining or placing. The MonoBehaviour
 * holds inspector-wired parts: the breaking indicator, five tool effects and the event lists. The
 * nested Init controller acts on those parts. Init keeps each tool effect's sprite in step with
 * that tool's upgrade level through one joined reactive subscription. Callers start an action with
 * invokeStart, may show the breaking indicator and push fill percentages, and then call
 * invokeCompletion, which fires the matching event, stops the started effect and hides the
 * indicator.
 */
using System;
using System.Linq;
using AdvancedInspector;
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Code.Blocks {
  [Help(HelpType.Info, helpInformation, Position = HelpPosition.Before)]
  public class BlockActionIndicator : MonoBehaviour, IMB_Awake {
    /// <summary>
    /// Shown in the inspector above the component through the Help attribute on the class.
    /// </summary>
    const string helpInformation =
      "OnActionCompleted is called when an action is completed successfully\n" +
      "OnActionCancelled is called when the player lifts up the finger\n" +
      "OnActionInvalid is called when the player tries to mine unminable block, is out of blocks to place, etc\n" +
      "OnActionInterrupted is called when an action is interrupted with a new action\n" +
      "I.E. the player moves touch from one spot to another and starts a new action";

    [SerializeField, NotNull] GameObject breakingIndicatorGameObject;
    [SerializeField, NotNull] Image breakingIndicatorImage;

    [SerializeField, NotNull] VisualMineEffect pickaxe;
    [SerializeField, NotNull] VisualMineEffect axe;
    [SerializeField, NotNull] VisualMineEffect shovel;
    [SerializeField, NotNull] VisualMineEffect waterBucket;
    [SerializeField, NotNull] VisualMineEffect lavaBucket;

    /// <summary>
    /// The indicator starts hidden and appears only when startBreakingIndicator is called.
    /// </summary>
    public void Awake() => 
      breakingIndicatorGameObject.SetActive(false);

    public class Init {
      readonly BlockActionIndicator backing;
      /// <summary>
      /// Holds the effect started by the last invokeStart so that invokeCompletion can stop it;
      /// invokeCompletion does not clear it.
      /// </summary>
      Option<VisualMineEffect> visualEffect = Option<VisualMineEffect>.None;

      public Init(
        BlockActionIndicator backing, 
        UpgradablePickaxe pickaxe, 
        UpgradableAxe axe,
        UpgradableShovel shovel,
        UpgradableWaterBucket waterBucket,
        UpgradableLavaBucket lavaBucket
      ) {
        this.backing = backing;
        // Maps the tool's stored level to a sprite: level 0 uses initialValue and level n uses
        // levels[n-1]. For example, level 3 with only 2 levels logs an error and falls back to the
        // last level's visual.
        IRxVal<Sprite> visualFor(Upgradable<MiningSpeedData, MiningSpeedDataWithPrice> upgradable) =>
          upgradable.levelPref.strict.map(currentLevel => {
            if (currentLevel == 0) return upgradable.initialValue.visual;

            var index = currentLevel - 1;
            if (index < upgradable.levels.Count) return upgradable.levels[index].data.visual;
            Log.d.error($"Upgrade level {index + 1} is higher than possible amount " +
                        $"of levels {upgradable.levels.Count}", upgradable);
            return upgradable.levels.Last().data.visual;
          });

        // Pairs each tool's sprite stream with the matching effect on the component, so each
        // tool's sprite goes only to its own renderer.
        var visualEffects = new[] {
          F.t(visualFor(pickaxe), backing.pickaxe),
          F.t(visualFor(axe), backing.axe),
          F.t(visualFor(shovel), backing.shovel),
          F.t(visualFor(waterBucket), backing.waterBucket),
          F.t(visualFor(lavaBucket), backing.lavaBucket),
        };

        // Each stream becomes a stream of (sprite, effect) pairs, and these are joined into one
        // subscription held with backing.gameObject. A level change on one tool rewrites only that
        // effect's sprite.
        visualEffects
          .map(tpl => {
            var (spriteObs, effect) = tpl;
            return spriteObs.map(sprite => F.t(sprite, effect));
          })
          .joinAll()
          .subscribe(
            backing.gameObject,
            tpl => { 
              var (sprite, effect) = tpl;
              effect.spriteRenderer.sprite = sprite;
            }
          );
      }
      
      public void invokeStart(MiningTools.MiningTool itemType) {
        // The start events fire before the tool's own visual effect starts.
        backing.onActionStart.invoke();
        var effect = getVisualEffect(itemType);
        effect.onStart.invoke();
        
        visualEffect = effect.some();
      }

      public void invokeCompletion(CompletionState completionState) {
        switch (completionState){
          case CompletionState.Completed:
            backing.onActionCompleted.invoke();
            break;
          case CompletionState.Cancelled:
            backing.onActionCancelled.invoke();
            break;
          case CompletionState.Invalid:
            backing.onActionInvalid.invoke();
            break;
          case CompletionState.Interrupted:
            backing.onActionInterrupted.invoke();
            break;
          default:
            throw new ArgumentOutOfRangeException(nameof(completionState), completionState, null);
        }

        // The Option runs this loop zero or one time, so nothing is stopped if invokeStart never
        // ran.
        foreach (var effect in visualEffect) effect.onStop.invoke();

        // The indicator is hidden for every completion state, after the events and the effect
        // stop.
        stopBreakingIndicator();
      }

      /// <summary>
      /// The percentage value is written straight into the fill amount, which Unity limits to the
      /// range 0 to 1.
      /// </summary>
      public void updatePercentage(Percentage p) => backing.breakingIndicatorImage.fillAmount = p.value;

      public void startBreakingIndicator(int sortingOrder) {
        backing.breakingIndicatorGameObject.SetActive(true);
        // Resets the fill so progress from the previous action is not shown.
        backing.breakingIndicatorImage.fillAmount = 0f;
      }

      void stopBreakingIndicator() => backing.breakingIndicatorGameObject.SetActive(false);

      VisualMineEffect getVisualEffect(MiningTools.MiningTool miningTool) {
        switch (miningTool) {
          case MiningTools.MiningTool.Pickaxe:
            return backing.pickaxe;
          case MiningTools.MiningTool.Axe:
            return backing.axe;
          case MiningTools.MiningTool.Shovel:
            return backing.shovel;
          case MiningTools.MiningTool.WaterBucket:
            return backing.waterBucket;
          case MiningTools.MiningTool.LavaBucket:
            return backing.lavaBucket;
          default:
            Log.d.error($"Not set visualEffect for mining tool: {miningTool}");
            return null;
        }
      }

      public void setPosition(Vector2 position) => backing.transform.position = position;
    }
  
    /// <summary>
    /// invokeCompletion throws ArgumentOutOfRangeException for any byte value outside these four
    /// names.
    /// </summary>
    public enum CompletionState : byte { Completed, Cancelled, Invalid, Interrupted }

    /// <summary>
    /// Event lists fired by Init: onActionStart in invokeStart, and the other four in
    /// invokeCompletion according to the completion state.
    /// </summary>
    [SerializeField, NotNull, CreateDerived]       CodeEvent[] onActionStart       = CodeEvent.empty;
    [SerializeField, NotNull, CreateDerived] CodeEvent[] onActionCompleted   = CodeEvent.empty;
    [SerializeField, NotNull, CreateDerived] CodeEvent[] onActionCancelled   = CodeEvent.empty;
    [SerializeField, NotNull, CreateDerived]   CodeEvent[] onActionInvalid     = CodeEvent.empty;
    [SerializeField, NotNull, CreateDerived] CodeEvent[] onActionInterrupted = CodeEvent.empty;
  }
}
