using System.Linq;
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;

namespace Code.Blocks {
  public class CarJumpColliderReference : MonoBehaviour, IMB_OnCollisionEnter2D, IMB_OnCollisionExit2D {
    [HideInInspector]
    public bool ableToJump = false;

    public void OnCollisionEnter2D(Collision2D collision) {
      ableToJump = collision.contacts.Any(contact => Vector3.Dot(contact.normal, Vector3.up) > 0.5f);
    }

    public void OnCollisionExit2D(Collision2D collision) {
      ableToJump = false;
    }
  }
}
