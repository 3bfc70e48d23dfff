/*
 * For each Spine skeleton below this object that has animations, a coin flip either hides it or
 * loops its first animation from a random time, so the remnants differ and move out of step.
 */
using Spine.Unity;
using UnityEngine;

public class UbboRemnantsAnimationHelper : MonoBehaviour
{
    public void Start()
    {
        ThreadRandom random = new ThreadRandom();
        foreach (var skeleton in transform.GetComponentsInChildren<SkeletonAnimation>())
        {
            var skeletonData = skeleton.Skeleton.Data;
            var animations = skeletonData.Animations.Items;
            if (animations.Length == 0)
            {
                continue;
            }

            // Coin is true about half the time, so roughly half of the animated skeletons are
            // disabled.
            if (random.Coin())
            {
                skeleton.gameObject.SetActive(false);
                continue;
            }

            var track = skeleton.AnimationState.SetAnimation(0, animations[0].name, true);
            // For example, a 2-second clip starting at 0 gets a track time anywhere from 0 to 2.
            track.trackTime = random.Float(track.animationStart, track.AnimationEnd);
        }
    }
}
