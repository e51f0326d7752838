// Stands in for the Spine runtime (spine-csharp, the 3.2-3.4 API shape): Animation, SkeletonData, Skeleton,
// AnimationState and TrackEntry. Nothing is posed or drawn. The skeleton art is missing, so every animation
// a skeleton is asked for exists and lasts Animation.DefaultDuration seconds. AnimationState keeps its tracks
// on the clock its owner feeds it (Update(delta)): Complete fires when a non-looping entry reaches its end and
// at the end of every loop of a looping one; an entry queued by AddAnimation starts, from its own start, once
// the entry before it has played for its duration (at once when that is already past); a non-looping entry
// with nothing queued is cleared at its end.
using System;
using System.Collections.Generic;

namespace Spine
{
	public class Animation
	{
		/// <summary>How long every placeholder animation lasts, in seconds (tests may change it).</summary>
		public static float DefaultDuration = 1f;

		public string name;
		public float duration;

		internal Animation(string name, float duration)
		{
			this.name = name;
			this.duration = duration;
		}

		public string Name { get { return name; } }
		public float Duration { get { return duration; } }
	}

	public class SkeletonData
	{
		readonly Dictionary<string, Animation> animations = new Dictionary<string, Animation>();

		/// <summary>The named animation; a placeholder skeleton has every name, DefaultDuration long.</summary>
		public Animation FindAnimation(string animationName)
		{
			if (animationName == null) throw new ArgumentNullException("animationName");
			Animation anim;
			if (!animations.TryGetValue(animationName, out anim))
			{
				anim = new Animation(animationName, Animation.DefaultDuration);
				animations.Add(animationName, anim);
			}
			return anim;
		}
	}

	public class Skeleton
	{
		public SkeletonData data;
		/// <summary>The current skin's name (null = the default skin).</summary>
		public string skinName;

		internal Skeleton(SkeletonData data) { this.data = data; }

		public SkeletonData Data { get { return data; } }

		public void SetSkin(string skinName) { this.skinName = skinName; }

		/// <summary>Puts bones and slots back to the setup pose; nothing is posed here.</summary>
		public void SetToSetupPose() { }

		/// <summary>Puts the slots back to the setup pose; nothing is posed here.</summary>
		public void SetSlotsToSetupPose() { }
	}

	public class TrackEntry
	{
		internal TrackEntry next;
		internal float delay;

		internal bool loop;
		/// <summary>Seconds played since the entry started.</summary>
		internal double time;

		public Animation Animation { get; internal set; }

		/// <summary>How fast this entry plays: the state's delta is multiplied by it (1 = normal speed).</summary>
		public float TimeScale { get; set; } = 1f;
	}

	public class AnimationState
	{
		public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

		readonly SkeletonData data;
		readonly List<TrackEntry> tracks = new List<TrackEntry>();

		public event CompleteDelegate Complete;

		public float TimeScale { get; set; } = 1f;

		internal AnimationState(SkeletonData data) { this.data = data; }

		public TrackEntry GetCurrent(int trackIndex)
		{
			return trackIndex < tracks.Count ? tracks[trackIndex] : null;
		}

		/// <summary>Replaces the track's entry (and its queue) with this animation, from its start.</summary>
		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			TrackEntry entry = NewEntry(animationName, loop);
			SetCurrent(trackIndex, entry);
			return entry;
		}

		/// <summary>
		/// Queues the animation after the track's last entry: it starts `delay` seconds after that entry started,
		/// or once that entry has played its duration when `delay` is 0 or less. On an empty track it starts now.
		/// </summary>
		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			TrackEntry entry = NewEntry(animationName, loop);
			TrackEntry last = GetCurrent(trackIndex);
			if (last == null)
			{
				SetCurrent(trackIndex, entry);
				return entry;
			}
			while (last.next != null) last = last.next;
			last.next = entry;
			entry.delay = delay > 0f ? delay : last.Animation.duration;
			return entry;
		}

		public void ClearTrack(int trackIndex)
		{
			if (trackIndex < tracks.Count) tracks[trackIndex] = null;
		}

		public void ClearTracks()
		{
			tracks.Clear();
		}

		/// <summary>Advances every track by `delta` seconds times TimeScale and the track entry's TimeScale.</summary>
		internal void Update(float delta)
		{
			delta *= TimeScale;
			for (int i = 0; i < tracks.Count; i++)
			{
				TrackEntry current = tracks[i];
				if (current == null) continue;
				double before = current.time;
				double after = before + delta * current.TimeScale;
				float end = current.Animation.duration;
				current.time = after;

				if (end > 0f && after > before)
				{
					int loopsBefore = (int)(before / end);
					int loopsAfter = (int)(after / end);
					if (current.loop ? loopsAfter > loopsBefore : before < end && after >= end)
					{
						// Every subscriber is called, duplicates too; a handler may replace the entry.
						if (Complete != null) Complete(this, i, loopsAfter);
						if (i >= tracks.Count || tracks[i] != current) continue;
					}
				}

				TrackEntry next = current.next;
				if (next != null)
				{
					if (after >= next.delay)
					{
						SetCurrent(i, next);
						// Only what this frame ran past the start point counts as played.
						next.time = Math.Min(after - next.delay, after - before);
					}
				}
				else if (!current.loop && after >= end)
				{
					tracks[i] = null;
				}
			}
		}

		TrackEntry NewEntry(string animationName, bool loop)
		{
			return new TrackEntry { Animation = data.FindAnimation(animationName), loop = loop };
		}

		void SetCurrent(int index, TrackEntry entry)
		{
			while (tracks.Count <= index) tracks.Add(null);
			tracks[index] = entry;
		}
	}
}
