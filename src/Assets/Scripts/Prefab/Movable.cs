/*
 * Base for every scrolling piece of the world: it caches the transform, keeps the renderer list
 * that setNewSprite writes to slot 0, and reports bounds as the transform position shifted by a
 * stored center offset plus half of a stored combined size. calculateBounds fills that offset and
 * size from the child sprites or a mesh, and the gizmo draws the same box in the editor.
 * Subclasses supply reset and collider behavior.
 */
using System.Collections.Generic;
using UnityEngine;


public abstract class Movable : MonoBehaviour
{
    [Header("Prefab name")]
    public string prefabPath = "";

    /// <summary>
    /// Slot 0 is the renderer that setNewSprite changes; Awake puts the object's own renderer there
    /// when the list is empty.
    /// </summary>
    public List<SpriteRenderer> spriteRenderer;


    [HideInInspector]
    public Transform t;

    [Space(75)]
    [Header("Multiple sprites case")]
    [SerializeField]
    public float centerXOffset;

    [SerializeField]
    public float centerYOffset;

    [SerializeField]
    public Vector3 combinedSize;

    /// <summary>
    /// Local position captured in Awake, before any container moves the piece.
    /// </summary>
    public Vector3 prefabPosition;

    public abstract void resetToDefaultState(AbstractContainer container);
    public abstract void enableColliders();

    protected virtual void Awake()
    {
        if (spriteRenderer.Count == 0)
        {
            spriteRenderer.Add(GetComponent<SpriteRenderer>());
        }
        t = GetComponent<Transform>();
        prefabPosition = t.localPosition;
    }

    protected virtual void Start()
    {
    }

    public virtual Vector3 getWorldSize()
    {
        return combinedSize;
    }

    public virtual float getObjectWidth()
    {
        return getWorldSize().x;
    }

    /// <summary>
    /// Equals combinedSize.y unless the top or bottom bound is overridden.
    /// </summary>
    public virtual float getObjectHeight()
    {
        return getTopBoundPosition() - getBottomBoundPosition();
    }

    public virtual float getRightBoundPosition()
    {
        return t.position.x + centerXOffset + getWorldSize().x / 2;
    }

    public virtual float getLeftBoundPosition()
    {
        return t.position.x + centerXOffset - getWorldSize().x / 2;
    }
    public virtual float getBottomBoundPosition()
    {
        return t.position.y + centerYOffset - getWorldSize().y / 2;
    }

    public virtual float getTopBoundPosition()
    {
        return t.position.y + centerYOffset + getWorldSize().y / 2;
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(1, 0, 1, 0.5f);
        Gizmos.DrawCube(new Vector3(transform.position.x + centerXOffset, transform.position.y + centerYOffset, transform.position.z), new Vector3(combinedSize.x, combinedSize.y, 1));
    }


    /// <summary>
    /// Builds the union box of all child sprites in world space, using the first renderer to seed
    /// the extremes, then stores the box center relative to the transform and the box size. For
    /// example, with the transform at x=0, a 2-wide sprite at x=0 and another at x=3 give left -1
    /// and right 4, so centerXOffset is 1.5 and combinedSize.x is 5.
    /// </summary>
    public float[] calculateBounds()
    {
        SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
        Debug.Log("Found sprite renderers count: " + spriteRenderers.Length);

        float leftMostStart = 0;
        float rightMostEnd = 0;
        float topMostEnd = 0;
        float bottomMostEnd = 0;

        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            if (i == 0)
            {
                leftMostStart = spriteRenderers[i].transform.position.x - spriteRenderers[i].sprite.bounds.size.x / 2;
                rightMostEnd = spriteRenderers[i].transform.position.x + spriteRenderers[i].sprite.bounds.size.x / 2;
                bottomMostEnd = spriteRenderers[i].transform.position.y - spriteRenderers[i].sprite.bounds.size.y / 2;
                topMostEnd = spriteRenderers[i].transform.position.y + spriteRenderers[i].sprite.bounds.size.y / 2;
            }
            else
            {
                if (spriteRenderers[i].transform.position.x - spriteRenderers[i].sprite.bounds.size.x / 2 < leftMostStart)
                {
                    leftMostStart = spriteRenderers[i].transform.position.x - spriteRenderers[i].sprite.bounds.size.x / 2;
                }
                if (spriteRenderers[i].transform.position.x + spriteRenderers[i].sprite.bounds.size.x / 2 > rightMostEnd)
                    rightMostEnd = spriteRenderers[i].transform.position.x + spriteRenderers[i].sprite.bounds.size.x / 2;
                if (spriteRenderers[i].transform.position.y - spriteRenderers[i].sprite.bounds.size.y / 2 < bottomMostEnd)
                {
                    bottomMostEnd = spriteRenderers[i].transform.position.y - spriteRenderers[i].sprite.bounds.size.y / 2;
                }
                if (spriteRenderers[i].transform.position.y + spriteRenderers[i].sprite.bounds.size.y / 2 > topMostEnd)
                    topMostEnd = spriteRenderers[i].transform.position.y + spriteRenderers[i].sprite.bounds.size.y / 2;
            }
        }
        // A MeshFilter on this object replaces the sprite-derived box entirely with the mesh size
        // centered on the transform.
        MeshFilter meshFilter = GetComponent<MeshFilter>();
        if (meshFilter != null)
        {
            float w = meshFilter.sharedMesh.bounds.size.x;
            float h = meshFilter.sharedMesh.bounds.size.y;

            leftMostStart = transform.position.x - w / 2;
            rightMostEnd = transform.position.x + w / 2;
            bottomMostEnd = transform.position.y - h / 2;
            topMostEnd = transform.position.y + h / 2;
        }

        centerXOffset = ((rightMostEnd + leftMostStart) / 2) - transform.position.x;
        combinedSize.x = Mathf.Abs(rightMostEnd - leftMostStart);

        centerYOffset = ((topMostEnd + bottomMostEnd) / 2) - transform.position.y;
        combinedSize.y = Mathf.Abs(topMostEnd - bottomMostEnd);

        return new float[] { centerXOffset, centerYOffset, combinedSize.x, combinedSize.y };
    }

    /// <summary>
    /// Needs at least one entry in spriteRenderer, which Awake guarantees.
    /// </summary>
    protected void setNewSprite(Sprite sprite)
    {
        spriteRenderer[0].sprite = sprite;
    }
}
