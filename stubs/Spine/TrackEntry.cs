// Stand-in for Spine's TrackEntry (spine-csharp): one animation playing (or queued) on a track of an AnimationState.
// Times are in seconds; trackTime advances with the state's updates scaled by timeScale.
namespace Spine
{
    public class TrackEntry
    {
        internal readonly Animation animation;
        internal readonly int trackIndex;
        internal readonly bool loop;
        internal float delay;               // for a queued entry: time on the previous entry's track when this one starts
        internal float trackEnd = float.MaxValue; // an empty entry leaves its track when its mix time is over
        internal TrackEntry next;
        internal bool completedOnce;

        public float trackTime;
        public float timeScale = 1f;
        public float animationStart;
        public float animationEnd;

        public event AnimationState.TrackEntryDelegate Complete;

        internal TrackEntry(int trackIndex, Animation animation, bool loop)
        {
            this.trackIndex = trackIndex;
            this.animation = animation;
            this.loop = loop;
            animationEnd = animation.duration;
        }

        public Animation Animation => animation;
        public float TrackTime { get => trackTime; set => trackTime = value; }
        public float AnimationEnd => animationEnd;

        internal float Duration => animationEnd - animationStart;

        internal void OnComplete() => Complete?.Invoke(this);
    }
}
