// Stand-in for Spine's Animation, Event and EventData (spine-csharp). A blank skeleton's animation has no timelines:
// only a name, a duration and the event keys (name, time) that the AnimationState fires as its time passes them.
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public string name;
        internal readonly float duration;
        internal readonly List<Event> events = new List<Event>();

        internal Animation(string name, float duration)
        {
            this.name = name;
            this.duration = duration;
        }

        public string Name => name;
    }

    public class Event
    {
        internal readonly float time;

        internal Event(EventData data, float time)
        {
            Data = data;
            this.time = time;
        }

        public EventData Data { get; }
    }

    public class EventData
    {
        internal EventData(string name) { Name = name; }
        public string Name { get; }
    }
}
