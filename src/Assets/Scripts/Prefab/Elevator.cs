/*
 * Movable piece with no colliders to enable and no reset behavior.
 */
using UnityEngine;

public class Elevator : Movable
{
    public override void enableColliders()
    {
    }

    public override void resetToDefaultState(AbstractContainer container)
    {
    }
}
