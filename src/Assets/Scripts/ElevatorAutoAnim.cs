using UnityEngine;
using Spine;
using Spine.Unity;

public class ElevatorAutoAnim : MonoBehaviour
{
    public SkeletonAnimation s1;
    public SkeletonAnimation s2;
    // Start is called before the first frame update
    void Start()
    {
        // Both skeletons loop the clip named "animation" on track 0 from the first frame.
        s1.state.SetAnimation(0, "animation", true);
        s2.state.SetAnimation(0, "animation", true);
    }
}
