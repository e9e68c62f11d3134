/*
 * Chains wall pieces edge to edge at a fixed height on Start and hands out random pieces from a
 * pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WallContainer : AbstractContainer
{
    public List<Movable> worldPool;

    public enum WallState
    {
        NORMAL,
        VARIANT
    }

    protected override void Start()
    {
        base.Start();
        alignWall();
    }

    private void alignWall()
    {
        int first = 0;
        for (int i = 1; i < movables.Count; i++)
        {
            // Each piece's left edge meets the previous piece's right edge; the first piece keeps
            // its position.
            first = i - 1;
            float firstRightEdgeX = movables[first].t.position.x + movables[first].GetComponent<Movable>().getWorldSize().x / 2f;
            float secondHalfX = movables[i].GetComponent<Movable>().getWorldSize().x / 2f;
            movables[i].transform.localPosition = new Vector3(firstRightEdgeX + secondHalfX, 1.18f, 0);
        }
    }

    public Movable GetRandomVariantWorld()
    {
        System.Random rng = new System.Random();
        // Next(1, 6) yields 1..5, so index 0 is never picked and the pool needs at least six
        // entries.
        return worldPool[rng.Next(1, 6)];
    }
    protected override void DoRightAfterMove()
    {
        
    }

    public override void ResetContainer()
    {
    }
}
