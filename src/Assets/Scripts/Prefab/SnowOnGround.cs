/*
 * Snow piece with no colliders to enable and no reset behavior.
 */
using UnityEngine;

public class SnowOnGround : Movable
{
    public override void enableColliders()
    {
    }

    public override void resetToDefaultState(AbstractContainer container)
    {
    }
}
