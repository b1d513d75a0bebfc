/*
 * An abstract MonoBehaviour base class with no members of its own.
 */
using UnityEngine;

namespace Assets.modules.screen_controller {
  public abstract class ScreenBehaviour : MonoBehaviour {}
}
