/*
 * Declares an empty GraphicStyle asset type and a non-generic serializable UnityOption subclass
 * for it.
 */
using System;
using com.beltelor.LORVARELLib.unity_serialization;

namespace Assets.Code.ScriptableObject {
public class GraphicStyle : UnityEngine.ScriptableObject { }

[Serializable] public class UnityOptionGraphicStyle : UnityOption<GraphicStyle> { }
}
