using System;
using System.Linq;
using System.Reflection;
using Assets.Code;
using Assets.Code.Cars;
using Assets.Code.Screens;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.PlayUI;
using Assets.modules.code_events.Events;
using Code.Blocks;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Tween.fun_tween.serialization.manager;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using static Code.Blocks.MiningTools;
using Object = UnityEngine.Object;

// The minecraft play scene as the editor saved it: a block level with day/night creatures, a tutorial,
// items to collect, the jumping car and the mining HUD.
public static class MinecraftScene {
  static T data<T>(params (string, object)[] fields) where T : new() {
    var t = new T();
    Host.set(t, fields);
    return t;
  }

  static T asset<T>(string name, params (string, object)[] fields) where T : ScriptableObject {
    var a = ScriptableObject.CreateInstance<T>();
    a.name = name;
    Host.set(a, fields);
    return a;
  }

  public static CodeEvent call(Object target, string method, bool argument = false) =>
    data<MethodCodeEvent>(("_target", target), ("_method", method), ("_argument", argument));

  static Sprite sprite(string name) => new Sprite { name = name };

  static Array stateAnimations(params (string state, string name, float timeScale)[] states) {
    var type = typeof(SimpleStateAgent).GetNestedType("StateAnimation", BindingFlags.NonPublic);
    var array = Array.CreateInstance(type, states.Length);
    for (var i = 0; i < states.Length; i++) {
      var value = Activator.CreateInstance(type);
      var (state, name, timeScale) = states[i];
      Host.set(value, ("state", Enum.Parse(type.GetField("state").FieldType, state)), ("name", name), ("timeScale", timeScale));
      array.SetValue(value, i);
    }
    return array;
  }

  public static Scene build(bool levelFinishedBefore = false) {
    var s = new Scene();
    GameObject hidden(string name, GameObject parent) {
      var go = s.go(name, parent);
      go.SetActive(false);
      return go;
    }
    CodeEvent[] show(GameObject go) => new[] { call(go, "SetActive", true) };

    var fullEffect = s.prefab("InventoryFull");
    s.add<SpriteRenderer>(fullEffect, ("sprite", sprite("full")));
    Block kind<TType, TBlock>(string name, MiningTool tool, MiningTime time, uint max = 5, bool destroyable = true)
      where TType : BlockType where TBlock : Block {
      var type = asset<TType>(name, ("_destroyable", destroyable));
      var go = s.prefab(name);
      s.add<SpriteRenderer>(go, ("sprite", sprite(name.ToLower())));
      var block = s.add<TBlock>(go, ("_blockType", type), ("_inventoryIsFullEffect", data<Block.EffectOption>(("_value", fullEffect))));
      Host.set(type.mineable, ("_isSome", true), ("_value", data<BlockType.Mineable>(
        ("_bestTool", tool), ("_miningTime", time), ("_maxSizeInInventory", max),
        ("_obtainableBlock", data<BlockType.Mineable.BlockOption>(("_value", block)))
      )));
      return block;
    }
    var wood = kind<BlockTypeCraftable, Block>("Wood", MiningTool.Axe, MiningTime.Normal, max: 2);
    var stone = kind<BlockTypeCraftable, Block>("Stone", MiningTool.Pickaxe, MiningTime.Slow);
    var brick = kind<BlockType, Block>("Brick", MiningTool.Pickaxe, MiningTime.Normal);
    var laser = kind<BlockTypeLaser, Block>("Laser", MiningTool.Pickaxe, MiningTime.Fast);
    var sand = kind<BlockType, SandBlock>("Sand", MiningTool.Shovel, MiningTime.Fast);
    var water = kind<BlockType, LiquidBlock>("Water", MiningTool.WaterBucket, MiningTime.Normal, destroyable: false);
    var bedrock = kind<BlockType, Block>("Bedrock", MiningTool.Pickaxe, MiningTime.Normal, destroyable: false);

    var levelGO = s.go("Level");
    Block place(Block prefab, int x, int y) {
      var block = Object.Instantiate(prefab, levelGO.transform);
      block.name = $"{prefab.name}@{x},{y}";
      block.transform.position = new Vector3(x, y);
      return block;
    }
    for (var x = -4; x <= 12; x++) place(bedrock, x, 0);
    place(wood, 3, 1);
    var firstLesson = place(wood, 3, 2);
    place(wood, 4, 1);
    place(stone, 5, 1);
    var secondLesson = place(stone, 5, 2);
    var sandBlock = place(sand, 6, 3);
    var laserBlock = place(laser, 7, 1);
    place(water, 9, 1);
    place(water, 10, 1);
    var finish = s.go("Finish", levelGO);
    finish.transform.position = new Vector3(14, 1);

    var skeleton = s.prefab("Skeleton");
    var spine = s.add<SkeletonAnimation>(s.go("SkeletonSpine", skeleton));
    var agent = s.add<SimpleStateAgent>(skeleton,
      ("body", s.add<Rigidbody2D>(skeleton)), ("spineAnimation", spine), ("stateTime", new FRange(1, 2)), ("moveSpeed", 1f),
      ("stateAnimations", stateAnimations(("Idle", "idle", 1f), ("Walking", "walk", 1.5f), ("Die", "die", 1f), ("Hit", "hit", 2f)))
    );
    var creature = s.add<Creature>(skeleton,
      ("_type", Creature.CreatureType.Skeleton), ("_bodyTransform", spine.transform),
      ("_dieEvt", new[] { call(agent, "die"), call(skeleton, "SetActive") })
    );
    var spawner = s.add<CreatureSpawner>(s.go("NightSpawner", levelGO),
      ("_runOn", DayCycle.DayCycleState.Night),
      ("_killUponState", data<DayCycle.DayCycleStateOption>(("_isSome", true), ("_value", DayCycle.DayCycleState.Day))),
      ("creatures", new[] { creature }), ("maxSpawnedCreatures", 2u), ("spawnTimer", 1f),
      ("distanceFromPlayer", 3f), ("distanceToSpawn", 3f)
    );

    var hud = s.go("HUD");
    var sky = s.go("NightSky", hud);
    s.add<DayCycleTransitions>(sky, ("_funTweenManager", s.add<FunTweenManager>(sky,
      ("_target", s.add<Image>(sky)), ("_from", 0f), ("_to", 0.7f), ("_duration", 2f)
    )));
    TutorialBlocks.BlockWithEvents lesson(Block block, string done) =>
      data<TutorialBlocks.BlockWithEvents>(("_blockInScene", block), ("_onBlockDestroyed", show(hidden(done, hud))));
    var tutorial = s.go("Tutorial", levelGO);
    s.add<MiningTutorial>(tutorial,
      ("_tutorialBlocks", data<TutorialBlocks>(("_blocksWithEvents", new[] {
        lesson(firstLesson, "Lesson1Done"), lesson(secondLesson, "Lesson2Done")
      }))),
      ("onTutorialComplete", new[] { call(hidden("TutorialComplete", hud), "SetActive", true), call(tutorial, "SetActive") })
    );
    var collected = hidden("ItemsCollected", hud);
    s.add<ItemsToCollect>(s.go("Items", levelGO),
      ("_list", new[] { sandBlock.gameObject, laserBlock.gameObject }),
      ("_onComplete", show(collected).Append(call(s.add<ScaleTween>(collected,
        ("duration", 0.5f), ("scale", new Vector3(1.5f, 1.5f, 1))), "invoke")).ToArray())
    );
    var level = s.add<MinecraftLevel>(levelGO, ("_finish", finish.transform),
      ("_dayCycleBindings", data<DayCycleBindings>(("_dayDuration", 20f), ("_nightDuration", 20f),
        ("_transitionDuration", 2f), ("_creatureSpawners", new[] { spawner }))),
      ("_miningTutorial", data<UnityOptionMiningTutorial>(("_value", tutorial.GetComponent<MiningTutorial>())))
    );

    var carGO = s.go("Car");
    carGO.transform.position = new Vector3(0, 1);
    var carBody = s.add<Rigidbody2D>(carGO);
    var car = s.add<Car>(carGO, ("_body", carBody));
    WaterFloatBoat floater(string name, float y) {
      var go = s.go(name, carGO);
      go.transform.localPosition = new Vector3(0, y);
      return s.add<WaterFloatBoat>(go);
    }
    var jump = s.add<MinecraftCarJump>(carGO, ("body", carBody), ("jumpForce", 300f),
      ("references", new[] { s.add<CarJumpColliderReference>(s.go("Wheels", carGO)) }),
      ("_topFloaters", new[] { floater("Roof", 0.4f) }), ("_bottomFloaters", new[] { floater("Keel", -0.4f) })
    );
    var toggleJump = call(jump, "toggleJump");
    s.add<UIHoldForwarder>(s.go("JumpButton", hud)).isHeldDown.changes().subscribe(_ => toggleJump.invoke());
    var arrow = s.go("FinishArrow", hud);
    s.add<FinishLineIndicator>(arrow, ("parent", arrow.transform), ("target", finish.transform));

    var cameraGO = s.go("Camera");
    cameraGO.transform.position = new Vector3(4, 3, -10);
    s.camera = s.add<Camera>(cameraGO);
    s.touchZone = s.go("TouchZone", hud);

    var indicatorGO = s.prefab("MiningIndicator");
    var breaking = s.go("Breaking", indicatorGO);
    VisualMineEffect tool(string name) {
      var go = hidden(name, indicatorGO);
      return s.add<VisualMineEffect>(go, ("_spriteRenderer", s.add<SpriteRenderer>(go)),
        ("_onStart", show(go)), ("_onStop", new[] { call(go, "SetActive") }));
    }
    MiningSpeedData speed(string visual) => data<MiningSpeedData>(("_visual", sprite(visual)));
    T upgradable<T>(string name) where T : Upgradable<MiningSpeedData, MiningSpeedDataWithPrice> =>
      asset<T>(name, ("_initialValue", speed(name + "0")), ("_levels", new[] {
        data<MiningSpeedDataWithPrice>(("_data", speed(name + "1")), ("_price", 100u)),
        data<MiningSpeedDataWithPrice>(("_data", speed(name + "2")), ("_price", 300u))
      }));

    var inventoryGO = s.go("Inventory", hud);
    BlockInventory.Slot slot(Block block) {
      var go = s.go("Slot" + block.name, inventoryGO);
      s.add<Image>(go, ("sprite", sprite(block.name.ToLower())));
      return data<BlockInventory.Slot>(("_block", block), ("_button", s.add<UIClickForwarder>(go)),
        ("_count", s.add<Text>(s.go(block.name + "Count", go))), ("_selected", s.go(block.name + "Selected", go)));
    }
    var toggle = s.go("MiningToggle", hud);
    var laserBar = s.go("LaserBar", hud);
    var pauseGO = s.prefab("PausePanel");
    var pauseMenu = s.go("PauseMenu", pauseGO);
    var goZone = s.go("Go", hud);
    var goImage = s.go("GoImage", goZone);

    var playUI = s.add<MinecraftPlayUI>(hud,
      ("blockPlacementZone", s.add<UIHoldForwarder>(s.touchZone)),
      ("miningGridIndicatorPrefab", s.add<BlockActionIndicator>(indicatorGO,
        ("breakingIndicatorGameObject", breaking), ("breakingIndicatorImage", s.add<Image>(breaking)),
        ("pickaxe", tool("Pickaxe")), ("axe", tool("Axe")), ("shovel", tool("Shovel")),
        ("waterBucket", tool("WaterBucket")), ("lavaBucket", tool("LavaBucket")))),
      ("inventory", s.add<BlockInventory>(inventoryGO, ("_slots", new[] { wood, stone, brick, laser, sand }.Select(slot).ToArray()))),
      ("miningToggleButton", s.add<ToggleBinding>(toggle, ("_button", s.add<UIClickForwarder>(toggle)),
        ("_enabledVisual", s.go("MiningOn", toggle)), ("_disabledVisual", s.go("MiningOff", toggle)))),
      ("laserModeProgressBarGO", laserBar),
      ("laserModeProgressBarFillImage", s.add<Image>(s.go("LaserFill", laserBar))),
      ("laserModeLineVisual", s.go("LaserLine").transform),
      ("collectedCoinsText", s.add<Text>(s.go("Coins", hud))),
      ("collectedCoinsImage", s.add<Image>(s.go("CoinIcon", hud))),
      ("backpack", asset<UpgradableBackpack>("backpack")),
      ("pickaxe", upgradable<UpgradablePickaxe>("pickaxe")), ("axe", upgradable<UpgradableAxe>("axe")),
      ("shovel", upgradable<UpgradableShovel>("shovel")), ("waterBucket", upgradable<UpgradableWaterBucket>("waterBucket")),
      ("lavaBucket", upgradable<UpgradableLavaBucket>("lavaBucket")),
      ("_minecraftPausePanel", data<MinecraftPlayUI.MinecraftPausePanelBindingPrefab>(("_prefab",
        s.add<MinecraftPausePanelBinding>(pauseGO, ("_pausePanelBinding", s.add<PausePanelBinding>(pauseGO,
          ("_pauseButton", s.add<UIClickForwarder>(s.go("Pause", pauseGO))),
          ("_resumeButton", s.add<UIClickForwarder>(s.go("Resume", pauseMenu))), ("_panel", pauseMenu))))))),
      ("_blockGridManagerParameters", data<BlockGridManagerParameters>(("_carSize", new Vector2(2, 1)),
        ("_craftingTable", asset<BlocksCraftingTable>("crafting", ("_crafting", new[] {
          new BlocksCraftingTable.CraftingType((BlockTypeCraftable) wood.blockType, (BlockTypeCraftable) stone.blockType, brick.blockType)
        }))))),
      ("laserModeDuration", 3f),
      ("onPlayerPlace", show(hidden("CarInTheWay", hud))),
      ("uIPosition", hud.transform),
      ("goZone", s.add<UIDownUp>(goZone, ("_up", s.go("GoUp", goZone)), ("_down", s.go("GoDown", goZone)))),
      ("_goButtonImage", s.add<Image>(goImage)), ("goButtonImageGO", goImage)
    );

    s.add<PlayScreen>(s.go("PlayScreen"), ("_level", level), ("_car", car), ("_camera", s.camera), ("_playUI", playUI),
      ("_world", s.add<WorldBinding>(s.go("World"))), ("_coins", 5u), ("_wasLevelFinishedBefore", levelFinishedBefore));
    s.start();
    return s;
  }
}
