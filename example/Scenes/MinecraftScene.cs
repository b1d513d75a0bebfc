/*
 * Builds the whole minecraft level in one method and ends by adding the PlayScreen and starting
 * the scene. It makes block kinds as prefabs with type assets, a ground row and placed blocks, a
 * skeleton for the night spawner, and the HUD with tutorial and item goals. It also makes a car
 * that jumps and floats, and the MinecraftPlayUI with inventory and upgradable tools. All local
 * functions share the same Scene s. Block kinds must exist before they are placed or given slots,
 * and some objects are later found by name through s[...].
 */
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
using static Scene;
using Object = UnityEngine.Object;

// The minecraft level as the editor saved it.
public static class MinecraftScene {
  /// <summary>
  /// Creates a ScriptableObject of type T, names it, and sets the given fields on it through
  /// Host.set.
  /// </summary>
  static T asset<T>(string name, params (string, object)[] fields) where T : ScriptableObject {
    var a = ScriptableObject.CreateInstance<T>();
    a.name = name;
    Host.set(a, fields);
    return a;
  }

  /// <summary>
  /// Wraps one MethodCodeEvent that calls method on target with a bool argument, false by default;
  /// show passes true, so call(go, "SetActive") hides go.
  /// </summary>
  static CodeEvent[] call(Object target, string method, bool argument = false) =>
    new CodeEvent[] { data<MethodCodeEvent>(("_target", target), ("_method", method), ("_argument", argument)) };

  /// <summary>
  /// StateAnimation is a non-public type nested in SimpleStateAgent, so it is reached by
  /// reflection. Entry i gets the state enum value numbered i and time scale 1 + i/2, so idle,
  /// walk, die and hit get 1, 1.5, 2 and 2.5.
  /// </summary>
  static Array stateAnimations(params string[] names) {
    var type = typeof(SimpleStateAgent).GetNestedType("StateAnimation", BindingFlags.NonPublic);
    var array = Array.CreateInstance(type, names.Length);
    for (var i = 0; i < names.Length; i++) {
      var value = Activator.CreateInstance(type);
      Host.set(value, ("state", Enum.ToObject(type.GetField("state").FieldType, i)), ("name", names[i]), ("timeScale", 1 + i / 2f));
      array.SetValue(value, i);
    }
    return array;
  }

  public static Scene build(bool levelFinishedBefore = false, int toolLevel = 0) {
    var s = new Scene();
    var playScreen = s.go("PlayScreen");
    T add<T>(string name, GameObject parent, params (string, object)[] fields) where T : Component =>
      s.add<T>(s.go(name, parent), fields);
    GameObject hidden(string name, GameObject parent) {
      var go = s.go(name, parent);
      go.SetActive(false);
      return go;
    }
    CodeEvent[] show(GameObject go) => call(go, "SetActive", true);
    Sprite sprite(string name) => new Sprite { name = name };

    // One InventoryFull effect under the Effects prefab is shared by every block kind.
    var fullEffect = add<SpriteRenderer>("InventoryFull", s.prefab("Effects"), ("sprite", sprite("full"))).gameObject;
    // Each kind gets a type asset, a prefab with a sprite named in lower case, and the block
    // component. The type is then made mineable with the given tool, time and inventory cap (5
    // unless given), and with the block itself as what mining yields, which can only be set once
    // the block exists.
    Block kind<TType, TBlock>(string name, MiningTool tool, MiningTime time, uint max = 5, bool destroyable = true)
      where TType : BlockType where TBlock : Block {
      var type = asset<TType>(name, ("_destroyable", destroyable));
      var go = s.prefab(name);
      s.add<SpriteRenderer>(go, ("sprite", sprite(name.ToLower())));
      var block = s.add<TBlock>(go, ("_blockType", type), ("_inventoryIsFullEffect", data<Block.EffectOption>(("_value", fullEffect))));
      Host.set(type.mineable, ("_isSome", true), ("_value", data<BlockType.Mineable>(("_bestTool", tool), ("_miningTime", time),
        ("_maxSizeInInventory", max), ("_obtainableBlock", data<BlockType.Mineable.BlockOption>(("_value", block))))));
      return block;
    }
    var wood = kind<BlockTypeCraftable, Block>("Wood", MiningTool.Axe, MiningTime.Normal, max: 2);
    var stone = kind<BlockTypeCraftable, Block>("Stone", MiningTool.Pickaxe, MiningTime.Slow);
    var laser = kind<BlockTypeLaser, Block>("Laser", MiningTool.Pickaxe, MiningTime.Fast, destroyable: false);
    var sand = kind<BlockType, SandBlock>("Sand", MiningTool.Shovel, MiningTime.Fast);
    var water = kind<BlockType, LiquidBlock>("Water", MiningTool.WaterBucket, MiningTime.Normal, destroyable: false);

    var levelGO = s.go("Level");
    // Copies a block prefab under Level at (x, y), named like "Stone@5,1".
    Block place(Block prefab, int x, int y) {
      var block = Object.Instantiate(prefab, levelGO.transform);
      block.name = $"{prefab.name}@{x},{y}";
      block.transform.position = new Vector3(x, y);
      return block;
    }
    // The ground row runs from x -4 to 12 at y 0, 17 blocks: stone, except water at x 9 and 10.
    for (var x = -4; x <= 12; x++) place(x is 9 or 10 ? water : stone, x, 0);
    place(wood, 3, 1);
    place(wood, 4, 1);
    place(laser, 12, 1);
    // The tutorial lessons are the wood at (3, 2) and the stone at (5, 1); the items to collect
    // are the sand at (6, 3) and the stone at (7, 1).
    var lessons = new[] { place(wood, 3, 2), place(stone, 5, 1) };
    var items = new[] { place(sand, 6, 3).gameObject, place(stone, 7, 1).gameObject };
    var finish = s.go("Finish", levelGO).transform;
    finish.position = new Vector3(14, 1);

    var skeleton = s.prefab("Skeleton");
    var spine = add<SkeletonAnimation>("SkeletonSpine", skeleton);
    var agent = s.add<SimpleStateAgent>(skeleton, ("body", s.add<Rigidbody2D>(skeleton)), ("spineAnimation", spine),
      ("stateTime", new FRange(1, 2)), ("moveSpeed", 1f), ("stateAnimations", stateAnimations("idle", "walk", "die", "hit")));
    // On death the creature first calls the agent's die and then SetActive(false) on the skeleton.
    var creature = s.add<Creature>(skeleton, ("_type", Creature.CreatureType.Skeleton), ("_bodyTransform", spine.transform),
      ("_dieEvt", call(agent, "die").Concat(call(skeleton, "SetActive")).ToArray()));
    // The spawner runs at night, caps spawned creatures at 2, with timer 1 and both distances 3.
    var spawner = add<CreatureSpawner>("NightSpawner", levelGO, ("_runOn", DayCycle.DayCycleState.Night),
      ("_killUponState", data<DayCycle.DayCycleStateOption>(("_isSome", true))), ("creatures", new[] { creature }),
      ("maxSpawnedCreatures", 2u), ("spawnTimer", 1f), ("distanceFromPlayer", 3f), ("distanceToSpawn", 3f));

    var hud = s.go("HUD");
    var sky = s.go("NightSky", hud);
    s.add<DayCycleTransitions>(sky, ("_funTweenManager", s.add<FunTweenManager>(sky,
      ("_target", s.add<Image>(sky, ("color", new Color(0, 0, 0, 0)))), ("_from", 0f), ("_to", 0.7f), ("_duration", 2f))));
    // Destroying lesson block i shows the hidden Lesson(i+1)Done object; tutorial completion shows
    // TutorialComplete.
    var tutorial = add<MiningTutorial>("Tutorial", levelGO, ("onTutorialComplete", show(hidden("TutorialComplete", hud))),
      ("_tutorialBlocks", data<TutorialBlocks>(("_blocksWithEvents", lessons.Select((block, i) => data<TutorialBlocks.BlockWithEvents>(
        ("_blockInScene", block), ("_onBlockDestroyed", show(hidden($"Lesson{i + 1}Done", hud))))).ToArray()))));
    var collected = hidden("ItemsCollected", hud);
    var scaleTween = s.add<ScaleTween>(collected, ("duration", 0.5f), ("scale", new Vector3(2, 2, 1)));
    // When the items are collected, ItemsCollected is shown and then its scale tween to (2, 2, 1)
    // over 0.5 is invoked.
    add<ItemsToCollect>("Items", levelGO, ("_list", items), ("_onComplete", show(collected).Concat(call(scaleTween, "invoke")).ToArray()));
    // Day and night last 20 each with a transition of 2, and the night spawner is bound to the
    // cycle.
    var level = s.add<MinecraftLevel>(levelGO, ("_finish", finish),
      ("_dayCycleBindings", data<DayCycleBindings>(("_dayDuration", 20f), ("_nightDuration", 20f),
        ("_transitionDuration", 2f), ("_creatureSpawners", new[] { spawner }))),
      ("_miningTutorial", data<UnityOptionMiningTutorial>(("_value", tutorial))));

    var car = s.go("Car");
    car.transform.position = new Vector3(0, 1);
    var carBody = s.add<Rigidbody2D>(car);
    // Adds one WaterFloatBoat child at local height y; the roof floater sits 0.4 above the car and
    // the keel 0.4 below.
    WaterFloatBoat[] floater(string name, float y) {
      var boat = add<WaterFloatBoat>(name, car);
      boat.transform.localPosition = new Vector3(0, y);
      return new[] { boat };
    }
    var jump = s.add<MinecraftCarJump>(car, ("body", carBody), ("jumpForce", 300f),
      ("references", new[] { add<CarJumpColliderReference>("Wheels", car) }),
      ("_topFloaters", floater("Roof", 0.4f)), ("_bottomFloaters", floater("Keel", -0.4f)));
    var toggleJump = call(jump, "toggleJump");
    add<UIHoldForwarder>("JumpButton", hud).isHeldDown.changes().subscribe(_ => toggleJump.invoke());
    var arrow = s.go("FinishArrow", car).transform;
    arrow.localPosition = Vector3.zero;
    s.add<FinishLineIndicator>(arrow.gameObject, ("parent", arrow), ("target", finish));

    // The camera has no parent and sits at (4, 3, -10).
    s.camera = add<Camera>("Camera", null);
    s.camera.transform.position = new Vector3(4, 3, -10);
    s.touchZone = s.go("TouchZone", hud);

    var indicator = s.prefab("MiningIndicator");
    var breaking = s.go("Breaking", indicator);
    // Each tool effect starts hidden, is shown by its start event and hidden again by its stop
    // event.
    VisualMineEffect tool(string name) {
      var go = hidden(name, indicator);
      return s.add<VisualMineEffect>(go, ("_spriteRenderer", s.add<SpriteRenderer>(go)), ("_onStart", show(go)), ("_onStop", call(go, "SetActive")));
    }
    MiningSpeedData speed(string visual) => data<MiningSpeedData>(("_visual", sprite(visual)));
    // Each tool asset starts with the visual named name + "0", has one level whose visual is name
    // + "1", and gets its level pref set to toolLevel.
    T upgradable<T>(string name) where T : Upgradable<MiningSpeedData, MiningSpeedDataWithPrice> {
      var tool = asset<T>(name,
        ("_initialValue", speed(name + "0")), ("_levels", new[] { data<MiningSpeedDataWithPrice>(("_data", speed(name + "1"))) }));
      tool.levelPref.strict.value = toolLevel;
      return tool;
    }
    var inventory = s.go("Inventory", hud);
    // Makes an inventory button named "Slot" plus the block's name, showing the block's sprite,
    // with a count text and a selected marker as children.
    BlockInventory.Slot slot(Block block) {
      var button = add<UIClickForwarder>("Slot" + block.name, inventory);
      s.add<Image>(button.gameObject, ("sprite", block.GetComponent<SpriteRenderer>().sprite));
      return data<BlockInventory.Slot>(("_block", block), ("_button", button),
        ("_count", add<Text>(block.name + "Count", button.gameObject)), ("_selected", s.go(block.name + "Selected", button.gameObject)));
    }
    var toggle = s.go("MiningToggle", hud);
    var laserBar = s.go("LaserBar", hud);
    var pausePanel = s.prefab("PausePanel");
    var pauseMenu = s.go("PauseMenu", pausePanel);
    var goZone = s.go("Go", hud);

    // Argument order counts: "GoImage" is looked up by name at the end of the list, after it was
    // created earlier in the same list. The crafting table has one entry built from the wood,
    // stone and laser types; the casts to BlockTypeCraftable hold because kind made wood and stone
    // with that type.
    var playUI = s.add<MinecraftPlayUI>(hud,
      ("blockPlacementZone", s.add<UIHoldForwarder>(s.touchZone)),
      ("miningGridIndicatorPrefab", s.add<BlockActionIndicator>(indicator,
        ("breakingIndicatorGameObject", breaking), ("breakingIndicatorImage", s.add<Image>(breaking)),
        ("pickaxe", tool("Pickaxe")), ("axe", tool("Axe")), ("shovel", tool("Shovel")),
        ("waterBucket", tool("WaterBucket")), ("lavaBucket", tool("LavaBucket")))),
      ("inventory", s.add<BlockInventory>(inventory, ("_slots", new[] { wood, stone, laser, sand }.Select(slot).ToArray()))),
      ("miningToggleButton", s.add<ToggleBinding>(toggle, ("_button", s.add<UIClickForwarder>(toggle)),
        ("_enabledVisual", s.go("MiningOn", toggle)), ("_disabledVisual", s.go("MiningOff", toggle)))),
      ("laserModeProgressBarGO", laserBar), ("laserModeProgressBarFillImage", add<Image>("LaserFill", laserBar)),
      ("laserModeLineVisual", s.go("LaserLine").transform),
      ("collectedCoinsText", add<Text>("Coins", hud)), ("collectedCoinsImage", add<Image>("CoinIcon", hud)),
      ("backpack", asset<UpgradableBackpack>("backpack")),
      ("pickaxe", upgradable<UpgradablePickaxe>("pickaxe")), ("axe", upgradable<UpgradableAxe>("axe")),
      ("shovel", upgradable<UpgradableShovel>("shovel")), ("waterBucket", upgradable<UpgradableWaterBucket>("waterBucket")),
      ("lavaBucket", upgradable<UpgradableLavaBucket>("lavaBucket")),
      ("_minecraftPausePanel", data<MinecraftPlayUI.MinecraftPausePanelBindingPrefab>(("_prefab",
        s.add<MinecraftPausePanelBinding>(pausePanel, ("_pausePanelBinding", s.add<PausePanelBinding>(pausePanel,
          ("_pauseButton", add<UIClickForwarder>("Pause", pausePanel)),
          ("_resumeButton", add<UIClickForwarder>("Resume", pauseMenu)), ("_panel", pauseMenu))))))),
      ("_blockGridManagerParameters", data<BlockGridManagerParameters>(("_carSize", new Vector2(2, 1)),
        ("_craftingTable", asset<BlocksCraftingTable>("crafting", ("_crafting", new[] {
          new BlocksCraftingTable.CraftingType((BlockTypeCraftable) wood.blockType, (BlockTypeCraftable) stone.blockType, laser.blockType)
        }))))),
      ("laserModeDuration", 3f), ("onPlayerPlace", show(hidden("CarInTheWay", hud))), ("uIPosition", hud.transform),
      ("goZone", s.add<UIDownUp>(goZone, ("_up", s.go("GoUp", goZone)), ("_down", s.go("GoDown", goZone)))),
      ("_goButtonImage", add<Image>("GoImage", goZone)), ("goButtonImageGO", s["GoImage"]));

    // The car gets a plain Car on its Rigidbody2D, the play screen starts with 5 coins, and
    // levelFinishedBefore becomes _wasLevelFinishedBefore.
    s.add<PlayScreen>(playScreen, ("_level", level), ("_car", s.add<Car>(car, ("_body", carBody))), ("_camera", s.camera),
      ("_playUI", playUI), ("_world", add<WorldBinding>("World", null)), ("_coins", 5u), ("_wasLevelFinishedBefore", levelFinishedBefore));
    s.start();
    return s;
  }
}
