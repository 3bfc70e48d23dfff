// Stand-in for Spine's Skin and attachments (spine-csharp): a named set of attachments keyed by slot and name.
// Attachments carry no images here; a PointAttachment is a point in its slot's bone space.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public readonly struct SkinEntry
    {
        internal readonly string slotName, name;
        internal SkinEntry(string slotName, string name) { this.slotName = slotName; this.name = name; }
    }

    public class Skin
    {
        readonly Dictionary<SkinEntry, Attachment> attachments = new Dictionary<SkinEntry, Attachment>();

        public Skin(string name) { Name = name; }

        public string Name { get; }
        public Dictionary<SkinEntry, Attachment> Attachments => attachments;

        public void AddSkin(Skin skin)
        {
            foreach (var kv in skin.attachments) attachments[kv.Key] = kv.Value;
        }

        public void Clear() => attachments.Clear();

        internal Attachment GetAttachment(string slotName, string name)
        {
            attachments.TryGetValue(new SkinEntry(slotName, name), out var a);
            return a;
        }

        internal void SetAttachment(string slotName, string name, Attachment attachment)
        {
            attachments[new SkinEntry(slotName, name)] = attachment;
        }
    }

    public abstract class Attachment
    {
        protected Attachment(string name) { Name = name; }
        public string Name { get; }
    }

    public class PointAttachment : Attachment
    {
        internal float x, y;

        internal PointAttachment(string name) : base(name) { }

        // The point in world space: its bone's skeleton-space position (with the skeleton's flip), through the transform
        // that holds the skeleton.
        public Vector3 GetWorldPosition(Slot slot, Transform skeletonTransform)
        {
            var bone = slot.bone;
            float sx = bone.skeleton.ScaleX;
            return skeletonTransform.TransformPoint(new Vector3((bone.X + x) * sx, bone.Y + y, 0f));
        }
    }
}
