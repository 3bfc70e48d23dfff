/*
 * Plays a one-shot animation on track 0 when the linked RoomProperty raises OnDestroy. The
 * subscription happens in Start, so nothing plays if no unit is set.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

public class RoomPropertyOnDestroySpineAnimation : MonoBehaviour, IHasSkeletonDataAsset
{
    public SkeletonDataAsset skAsset;
    public SkeletonAnimation skAnim;

    [SpineAnimation]
    public string onDestroyAnimation;

    public RoomProperty unit;

    public SkeletonDataAsset SkeletonDataAsset { get { return skAsset; } }

    void Start()
    {
        if(unit != null)
        {
            unit.OnDestroy += Unit_OnDestroy;
        }
    }

    private void Unit_OnDestroy()
    {
        skAnim.AnimationState.SetAnimation(0, onDestroyAnimation, false);
    }
}
