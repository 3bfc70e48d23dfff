// Stand-in for Spine's Skeleton (spine-csharp): one posed instance of a SkeletonData - its skin, its colour and flip,
// and its slots and bones, which a blank skeleton makes on first request by name (slots hang on the root bone).
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Skeleton
    {
        readonly SkeletonData data;
        readonly Dictionary<string, Slot> slots = new Dictionary<string, Slot>();
        readonly Dictionary<string, Bone> bones = new Dictionary<string, Bone>();
        readonly Bone root;
        internal float r = 1f, g = 1f, b = 1f, a = 1f;

        internal Skeleton(SkeletonData data)
        {
            this.data = data;
            root = new Bone("root", this);
            bones["root"] = root;
        }

        public SkeletonData Data => data;
        public Skin Skin { get; set; }
        public float ScaleX { get; set; } = 1f;

        public void SetSkin(Skin newSkin) => Skin = newSkin;

        public void SetColor(Color color)
        {
            r = color.r; g = color.g; b = color.b; a = color.a;
        }

        public Slot FindSlot(string slotName)
        {
            if (slotName == null) return null;
            if (!slots.TryGetValue(slotName, out var slot)) slots[slotName] = slot = new Slot(slotName, root);
            return slot;
        }

        public Bone FindBone(string boneName)
        {
            if (boneName == null) return null;
            if (!bones.TryGetValue(boneName, out var bone)) bones[boneName] = bone = new Bone(boneName, this);
            return bone;
        }

        // The skin's attachment, else the skeleton's default one; a blank skeleton's default attachment asked for by
        // name is a point at its slot's bone.
        public Attachment GetAttachment(string slotName, string attachmentName)
        {
            var found = Skin?.GetAttachment(slotName, attachmentName) ?? data.defaultSkin.GetAttachment(slotName, attachmentName);
            if (found == null && slotName != null && attachmentName != null)
                data.defaultSkin.SetAttachment(slotName, attachmentName, found = new PointAttachment(attachmentName));
            return found;
        }

        public void SetSlotsToSetupPose()
        {
            foreach (var s in slots.Values) s.SetToSetupPose();
        }

        public void SetToSetupPose()
        {
            foreach (var bone in bones.Values) bone.SetToSetupPose();
            SetSlotsToSetupPose();
        }
    }
}
