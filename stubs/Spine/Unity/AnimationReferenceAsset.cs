// Stand-in for spine-unity's AnimationReferenceAsset (Spine.Unity): an asset naming one animation of a
// SkeletonDataAsset; it converts to that Animation (the same object the asset's skeletons play).
using UnityEngine;

namespace Spine.Unity
{
    public class AnimationReferenceAsset : ScriptableObject
    {
        [SerializeField] protected SkeletonDataAsset skeletonDataAsset;
        [SerializeField] protected string animationName;

        public Animation Animation =>
            skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(true).FindAnimation(animationName) : null;

        public static implicit operator Animation(AnimationReferenceAsset asset) => asset != null ? asset.Animation : null;
    }
}
