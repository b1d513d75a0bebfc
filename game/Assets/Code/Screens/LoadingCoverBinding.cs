/*
 * Loading cover with a text image and a background. Init always sets the text sprite but replaces
 * the background only when one is given, otherwise keeping the scene's sprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens {
  public class LoadingCoverBinding : MonoBehaviour {
    [SerializeField] Image _loadingText, _background;
    public Image loadingText => _loadingText;
    public Image background => _background;

    public class Init {
      public readonly LoadingCoverBinding backing;

      public Init(LoadingCoverBinding backing, Sprite loadingTextImage, Sprite background) {
        this.backing = backing;
        backing.loadingText.sprite = loadingTextImage;
        if (background) backing.background.sprite = background;
      }
    }
  }
}
