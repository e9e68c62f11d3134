// Stand-in for the Spine runtime, written for this project (CoinsRunner built without Unity).
// Keeps per-track timing and queues so the game's animation logic and Complete callbacks work.

using System.Collections.Generic;

namespace Spine {

public delegate void TrackEntryDelegate(TrackEntry trackEntry);

/// <summary>Plays animations on numbered tracks and queues follow-up animations.</summary>
public class AnimationState {
    const float NamedAnimationLength = 1f;

    static readonly Animation emptyAnimation = new Animation(Animation.EmptyName, 0f);

    // Current entry of each track (null: never set or cleared).
    readonly List<TrackEntry> tracks = new List<TrackEntry>();

    public event TrackEntryDelegate Complete;

    public TrackEntry SetAnimation(int track, string name, bool loop) {
        return SetEntry(track, new TrackEntry(new Animation(name, NamedAnimationLength), loop));
    }

    public TrackEntry AddAnimation(int track, string name, bool loop, float delay) {
        return AddEntry(track, new TrackEntry(new Animation(name, NamedAnimationLength), loop), delay);
    }

    public TrackEntry SetEmptyAnimation(int track, float mixDuration) {
        TrackEntry entry = SetEntry(track, new TrackEntry(emptyAnimation, false));
        entry.mixDuration = mixDuration;
        return entry;
    }

    /// <summary>Sets the empty animation on every track that has an entry.</summary>
    public void SetEmptyAnimations(float mixDuration) {
        for (int i = 0; i < tracks.Count; i++) {
            if (tracks[i] != null) {
                SetEmptyAnimation(i, mixDuration);
            }
        }
    }

    public TrackEntry AddEmptyAnimation(int track, float mixDuration, float delay) {
        TrackEntry entry = AddEntry(track, new TrackEntry(emptyAnimation, false), delay);
        entry.mixDuration = mixDuration;
        return entry;
    }

    public void ClearTrack(int track) {
        if (track >= 0 && track < tracks.Count) {
            tracks[track] = null;
        }
    }

    public void ClearTracks() {
        tracks.Clear();
    }

    public TrackEntry GetCurrent(int track) {
        if (track < 0 || track >= tracks.Count) {
            return null;
        }
        return tracks[track];
    }

    /// <summary>Advances every track, fires Complete, and starts queued entries whose turn has come.</summary>
    public void Update(float delta) {
        // Work on a copy: Complete handlers may set or clear tracks while they run.
        TrackEntry[] current = tracks.ToArray();
        for (int i = 0; i < current.Length; i++) {
            if (current[i] != null) {
                current[i].TrackTime += delta * current[i].timeScale;
            }
        }

        for (int i = 0; i < current.Length; i++) {
            TrackEntry entry = current[i];
            if (entry == null || GetCurrent(i) != entry) {
                continue;
            }

            int reached = entry.CompletionsReached();
            bool completed = reached > entry.completions;
            entry.completions = reached;
            if (completed && Complete != null) {
                Complete(entry);
                if (GetCurrent(i) != entry) {
                    continue;
                }
            }

            TrackEntry next = entry.next;
            if (next != null && entry.TrackTime >= next.startAfter) {
                entry.next = null;
                next.TrackTime = 0f;
                tracks[i] = next;
            }
        }
    }

    TrackEntry SetEntry(int track, TrackEntry entry) {
        while (tracks.Count <= track) {
            tracks.Add(null);
        }
        tracks[track] = entry;
        return entry;
    }

    TrackEntry AddEntry(int track, TrackEntry entry, float delay) {
        TrackEntry last = GetCurrent(track);
        if (last == null) {
            return SetEntry(track, entry);
        }
        while (last.next != null) {
            last = last.next;
        }
        // Positive delay: seconds of the previous entry. Otherwise: its end plus delay.
        entry.startAfter = delay > 0f ? delay : last.animation.Duration + delay;
        last.next = entry;
        return entry;
    }
}

}
