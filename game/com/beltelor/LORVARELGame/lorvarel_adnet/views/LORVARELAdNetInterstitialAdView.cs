/*
 * Inspector-wired parts of an interstitial ad screen, exposed as read-only properties: a canvas,
 * images, two click forwarders, a timer display, and three Duration settings whose names refer to
 * appearing, showing and closing. The class has no behaviour of its own, so another class must
 * drive these parts.
 */
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Data;
using UnityEngine;
using UnityEngine.UI;

namespace com.beltelor.LORVARELGame.lorvarel_adnet.views {
  public class LORVARELAdNetInterstitialAdView : MonoBehaviour {
    [SerializeField] Canvas _canvas;
    [SerializeField] Image _interstitialBackground, _timerCircle;
    [SerializeField] RawImage _image;
    [SerializeField] UIClickForwarder _exitButton, _downloadGameButton;
    [SerializeField] GameObject _timerParent;
    [SerializeField] Text _timerText;
    [SerializeField] Duration _interstitialAppearIn, _interstitialShowFor, _interstitialCloseIn;

    public Canvas canvas => _canvas;
    public Image interstitialBackground => _interstitialBackground;
    public Image timerCircle => _timerCircle;
    public RawImage image => _image;
    public UIClickForwarder exitButton => _exitButton;
    public UIClickForwarder downloadGameButton => _downloadGameButton;
    public GameObject timerParent => _timerParent;
    public Text timerText => _timerText;
    public Duration interstitialAppearIn => _interstitialAppearIn;
    public Duration interstitialShowFor => _interstitialShowFor;
    public Duration interstitialCloseIn => _interstitialCloseIn;
  }
}
