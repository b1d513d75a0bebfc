/*
 * Tests a block-mining level built by MinecraftScene.build, which chooses whether the level counts
 * as finished before and the tool level. Touches in world cell coordinates become screen points
 * through the scene camera and go as pointer events to the touch zone, while Host.run advances the
 * clock. Checks read blocks through BlockGridManager.current, inventory counts from texts named
 * after each block type, and whether named objects exist. Besides mining, placing and crafting,
 * the tests cover the tutorial, day and night, creatures, the car's jump and the grid's helpers.
 */
using System.Linq;
using Assets.Code.Screens;
using Assets.Code.Screens.PlayUI;
using Code.Blocks;
using com.beltelor.LORVARELLib.Data;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("engine")]
public class MinecraftTests {
  Scene scene;

  Scene load(bool levelFinishedBefore = true, int toolLevel = 0) {
    Host.reset();
    return scene = MinecraftScene.build(levelFinishedBefore, toolLevel);
  }

  /// <summary>
  /// Visibility is checked by name among the Transforms that FindObjectsOfType returns, so a clone
  /// has to be looked up by its (Clone) name.
  /// </summary>
  static bool shown(string name) => Object.FindObjectsOfType<Transform>().Any(t => t.name == name);
  /// <summary>
  /// getBlock gives an optional block; exists is false when the cell is empty or holds another
  /// type.
  /// </summary>
  static bool blockAt(int x, int y, string type) =>
    BlockGridManager.current.get.getBlock(new Point2D(x, y)).exists(b => b.blockType.name == type);
  string count(string type) => scene[type + "Count"].GetComponent<Text>().text;
  void press(float x, float y) => Host.pointerDown(scene.touchZone, scene.camera.WorldToScreenPoint(new Vector3(x, y)));
  void release() => Host.pointerUp(scene.touchZone, default);
  Creature[] creatures => Object.FindObjectsOfType<Creature>();
  Rigidbody2D carBody => scene["Car"].GetComponent<Rigidbody2D>();

  [Fact] public void miningFillsTheIndicatorWithTheToolThenMovesTheBlockIntoTheInventory() {
    load();
    scene.exec("touch 4 1");
    Host.run(0.5f);
    Assert.True(shown("Breaking") && shown("Axe"));
    // Halfway through the 1 s that Wood takes, the indicator is half full. By 1.1 s the block is
    // gone and counted.
    Assert.Equal(0.5f, scene["Breaking"].GetComponent<Image>().fillAmount, 0.05f);
    Host.run(0.6f);
    scene.exec("release");
    Assert.False(blockAt(4, 1, "Wood") || shown("Breaking") || shown("Axe"));
    Assert.Equal("1", count("Wood"));
  }

  [Fact] public void releasingEarlyCancelsMining() {
    load();
    // Stone needs more than 1 s (other tests hold it 2.1 s), so releasing at 1 s leaves it in
    // place and the count at 0.
    scene.exec("hold 5 1 1");
    Assert.True(blockAt(5, 1, "Stone"));
    Assert.False(shown("Breaking") || shown("Pickaxe"));
    Assert.Equal("0", count("Stone"));
  }

  [Fact] public void aFullInventoryShowsTheBlocksEffectInsteadOfMining() {
    load();
    scene.exec("hold 3 1 1.1");
    scene.exec("hold 3 2 1.1");
    press(4, 1);
    Host.run(1.5f);
    // After the two Wood mined above, a third shows the InventoryFull effect instead of the
    // indicator, and the count stays 2.
    Assert.True(shown("InventoryFull(Clone)"));
    Assert.False(shown("Breaking"));
    release();
    Assert.True(blockAt(4, 1, "Wood"));
    Assert.Equal("2", count("Wood"));
  }

  [Fact] public void nonDestroyableBlocksAreLeftAlone() {
    load();
    press(9, 0);
    Host.run(3);
    Assert.False(shown("Breaking"));
    release();
    Assert.True(blockAt(9, 0, "Water"));
  }

  [Fact] public void placingTakesOneBlockPerTouchAndNothingFromAnEmptyInventory() {
    load();
    scene.exec("hold 4 1 1.1");
    scene.exec("hold 3 2 1.1");
    scene.exec("tap SlotWood");
    Assert.True(shown("MiningOff"));
    press(4, 2);
    Host.run(0.2f);
    // A second press without a release places nothing, so each touch uses one block.
    press(4, 3);
    Host.run(0.2f);
    release();
    Assert.True(blockAt(4, 2, "Wood"));
    Assert.False(blockAt(4, 3, "Wood"));
    Assert.Equal("1", count("Wood"));
    scene.exec("hold 4 3 0.2");
    scene.exec("hold 4 4 0.2");
    Assert.True(blockAt(4, 3, "Wood"));
    Assert.False(blockAt(4, 4, "Wood"));
    Assert.Equal("0", count("Wood"));
  }

  [Fact] public void placingOnTheCarsCellFiresOnPlayerPlace() {
    load();
    scene.exec("hold 4 1 1.1");
    scene.exec("tap SlotWood");
    // Cell 1,1 is under the car, so placing there shows CarInTheWay and keeps the Wood.
    scene.exec("hold 1 1 0.2");
    Assert.True(shown("CarInTheWay"));
    Assert.Equal("1", count("Wood"));
  }

  [Fact] public void placingACraftableOntoAnotherMakesTheRecipesResult() {
    load();
    scene.exec("hold 4 1 1.1");
    scene.exec("tap SlotWood");
    // Wood placed onto the Stone at 7,1 is crafted into Laser, using the only Wood.
    scene.exec("hold 7 1 0.2");
    Assert.True(blockAt(7, 1, "Laser"));
    Assert.Equal("0", count("Wood"));
  }

  [Fact] public void craftingWorksInEitherOrderAndOnlyWithARecipe() {
    load();
    scene.exec("hold 4 1 1.1");
    scene.exec("hold 3 2 1.1");
    scene.exec("tap SlotWood");
    // Wood onto Wood has no recipe, so the cell stays Wood and nothing is used. Stone mined at 7,1
    // is then placed onto this Wood to give Laser, the reverse order.
    scene.exec("hold 3 1 0.2");
    Assert.True(blockAt(3, 1, "Wood"));
    Assert.Equal("2", count("Wood"));
    scene.exec("tap MiningToggle");
    scene.exec("hold 7 1 2.1");
    scene.exec("tap SlotStone");
    scene.exec("hold 3 1 0.2");
    Assert.True(blockAt(3, 1, "Laser"));
  }

  [Fact] public void aLaserBlockDestroysHeldBlocksAtOnceUntilItsBarRunsOut() {
    load();
    scene.exec("hold 4 1 1.1");
    scene.exec("tap SlotWood");
    scene.exec("hold 7 1 0.1");
    // Making a Laser turns on the laser bar and line. A held block is then destroyed within one
    // frame, and within 3 s the bar runs out and mining mode returns.
    Assert.True(shown("LaserBar") && shown("LaserLine"));
    press(3, 1);
    Host.step();
    release();
    Assert.False(blockAt(3, 1, "Wood"));
    Host.run(3);
    Assert.False(shown("LaserBar") || shown("LaserLine"));
    Assert.True(shown("MiningOn"));
  }

  [Fact] public void toolVisualsFollowTheUpgradeLevelUpToTheLast() {
    string visual(int level) {
      load(toolLevel: level);
      return Object.FindObjectsOfType<BlockActionIndicator>().Single().GetComponentsInChildren<VisualMineEffect>(true)
        .Single(e => e.name == "Pickaxe").spriteRenderer.sprite.name;
    }
    // Level 2 also shows pickaxe1, so a level past the last sprite uses the last one.
    Assert.Equal(new[] { "pickaxe0", "pickaxe1", "pickaxe1" }, new[] { 0, 1, 2 }.Select(visual));
  }

  [Fact] public void coinsAreShownAndThePausePanelPausesAndResumes() {
    load();
    Assert.Equal("5", scene["Coins"].GetComponent<Text>().text);
    scene.exec("tap Pause");
    Assert.Equal(PlayUI.PauseState.PAUSED, PlayScreen.instance.get.pauseState.value);
    Assert.True(shown("PauseMenu"));
    Assert.Equal(0, Time.timeScale);
    scene.exec("tap Resume");
    Assert.Equal(PlayUI.PauseState.RUNNING, PlayScreen.instance.get.pauseState.value);
    Assert.False(shown("PauseMenu"));
  }

  [Fact] public void nightSpawnsCappedCreaturesNearThePlayerAndDayKillsThem() {
    load();
    // No creature exists before 21.5 s. The first appears by 23.15 s and the second 1 s later,
    // each 3 to 6 units from x 0.
    Host.run(21.5f);
    Assert.Empty(creatures);
    for (var spawned = 1; spawned <= 2; spawned++) {
      Host.run(spawned == 1 ? 1.65f : 1);
      Assert.Equal(spawned, creatures.Length);
      Assert.All(creatures, c => Assert.InRange(System.Math.Abs(c.transform.position.x), 3, 6));
    }
    creatures[0].gameObject.SetActive(false);
    Host.run(1.1f);
    // After one is deactivated, the count is two again 1.1 s later and stays at that cap for 10 s;
    // 10 s further on, none are left.
    Assert.Equal(2, creatures.Length);
    Host.run(10);
    Assert.Equal(2, creatures.Length);
    Host.run(10);
    Assert.Empty(creatures);
  }

  [Fact] public void theSkyDarkensTowardNightAndBrightensTowardDay() {
    load();
    var sky = scene["NightSky"].GetComponent<Image>();
    Assert.Equal(0, sky.color.a);
    Host.run(21);
    // Alpha is 0.35 at 21 s and 0.7 at 23 s, then 0.35 at 43 s and 0 at 45 s, so the sky is fully
    // dark when the first creatures appear.
    Assert.Equal(0.35f, sky.color.a, 0.05f);
    Host.run(2);
    Assert.Equal(0.7f, sky.color.a, 0.01f);
    Host.run(20);
    Assert.Equal(0.35f, sky.color.a, 0.05f);
    Host.run(2);
    Assert.Equal(0, sky.color.a, 0.01f);
  }

  [Fact] public void creaturesIdleAndWalkInTurnsAndPlayHitAndDie() {
    load();
    var agent = Object.Instantiate(scene["Skeleton"]).GetComponent<SimpleStateAgent>();
    var spine = agent.GetComponentInChildren<SkeletonAnimation>();
    var walked = false;
    // 1800 steps of 1/60 s cover 30 s. walked becomes true only if x changes while walk is
    // playing.
    var seen = Enumerable.Range(0, 1800).Select(_ => {
      var x = agent.transform.position.x;
      Host.step();
      walked |= spine.AnimationName == "walk" && agent.transform.position.x != x;
      return spine.AnimationName;
    }).ToHashSet();
    Assert.Subset(seen, new[] { "idle", "walk" }.ToHashSet());
    Assert.True(walked);
    agent.hit();
    Assert.Equal(("hit", 2.5f), (spine.AnimationName, spine.timeScale));
    agent.die();
    Assert.Equal("die", spine.AnimationName);
  }

  [Fact] public void theTutorialAllowsOnlyItsBlocksAndCompletesAfterAll() {
    load(levelFinishedBefore: false);
    scene.exec("hold 4 1 1.1");
    // Before the tutorial reaches it, the Wood at 4,1 cannot be mined. The Wood at 3,2 completes
    // lesson 1 and the Stone at 5,1 lesson 2, after which 4,1 can be mined.
    Assert.True(blockAt(4, 1, "Wood"));
    scene.exec("hold 3 2 1.1");
    Assert.True(shown("Lesson1Done"));
    Assert.False(shown("TutorialComplete"));
    scene.exec("hold 5 1 2.1");
    Assert.True(shown("Lesson2Done") && shown("TutorialComplete"));
    scene.exec("hold 4 1 1.1");
    Assert.False(blockAt(4, 1, "Wood"));
  }

  [Fact] public void tutorialBlocksMustBeMinedInOrder() {
    load(levelFinishedBefore: false);
    scene.exec("hold 5 1 2.1");
    Assert.True(blockAt(5, 1, "Stone"));
  }

  [Fact] public void aLevelFinishedBeforeSkipsTheTutorial() {
    load();
    Assert.False(shown("Tutorial"));
    scene.exec("hold 5 1 2.1");
    // With the level finished before, no Tutorial exists, and the Stone at 5,1 is mined without a
    // lesson.
    Assert.False(blockAt(5, 1, "Stone") || shown("Lesson2Done"));
  }

  [Fact] public void destroyingEveryItemCompletesTheListOnce() {
    load();
    Host.run(1);
    scene.exec("hold 6 1 0.6");
    Assert.False(shown("ItemsCollected"));
    scene.exec("hold 7 1 2.1");
    Assert.True(shown("ItemsCollected"));
    Host.run(0.5f);
    // Mining 6,1 alone is not enough. Once 7,1 is mined too, ItemsCollected appears and reaches
    // scale 2 in 0.5 s, and no ItemsToCollect remains.
    Assert.Equal(2, scene["ItemsCollected"].transform.localScale.x, 2);
    Assert.Empty(Object.FindObjectsOfType<ItemsToCollect>());
  }

  [Fact] public void sandFallsOneCellAtATimeUntilItRests() {
    load();
    Host.run(0.3f);
    Assert.True(blockAt(6, 2, "Sand"));
    Host.run(1);
    Assert.True(blockAt(6, 1, "Sand"));
    // The sand object keeps the name of its starting cell 6,3. It is at 6,2 by 0.3 s and rests at
    // 6,1, whose world position is (6, 1).
    Assert.Equal(new Vector3(6, 1), scene["Sand@6,3"].transform.position);
  }

  [Fact] public void theCarJumpsOnlyWithGroundContact() {
    load();
    scene.exec("hold JumpButton 0.1");
    Assert.Equal(0, carBody.velocity.y);
    scene.exec("collide Wheels 0 1");
    scene.exec("collide Wheels -1 0 Stone@5,1");
    scene.exec("leave Wheels Stone@5,1");
    scene.exec("hold JumpButton 0.1");
    // Ground contact on the wheels or on the body both allow the jump, which sets an upward speed
    // of 5.
    Assert.Equal(5, carBody.velocity.y, 3);
    carBody.velocity = Vector2.zero;
    scene.exec("collide Car 0 1");
    scene.exec("collide Car -1 0");
    scene.exec("hold JumpButton 0.1");
    Assert.Equal(5, carBody.velocity.y, 3);
  }

  [Fact] public void theJumpIsWeakerInWater() {
    load();
    scene["Car"].transform.position = new Vector3(9, 0.5f);
    scene.exec("collide Car 0 1");
    scene.exec("hold JumpButton 0.1");
    // In water the jump is 0.75 of the normal 5, which gives 3.75.
    Assert.Equal(3.75f, carBody.velocity.y, 3);
  }

  [Fact] public void jumpingRightsAnUpsideDownCar() {
    load();
    var car = scene["Car"].transform;
    car.rotation = Quaternion.Euler(0, 0, 170);
    scene.exec("hold JumpButton 0.1");
    // up.y starts at cos 170°, about -0.985. Above -0.5 means the car has turned to within 120° of
    // upright.
    Assert.True(car.up.y > -0.5f);
  }

  [Fact] public void aSubmergedRoofLiftsTheBoatWhileJumpIsHeld() {
    load();
    scene.exec("move Car 9 0");
    scene.exec("hold JumpButton 0.5");
    Assert.True(carBody.transform.position.y > 0.5f);
  }

  [Fact] public void theFinishArrowFollowsTheCarAndTurnsTowardTheFinish() {
    load();
    scene.exec("move Car 14 -9");
    // At (14, -9) the arrow's right vector points straight down, toward the finish.
    Assert.Equal(-1, (scene["FinishArrow"].transform.rotation * Vector3.right).y, 3);
  }

  [Fact] public void aScaleTweenScalesOverItsDurationAndStopsWhenDisabled() {
    load();
    var go = scene["ItemsCollected"];
    go.SetActive(true);
    go.GetComponent<ScaleTween>().invoke();
    Host.run(0.25f);
    // Halfway through the tween the scale is 1.5. Deactivating and reactivating the object stops
    // the tween, so 0.5 s later the scale is still 1.5.
    Assert.Equal(1.5f, go.transform.localScale.x, 0.05f);
    go.SetActive(false);
    go.SetActive(true);
    Host.run(0.5f);
    Assert.Equal(1.5f, go.transform.localScale.x, 0.05f);
  }

  [Fact] public void gridAndWorldPositionsConvertWithOriginAndCellSize() {
    load();
    using var grid = new BlockGridManager(new BlockGridManager.Args(
      new Vector2(1, -1), 0.5f, 1, new Vector2(2, 1), new CreatureSpawner[0],
      scene["Car"].GetComponent<Assets.Code.Cars.Car>(), scene["Level"].GetComponent<MinecraftLevel>()
    ));
    // With (1, -1) as origin and 0.5 as cell size: x = (2.2 - 1) / 0.5 = 2.4 → 2 and y = (0.1 + 1)
    // / 0.5 = 2.2 → 2. Going back, 1 + 2 · 0.5 = 2 and -1 + 2 · 0.5 = 0.
    Assert.Equal(new Point2D(2, 2), grid.worldToGridPos(new Vector2(2.2f, 0.1f)));
    Assert.Equal(new Vector3(2, 0), grid.gridToWorldPos(new Point2D(2, 2)));
    Assert.True(grid.carIntersectsWithSquare(new Point2D(-3, 4)));
    Assert.False(grid.carIntersectsWithSquare(new Point2D(1, 4)));
  }

  [Fact] public void monsterSpawnsOnAFreeSpotAtTheDistanceOrNowhere() {
    load();
    var grid = BlockGridManager.current.get;
    // Each of 20 spawn positions has |x| equal to 5 and lies on an empty cell with a block below.
    // At distance 40 there is no position.
    Assert.All(Enumerable.Range(0, 20).Select(_ => grid.getMonsterSpawnPosition(5, 0.5f).get), position => {
      var cell = grid.worldToGridPos(position);
      Assert.Equal(5, System.Math.Abs(position.x), 0.01f);
      Assert.True(grid.getBlock(cell).isNone && grid.getBlock(new Point2D(cell.x, cell.y - 1)).isSome);
    });
    Assert.True(grid.getMonsterSpawnPosition(40, 1).isNone);
  }
}
