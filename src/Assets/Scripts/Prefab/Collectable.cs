/*
 * Pickup piece that the world generator places, with a type tag and one box collider that Awake
 * fetches so it can be switched off and back on.
 */
using UnityEngine;


public class Collectable : Movable
{
    public enum CollectableType
    {
        COIN,
        COINS_2X,
        IMMORTALITY,
        LIFE
    }
    public CollectableType type;
    public BoxCollider2D boxcollider;


    public override void resetToDefaultState(AbstractContainer container)
    {
    }

    protected override void Awake()
    {
        base.Awake();
        boxcollider = GetComponent<BoxCollider2D>();
    }

    public void disableCollider()
    {
        boxcollider.enabled = false;
    }
    public override void enableColliders()
    {
        boxcollider.enabled = true;
    }
}
