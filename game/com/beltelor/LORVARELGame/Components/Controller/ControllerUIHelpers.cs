/*
 * Enables or disables a set of images together, using the AND of two zipped reactive flags with
 * owner as the subscription owner. The overload without a controller flag passes a constant true,
 * so only enabled matters.
 */
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace com.beltelor.LORVARELGame.Components.Controller {
public static class ControllerUIHelpers {
  public static void enableImages(GameObject owner, IRxVal<bool> enabled, IRxVal<bool> controllerActive, Image[] images) =>
    enabled.zip(controllerActive, (a, b) => a && b).subscribe(owner, show => {
      foreach (var image in images) image.enabled = show;
    });

  public static void enableImages(GameObject owner, IRxVal<bool> enabled, Image[] images) =>
    enableImages(owner, enabled, RxVal.a(true), images);
}
}
