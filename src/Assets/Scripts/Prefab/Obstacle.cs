/*
 * Hazard piece with a type that the generator uses to choose its placement. Awake gives it a
 * random sprite from alternateLook when that array has entries, and its collider array can be
 * switched off or on as a group.
 */
using UnityEngine;


public class Obstacle : Movable
{
    public enum ObstacleType
    {
        JUMP_OVER_STACKABLE,
        JUMP_OVER_UNSTACKABLE,
        JUMP_OVER_MULTI,
        SLIDE_UNDER,
        SLIDE_AND_JUMP,
        ENEMY
    }

    [Space(75)]

    public ObstacleType type;

    [Space(75)]
    public Sprite[] alternateLook;

    [Space(75)]
    public BoxCollider2D[] colliders;

    public Movable attachedMovable;

    public AbstractContainer attachedMovableContainer;

    public override void resetToDefaultState(AbstractContainer container)
    {
    }

    protected override void Awake()
    {
        base.Awake();
        if (alternateLook != null)
        {
            if (alternateLook.Length != 0)
            {
                // Integer Range excludes the upper value, so any index of the array can be chosen.
                setNewSprite(alternateLook[Random.Range(0, alternateLook.Length)]);
            }
        }
    }

    public virtual void disableColliders()
    {
        if (colliders.Length != 0)
        {
            for (int i = 0; i < colliders.Length; i++)
            {
                colliders[i].enabled = false;
            }
        }

    }
    public override void enableColliders()
    {
        if (colliders.Length != 0)
        {
            for (int i = 0; i < colliders.Length; i++)
            {
                colliders[i].enabled = true;
            }
        }

    }
}
