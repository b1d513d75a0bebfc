/*
 * Runs one level. It picks the controller matching the serialized play UI, feeds that controller's
 * input into the car each frame, counts collectibles, and ends the level at the finish or when hit
 * points run out. The instance is published statically in Awake, so PlayUI controllers built in
 * Start can reach it, and it is cleared in OnDestroy. Pausing stops game time through
 * Time.timeScale. On finish, input is cleared, play state becomes FINISHED, and the level-finished
 * screen shows the time and stars.
 */
using Assets.Code.Cars;
using Assets.Code.Models;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Screens.PlayUI;
using Assets.Code.ScriptableObject;
using Assets.Code.World;
using Assets.modules.module_sounds;
using Code.Blocks;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using TimeReturnGame.Scripts.Actors;
using UnityEngine;

namespace Assets.Code.Screens {
public class PlayScreen : MonoBehaviour {
  public enum PlayState { PLAYING, FINISHED }

  public static Option<PlayScreen> instance { get; private set; }

  [SerializeField] Level _level;
  [SerializeField] BaseCar _car;
  [SerializeField] Camera _camera;
  [SerializeField] PlayUI.PlayUI _playUI;
  [SerializeField] WorldBinding _world;
  [SerializeField] UnityOptionGraphicStyle _graphicStyle;
  [SerializeField] bool _moveGUIUp, _goEnabled = true, _tiltEnabled = true, _actionsEnabled = true, _wasLevelFinishedBefore;
  [SerializeField] uint _coins;

  readonly IRxRef<PlayUI.PlayUI.PauseState> _pauseState = RxRef.a(PlayUI.PlayUI.PauseState.RUNNING);
  readonly IRxRef<PlayState> _playState = RxRef.a(PlayState.PLAYING);
  public IRxVal<PlayUI.PlayUI.PauseState> pauseState => _pauseState;
  public IRxVal<PlayState> playState => _playState;
  readonly IRxRef<uint> collectibles = RxRef.a(0u);
  public IRxRef<bool> moveGUIUp, goEnabled, tiltEnabled, actionsEnabled;
  PlayUI.PlayUI.Init ui;

  public void Awake() {
    instance = F.some(this);
    moveGUIUp = RxRef.a(_moveGUIUp);
    goEnabled = RxRef.a(_goEnabled);
    tiltEnabled = RxRef.a(_tiltEnabled);
    actionsEnabled = RxRef.a(_actionsEnabled);
  }

  public void Start() {
    // hp is passed on only when maxHp is above zero; otherwise no loss-by-damage subscription is
    // made.
    var hpOpt = _car.maxHp > 0 ? F.some<IRxVal<uint>>(_car.hp) : Option<IRxVal<uint>>.None;
    var p = new StandardPlayUIBase.StandardPlayUIConstructorParams(
      _world, moveGUIUp, hpOpt, _car, _graphicStyle, goEnabled, tiltEnabled, actionsEnabled
    );
    var projectileBinding = _car.GetComponentInChildren<CarProjectileBinding>();
    // Arms are tried top to bottom and the first type match wins, so a UI type that derives from
    // another listed type must sit above it.
    ui = _playUI switch {
      MinecraftPlayUI mp => new MinecraftPlayUI.Init(
        mp, p, _camera, mp.minecraftPausePanel.prefab.clone(parent: mp.transform),
        _coins > 0 ? F.some(new GameCoinsModel(_coins)) : Option<GameCoinsModel>.None,
        (MinecraftLevel) _level, _wasLevelFinishedBefore
      ),
      RCPlayUI rc => new RCPlayUI.Init(rc, p, playState),
      SkateboardPlayUI sk => new SkateboardPlayUI.Init(sk, p, (BaseCarWithWheels) _car, collectibles),
      TankCannonTiltPlayUI tk => new TankCannonTiltPlayUI.Init(tk, p, projectileBinding),
      TankPlayUI tp => new TankPlayUI.Init(tp, p, projectileBinding),
      StandardPlayUI sp => new StandardPlayUI.Init(sp, p),
      _ => throw new ArgumentException($"unknown play UI {_playUI}")
    };
    // Reaching zero hit points ends the level as lost.
    foreach (var hp in hpOpt) hp.subscribe(gameObject, left => { if (left == 0) finish(won: false); });
  }

  public void Update() {
    // Once finished, the car gets no new input and nothing more is collected.
    if (_playState.value != PlayState.PLAYING) return;
    _car.input = ui.carInput;
    // collect destroys what it picks up, so no item is counted twice.
    collectibles.value += _level.collect(_car.transform);
    if (_level.reachedFinish(_car.transform)) finish(won: true);
  }

  void finish(bool won) {
    // Guards against a second call, such as reaching the finish and losing the last hit point in
    // the same frame.
    if (_playState.value == PlayState.FINISHED) return;
    // The default CarInput means DriveMode.Nothing and zero tilt.
    _car.input = default;
    goEnabled.value = false;
    _playState.value = PlayState.FINISHED;
    showLevelFinished(won);
  }

  public void setPaused(bool paused) {
    _pauseState.value = paused ? PlayUI.PlayUI.PauseState.PAUSED : PlayUI.PlayUI.PauseState.RUNNING;
    // A scale of 0 also zeroes Time.deltaTime, so levelTime stops while paused.
    Time.timeScale = paused ? 0 : 1;
  }

  public void OnDestroy() {
    ui?.Dispose();
    instance = Option<PlayScreen>.None;
    // Restores normal time in case the screen is destroyed while paused.
    Time.timeScale = 1;
  }

  #region Level finished screen
  [SerializeField] LevelFinishedScreenNoCoins _levelFinished;
  [SerializeField] float _bestTime;
  public readonly Subject<ScreenEvent> eventStream = new Subject<ScreenEvent>();
  public Option<LevelFinishedScreenBase.Init> levelFinished { get; private set; }
  float levelTime;

  void LateUpdate() {
    // Update runs first, so the frame in which the level finishes adds no time.
    if (_playState.value == PlayState.PLAYING) levelTime += Time.deltaTime;
  }

  void showLevelFinished(bool won) {
    // With no screen assigned, nothing is shown.
    if (!_levelFinished) return;
    var screen = _levelFinished.createScreen(
      eventStream, new WorldModel(_world), null, null, null, Option<GameCoinsModel>.None, Option<SoundInfo>.None,
      Future.async<LORVARELAds>(out _), null
    );
    // A _bestTime of 0 means none is stored; with a stored 40, a win in 35 gives 35 and a loss
    // keeps 40.
    var bestTime = _bestTime > 0 ? F.some(won ? Math.Min(_bestTime, levelTime) : _bestTime) : won.opt(levelTime);
    // Three stars minus hit points lost, at least 1 on a win and 0 on a loss; with maxHp 3 and 1
    // left, 3 - 2 gives 1 star.
    var stars = won ? (uint) Math.Max(1, 3 - (int) (_car.maxHp - _car.hp.value)) : 0;
    screen.prepareForShowing(
      new LevelId(), new LevelCompletedData(won, won, levelTime, bestTime, stars),
      Option<AdvancedLevelResult>.None, !_wasLevelFinishedBefore
    );
    // Interstitial and rate-us requests are only logged here.
    screen.showInterstitial.subscribe(gameObject, _ => Log.d.info("level finished: interstitial requested"));
    screen.showRateUs.subscribe(gameObject, _ => Log.d.info("level finished: rate-us requested"));
    levelFinished = F.some(screen);
    // Entered after prepareForShowing so that everything starts hidden.
    screen.onEnter();
  }
  #endregion
}
}
