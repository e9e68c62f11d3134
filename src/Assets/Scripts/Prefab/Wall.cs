/*
 * Wall piece whose state the world generator reads through GetState to detect variant walls; reset
 * asks setState for the NORMAL state.
 */
using UnityEngine;


public class Wall : Movable
{
    [Space(75)]
    public WallContainer.WallState wallState;

    public void setState(WallContainer.WallState newState, WallContainer container)
    {

    }
    public WallContainer.WallState GetState()
    {
        return wallState;
    }

    public override void resetToDefaultState(AbstractContainer container)
    {
        setState(WallContainer.WallState.NORMAL, (WallContainer)container);
    }

    public override void enableColliders()
    {
    }
}
