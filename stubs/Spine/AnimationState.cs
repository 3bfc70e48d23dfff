// Stand-in for Spine's AnimationState (spine-csharp): tracks of TrackEntry, each with a queue of entries to follow.
// Update(delta) advances every track's time, fires the animation's event keys and Complete (once per loop, or once at
// the end of a non-looping one), switches to a queued entry when its delay is reached (End for the old one), and
// clears a track whose empty animation has mixed out. SetAnimation replaces a track's entry (End for the old one).
// Listeners run after the state has been changed, so they may set animations themselves.
using System.Collections.Generic;

namespace Spine
{
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        public event TrackEntryDelegate End;
        public event TrackEntryEventDelegate Event;

        static readonly Animation EmptyAnimation = new Animation("<empty>", 0f);

        readonly List<TrackEntry> tracks = new List<TrackEntry>();
        readonly SkeletonData skeletonData;

        struct Pending
        {
            public TrackEntry entry;
            public Event ev;       // a keyed event, or null
            public bool complete;  // Complete, else (ev == null) End
        }

        internal AnimationState(SkeletonData data) { skeletonData = data; }

        public TrackEntry GetCurrent(int trackIndex) => trackIndex >= 0 && trackIndex < tracks.Count ? tracks[trackIndex] : null;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            return SetAnimation(trackIndex, skeletonData.FindAnimation(animationName), loop);
        }

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            var pending = new List<Pending>();
            var entry = new TrackEntry(trackIndex, animation, loop);
            Replace(trackIndex, entry, pending);
            Dispatch(pending);
            return entry;
        }

        public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration)
        {
            var entry = SetAnimation(trackIndex, EmptyAnimation, false);
            entry.trackEnd = mixDuration;
            return entry;
        }

        public TrackEntry AddEmptyAnimation(int trackIndex, float mixDuration, float delay)
        {
            var entry = new TrackEntry(trackIndex, EmptyAnimation, false) { trackEnd = mixDuration };
            var last = GetCurrent(trackIndex);
            if (last == null)
            {
                var pending = new List<Pending>();
                Replace(trackIndex, entry, pending);
                Dispatch(pending);
                return entry;
            }
            while (last.next != null) last = last.next;
            if (delay <= 0f)
            {
                // counted from the end of the previous entry: the end of its current loop, or its end
                float duration = last.Duration;
                if (duration > 0f && last.loop) delay += duration * (1 + (int)(last.trackTime / duration));
                else delay += System.Math.Max(duration, last.trackTime);
            }
            entry.delay = delay;
            last.next = entry;
            return entry;
        }

        public void ClearTrack(int trackIndex)
        {
            var current = GetCurrent(trackIndex);
            if (current == null) return;
            tracks[trackIndex] = null;
            var pending = new List<Pending> { new Pending { entry = current } };
            Dispatch(pending);
        }

        public void ClearTracks()
        {
            for (int i = 0; i < tracks.Count; i++) ClearTrack(i);
        }

        public void Update(float delta)
        {
            var pending = new List<Pending>();
            for (int i = 0; i < tracks.Count; i++)
            {
                var entry = tracks[i];
                if (entry == null) continue;
                float from = entry.trackTime;
                entry.trackTime += delta * entry.timeScale;
                while (entry != null)
                {
                    var next = entry.next;
                    float switchAt = next != null ? next.delay : entry.trackEnd;
                    float to = System.Math.Min(entry.trackTime, switchAt);
                    Advance(entry, from, to, pending);
                    if (entry.trackTime < switchAt) break;
                    // the queued entry starts (carrying the time beyond its delay), or the empty entry leaves the track
                    pending.Add(new Pending { entry = entry });
                    if (next != null)
                    {
                        next.trackTime = entry.trackTime - switchAt;
                        from = 0f;
                    }
                    tracks[i] = next;
                    entry = next;
                }
            }
            Dispatch(pending);
        }

        // A blank animation has no timelines, so applying it poses nothing; its events and Complete come from Update.
        public bool Apply(Skeleton skeleton) => tracks.Exists(t => t != null);


        void Replace(int trackIndex, TrackEntry entry, List<Pending> pending)
        {
            while (tracks.Count <= trackIndex) tracks.Add(null);
            var old = tracks[trackIndex];
            if (old != null) pending.Add(new Pending { entry = old });
            tracks[trackIndex] = entry;
        }

        // Fires the keyed events and Complete passed while the entry's time went from 'from' to 'to'.
        static void Advance(TrackEntry entry, float from, float to, List<Pending> pending)
        {
            float duration = entry.Duration;
            if (duration <= 0f || !entry.loop)
            {
                foreach (var e in entry.animation.events)
                    if (e.time > from && e.time <= to) pending.Add(new Pending { entry = entry, ev = e });
                if (!entry.completedOnce && to >= duration)
                {
                    entry.completedOnce = true;
                    pending.Add(new Pending { entry = entry, complete = true });
                }
                return;
            }
            int fromLoop = (int)System.Math.Floor(from / duration), toLoop = (int)System.Math.Floor(to / duration);
            for (int k = fromLoop; k <= toLoop; k++)
            {
                float loopStart = k * duration, loopEnd = loopStart + duration;
                foreach (var e in entry.animation.events)
                    if (loopStart + e.time > from && loopStart + e.time <= to) pending.Add(new Pending { entry = entry, ev = e });
                if (loopEnd > from && loopEnd <= to) pending.Add(new Pending { entry = entry, complete = true });
            }
        }

        void Dispatch(List<Pending> pending)
        {
            foreach (var p in pending)
            {
                if (p.ev != null) Event?.Invoke(p.entry, p.ev);
                else if (p.complete) p.entry.OnComplete();
                else End?.Invoke(p.entry);
            }
        }
    }
}
