/*
 * The DriveScene constructor makes the parts every drive scene shares: the camera, a Level with
 * its Finish point, a player car body with a sprite holder, and the PlayUI root with its
 * UIPosition child. Each builder then adds its own car component, play UI and extra objects
 * through the helpers, handing field values to scene.add as name and value pairs. start has to
 * come last: it gives the level its collectibles, creates the PlayScreen wired to the level, car,
 * camera, UI and a World object, and starts the scene.
 */
using Assets.Code;
using Assets.Code.Cars;
using Assets.Code.Screens;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.PlayUI;
using Assets.modules.legacy_block_bar;
using Assets.modules.module_sounds;
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.LORVARELLib.Components;
using Spine.Unity;
using TimeReturnGame.Scripts.Actors;
using TimeReturnGame.Scripts.Cars;
using UnityEngine;
using UnityEngine.UI;

// The drive-mode play scenes (standard, rc, skateboard, tank) as the Unity editor would have saved them.
public class DriveScene {
  public readonly Scene scene = new Scene();
  public readonly GameObject car, sprites, ui, uiPosition;
  public readonly Level level;

  /// <summary>
  /// finishX becomes the x of the Finish object under Level, which the Level component takes as its
  /// _finish.
  /// </summary>
  public DriveScene(float finishX) {
    scene.camera = scene.add<Camera>(scene.go("Camera"));
    var levelGO = scene.go("Level");
    var finish = scene.go("Finish", levelGO).transform;
    finish.position = new Vector3(finishX, 0);
    level = scene.add<Level>(levelGO, ("_finish", finish));
    car = this.body("Car", 0);
    sprites = scene.go("Sprites", car);
    // BodyPlacement points at the Body child of Sprites; the CarSprites on Sprites gets it, and
    // the PlayerCar on the car gets that CarSprites.
    var placement = new CarSprites.BodyPlacement { placementSpot = scene.go("Body", sprites).transform };
    scene.add<PlayerCar>(car, ("_sprites", scene.add<CarSprites>(sprites, ("_bodyPlacement", placement))));
    ui = scene.go("PlayUI");
    uiPosition = scene.go("UIPosition", ui);
  }

  /// <summary>
  /// Creates a root object at (0, y) with a Rigidbody2D whose drag is 1; the player car and the RC
  /// rivals come from here.
  /// </summary>
  public GameObject body(string name, float y) {
    var go = scene.go(name);
    go.transform.position = new Vector3(0, y);
    scene.add<Rigidbody2D>(go, ("drag", 1f));
    return go;
  }

  /// <summary>
  /// The car's _body is the Rigidbody2D already on go, so go should come from body; the caller's
  /// fields follow it in the list.
  /// </summary>
  public T addCar<T>(GameObject go, params (string, object)[] fields) where T : BaseCar =>
    scene.add<T>(go, [("_body", go.GetComponent<Rigidbody2D>()), .. fields]);

  public Image image(string name, GameObject parent) => scene.add<Image>(scene.go(name, parent));

  public SoundInfo sound(string name) {
    var go = scene.go(name);
    return scene.add<SoundInfo>(go, ("_source", scene.add<AudioSource>(go)));
  }

  public T forwarder<T>(string name, GameObject parent) where T : Component => scene.add<T>(scene.go(name, parent));

  public DualButtonModule dualButton(GameObject go) => scene.add<DualButtonModule>(go,
    ("_leftImage", image("Left", go)), ("_rightImage", image("Right", go)), ("_controllerTiltImages", new[] { image("LeftRightHint", go) }));

  /// <summary>
  /// Builds what every standard play UI shares under UIPosition (three hearts, a back button, the
  /// Go zone, a pause panel prefab) and adds T on the PlayUI root, with the caller's fields
  /// appended after the shared ones.
  /// </summary>
  public T playUI<T>(params (string, object)[] fields) where T : StandardPlayUI {
    var hearts = scene.go("Health", uiPosition);
    var health = Scene.data<HealthBarBindingOption>(("_value", scene.add<HealthBarBinding>(hearts,
      ("_hearts", new[] { image("Heart1", hearts), image("Heart2", hearts), image("Heart3", hearts) }))));
    var backGO = scene.go("Back", uiPosition);
    backGO.SetActive(false);
    var back = Scene.data<BackButtonBindingOption>(("_value", scene.add<BackButtonBinding>(backGO,
      ("_backButton", new BackButtonBinding.Pedal { button = scene.add<Image>(backGO) }))));
    var go = scene.go("Go", uiPosition);
    var visual = scene.go("GoVisual", go);
    // The pause panel is a prefab rather than a scene object; Resume and the panel shown when
    // paused both sit in its Paused child.
    var pausePanel = scene.prefab("PausePanel");
    var paused = scene.go("Paused", pausePanel);
    var panelPrefab = Scene.data<StandardPlayUI.PausePanelBindingPrefab>(("_prefab", scene.add<PausePanelBinding>(pausePanel,
      ("_pauseButton", forwarder<UIClickForwarder>("Pause", pausePanel)), ("_resumeButton", forwarder<UIClickForwarder>("Resume", paused)),
      ("_panel", paused))));
    return scene.add<T>(ui, [
      ("uIPosition", uiPosition.transform), ("healthBar", health), ("backButtonOpt", back),
      ("goZone", scene.add<UIDownUp>(go, ("_up", scene.go("GoUp", visual)), ("_down", scene.go("GoDown", visual)))),
      ("_goButtonImage", scene.add<Image>(go)), ("goButtonImageGO", visual), ("goControllerImages", new[] { image("GoHintA", go) }),
      ("_pausePanel", panelPrefab), .. fields
    ]);
  }

  public Scene start(BaseCar playerCar, PlayUI playUI, params GameObject[] collectibles) {
    // With no collectibles passed, params gives an empty array, so _collectibles is never null
    // here.
    Host.set(level, ("_collectibles", collectibles));
    scene.add<PlayScreen>(scene.go("PlayScreen"),
      ("_level", level), ("_car", playerCar), ("_camera", scene.camera), ("_playUI", playUI),
      ("_world", scene.add<WorldBinding>(scene.go("World"))));
    scene.start();
    return scene;
  }
}

public static class StandardScene {
  public static Scene build() {
    var s = new DriveScene(40);
    return s.start(s.addCar<Car>(s.car, ("_maxHp", 3u)), s.playUI<StandardPlayUI>());
  }
}

public static class RcScene {
  public static Scene build() {
    var s = new DriveScene(30);
    var car = s.addCar<Car>(s.car);
    // Rival1 at y 2 with max speed 9 and Rival2 at y 4 with max speed 6 each get a CarAutoPlay
    // bound to the same level as the player.
    foreach (var (name, y, speed) in new[] { ("Rival1", 2f, 9f), ("Rival2", 4f, 6f) }) {
      var rival = s.body(name, y);
      var rivalCar = s.addCar<Car>(rival, ("maxSpeed", speed));
      s.scene.add<CarAutoPlay>(rival, ("_car", rivalCar), ("_level", s.level));
    }
    var particles = s.scene.prefab("TurboParticles");
    var place = s.scene.go("Place", s.uiPosition);
    place.SetActive(false);
    // Turbo has duration 2 and cooldown 5 and raises max speed to 16 and acceleration to 30;
    // requireFirstPlace is set, and the Place counter starts hidden.
    var ui = s.playUI<RCPlayUI>(
      ("turboDuration", 2f), ("turboCooldown", 5f), ("turbo", s.forwarder<UIClickForwarder>("Turbo", s.uiPosition)),
      ("turboParameters", new CarSpeedParameters { maxSpeed = 16, acceleration = 30 }), ("turboImage", s.image("TurboFill", s.uiPosition)),
      ("turboSound", s.sound("TurboSound")), ("requireFirstPlace", true),
      ("finishCounter", s.scene.add<FinishPlaceCounter>(place,
        ("_placeText", s.scene.add<Text>(s.scene.go("PlaceText", place))), ("_firstPlace", s.scene.go("FirstPlace", place)))),
      ("defaultTurboParticles", s.scene.add<RCTurboParticles>(particles,
        ("particles", new[] { s.scene.add<ParticleSystem>(s.scene.go("Flame", particles)) }))));
    return s.start(car, ui);
  }
}

public static class SkateboardScene {
  public static Scene build() {
    var s = new DriveScene(60);
    var car = s.addCar<SkateboardCar>(s.car, ("_maxHp", 3u), ("_pushSound", s.sound("PushSound")), ("_fallSound", s.sound("FallSound")));
    s.scene.add<SkateboardAnimations>(s.sprites, ("_skeleton", s.scene.add<SkeletonAnimation>(s.sprites)));
    var coins = new GameObject[5];
    // Five coins under Level at x 3, 6, 9, 12 and 15 (3 + 3i for i from 0 to 4) become the level's
    // collectibles in start; the bar below has one block per coin.
    for (var i = 0; i < coins.Length; i++) (coins[i] = s.scene.go("Coin" + (i + 1), s.level.gameObject)).transform.position = new Vector3(3 + 3 * i, 0);
    var bar = s.scene.go("CollectiblesBar", s.uiPosition);
    var blocks = new Image[5];
    for (var i = 0; i < blocks.Length; i++) blocks[i] = s.image("Block" + (i + 1), bar);
    var shield = s.scene.go("ShieldContainer", s.uiPosition);
    // The Shield object that s.scene["Shield"] looks up is made by the forwarder call just before
    // it in the list, since arguments are evaluated left to right.
    var ui = s.playUI<SkateboardPlayUI>(
      ("jumpForce", 6f), ("jumpButton", s.forwarder<UIClickForwarder>("Jump", s.uiPosition)),
      ("invulnerabilityButton", s.forwarder<UIClickForwarder>("Shield", shield)), ("invulnerabilityContainer", shield),
      ("invulnerabilityButtonImage", s.scene.add<Image>(s.scene["Shield"])), ("skateboardTilt", s.dualButton(s.scene.go("Tilt", s.uiPosition))),
      ("collectiblesBar", s.scene.add<BlockBar>(bar, ("_blocks", blocks))),
      ("inactiveInvulnerabilityColor", new Color(0.5f, 0.5f, 0.5f)), ("activeInvulnerabilityColor", new Color(1, 0.8f, 0)),
      ("invulnerabilityBoostParams", new CarSpeedParameters { maxSpeed = 14, acceleration = 25 }));
    return s.start(car, ui, coins);
  }
}

public static class TankScene {
  public static Scene build() {
    var s = new DriveScene(40);
    var car = s.addCar<Car>(s.car);
    var turret = s.scene.go("Turret", s.sprites);
    var cannon = s.scene.go("Cannon", turret);
    var target = s.scene.go("CannonTarget", turret);
    target.SetActive(false);
    // The cannon binding rotates within -5 to 40, while the UI is given -10 to 60 with a tilt
    // speed of 45; the target graphic starts hidden.
    s.scene.add<TankCannonBinding>(turret, ("_cannonTargetGraphics", target), ("_cannon", cannon.transform), ("_minRotateBy", -5f), ("_maxRotateBy", 40f));
    var muzzle = s.scene.go("Muzzle", cannon);
    // The muzzle sits one unit along the cannon's local x, and the Shell prefab's Rigidbody2D is
    // the projectile fired from it.
    muzzle.transform.localPosition = new Vector3(1, 0);
    var shell = s.scene.prefab("Shell");
    s.scene.add<CarProjectileBinding>(s.car, ("_projectile", s.scene.add<Rigidbody2D>(shell)), ("_muzzle", muzzle.transform));
    var ui = s.playUI<TankCannonTiltPlayUI>(
      ("cannonTiltSpeed", 45f), ("minRotateBy", -10f), ("maxRotateBy", 60f),
      ("tiltCannon", s.dualButton(s.scene.prefab("CannonTilt"))), ("_fireButton", s.scene.go("Fire", s.uiPosition)));
    return s.start(car, ui);
  }
}
