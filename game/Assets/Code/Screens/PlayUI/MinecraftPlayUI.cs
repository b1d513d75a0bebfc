/*
 * Runs the play screen of a block-grid level where the player holds on the screen to place, mine
 * or laser-break blocks. The nested Init object takes the serialized scene references and builds a
 * block grid, a day cycle, an inventory and a mining indicator, then subscribes to input streams.
 * Every frame the placement zone is held, the touch position becomes a grid point and is handled
 * according to a reactive interaction mode. A mining interaction in progress is kept as an option
 * and advanced on each held frame. Releasing the hold cancels it, and the laser mode ends when its
 * progress-bar tween finishes.
 */
using System;
using Assets.Code.Models;
using Assets.Code.Screens.Bindings;
using Assets.modules.code_events.Events;
using Code.Blocks;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Data.typeclasses;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Tween.fun_tween;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using AdvancedInspector;

// ReSharper disable InconsistentNaming

namespace Assets.Code.Screens.PlayUI {
  public sealed partial class MinecraftPlayUI : StandardPlayUIBase {
    /// <summary>
    /// A non-generic serializable subclass, so that the inspector can store the pause panel prefab
    /// reference in the field below.
    /// </summary>
    [Serializable]
    public class MinecraftPausePanelBindingPrefab : TagPrefab<MinecraftPausePanelBinding> {}
    
    #region Serialized Fields

    /// <summary>
    /// Supplies both the per-frame hold position stream and the held-down state that is used to
    /// cancel mining on release.
    /// </summary>
    [SerializeField, NotNull]
    private UIHoldForwarder blockPlacementZone;

    [SerializeField, NotNull]
    private BlockActionIndicator miningGridIndicatorPrefab;

    [SerializeField, NotNull]
    private BlockInventory inventory;

    [SerializeField, NotNull]
    private ToggleBinding miningToggleButton;

    [SerializeField, NotNull]
    private GameObject laserModeProgressBarGO;

    [SerializeField, NotNull]
    private Image laserModeProgressBarFillImage;

    [SerializeField, NotNull]
    private Transform laserModeLineVisual;

    [SerializeField, NotNull]
    private Text collectedCoinsText;

    [SerializeField, NotNull]
    private Image collectedCoinsImage;

    [SerializeField, NotNull]
    private UpgradableBackpack backpack;

    [SerializeField, NotNull]
    private UpgradablePickaxe pickaxe;

    [SerializeField, NotNull]
    private UpgradableAxe axe;

    [SerializeField, NotNull]
    private UpgradableShovel shovel;

    [SerializeField, NotNull]
    private UpgradableWaterBucket waterBucket;

    [SerializeField, NotNull]
    private UpgradableLavaBucket lavaBucket;

    [SerializeField, NotNull]
    private MinecraftPausePanelBindingPrefab _minecraftPausePanel = default(MinecraftPausePanelBindingPrefab);
    public MinecraftPausePanelBindingPrefab minecraftPausePanel { get { return _minecraftPausePanel; } }

    [SerializeField, NotNull]
    private BlockGridManagerParameters _blockGridManagerParameters = default(BlockGridManagerParameters);

    /// <summary>
    /// Seconds the laser progress bar takes to drain from full to empty; when it empties, the mode
    /// returns to Mining.
    /// </summary>
    [SerializeField]
    private float laserModeDuration = 5;
    #endregion

    /// <summary>
    /// Invoked in place of a block placement when the targeted grid square overlaps the car.
    /// </summary>
    [SerializeField, CreateDerived, NotNull]
    CodeEvent[] onPlayerPlace = F.emptyArray<CodeEvent>();

    public sealed partial class Init : StandardPlayUIBase.Init {
      private enum InteractionMode : byte {
        Placing, Mining, Laser
      }

      readonly MinecraftPlayUI backing;
      readonly BlockGridManager blockGridManager;
      readonly Camera camera;
      readonly BlockInventory.Init blockInventory;
      readonly BlockActionIndicator.Init miningIndicator;
      /// <summary>
      /// Starts in Mining. The constructor's subscription to this value toggles the laser visuals
      /// and the mining button on every change.
      /// </summary>
      readonly IRxRef<InteractionMode> currentInteractionMode = RxRef.a(InteractionMode.Mining);
      readonly MinecraftLevel level;

      // is placing blocks on current frame allowed
      bool canPlaceBlocks = true;

      /// <summary>
      /// Some while a hold is damaging one block and None otherwise, so only one block is mined at
      /// a time.
      /// </summary>
      Option<MiningInteraction> miningInteractionOpt = Option<MiningInteraction>.None;

      /// <summary>
      /// Records which block is being mined, where, with what tool time and mineable data; equality
      /// compares all four fields.
      /// </summary>
      private struct MiningInteraction : IEquatable<MiningInteraction> {
        public readonly Block block;
        readonly Point2D position;
        public readonly MiningTools.MiningTime miningTime;
        public readonly BlockType.Mineable mineable;

        /// <summary>
        /// True only if the grid still holds this exact block at the stored cell, compared by
        /// reference; an empty cell gives false, so a removed or replaced block invalidates the
        /// interaction.
        /// </summary>
        public bool isValid(BlockGridManager grid) {
          foreach (var blockAtGridPos in grid.getBlock(position))
            return blockAtGridPos == block;

          return false;
        }

        #region Ctor, overrides

        public MiningInteraction(
          Block block, Point2D position,
          MiningTools.MiningTime miningTime,
          BlockType.Mineable mineable
        ) {
          this.block = block;
          this.position = position;
          this.miningTime = miningTime;
          this.mineable = mineable;
        }

        public override string ToString() {
          return
            "MiningInteraction(" +
            "block: " + block +
            ", position: " + position +
            ", miningTime: " + miningTime +
            ", mineable: " + mineable +
            ")";
        }

        /// <summary>
        /// Combines the field hashes with the multiplier 397, treating null reference fields as 0.
        /// </summary>
        public override int GetHashCode() {
          var hashCode = 0;
          hashCode = (hashCode * 397) ^ (block == null ? 0 : block.GetHashCode());
          hashCode = (hashCode * 397) ^ position.GetHashCode();
          hashCode = (hashCode * 397) ^ miningTime.GetHashCode();
          hashCode = (hashCode * 397) ^ (mineable == null ? 0 : mineable.GetHashCode());
          return hashCode;
        }

        public bool Equals(MiningInteraction other) {
          return
            block.Equals(other.block) &&
            position.Equals(other.position) &&
            miningTime.Equals(other.miningTime) &&
            mineable.Equals(other.mineable);
        }

        /// <summary>
        /// Boxed comparison; a null or non-MiningInteraction object is never equal.
        /// </summary>
        public override bool Equals(object obj) {
          if (ReferenceEquals(null, obj)) return false;
          return obj is MiningInteraction && Equals((MiningInteraction) obj);
        }

        public static bool operator ==(MiningInteraction left, MiningInteraction right) {
          return left.Equals(right);
        }

        public static bool operator !=(MiningInteraction left, MiningInteraction right) {
          return !left.Equals(right);
        }
        #endregion
      }

      public Init(
        MinecraftPlayUI backing, StandardPlayUIConstructorParams parameters, Camera camera,
        MinecraftPausePanelBinding minecraftPausePanel, Option<GameCoinsModel> coinsModelOpt,
        MinecraftLevel level, bool wasLevelFinishedBefore
      ) : base(
        backing, parameters, minecraftPausePanel.pausePanelBinding
      ) {
        this.camera = camera;
        this.level = level;
        this.backing = backing;

        // A tutorial for a level that was already finished is destroyed as soon as it is tracked.
        MiningTutorial.instances.track(tracker, tutorial => {
          if (wasLevelFinishedBefore)
            tutorial.destroyTutorial();
        });

        var creatureSpawners = level.dayCycleBindings.creatureSpawners;

        // The grid gets the level's creature spawners and the car. Tracking it ties its disposal
        // to the screen's tracker.
        blockGridManager = new BlockGridManager(
          backing._blockGridManagerParameters.args(creatureSpawners, parameters.car, level)
        );
        tracker.track(blockGridManager);
        // The day cycle shares the same spawners and grid, so night and day phases act on the same
        // creatures and blocks.
        var dayCycle = new DayCycle(
          level.dayCycleBindings.dayDuration, level.dayCycleBindings.nightDuration,
          level.dayCycleBindings.transitionDuration, creatureSpawners,
          blockGridManager, DayCycleTransitions.active
        );
        tracker.track(dayCycle);
        // Constructed only for its side effects on the panel; the instance is not kept.
        new MinecraftPausePanelBinding.Init(minecraftPausePanel);

        // Drains the laser bar fill from 1 to 0 linearly over laserModeDuration, and the end
        // handler below switches back to Mining.
        var laserModeDurationTween = Tweener
          .tweenFillAmount(backing.laserModeProgressBarFillImage, 1, 0, Eases.linear, backing.laserModeDuration)
          .managed();
        laserModeDurationTween.onEnd.subscribe(tracker, _ => currentInteractionMode.value = InteractionMode.Mining);

        // The coin counter and icon are shown only when a coins model is given.
        backing.collectedCoinsText.gameObject.SetActive(coinsModelOpt.isSome);
        backing.collectedCoinsImage.gameObject.SetActive(coinsModelOpt.isSome);
        foreach (var coinsModel in coinsModelOpt) {
          // A bounce pulse to 1.3 times the icon's scale, played out and back once on each coin
          // change; the tracker stops it on dispose.
          var coinAnimation = Tweener
            .tweenScaleRelative(backing.collectedCoinsImage.transform, Vector3.one * 1.3f, Eases.bounceIn, 0.2f)
            .managed(TweenManager.Loop.singleYoYo);
          tracker.track(new Subscription(() => coinAnimation.stop()));

          coinsModel.rx.subscribe(tracker, amount => {
            coinAnimation.play(true);
            backing.collectedCoinsText.text = amount.ToString();
          });
        }

        blockInventory = new BlockInventory.Init(backing.inventory);

        // The mining button switches to Mining, but clicks during Laser are filtered out so that
        // the laser time cannot be cut short.
        backing.miningToggleButton
          .uiClick
          .filter(_ => currentInteractionMode.value != InteractionMode.Laser)
          .subscribe(backing.gameObject, _ => currentInteractionMode.value = InteractionMode.Mining);

        // Touching the inventory switches to Placing, and this is likewise ignored during Laser.
        blockInventory.inventoryTouch
          .filter(_ => currentInteractionMode.value != InteractionMode.Laser)
          .subscribe(
            backing.gameObject, _ => currentInteractionMode.value = InteractionMode.Placing
          );

        currentInteractionMode.subscribe(backing.gameObject, interactionMode => {
          var isLaserModeActive = interactionMode == InteractionMode.Laser;

          backing.laserModeLineVisual.gameObject.SetActive(isLaserModeActive);
          backing.laserModeProgressBarGO.SetActive(isLaserModeActive);
          // The mining button is disabled only in Placing and stays enabled in Mining and Laser.
          backing.miningToggleButton.setEnabled(interactionMode != InteractionMode.Placing);

          if (isLaserModeActive)
            laserModeDurationTween.play(true);
        });

        // The indicator works on its own clone of the prefab and receives every tool so it can
        // show the one chosen for each block.
        miningIndicator = new BlockActionIndicator.Init(
          backing.miningGridIndicatorPrefab.clone(),
          backing.pickaxe, backing.axe, backing.shovel,
          backing.waterBucket, backing.lavaBucket
        );

        tracker.track(
          backing.blockPlacementZone
            .onHoldEveryFrame
            .subscribe(backing.gameObject, position => {
              // First drops a stale interaction whose block is gone from its cell, reporting it as
              // Interrupted.
              foreach (var miningInteraction in miningInteractionOpt) {
                if (!miningInteraction.isValid(blockGridManager)) {
                  miningInteractionOpt = Option<MiningInteraction>.None;
                  miningIndicator.invokeCompletion(BlockActionIndicator.CompletionState.Interrupted);
                }
              }

              var isLaser = currentInteractionMode.value == InteractionMode.Laser;
              // The None branch starts a new interaction at the held cell. The Some branch
              // advances the current one.
              miningInteractionOpt.voidFold(
                () => {
                  var gridPoint = positionToGridPoint(position);
                  interactedAt(gridPoint);
                  // In Laser the aiming line follows the held cell's world position.
                  if (isLaser)
                    backing.laserModeLineVisual.position = blockGridManager.gridToWorldPos(gridPoint);
                },
                interaction => {
                  // An interaction still pending when Laser begins is finished at once on the next
                  // held frame.
                  if (isLaser) {
                    completeMining(interaction.block);
                    return;
                  }

                  // Damage grows by seconds divided by the tool multiplier. With a multiplier of 2
                  // and a blockHp of 3, that is 0.5 per second, so the block breaks after 6
                  // seconds. The damage lives on the block and is never reset here, so a later
                  // hold resumes from it.
                  interaction.block.damage += Time.deltaTime / interaction.miningTime.toMultiplier();
                  var max = interaction.mineable.blockHp;
                  // For example, a damage of 1.5 against a blockHp of 3 shows 50%.
                  var progress = new Percentage(interaction.block.damage / max);
                  miningIndicator.updatePercentage(progress);

                  if (interaction.block.damage >= max) {
                    miningIndicator.invokeCompletion(BlockActionIndicator.CompletionState.Completed);
                    // The option is cleared before the block is destroyed, so the next frame does
                    // not see a finished interaction.
                    miningInteractionOpt = miningInteractionOpt.none;
                    completeMining(interaction.block);
                  }
                }
              );
            })
        );

        // Fires when the hold ends, meaning isHeldDown becomes None: placing is allowed again and
        // any unfinished mining is reported as Cancelled.
        tracker.track(
          backing.blockPlacementZone
            .isHeldDown
            .filter(a => a.isNone)
            .subscribe(backing.gameObject, _ => {
              canPlaceBlocks = true;
              if (miningInteractionOpt.isSome) {
                miningIndicator.invokeCompletion(BlockActionIndicator.CompletionState.Cancelled);
                miningInteractionOpt = Option<MiningInteraction>.None;
              }
            })
        );
      }

      /// <summary>
      /// Handles one held grid cell according to the current mode.
      /// </summary>
      private void interactedAt(Point2D point) {
        switch (currentInteractionMode.value) {
          case InteractionMode.Placing:
            // Placement never happens on a square the car occupies; the player-place events fire
            // instead.
            if (blockGridManager.carIntersectsWithSquare(point))
              backing.onPlayerPlace.invoke();
            else
              tryPlaceSelectedBlock(point);
            break;
          case InteractionMode.Mining:
          case InteractionMode.Laser:
            var isMiningMode = currentInteractionMode.value == InteractionMode.Mining;

            foreach (var block in blockGridManager.getBlock(point)) {
              // When a mining tutorial exists and is enabled, only its listed blocks may be mined;
              // otherwise any block may be.
              var isMineableByTutorial =
                !level.miningTutorial.value.isNone && level.miningTutorial.value.get.isEnabled
                  ? level.miningTutorial.value.get.tutorialBlocks.canMineBlock(block)
                  : true;

              // Blocks that cannot be destroyed, or that the tutorial forbids, end the handling
              // without effect.
              if (!block.blockType.destroyable || !isMineableByTutorial) return;

              if (isMiningMode) {
                // Mining starts unless the obtained block's inventory is at its cap and that block
                // has an inventory-full effect; in that case the block tries to play the effect
                // instead. A mineable with no obtainable block always starts mining.
                foreach (var mineable in block.blockType.mineable.value) {
                  foreach (var miningToolAndTime in mineable.bestToolForMining) {
                    mineable.obtainableBlock.value
                      .selectMany(
                        a => a.inventoryIsFullEffect.value
                                         .filter(isInventoryFull(a.blockType, mineable)),
                            (a, effect) => effect)
                      .voidFold(
                        () => startMining(
                          block, mineable, point,
                          miningToolAndTime.Key, miningToolAndTime.Value
                        ),
                        block.tryToInvokeInventoryIsFullEffect
                      );
                  }
                }
              }
              else
                completeMining(block);
            }
            break;
          default:
            // Reached only by a mode value outside the three enum members.
            Log.d.error($"Invalid interaction mode {currentInteractionMode.value} was set", backing);
            break;
        }
      }

      /// <summary>
      /// Compares the inventory's count of the type against the mineable's inventory cap.
      /// </summary>
      private bool isInventoryFull(BlockType blockType, BlockType.Mineable mineable) =>
        blockInventory.hasAmountOfBlocks(blockType, mineable.maxSizeInInventory);

      private void startMining(
        Block block, BlockType.Mineable mineable, Point2D point,
        MiningTools.MiningTool miningTool, MiningTools.MiningTime miningToolTime
      ) {
        // Replaces any previous interaction and moves the indicator onto the cell.
        miningInteractionOpt = new MiningInteraction(block, point, miningToolTime, mineable).some();
        miningIndicator.setPosition(blockGridManager.gridToWorldPos(point));
        miningIndicator.invokeStart(miningTool);

        // Draws the crack overlay one order above the block's topmost sprite; for example,
        // renderers at orders 2 and 5 give 6. A block with no renderers gives 0.
        var maxSortingOrderOpt = block.spriteRenderers.maxBy(Comparable.integer, spriteRenderer => spriteRenderer.sortingOrder);
        var sortingOrder = maxSortingOrderOpt.fold(0,sr => sr.sortingOrder + 1);
        miningIndicator.startBreakingIndicator(sortingOrder);
      }

      /// <summary>
      /// Order matters: the mined event and the inventory update read the block before Destroy
      /// removes its object at the end of the frame.
      /// </summary>
      private void completeMining(Block block) {
        block.onBlockMinedEvent.invoke();
        tryPutInInventory(block.blockType);
        UnityEngine.Object.Destroy(block.gameObject);
      }

      /// <summary>
      /// Placement needs the per-frame flag and at least the type's placing cost in the inventory.
      /// </summary>
      private bool canPlaceBlock(BlockType type) {
        return canPlaceBlocks && blockInventory.hasAmountOfBlocks(type, type.costToPlace);
      }

      /// <summary>
      /// Sets the depth to the camera's distance from z=0, so the point lands on that plane; a
      /// camera at z=-10 gives a depth of 10.
      /// </summary>
      Point2D positionToGridPoint(Vector3 position) {
        var screenPoint = position.withZ(-camera.transform.position.z);
        var mouseWorldPos = (Vector2) camera.ScreenToWorldPoint(screenPoint);
        return blockGridManager.worldToGridPos(mouseWorldPos);
      }

      /// <summary>
      /// Adds singleMineValue of each obtainable block only if that block's inventory is below the
      /// cap; at the cap, the mined amount is dropped.
      /// </summary>
      private void tryPutInInventory(BlockType blockType) {
        foreach (var mineable in blockType.mineable.value) {
          foreach (var obtainableBlock in mineable.obtainableBlock.value) {
            var isInventoryFull = blockInventory.hasAmountOfBlocks(obtainableBlock.blockType, mineable.maxSizeInInventory);
            if (!isInventoryFull) {
              blockInventory.addBlocks(obtainableBlock.blockType, mineable.singleMineValue);
            }
          }
        }
      }

      /// <summary>
      /// Yields a recipe result only when both types are craftable and the crafting table finds a
      /// valid recipe for the pair; otherwise it returns None.
      /// </summary>
      private Option<BlockType> getCraftableBlock(BlockType b1, BlockType b2) {
        return F.opt(b1 as BlockTypeCraftable)
                 .selectMany(first => F.opt(b2 as BlockTypeCraftable), (first, second) => new {first, second})
                 .selectMany(a => backing._blockGridManagerParameters.craftingTable.getFirstValidRecipe(a.first, a.second), (a, recipe) => recipe);
      }

      /// <summary>
      /// Spawns the block unrotated and registers it with the grid. A laser block type switches the
      /// mode to Laser, which starts the drain tween.
      /// </summary>
      private void instantiateBlock(Block block, Vector3 position) {
        var newBlock = UnityEngine.Object.Instantiate(block, position, Quaternion.identity);
        newBlock.invokeOnPlaced(blockGridManager);
        if(newBlock.blockType is BlockTypeLaser)
          currentInteractionMode.value = InteractionMode.Laser;
      }
    }
  }
}
