/*
 * Empty ScriptableObject type with no fields of its own.
 */
namespace Assets.Code.Cars.assets {
  public class CarAudioDataSO : UnityEngine.ScriptableObject {}
}
