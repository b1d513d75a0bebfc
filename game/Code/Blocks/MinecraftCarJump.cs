/*
 * Makes a physics car jump on input and lift itself out of water while the input is held. Ground
 * contact is flagged by this object's own collisions or by the CarJumpColliderReference entries,
 * and each jump clears them all. Start builds the in-water values that toggleJump and FixedUpdate
 * read.
 */
using System.Linq;
using Assets.Code;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.validations;
using JetBrains.Annotations;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Code.Blocks {
  public class MinecraftCarJump : MonoBehaviour, IMB_OnCollisionEnter2D, IMB_Start {
    [SerializeField] [NotNull] private Rigidbody2D body;
    [SerializeField][NotNull]
    private CarJumpColliderReference[] references = F.emptyArray<CarJumpColliderReference>();
    /** <summary>Float boat buoyancy force when in roof is submerged in water</summary> */
    [SerializeField] private float _buoyancyForce = 35;
    [SerializeField] private float jumpForce;
    [SerializeField] private float _jumpForceInWaterMultiplier = 0.75f;
    [SerializeField] private float _keepUpwardsForce = 600;
    [SerializeField] [NotNull] [NonEmpty] private WaterFloatBoat[] _topFloaters;
    [SerializeField] [NotNull] [NonEmpty] private WaterFloatBoat[] _bottomFloaters;
    readonly IRxRef<bool> jumpHeld = RxRef.a(false);
    bool _ableToJump, roofWasSubmergedInWater;
    IRxVal<bool> topInWater, bottomInWater;
    public void OnCollisionEnter2D(Collision2D collision) {
      // Contact normals are unit length, so a dot above 0.5 means a surface within 60 degrees of
      // straight up; walls do not count.
      if (collision.contacts.Any(contact => Vector3.Dot(contact.normal, Vector3.up) > 0.5)) _ableToJump = true;
    }

    [UsedImplicitly]
    void toggleJump() {
      // Each call flips the held state, and only the call that turns it on can jump.
      jumpHeld.value = !jumpHeld.value;
      if (!jumpHeld.value) return;
      
      keepUpwards();
      
      if (references.Any(r => r.ableToJump) || _ableToJump) {
        var force = jumpForce * (bottomInWater.value ? _jumpForceInWaterMultiplier : 1);
        // Zeroing velocity keeps jump height independent of falling speed; a jumpForce of 100
        // gives 100, or 75 with the bottom in water.
        body.velocity = Vector2.zero;
        body.AddForce(new Vector2(0, force));
        foreach (var r in references)
          r.ableToJump = false;
        _ableToJump = false;
      }
    }

    void keepUpwards() {
      if (body.transform.up.y >= 0) return;
      // This runs only when the car is upside down; the torque sign follows the side its up vector
      // points to.
      var torque = Mathf.Sign(body.transform.up.x) * _keepUpwardsForce;
      body.AddTorque(torque);
    }

    void FixedUpdate() {
      if (!jumpHeld.value) return;
      
      if (topInWater.value) {
        body.AddForce(new Vector2(0, _buoyancyForce));
        roofWasSubmergedInWater = true;
      }
      else if (bottomInWater.value && roofWasSubmergedInWater) {
        body.velocity = Vector2.zero;
        body.AddForce(new Vector2(0, jumpForce * _jumpForceInWaterMultiplier));
        roofWasSubmergedInWater = false;
      }
    }
    
    public void Start() {
      topInWater = _topFloaters.map(a => a.inWater).joinAll().toRxVal(false);
      bottomInWater = _bottomFloaters.map(a => a.inWater).joinAll().toRxVal(false);
    }
  }
}
