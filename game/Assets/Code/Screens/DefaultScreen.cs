/*
 * Base for screens identified by a ScreensEnum value; subclasses supply the game object, and
 * entering a screen just activates it unless overridden.
 */
using Assets.Code.Screens.enums;
using Assets.modules.screen_controller;
using UnityEngine;

namespace Assets.Code.Screens {
  public abstract class DefaultScreen : IUsableScreen<ScreensEnum> {
    public ScreensEnum screen { get; }

    protected DefaultScreen(ScreensEnum screen) { this.screen = screen; }

    public abstract GameObject gameObject { get; }

    public virtual void onEnter() => gameObject.SetActive(true);
  }
}
