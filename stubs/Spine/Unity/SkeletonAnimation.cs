// Stand-in for spine-unity's SkeletonAnimation (Spine.Unity): a SkeletonRenderer with an AnimationState that the frame
// loop advances by Time.deltaTime each Update (then UpdateLocal is raised, as bones would be posed). The serialized
// starting animation (`_animationName`, `loop`) is set when the component initializes.
using System;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : SkeletonRenderer, ISkeletonAnimation
    {
        [NonSerialized] public AnimationState state;
        [SerializeField] string _animationName;
        public bool loop;

        public event UpdateBonesDelegate UpdateLocal;

        public AnimationState AnimationState
        {
            get { Initialize(false); return state; }
        }

        public string AnimationName => AnimationState.GetCurrent(0)?.Animation.Name;

        public override void Initialize(bool overwrite)
        {
            if (skeleton != null && state != null && !overwrite) return;
            base.Initialize(true);
            state = new AnimationState(skeleton.Data);
            if (!string.IsNullOrEmpty(_animationName)) state.SetAnimation(0, _animationName, loop);
        }

        void Update() => Update(Time.deltaTime);

        /// <summary>
        /// This stub has no component timeScale, so deltaTime reaches the state as given, where
        /// spine-unity scales it first.
        /// </summary>
        public void Update(float deltaTime)
        {
            Initialize(false);
            state.Update(deltaTime);
            state.Apply(skeleton);
            UpdateLocal?.Invoke(this);
        }
    }
}
