/*
 * Ground tile that switches between a normal and a damaged state. Each switch swaps its sprite,
 * taken from the owning GroundContainer, and changes which of its two collider sets is active;
 * reset always returns it to normal.
 */
using UnityEngine;

public class Ground : Movable
{
    [Space(75)]
    public GroundContainer.GroundState groundState;

    [Space(75)]
    public GameObject normalGroundColliders;

    public GameObject damagedGroundColliders;

    public override void resetToDefaultState(AbstractContainer container)
    {
        setState(GroundContainer.GroundState.NORMAL, container);
    }

    /// <summary>
    /// The container must be a GroundContainer, since the cast supplies the sprite for each state.
    /// </summary>
    public void setState(GroundContainer.GroundState newState, AbstractContainer container)
    {
        groundState = newState;

        switch (newState)
        {
            case GroundContainer.GroundState.NORMAL:
                setNewSprite(((GroundContainer)container).normalGround);

                damagedGroundColliders.SetActive(false);
                normalGroundColliders.SetActive(true);

                break;

            case GroundContainer.GroundState.DAMAGED:
                setNewSprite(((GroundContainer)container).damagedGround);
                damagedGroundColliders.SetActive(true);
                normalGroundColliders.SetActive(false);

                break;
        }
    }
    public override void enableColliders()
    {
    }
}
