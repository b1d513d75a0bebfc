/*
 * Holds a sprite renderer and two inspector event lists, onStart and onStop, which are empty by
 * default. The component only exposes them and invokes nothing itself.
 */
using AdvancedInspector;
using Assets.modules.code_events.Events;
using UnityEngine;

namespace Code.Blocks {
  public class VisualMineEffect : MonoBehaviour {
    [SerializeField] SpriteRenderer _spriteRenderer;
    public SpriteRenderer spriteRenderer => _spriteRenderer;

    [SerializeField, CreateDerived] CodeEvent[] _onStart = CodeEvent.empty;
    public CodeEvent[] onStart => _onStart;

    [SerializeField, CreateDerived] CodeEvent[] _onStop = CodeEvent.empty;
    public CodeEvent[] onStop => _onStop;
  }
}
