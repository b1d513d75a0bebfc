// Stand-in for Spine's Unity runtime: a SkeletonAnimation that only records its animation state.
using UnityEngine;

namespace Spine.Unity;

public class SkeletonAnimation : MonoBehaviour {
  [SerializeField] string _animationName;
  public float timeScale = 1;
  public string AnimationName { get => _animationName; set => _animationName = value; }
}
