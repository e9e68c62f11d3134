/*
 * Raised-ground piece carrying a type and a destroy mark, with no reset or collider behavior.
 */
using UnityEngine;

public class RaisedGround : Movable
{

    public RaisedGroundContainer.RaisedGroundType type;

    public bool markedToDestroy;

    public override void resetToDefaultState(AbstractContainer container)
    {

    }

    public override void enableColliders()
    {
    }
}
