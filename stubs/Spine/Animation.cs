// Stand-in for the Spine runtime, written for this project (CoinsRunner built without Unity).
// The skeleton art is missing, so an animation is just a name and a length.

namespace Spine {

/// <summary>A named animation. Every named animation lasts 1 second; the empty animation lasts 0.</summary>
public class Animation {
    internal const string EmptyName = "<empty>";

    public string name;

    float duration;

    public float Duration { get { return duration; } }

    /// <summary>
    /// Takes no timelines, unlike Spine's.
    /// </summary>
    public Animation(string name, float duration) {
        this.name = name;
        this.duration = duration;
    }
}

}
