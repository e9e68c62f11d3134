/*
 * Scenery piece whose horizontal extent runs from the left edge of a start sprite to the right
 * edge of an end sprite, replacing the offset-based bounds of Movable. Awake makes the start
 * sprite the renderer that setNewSprite changes. An optional extra renderer can be given a random
 * sprite from a list.
 */
using UnityEngine;

public class Decor : Movable
{
    public SpriteRenderer startSprite;
    public SpriteRenderer endSprite;

    // Randomized
    [Space(75)]
    [Header("Randomized sprite")]
    public SpriteRenderer randomSprite;
    [Space(50)]
    public Sprite[] spritesToChooseFrom;

    protected override void Awake()
    {
        base.Awake();
        if (spriteRenderer.Count == 0)
        {
            spriteRenderer.Add(startSprite);
        }
        else
        {
            // base.Awake may have stored this object's own renderer in slot 0; overwriting it
            // keeps slot 0 pointing at the start sprite.
            spriteRenderer[0] = startSprite;
        }

        if (Time.frameCount % 120 == 0)
        {
            randomizeDecor();
        }
    }

    public override void resetToDefaultState(AbstractContainer container)
    {
    }

    public void randomizeDecor()
    {
        if (randomSprite == null)
        {
            return;
        }

        int random = UnityEngine.Random.Range(0, spritesToChooseFrom.Length);
        randomSprite.sprite = spritesToChooseFrom[random];
    }

    public Vector3 getStartSpriteWorldSize()
    {
        return startSprite.sprite.bounds.size;
    }

    public Vector3 getEndSpriteWorldSize()
    {
        return endSprite.sprite.bounds.size;
    }

    public override float getRightBoundPosition()
    {
        return endSprite.transform.position.x + getEndSpriteWorldSize().x / 2;
    }

    public override float getLeftBoundPosition()
    {
        return startSprite.transform.position.x - getStartSpriteWorldSize().x / 2;
    }
    public override void enableColliders()
    {
    }
}
