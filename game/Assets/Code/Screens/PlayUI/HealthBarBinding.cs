/*
 * Shows one heart per remaining hit point. On each hp change, hearts with an index below the value
 * are enabled, so 2 of 3 shows the first two. An hp above the heart count shows all of them.
 */
using System;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.unity_serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.PlayUI {
public class HealthBarBinding : MonoBehaviour {
  [SerializeField] Image[] _hearts;

  public void setActive(bool active) => gameObject.SetActive(active);

  public void init(IRxVal<uint> hp) => hp.subscribe(gameObject, left => {
    for (var i = 0; i < _hearts.Length; i++) _hearts[i].enabled = i < left;
  });
}

[Serializable] public class HealthBarBindingOption : UnityOption<HealthBarBinding> { }
}
