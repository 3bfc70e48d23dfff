// Stand-in for Spine's Slot and Bone (spine-csharp). A blank skeleton's slots all hang on its root bone; bones are
// children of the root at a local position (x, y) that the game may move (weapon aiming).
using UnityEngine;

namespace Spine
{
    public class Slot
    {
        internal readonly string name;
        internal readonly Bone bone;

        public float R = 1f, G = 1f, B = 1f, A = 1f;

        internal Slot(string name, Bone bone) { this.name = name; this.bone = bone; }

        internal void SetToSetupPose() { R = G = B = A = 1f; }
    }

    public class Bone
    {
        internal readonly string name;
        internal readonly Skeleton skeleton;

        internal Bone(string name, Skeleton skeleton) { this.name = name; this.skeleton = skeleton; }

        public float X { get; set; }
        public float Y { get; set; }

        public void SetLocalPosition(Vector2 position)
        {
            X = position.x;
            Y = position.y;
        }

        internal void SetToSetupPose() { X = 0f; Y = 0f; }
    }
}
