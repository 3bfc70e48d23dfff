// Stand-in for spine-unity's SkeletonGraphic (Spine.Unity): a UI graphic that holds a Skeleton built from its
// SkeletonDataAsset (a blank skeleton if it is missing) and an AnimationState the frame loop advances each Update.
// The serialized starting animation (`startingAnimation`, `startingLoop`) is set when it initializes. No mesh is built.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    public class SkeletonGraphic : MaskableGraphic, IHasSkeletonDataAsset
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string startingAnimation;
        public bool startingLoop;

        [NonSerialized] Skeleton skeleton;
        [NonSerialized] AnimationState state;

        public SkeletonDataAsset SkeletonDataAsset => skeletonDataAsset;

        public Skeleton Skeleton
        {
            get { Initialize(false); return skeleton; }
        }

        public AnimationState AnimationState
        {
            get { Initialize(false); return state; }
        }

        public void Initialize(bool overwrite)
        {
            if (skeleton != null && !overwrite) return;
            var data = skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(false) : new SkeletonData(0.5f);
            skeleton = new Skeleton(data);
            state = new AnimationState(data);
            if (!string.IsNullOrEmpty(startingAnimation)) state.SetAnimation(0, startingAnimation, startingLoop);
        }

        void Update()
        {
            Initialize(false);
            state.Update(Time.deltaTime);
            state.Apply(skeleton);
        }
    }
}
