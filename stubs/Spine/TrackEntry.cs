// Stand-in for the Spine runtime, written for this project (CoinsRunner built without Unity).

using System;

namespace Spine {

/// <summary>One animation playing (or queued) on a track of an AnimationState.</summary>
public class TrackEntry {
    public Animation animation;
    public float timeScale = 1f;
    public float mixDuration;

    bool loop;
    float trackTime;

    // Track time at which this queued entry replaces the one before it.
    internal float startAfter;
    // The entry queued to play after this one on the same track.
    internal TrackEntry next;
    // How many times Complete has fired for the current track time.
    internal int completions;

    internal TrackEntry(Animation animation, bool loop) {
        this.animation = animation;
        this.loop = loop;
    }

    public float TimeScale { get { return timeScale; } set { timeScale = value; } }

    public float MixDuration { get { return mixDuration; } set { mixDuration = value; } }

    public bool Loop { get { return loop; } set { loop = value; } }

    /// <summary>Seconds played, advanced by delta * TimeScale.</summary>
    public float TrackTime { get { return trackTime; } set { trackTime = value; } }

    /// <summary>Looping: TrackTime modulo the length. Otherwise TrackTime clamped to the length.</summary>
    public float AnimationTime {
        get {
            float length = animation.Duration;
            if (loop) {
                return length > 0f ? trackTime % length : 0f;
            }
            return Math.Min(Math.Max(trackTime, 0f), length);
        }
    }

    // How many times the end of the animation has been reached at the current track time.
    internal int CompletionsReached() {
        float length = animation.Duration;
        if (trackTime < length) {
            return 0;
        }
        if (loop && length > 0f) {
            return (int)Math.Floor(trackTime / length);
        }
        return 1;
    }
}

}
