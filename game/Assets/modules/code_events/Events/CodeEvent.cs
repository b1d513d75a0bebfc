/*
 * Callbacks set up in the inspector. MethodCodeEvent stores a target object, a method name and a
 * bool, and looks the method up by reflection each time it is invoked. The extension method runs
 * an array of events in order.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace Assets.modules.code_events.Events {
  public abstract class CodeEvent {
    public static readonly CodeEvent[] empty = new CodeEvent[0];

    public abstract void invoke();
  }

  [Serializable]
  public class MethodCodeEvent : CodeEvent {
    [SerializeField] UnityEngine.Object _target;
    [SerializeField] string _method;
    [SerializeField] bool _argument;

    public override void invoke() {
      // A missing or destroyed target makes the event do nothing.
      if (!_target) return;
      var method = _target.GetType().GetMethod(_method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
      // An unknown method name gives null, and nothing runs. A method with any parameters receives
      // the stored bool as its only argument, so the method must take either no parameters or
      // exactly one bool.
      method?.Invoke(_target, method.GetParameters().Length == 0 ? null : new object[] { _argument });
    }
  }

  public static class CodeEventExts {
    public static void invoke(this CodeEvent[] events) {
      foreach (var e in events) e.invoke();
    }
  }
}
