/*
 * Sets ableToJump while the body rests on at least one object touched from above, and clears it
 * once the last such object stops touching.
 */
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;

namespace Code.Blocks {
  public class CarJumpColliderReference : MonoBehaviour, IMB_OnCollisionEnter2D, IMB_OnCollisionExit2D {
    [HideInInspector]
    public bool ableToJump = false;
    readonly HashSet<GameObject> grounds = new HashSet<GameObject>();

    public void OnCollisionEnter2D(Collision2D collision) {
      // Normals are unit length, so a dot product above 0.5 means the contact faces within 60
      // degrees of straight up.
      if (!collision.contacts.Any(contact => Vector3.Dot(contact.normal, Vector3.up) > 0.5f)) return;
      grounds.Add(collision.gameObject);
      ableToJump = true;
    }

    public void OnCollisionExit2D(Collision2D collision) {
      // Exits from objects never counted as ground leave the flag as it is.
      if (grounds.Remove(collision.gameObject)) ableToJump = grounds.Count > 0;
    }
  }
}
