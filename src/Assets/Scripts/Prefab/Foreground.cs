/*
 * Foreground piece of a given type. Awake falls back to the first child's renderer when slot 0 is
 * empty, and middle pieces may show one extra sub-decor.
 */
using UnityEngine;

public class Foreground : Movable
{
    public ForegroundContainer.ForegroundType type;

    public Transform subDecors;
    public bool markedToDestroy;

    public override void resetToDefaultState(AbstractContainer container)
    {
    }

    protected override void Awake()
    {
        base.Awake();
        if (spriteRenderer[0] == null)
        {
            spriteRenderer[0] = t.GetChild(0).GetComponent<SpriteRenderer>();
        }
        if (type == ForegroundContainer.ForegroundType.MIDDLE)
        {
            selectSubDecor();
        }
    }

    private void selectSubDecor()
    {
        // Range(0, 100) yields 0–99, so values 76–99 pass: a 24% chance to activate one randomly
        // chosen child of subDecors.
        int random = Random.Range(0, 100);
        if (random > 75)
        {
            subDecors.GetChild(Random.Range(0, subDecors.childCount)).gameObject.SetActive(true);
        }
    }
    public override void enableColliders()
    {
    }
}
