// Stand-in for the Spine runtime, written for this project (CoinsRunner built without Unity).

using System;
using UnityEngine;

namespace Spine.Unity {

/// <summary>Component that owns an AnimationState and advances it every frame.</summary>
public class SkeletonAnimation : MonoBehaviour {
    // Not serialized: every component (and every Instantiate copy) gets its own state.
    [NonSerialized]
    public Spine.AnimationState state = new Spine.AnimationState();

    void Update() {
        // Advances the state only; no skeleton is posed, unlike Spine.
        state.Update(Time.deltaTime);
    }
}

}
