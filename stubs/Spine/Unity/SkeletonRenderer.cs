// Stand-in for spine-unity's SkeletonRenderer (Spine.Unity): the component that holds a Skeleton built from its
// SkeletonDataAsset (a blank skeleton if the asset is missing) and per-slot material overrides. No mesh is built.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity
{
    [RequireComponent(typeof(MeshRenderer))]
    public class SkeletonRenderer : MonoBehaviour, IHasSkeletonDataAsset
    {
        public SkeletonDataAsset skeletonDataAsset;
        [NonSerialized] public Skeleton skeleton;

        [NonSerialized] readonly Dictionary<Slot, Material> customSlotMaterials = new Dictionary<Slot, Material>();

        public SkeletonDataAsset SkeletonDataAsset => skeletonDataAsset;
        public Dictionary<Slot, Material> CustomSlotMaterials => customSlotMaterials;

        public Skeleton Skeleton
        {
            get { Initialize(false); return skeleton; }
        }

        protected virtual void Awake() => Initialize(false);

        public virtual void Initialize(bool overwrite)
        {
            if (skeleton != null && !overwrite) return;
            skeleton = new Skeleton(skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(false) : new SkeletonData(0.5f));
            customSlotMaterials.Clear();
        }
    }
}
