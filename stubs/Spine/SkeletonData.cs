// Stand-in for Spine's SkeletonData (spine-csharp): the shared setup data of a blank skeleton. It holds the animations
// its SkeletonDataAsset names (with their durations and event keys); a blank skeleton has any animation or skin asked
// for by name, made on first request (an animation then lasts the asset's default duration) and kept, so every
// lookup of a name returns the same object.
namespace Spine
{
    public class SkeletonData
    {
        readonly ExposedList<Animation> animations = new ExposedList<Animation>();
        readonly ExposedList<Skin> skins = new ExposedList<Skin>();
        readonly float defaultDuration;
        internal readonly Skin defaultSkin = new Skin("default");

        internal SkeletonData(float defaultDuration) { this.defaultDuration = defaultDuration; }

        public ExposedList<Animation> Animations => animations;
        public ExposedList<Skin> Skins => skins;

        internal Animation AddAnimation(string name, float duration)
        {
            var a = new Animation(name, duration);
            animations.Add(a);
            return a;
        }

        public Animation FindAnimation(string animationName)
        {
            if (animationName == null) return null;
            foreach (var a in animations.Items) if (a.name == animationName) return a;
            return AddAnimation(animationName, defaultDuration);
        }

        public Skin FindSkin(string skinName)
        {
            if (skinName == null) return null;
            foreach (var s in skins.Items) if (s.Name == skinName) return s;
            var skin = new Skin(skinName);
            skins.Add(skin);
            return skin;
        }
    }
}
