/*
 * Tests the standard, RC, skateboard and tank driving scenes. They are driven with pointer events,
 * scene.exec commands such as hold, tap, wait, collide and press, and Host stepping. load resets
 * Host before building, and checks read the car component on the object named Car, its
 * Rigidbody2D, and whether named UI objects are shown.
 */
using System.Linq;
using Assets.Code;
using Assets.Code.Cars;
using Assets.Code.Screens;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.PlayUI;
using com.beltelor.LORVARELGame.Components.Controller;
using TimeReturnGame.Scripts.Cars;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("engine")]
public class DriveTests {
  Scene scene;

  Scene load(System.Func<Scene> build) {
    Host.reset();
    return scene = build();
  }

  T car<T>() where T : BaseCar => scene["Car"].GetComponent<T>();
  PlayScreen screen => PlayScreen.instance.get;
  /// <summary>
  /// An object counts as shown when it is active in the hierarchy and either has no Image or has an
  /// enabled one. The Image test uses Unity's Object truthiness, so a missing component reads as
  /// shown.
  /// </summary>
  bool shown(string name) => scene[name].activeInHierarchy && scene[name].GetComponent<Image>() is var i && (!i || i.enabled);

  [Fact] public void standardGoDrivesForwardBackBrakesAndReleaseCoasts() {
    load(StandardScene.build);
    Host.pointerDown(scene["Go"], default);
    Host.run(1);
    Assert.True(shown("GoDown"));
    Assert.True(car<Car>().body.velocity.x > 5);
    Host.pointerUp(scene["Go"], default);
    Host.step();
    Assert.Equal(BaseCar.DriveMode.Nothing, car<Car>().input.driveMode);
    scene.exec("hold Back 3");
    Assert.True(car<Car>().body.velocity.x < 0);
  }

  [Fact] public void standardHealthBarFollowsHardHits() {
    load(StandardScene.build);
    scene.exec("hold Go 1");
    scene.exec("collide Car -1 0");
    // A hit after 1 s of driving costs one heart, 3 to 2. The 0.2 s run in
    // softContactsCostNoHealth costs none.
    Assert.Equal(2u, car<Car>().hp.value);
    Assert.False(shown("Heart3"));
    Assert.True(shown("Heart2"));
  }

  [Fact] public void standardUIFollowsMoveGUIUpAndGoEnabled() {
    load(StandardScene.build);
    screen.moveGUIUp.value = true;
    Assert.Equal(75, scene["UIPosition"].transform.localPosition.y);
    screen.goEnabled.value = false;
    Assert.False(shown("GoVisual"));
    scene.exec("hold Go 1");
    // With goEnabled off, neither holding Go nor pressing action a moves the car, so its x stays
    // 0.
    InputController.playerActions.a.IsPressed = true;
    Host.run(1);
    InputController.playerActions.a.IsPressed = false;
    Assert.Equal(0, car<Car>().transform.position.x);
  }

  [Fact] public void rcTurboBoostsForItsDurationThenRefillsOverItsCooldown() {
    load(RcScene.build);
    var flame = scene["Car"].GetComponentInChildren<ParticleSystem>();
    scene.exec("tap Turbo");
    // The turbo doubles the max speed from 8 to 16 for 2 s. At that point the refill is between
    // 0.4 and 0.5, and a tap while it refills does nothing; 3 s later the bar is full and the
    // turbo works again.
    Assert.Equal(16, car<Car>().maxSpeed);
    Assert.True(flame.emission.enabled);
    Assert.True(scene["TurboSound"].GetComponent<AudioSource>().isPlaying);
    scene.exec("wait 2");
    Assert.Equal(8, car<Car>().maxSpeed);
    Assert.False(flame.emission.enabled);
    Assert.InRange(scene["TurboFill"].GetComponent<Image>().fillAmount, 0.4f, 0.5f);
    scene.exec("hold Turbo 0.1");
    Assert.Equal(8, car<Car>().maxSpeed);
    scene.exec("wait 3");
    Assert.Equal(1, scene["TurboFill"].GetComponent<Image>().fillAmount);
    scene.exec("hold Turbo 0.1");
    Assert.Equal(16, car<Car>().maxSpeed);
  }

  [Fact] public void rcPlaceCountsRivalsThatFinishedFirst() {
    load(RcScene.build);
    scene.exec("hold Go 6");
    Assert.Equal(PlayScreen.PlayState.FINISHED, screen.playState.value);
    // #2 means one rival finished first, so the first-place badge stays hidden.
    Assert.Equal("#2", scene["PlaceText"].GetComponent<Text>().text);
    Assert.False(shown("FirstPlace"));
  }

  [Fact] public void skateboardJumpsOnlyOnTheGroundAndAfterItsCooldown() {
    load(SkateboardScene.build);
    var body = car<SkateboardCar>().body;
    scene.exec("tap Jump");
    Assert.Equal(0, body.velocity.y);
    scene.exec("collide Car 0 1");
    // A side contact with Finish enters and leaves after the ground contact, and the jump that
    // follows must still work.
    scene.exec("collide Car -1 0 Finish");
    scene.exec("leave Car Finish");
    scene.exec("tap Jump");
    var jumped = body.velocity.y;
    Assert.True(jumped > 0);
    scene.exec("tap Jump");
    // A second tap within the cooldown adds no speed. After 1 s the cooldown is over and the next
    // jump exceeds the first.
    Assert.True(body.velocity.y < jumped);
    scene.exec("wait 1");
    scene.exec("tap Jump");
    Assert.True(body.velocity.y > jumped);
  }

  [Fact] public void skateboardFullBarBuysABoostedInvulnerability() {
    load(SkateboardScene.build);
    scene.exec("hold Go 2");
    scene.exec("tap Shield");
    // A Shield tap before the bar is full changes nothing: max speed stays 8, and Block5 lights
    // only after another second of driving.
    Assert.Equal(8, car<SkateboardCar>().maxSpeed);
    Assert.False(shown("Block5"));
    scene.exec("hold Go 1");
    Assert.True(shown("Block5"));
    scene.exec("tap Shield");
    Assert.False(shown("Block1"));
    Assert.Equal(14, car<SkateboardCar>().maxSpeed);
    scene.exec("collide Car -1 0");
    // While invulnerable, a hard hit leaves 3 hearts; 5 s later the boost has ended and max speed
    // is back to 8.
    Assert.Equal(3u, car<SkateboardCar>().hp.value);
    scene.exec("wait 5");
    Assert.Equal(8, car<SkateboardCar>().maxSpeed);
  }

  [Fact] public void skateboardKnockedDownGetsNoInputUntilItStandsUp() {
    load(SkateboardScene.build);
    scene.exec("hold Go 1");
    scene.exec("collide Car -1 0");
    var x = car<SkateboardCar>().transform.position.x;
    scene.exec("hold Go 1");
    Assert.Equal(x, car<SkateboardCar>().transform.position.x);
    scene.exec("wait 1");
    scene.exec("hold Go 1");
    Assert.True(car<SkateboardCar>().transform.position.x > x + 1);
  }

  [Fact] public void skateboardPausePausesItsSounds() {
    load(SkateboardScene.build);
    var push = scene["PushSound"].GetComponent<AudioSource>();
    Host.pointerDown(scene["Go"], default);
    Host.step();
    Assert.True(push.isPlaying);
    var pause = scene["PlayUI"].GetComponentInChildren<PausePanelBinding>();
    Host.click(pause.pauseButton.gameObject);
    Assert.False(push.isPlaying);
    Assert.True(pause.panel.activeSelf);
    Assert.Equal(0, Time.timeScale);
    Host.click(pause.resumeButton.gameObject);
    Assert.True(push.isPlaying);
  }

  [Fact] public void tankCannonTiltsAtItsSpeedWithinTheBindingLimits() {
    load(TankScene.build);
    var cannon = scene["Turret"].GetComponent<TankCannonBinding>().cannon;
    // Maps eulerAngles.z from 0..360 to -180..180; for example 355 gives (535 % 360) - 180 = -5.
    float angle() => (cannon.localRotation.eulerAngles.z + 180) % 360 - 180;
    scene.exec("press right 0.5");
    // Half a second of tilting lands between 21 and 24 degrees. A further second would pass 40, so
    // 40 is the upper limit, and 2 s to the left stops at the lower limit of -5.
    Assert.InRange(angle(), 21, 24);
    scene.exec("press right 1");
    Assert.Equal(40, angle(), 2);
    scene.exec("press left 2");
    Assert.Equal(-5, angle(), 2);
  }

  [Fact] public void driveModeNeedsExactlyOnePedal() {
    Assert.Equal(BaseCar.DriveMode.Forward, BaseCar.driveMode(true, false));
    Assert.Equal(BaseCar.DriveMode.Backward, BaseCar.driveMode(false, true));
    Assert.Equal(BaseCar.DriveMode.Nothing, BaseCar.driveMode(true, true));
    Assert.Equal(BaseCar.DriveMode.Nothing, BaseCar.driveMode(false, false));
  }

  [Fact] public void carNeverAcceleratesPastItsMaxSpeed() {
    load(StandardScene.build);
    car<Car>().body.drag = 0;
    scene.exec("hold Go 5");
    // With drag at 0, only the speed cap holds the velocity, which must end between 8 and 8.4.
    Assert.InRange(car<Car>().body.velocity.x, 8, 8.4f);
  }

  [Fact] public void softContactsCostNoHealth() {
    load(StandardScene.build);
    scene.exec("hold Go 0.2");
    scene.exec("collide Car -1 0");
    Assert.Equal(3u, car<Car>().hp.value);
  }

  [Fact] public void pauseFreezesTheCarAndTheCooldowns() {
    load(RcScene.build);
    scene.exec("hold Turbo 0.1");
    screen.setPaused(true);
    var fill = scene["TurboFill"].GetComponent<Image>().fillAmount;
    scene.exec("hold Go 2");
    // While paused, 2 s of holding Go leave the car near x 0 and the turbo refill unchanged.
    Assert.Equal(0, car<Car>().transform.position.x, 1);
    Assert.Equal(fill, scene["TurboFill"].GetComponent<Image>().fillAmount);
  }
}
