/*
 * Stays hidden until a finish arrives; each FinishData then shows the object, writes the place as
 * "#3", and shows the first-place marker only when flagged.
 */
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.PlayUI {
public class FinishPlaceCounter : MonoBehaviour {
  [SerializeField] Text _placeText;
  [SerializeField] GameObject _firstPlace;

  public void init(IObservable<Models.FinishData> finished) => finished.subscribe(gameObject, data => {
    gameObject.SetActive(true);
    _placeText.text = "#" + data.place;
    _firstPlace.SetActive(data.isFirstPlace);
  });
}
}
