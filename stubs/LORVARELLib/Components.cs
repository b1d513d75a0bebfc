// Stand-in for the maker's library com.beltelor.LORVARELLib: MonoBehaviour markers, forwarders, disposables, serialization helpers.
using System;
using com.beltelor.LORVARELLib.Components.Forwarders;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.EventSystems;

namespace com.beltelor.LORVARELLib.Components.Interfaces {
  public interface IMB_Awake { void Awake(); }
  public interface IMB_Start { void Start(); }
  public interface IMB_Update { void Update(); }
  public interface IMB_FixedUpdate { void FixedUpdate(); }
  public interface IMB_OnEnable { void OnEnable(); }
  public interface IMB_OnDisable { void OnDisable(); }
  public interface IMB_OnDestroy { void OnDestroy(); }
  public interface IMB_OnCollisionEnter2D { void OnCollisionEnter2D(Collision2D collision); }
  public interface IMB_OnCollisionExit2D { void OnCollisionExit2D(Collision2D collision); }
}

namespace com.beltelor.LORVARELLib.dispose {
  public interface IDisposableTracker : IDisposable {
    void track(IDisposable d);
  }

  public class DisposableTracker : IDisposableTracker {
    IDisposable[] tracked = [];

    public void track(IDisposable d) => tracked = [..tracked, d];

    public void Dispose() {
      var ds = tracked;
      tracked = [];
      foreach (var d in ds) d.Dispose();
    }
  }
}

namespace com.beltelor.LORVARELLib.Components.dispose {
  public static class DisposableTrackerExts {
    public static IDisposableTracker asDisposableTracker(this GameObject go) {
      var tracker = new DisposableTracker();
      go.EnsureComponent<OnDestroyForwarder>().onEvent.subscribe(_ => tracker.Dispose());
      return tracker;
    }
  }
}

namespace com.beltelor.LORVARELLib.Components.Forwarders {
  public class OnDestroyForwarder : MonoBehaviour {
    [NonSerialized] Subject<Functional.Unit> _onEvent;
    public IObservable<Functional.Unit> onEvent => _onEvent ??= new Subject<Functional.Unit>();

    void OnDestroy() => _onEvent?.push(F.unit);
  }
}

namespace com.beltelor.LORVARELLib.Components {
  public class UIClickForwarder : MonoBehaviour, IPointerClickHandler {
    [NonSerialized] Subject<Functional.Unit> _onClick;
    public IObservable<Functional.Unit> onClick => _onClick ??= new Subject<Functional.Unit>();

    public void OnPointerClick(PointerEventData e) => _onClick?.push(F.unit);
  }

  public class UIHoldForwarder : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    [NonSerialized] RxRef<Option<Vector2>> _isHeldDown;
    [NonSerialized] Subject<Vector2> _onHoldEveryFrame;
    [NonSerialized] bool emittedThisFrame;

    RxRef<Option<Vector2>> held => _isHeldDown ??= new RxRef<Option<Vector2>>(default);
    public IRxVal<Option<Vector2>> isHeldDown => held;
    public IObservable<Vector2> onHoldEveryFrame => _onHoldEveryFrame ??= new Subject<Vector2>();

    public void OnPointerDown(PointerEventData e) {
      held.value = F.some(e.position);
      emittedThisFrame = true;
      _onHoldEveryFrame?.push(e.position);
    }

    public void OnPointerUp(PointerEventData e) => held.value = default;

    void Update() {
      if (!emittedThisFrame) foreach (var position in held.value) _onHoldEveryFrame?.push(position);
      emittedThisFrame = false;
    }
  }

  [Serializable]
  public class TagPrefab<A> where A : Component {
    [SerializeField] A _prefab;
    public A prefab => _prefab;
  }
}

namespace com.beltelor.LORVARELLib.Components.animations {
  public class SinusoidScale : MonoBehaviour {
    [SerializeField] float amplitude = 0.05f, speed = 6;
    [NonSerialized] Vector3 baseScale;
    [NonSerialized] float time;

    void OnEnable() {
      baseScale = transform.localScale;
      time = 0;
    }

    void OnDisable() => transform.localScale = baseScale;

    void Update() {
      time += Time.deltaTime;
      transform.localScale = baseScale * (1 + amplitude * MathF.Sin(time * speed));
    }
  }
}

namespace com.beltelor.LORVARELLib.unity_serialization {
  [Serializable]
  public class UnityOption<A> {
    [SerializeField] bool _isSome;
    [SerializeField] A _value;

    public Option<A> value => (_value is UnityEngine.Object o ? o : _isSome) ? F.some(_value) : default;
    public bool isSome => value.isSome;
    public bool isNone => value.isNone;
  }
}

namespace com.beltelor.LORVARELLib.validations {
  [AttributeUsage(AttributeTargets.Field)]
  public class NonEmptyAttribute : Attribute { }
}
