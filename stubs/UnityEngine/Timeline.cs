// Stand-in for Unity's Playables and Timeline API (UnityEngine.Playables, UnityEngine.Timeline), written for this
// project from the game's calls: a playable made from a template holds its own copy of it.
using System.Reflection;

namespace UnityEngine.Playables {
    public abstract class PlayableAsset : ScriptableObject {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }

    public class PlayableBehaviour {
    }

    public struct PlayableGraph {
    }

    public struct Playable {
        internal object behaviour;
    }

    public struct ScriptPlayable<T> where T : class, new() {
        T behaviour;

        /// <summary>
        /// The graph argument is ignored in this stub, unlike Unity, which adds the new playable to
        /// that graph.
        /// </summary>
        public static ScriptPlayable<T> Create(PlayableGraph graph, T template) {
            ScriptPlayable<T> playable = new ScriptPlayable<T>();
            MethodInfo clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
            playable.behaviour = template == null ? new T() : (T)clone.Invoke(template, null);
            return playable;
        }

        public T GetBehaviour() {
            return behaviour;
        }

        public static implicit operator Playable(ScriptPlayable<T> playable) {
            Playable p = new Playable();
            p.behaviour = playable.behaviour;
            return p;
        }

        public static explicit operator ScriptPlayable<T>(Playable playable) {
            ScriptPlayable<T> p = new ScriptPlayable<T>();
            p.behaviour = (T)playable.behaviour;
            return p;
        }
    }
}

namespace UnityEngine.Timeline {
    public enum ClipCaps {
        None
    }

    public interface ITimelineClipAsset {
        ClipCaps clipCaps { get; }
    }
}
