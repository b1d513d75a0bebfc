/*
 * A physics car that, on each fixed step, turns the CarInput written from outside into a
 * horizontal force and a torque on its Rigidbody2D. Collisions whose closing speed reaches the
 * hard-hit threshold cost one hit point. hp is created in Awake from the serialized maximum.
 */
using System.Linq;
using Assets.Code.Cars;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code {
public abstract class BaseCar : MonoBehaviour {
  public enum DriveMode { Nothing, Forward, Backward }

  /// <summary>
  /// Both pressed, or neither, gives Nothing.
  /// </summary>
  public static DriveMode driveMode(bool forward, bool back) =>
    forward == back ? DriveMode.Nothing : forward ? DriveMode.Forward : DriveMode.Backward;

  [SerializeField] Rigidbody2D _body;
  [SerializeField] uint _maxHp;
  [SerializeField] float _hardHitSpeed = 6, _tiltTorque = 5;
  public float maxSpeed = 8, acceleration = 10;
  public Rigidbody2D body => _body;
  public uint maxHp => _maxHp;
  public IRxRef<uint> hp { get; private set; }
  public CarInput input;

  public Option<PlayerCar> maybePlayerCar => gameObject.GetComponentSafe<PlayerCar>();

  public void Awake() => hp = RxRef.a(_maxHp);

  public virtual void FixedUpdate() {
    var direction = input.driveMode == DriveMode.Forward ? 1 : input.driveMode == DriveMode.Backward ? -1 : 0;
    // Force stops once velocity along the drive direction reaches maxSpeed; with direction 0 the
    // added force is zero.
    if (direction * _body.velocity.x < maxSpeed) _body.AddForce(new Vector2(direction * acceleration, 0));
    _body.AddTorque(-input.tilt * _tiltTorque);
  }

  public virtual void OnCollisionEnter2D(Collision2D collision) {
    // Velocity (-7, 0) against normal (1, 0) gives 7, which meets the default threshold of 6.
    var impact = collision.contacts.Max(contact => -Vector3.Dot(_body.velocity, contact.normal));
    if (impact >= _hardHitSpeed) onHardHit();
  }

  protected virtual void onHardHit() {
    // hp stops at zero.
    if (hp.value > 0) hp.value--;
  }
}
}
