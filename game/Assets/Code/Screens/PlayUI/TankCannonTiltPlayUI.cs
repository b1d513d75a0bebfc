/*
 * Adds player-aimed cannon rotation to the tank play UI. Init looks for a TankCannonBinding on the
 * player car's sprites and takes rotation limits from it, falling back to the serialized ones. It
 * also spawns a left/right DualButtonModule whose output is stored as the current tilt rate. On
 * each physics step, FixedUpdate raises onFixedUpdate, which Init handles by adding that rate into
 * a clamped angle applied to the cannon; a tracked subscription removes the handler again.
 */
using System;
using Assets.modules.code_events.Events;
using JetBrains.Annotations;
using TimeReturnGame.Scripts.Actors;
using TimeReturnGame.Scripts.Cars;
using UnityEngine;
using UnityEngine.UI;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELGame.Components.Controller;

namespace Assets.Code.Screens.PlayUI
{
    public class TankCannonTiltPlayUI : TankPlayUI, IMB_FixedUpdate
    {
        /// <summary>
        /// Rotation speed at full tilt, in degrees per second, since the angle feeds
        /// Quaternion.Euler.
        /// </summary>
        [SerializeField] private float cannonTiltSpeed;

        /// <summary>
        /// Fallback limits, replaced by the binding's own limits when a cannon binding exists.
        /// </summary>
        [SerializeField] private float minRotateBy;
        [SerializeField] private float maxRotateBy;

        [SerializeField, NotNull] DualButtonModule tiltCannon;

		public class Init : TankPlayUI.Init
        {
            private readonly TankCannonTiltPlayUI backing;

            private readonly float _minRotate;
            private readonly float _maxRotate;
            /// <summary>
            /// Latest tilt output from the dual button module; 0 until it emits.
            /// </summary>
            private float cannonTilt = 0;
            private readonly Option<TankCannonBinding> cannonBindingOpt;
            /// <summary>
            /// Accumulated cannon angle, kept within [_minRotate, _maxRotate] after every physics
            /// step.
            /// </summary>
            private float rotatedBy = 0;

            public Init (
                TankCannonTiltPlayUI backing, StandardPlayUIConstructorParams parameters, CarProjectileBinding projectileBinding
            ) : base(backing, parameters, projectileBinding) {
            	this.backing = backing;
                // Hooked to the component's per-physics-step event; the tracked Subscription below
                // removes it.
                backing.onFixedUpdate += onFixedUpdate;
                tracker.track(new Subscription(() => {
                    if (Log.d.isDebug()) Log.d.debug($"Unsubscribing from handlers: {this}");
                    backing.onFixedUpdate -= onFixedUpdate;
                }));

                var car = parameters.car;
                // None when the car is not a player car or its sprites have no TankCannonBinding;
                // onFixedUpdate then does nothing.
                cannonBindingOpt = car.maybePlayerCar.flatMap(pCar => pCar.sprites.GetComponentInChildrenOption<TankCannonBinding>() );
                _minRotate = backing.minRotateBy;
                _maxRotate = backing.maxRotateBy;
                foreach (var binding in cannonBindingOpt)
                {
                    binding.cannonTargetGraphics.SetActive(true);
                    _minRotate = binding.minRotateBy;
                    _maxRotate = binding.maxRotateBy;
                }
                // Spawned under the HUD's positioned transform so it moves with the banner offset.
                var tiltUIobject = Instantiate(backing.tiltCannon, uiPositionTransform);
                // Left and right use both the directional actions and the triggers, and respond
                // only while tiltActive is true.
                var tiltInit = new DualButtonModule.Init(tiltUIobject, tiltUIobject,
                    new[] { InputController.playerActions.left, InputController.playerActions.leftTrigger },
                    new[] { InputController.playerActions.right, InputController.playerActions.rightTrigger },
                    () => tiltActive.value
                );
                tiltInit.outputRx.subscribe(backing.gameObject, 
                    a => cannonTilt = a);
                ControllerUIHelpers.enableImages(
                    backing.gameObject, parameters.tiltEnabled, tiltUIobject.controllerTiltImages
                );
				// Replaces the go button's action list with only action a.
				go.actions = new [] {InputController.playerActions.a};
            }

            private void onFixedUpdate()
            {              
                foreach (var binding in cannonBindingOpt) {
                    // Example: speed 90, tilt 1 and fixedDeltaTime 0.02 add 1.8 degrees per step,
                    // so with a max of 30 the angle stops growing after 17 steps.
                    var rotateBy = backing.cannonTiltSpeed * cannonTilt * Time.fixedDeltaTime;
                    rotatedBy = Mathf.Clamp(rotatedBy + rotateBy, _minRotate, _maxRotate);
                    binding.cannon.localRotation = Quaternion.Euler( Vector3.forward * rotatedBy );
                }
            }
        }

        /// <summary>
        /// Raised from FixedUpdate; subscribers are Init handlers.
        /// </summary>
        private event Action onFixedUpdate;

        public void FixedUpdate() =>
            onFixedUpdate?.Invoke();
    }
}
