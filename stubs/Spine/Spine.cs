// Stands in for the Spine runtime (spine-csharp): animation state with fixed 1 s animations, at most one cycle a frame, events and skeleton colour.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public delegate void TrackEntryDelegate(TrackEntry trackEntry);

    public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Spine.Event e);

    public class Skeleton
    {
        private Color color = Color.white;

        public Color GetColor()
        {
            return color;
        }

        public void SetColor(Color color)
        {
            this.color = color;
        }
    }

    public class Animation
    {
        public string Name { get; }

        public Animation(string name)
        {
            Name = name;
        }
    }

    public class EventData
    {
        public string Name { get; }

        public EventData(string name)
        {
            Name = name;
        }
    }

    public class Event
    {
        public EventData Data { get; }

        public Event(EventData data)
        {
            Data = data;
        }
    }

    public class TrackEntry
    {
        /// <summary>
        /// Every animation lasts a fixed 1 s here; spine-csharp takes durations and events from the
        /// skeleton data.
        /// </summary>
        public const float Duration = 1f;

        internal float trackTime;
        internal int marks;

        public int TrackIndex { get; internal set; }
        public Animation Animation { get; internal set; }
        public bool Loop { get; set; }
        public bool IsComplete { get { return marks >= 2; } }
    }

    public class AnimationState
    {
        private readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

        public event TrackEntryEventDelegate Event;
        public event TrackEntryDelegate Complete;

        public float TimeScale { get; set; } = 1f;

        /// <summary>
        /// Accepts any name; spine-csharp looks it up in the skeleton data and throws if it is
        /// absent.
        /// </summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry { TrackIndex = trackIndex, Animation = new Animation(animationName), Loop = loop };
            tracks[trackIndex] = entry;
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            TrackEntry entry;
            return tracks.TryGetValue(trackIndex, out entry) ? entry : null;
        }

        public void Update(float delta)
        {
            delta = System.Math.Min(delta * TimeScale, TrackEntry.Duration);
            if (delta <= 0)
                return;
            foreach (var entry in new List<TrackEntry>(tracks.Values))
            {
                if (!entry.Loop && entry.IsComplete)
                    continue;
                entry.trackTime += delta;
                // Half way through each cycle comes the animation's event, at its end Complete.
                while ((entry.marks + 1) * TrackEntry.Duration / 2 <= entry.trackTime + 1e-4f)
                {
                    if (++entry.marks % 2 == 1)
                        Event?.Invoke(entry, new Spine.Event(new EventData(entry.Animation.Name)));
                    else
                        Complete?.Invoke(entry);
                    if (GetCurrent(entry.TrackIndex) != entry || (!entry.Loop && entry.marks == 2))
                        break;
                }
            }
        }
    }
}
