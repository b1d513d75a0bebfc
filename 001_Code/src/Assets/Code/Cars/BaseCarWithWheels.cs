using System.Linq;
using UnityEngine;

namespace Assets.Code.Cars {
public abstract class BaseCarWithWheels : BaseCar {
  public bool wheelsInAir { get; private set; } = true;

  public override void OnCollisionEnter2D(Collision2D collision) {
    base.OnCollisionEnter2D(collision);
    if (collision.contacts.Any(contact => Vector3.Dot(contact.normal, Vector3.up) > 0.5f)) wheelsInAir = false;
  }

  public void OnCollisionExit2D(Collision2D collision) => wheelsInAir = true;
}
}
