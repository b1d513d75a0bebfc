/*
 * Declares ScreensBinding, a MonoBehaviour with no fields or methods of its own.
 */
using UnityEngine;

namespace Assets.Code.Screens {
  public class ScreensBinding : MonoBehaviour {}
}
