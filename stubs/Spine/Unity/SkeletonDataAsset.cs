// Stand-in for spine-unity's SkeletonDataAsset and AtlasAssetBase (Spine.Unity): the asset a skeleton component is
// built from. No .skel/.json export is read: the asset names the blank skeleton's animations (each with a duration,
// default `defaultDuration`, and event keys) and GetSkeletonData builds one SkeletonData from them, shared by every
// skeleton of the asset (so an Animation found through the asset is the one the skeletons play).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        public AtlasAssetBase[] atlasAssets = new AtlasAssetBase[0];

        // stand-in data (see ../shared/DESIGN.md): the blank skeleton's animations
        public float defaultDuration = 0.5f;
        public List<BlankAnimation> animations = new List<BlankAnimation>();

        [NonSerialized] SkeletonData skeletonData;

        /// <summary>
        /// The quiet argument is ignored here; in spine-unity it only silences error logging while
        /// the data loads.
        /// </summary>
        public SkeletonData GetSkeletonData(bool quiet)
        {
            if (skeletonData != null) return skeletonData;
            skeletonData = new SkeletonData(defaultDuration);
            foreach (var a in animations)
            {
                var anim = skeletonData.AddAnimation(a.name, a.duration > 0f ? a.duration : defaultDuration);
                foreach (var e in a.events) anim.events.Add(new Event(new EventData(e.name), e.time));
                anim.events.Sort((x, y) => x.time.CompareTo(y.time));
            }
            return skeletonData;
        }

        [Serializable]
        public class BlankAnimation
        {
            public string name;
            public float duration;
            public List<BlankEvent> events = new List<BlankEvent>();
        }

        [Serializable]
        public class BlankEvent
        {
            public string name;
            public float time;
        }
    }

    public class AtlasAssetBase : ScriptableObject
    {
        public Material[] materials = new Material[0];
        public Material PrimaryMaterial => materials.Length > 0 ? materials[0] : null;
    }
}
