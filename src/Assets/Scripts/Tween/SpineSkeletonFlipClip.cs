/*
 * Timeline clip asset that creates a playable from its template's flip settings; ClipCaps.None
 * declares no blending, looping, speed or extrapolation support.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[System.Serializable]
public class SpineSkeletonFlipClip : PlayableAsset, ITimelineClipAsset {
    public SpineSkeletonFlipBehaviour template = new SpineSkeletonFlipBehaviour();

    public ClipCaps clipCaps {
        get { return ClipCaps.None; }
    }

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) {
        var playable = ScriptPlayable<SpineSkeletonFlipBehaviour>.Create(graph, template);
        return playable;
    }
}
