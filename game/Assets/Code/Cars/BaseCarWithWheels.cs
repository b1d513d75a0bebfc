/*
 * A collision counts as ground when any contact normal is within 60 degrees of straight up (dot
 * product above 0.5). Leaving that object removes it, and wheelsInAir is true once no ground
 * object is left.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Code.Cars {
public abstract class BaseCarWithWheels : BaseCar {
  readonly HashSet<GameObject> grounds = new HashSet<GameObject>();
  public bool wheelsInAir => grounds.Count == 0;

  public override void OnCollisionEnter2D(Collision2D collision) {
    base.OnCollisionEnter2D(collision);
    if (collision.contacts.Any(contact => Vector3.Dot(contact.normal, Vector3.up) > 0.5f)) grounds.Add(collision.gameObject);
  }

  public void OnCollisionExit2D(Collision2D collision) => grounds.Remove(collision.gameObject);
}
}
