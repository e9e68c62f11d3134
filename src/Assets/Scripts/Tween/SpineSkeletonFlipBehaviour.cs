/*
 * Flip settings that a Timeline flip clip hands to the playable it creates.
 */
using UnityEngine;
using UnityEngine.Playables;

[System.Serializable]
public class SpineSkeletonFlipBehaviour : PlayableBehaviour
{
    public bool flipX, flipY;
}
