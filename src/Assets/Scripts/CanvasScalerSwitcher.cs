/*
 * Sets the sibling CanvasScaler once, in Awake: a screen narrower than DefaultAspectRatio matches
 * width (0) and any other matches height (1). For example, 4:3 (1.33) is below 16:9 (1.78), so it
 * matches width.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class CanvasScalerSwitcher : MonoBehaviour
{
    public float DefaultAspectRatio = 16f / 9f;
    public float CurrentAspectRatio = 16f / 9f;

    CanvasScaler canvasScaler;

    void Awake()
    {
        canvasScaler = GetComponent<CanvasScaler>();
        if (((float)Screen.width / Screen.height) < DefaultAspectRatio)
        {
            canvasScaler.matchWidthOrHeight = 0f;
            return;
        }

        canvasScaler.matchWidthOrHeight = 1f;
    }
}
