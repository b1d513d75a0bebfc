/*
 * Builds the shared in-play HUD for driving: a go zone, an optional back button and health bar,
 * and a reactive car input stream. A derived Init takes a StandardPlayUIConstructorParams bundle.
 * Its constructor binds the goEnabled flag to the go visuals and turns go-zone presses and
 * releases into a bool stream that also fires the serialized code events. It zips that stream with
 * tilt, plus the back-button stream when one is bound, into CarInput. The moveGUIUp stream shifts
 * the UI by a banner offset, and the final input stream is subscribed last into _carInput.
 */
using System;
using AdvancedInspector;
using Assets.modules.code_events.Events;
using InControl;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

using Random = UnityEngine.Random;
using com.beltelor.LORVARELLib.unity_serialization;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Logger;
using Assets.Code.ScriptableObject;

namespace Assets.Code.Screens.PlayUI
{
    public abstract class StandardPlayUIBase : PlayUI
    {
        /// <summary>
        /// Parent of the HUD; its local Y follows moveGUIUp, and derived Inits spawn extra controls
        /// under it.
        /// </summary>
        [SerializeField, NotNull]
        private Transform uIPosition;

        /// <summary>
        /// Initialized with the hp stream only when hpOpt has a value; otherwise it is hidden.
        /// </summary>
        [SerializeField, NotNull]
        private HealthBarBindingOption healthBar;

        [SerializeField, NotNull]
        private BackButtonBindingOption backButtonOpt;
        /// <summary>
        /// Click zone for go; its pressed look is forced from goActive, so it also shows pressed
        /// for controller input.
        /// </summary>
        [FormerlySerializedAs("goButton"), NotNull]
        public UIDownUp goZone;

        [FormerlySerializedAs("goButtonImage"), SerializeField, NotNull, Help(HelpType.Info, "Reference to the go forward image component.")]
        private Image _goButtonImage;

        [SerializeField, NotNull, Help(HelpType.Info, "Reference to the go forward button visual part, without the click zone.")]
        private GameObject goButtonImageGO;

        /// <summary>
        /// Shown or hidden from goEnabled through ControllerUIHelpers.enableImages.
        /// </summary>
        [SerializeField, NotNull]
        private Image[] goControllerImages;

        public Image goButtonImage { get { return _goButtonImage; } }

        [SerializeField, NotNull, DontAllowSceneObject]
        private DualButtonOption tiltPrefab;

        /// <summary>
        /// Local Y offset applied to uIPosition when moveGUIUp is true, e.g. 75 places the HUD at
        /// (0, 75, 0) instead of (0, 0, 0).
        /// </summary>
        [SerializeField]
        private int bannerOffsetY = 75;

        /// <summary>
        /// Fired every time the go press stream goes down; goReleased below is fired on every
        /// release.
        /// </summary>
        [SerializeField, NotNull, CreateDerived]
        private CodeEvent[] goPressed = CodeEvent.empty;

        [SerializeField, NotNull, CreateDerived]
        private CodeEvent[] goReleased = CodeEvent.empty;

        /// <summary>
        /// Bundles everything Init needs, with value equality over all eight fields.
        /// </summary>
        public struct StandardPlayUIConstructorParams : IEquatable<StandardPlayUIConstructorParams>
        {
            public readonly WorldBinding selectedWorld;
            public readonly IRxVal<bool> moveGUIUp;
            public readonly Option<IRxVal<uint>> hpOpt;
            public readonly BaseCar car;
            public readonly UnityOptionGraphicStyle graphicStyleOpt;
            public readonly IRxRef<bool> goEnabled, tiltEnabled, actionsEnabled;

            public StandardPlayUIConstructorParams(WorldBinding selectedWorld, IRxVal<bool> moveGUIUp, Option<IRxVal<uint>> hpOpt, BaseCar car, UnityOptionGraphicStyle graphicStyleOpt, IRxRef<bool> goEnabled, IRxRef<bool> tiltEnabled, IRxRef<bool> actionsEnabled)
            {
                this.selectedWorld = selectedWorld;
                this.moveGUIUp = moveGUIUp;
                this.hpOpt = hpOpt;
                this.car = car;
                this.graphicStyleOpt = graphicStyleOpt;
                this.goEnabled = goEnabled;
                this.tiltEnabled = tiltEnabled;
                this.actionsEnabled = actionsEnabled;
            }

            public override string ToString()
            {
                return "StandardPlayUIConstructorParams(selectedWorld: " + selectedWorld + ", moveGUIUp: " + moveGUIUp + ", hpOpt: " + hpOpt + ", car: " + car + ", graphicStyleOpt: " + graphicStyleOpt + ", goEnabled: " + goEnabled + ", tiltEnabled: " + tiltEnabled + ", actionsEnabled: " + actionsEnabled + ")";
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // Each step multiplies the running hash by 397 and XORs in the next field's
                    // hash, null references adding 0. For example, fields hashing 1 then 2 give
                    // (1*397)^2 = 399. unchecked lets the multiply wrap on overflow.
                    var hashCode = ((selectedWorld != null) ? selectedWorld.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ ((moveGUIUp != null) ? moveGUIUp.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (hpOpt).GetHashCode();
                    hashCode = (hashCode * 397) ^ ((car != null) ? car.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ ((graphicStyleOpt != null) ? graphicStyleOpt.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ ((goEnabled != null) ? goEnabled.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ ((tiltEnabled != null) ? tiltEnabled.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ ((actionsEnabled != null) ? actionsEnabled.GetHashCode() : 0);
                    return hashCode;
                }
            }

            public bool Equals(StandardPlayUIConstructorParams other)
            {
                return selectedWorld.Equals(other.selectedWorld) && moveGUIUp.Equals(other.moveGUIUp) && hpOpt.Equals(other.hpOpt) && car.Equals(other.car) && graphicStyleOpt.Equals(other.graphicStyleOpt) && goEnabled.Equals(other.goEnabled) && tiltEnabled.Equals(other.tiltEnabled) && actionsEnabled.Equals(other.actionsEnabled);
            }

            public override bool Equals(object obj)
            {
                // A null object never equals this struct, and the is-check rejects other types
                // before the cast.
                if (ReferenceEquals(null, obj)) return false;
                return obj is StandardPlayUIConstructorParams && Equals((StandardPlayUIConstructorParams)obj);
            }

            /// <summary>
            /// Both operators delegate to Equals so == and Equals always agree.
            /// </summary>
            public static bool operator ==(StandardPlayUIConstructorParams left, StandardPlayUIConstructorParams right)
            {
                return left.Equals(right);
            }

            public static bool operator !=(StandardPlayUIConstructorParams left, StandardPlayUIConstructorParams right)
            {
                return !left.Equals(right);
            }
        }

        public abstract class Init : PlayUI.Init
        {
            public readonly StandardPlayUIBase backing;
            protected readonly PlayUIButton go;
            protected readonly IRxVal<bool> tiltActive, actionsActive;

            /// <summary>
            /// Exposes the private uIPosition so derived Inits can parent their own UI under the
            /// HUD.
            /// </summary>
            protected Transform uiPositionTransform { get { return backing.uIPosition; } }

            /// <summary>
            /// Builds e.g. "Initializing StandardPlayUIBase(&lt;object name&gt;) with healthBar,
            /// but it is not defined!" for a missing serialized reference.
            /// </summary>
            private string initErrorMsg(string property)
            {
                return "Initializing " + nameof(StandardPlayUIBase) + "(" + backing.name + ") with " + property + ", " +
                            "but it is not defined!";
            }
        
            protected Init(
                StandardPlayUIBase backing, StandardPlayUIConstructorParams parameters,
                Bindings.PausePanelBinding pausePanel
            ) : base(pausePanel) {
                this.backing = backing;
                tiltActive = parameters.tiltEnabled;
                actionsActive = parameters.actionsEnabled;

                // goEnabled toggles both the image component and the visual GameObject. The health
                // bar is toggled only when hpOpt has a value, since a foreach over an Option runs
                // at most once.
                parameters.goEnabled.subscribe(backing.gameObject, enabled =>
                {
                    backing._goButtonImage.enabled = enabled;
                    backing.goButtonImageGO.SetActive(enabled);
                    foreach (var hp in parameters.hpOpt)
                        foreach (var healthBar in backing.healthBar.value) healthBar.setActive(enabled);
                });

                // Listens to the go zone object plus actions a and downKey. The last argument
                // reads goEnabled at call time, so later changes to the flag are seen.
                go = new PlayUIButton(backing, new[] {backing.goZone.gameObject}, new[] 
                            {InputController.playerActions.a, InputController.playerActions.downKey}, 
                            null, () => parameters.goEnabled.value);
                // A press fires goPressed and maps to true, and a release fires goReleased and
                // maps to false. The joined stream starts false, so the car reads as not driving
                // until the first press.
                IRxVal<bool> goActive = go.onDown.map(_ => 
                {
                    backing.goPressed.invoke();
                    return true;
                }).join(go.onUp.map(_ => 
                {
                    backing.goReleased.invoke();
                    return false;
                })).toRxVal(false);

                // Keeps the zone's pressed visual in step with goActive regardless of which input
                // caused it.
                goActive.subscribe(backing.gameObject, backing.goZone.setIsDownForced);
                Option<DualButtonModule.Init> tiltInitOpt = Option<DualButtonModule.Init>.None;
                IRxVal<float> tilt = tiltInitOpt.fold(() => RxVal.a(0f), i => i.outputRx);
                // Default input: driveMode gets the go state and a fixed false second flag,
                // replaced below if a back button is bound.
                IRxVal<CarInput> inputObs = goActive.zip(tilt,
                    (f, t) => new CarInput(BaseCar.driveMode(f, false), t));

                // Initialize this tilt stuff after everything else.
                if (parameters.selectedWorld.tiltControlsColorsBeingUsed)
                {
                    foreach (DualButtonModule.Init i in tiltInitOpt)
                    {
                        i.backing.leftImage.color = parameters.selectedWorld.tiltControlsColor;
                        i.backing.rightImage.color = parameters.selectedWorld.tiltControlsColor;
                    }
                }

                // Go controller images follow goEnabled, with the second flag held at true.
                ControllerUIHelpers.enableImages(
                    backing.gameObject, parameters.goEnabled, new RxRef<bool>(true),backing.goControllerImages
                );
                parameters.moveGUIUp.subscribe(backing.gameObject, moveUp => 
                    backing.uIPosition.localPosition = new Vector3 (0, moveUp ? backing.bannerOffsetY : 0));

                // With a back button bound, its press state becomes the second driveMode argument.
                // Its button uses the same goEnabled gate as go.
                foreach (var backButton in backing.backButtonOpt.value)
                {
                    backButton.enable();
                    var button = backButton.backButton;
                    var modulePlayerUiButton = new PlayUIButton(backing, new[] {button.button.gameObject},
                        new[] {InputController.playerActions.b},
                        null, () => parameters.goEnabled.value);

                    // Same press/release pattern as goActive, but firing the back button's own
                    // pressed and released events.
                    IRxVal<bool> pauseArrows = modulePlayerUiButton.onDown.map(_ => 
                    {
                        button.buttonPressed.invoke();
                        return true;
                    }).join(modulePlayerUiButton.onUp.map(_ => 
                    {
                        button.buttonReleased.invoke();
                        return false;
                    })).toRxVal(false);

                    // Reassigns inputObs so the final subscription sees go, back and tilt
                    // together.
                    inputObs = goActive.zip(pauseArrows, tilt,
                        (f, p, t) => new CarInput(BaseCar.driveMode(f, p), t));
                }

                if (parameters.hpOpt.isSome)
                {
                    var hpObs = parameters.hpOpt.get;
                    // If hp is supplied but no health bar is bound, the error is logged and
                    // nothing is shown.
                    if (backing.healthBar.isSome) 
                        backing.healthBar.value.get.init(hpObs);
                    else Log.d.error(initErrorMsg(nameof(backing.healthBar)));
                }
                else foreach (var healthBar in backing.healthBar.value)
                    healthBar.setActive(false);

                // Must stay after every reassignment of inputObs; subscribing earlier would ignore
                // the back-button stream.
                inputObs.subscribe(backing.gameObject, input => _carInput = input);
            }
        }
    }
}
