// Stand-in for UnityEngine.UI graphics and the UnityEngine.EventSystems pointer handlers.
namespace UnityEngine.UI {
  public class Graphic : MonoBehaviour {
    public Color color { get; set; } = Color.white;
    public RectTransform rectTransform => (RectTransform)transform;
  }

  public class Image : Graphic {
    public Sprite sprite { get; set; }
    public float fillAmount { get; set; } = 1;
  }

  public class RawImage : Graphic {
    public Texture texture { get; set; }
  }

  public class Text : Graphic {
    public string text { get; set; } = "";
  }
}

namespace UnityEngine.EventSystems {
  /// <summary>
  /// Here it is built with no arguments and carries only a position, unlike Unity, whose
  /// constructor takes an EventSystem.
  /// </summary>
  public class PointerEventData {
    public Vector2 position { get; set; }
  }

  public interface IPointerDownHandler {
    void OnPointerDown(PointerEventData eventData);
  }

  public interface IPointerUpHandler {
    void OnPointerUp(PointerEventData eventData);
  }

  public interface IPointerClickHandler {
    void OnPointerClick(PointerEventData eventData);
  }
}
