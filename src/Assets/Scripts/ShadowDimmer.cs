/*
 * Fades each shadow sprite by its distance to a tracker, but only for shadows lying below the
 * tracker.
 */
using UnityEngine;

public class ShadowDimmer : MonoBehaviour
{
    public int maxAlpha = 255;
    public int minAlpha;

    [Space(75)]
    public float shadowRange = 5;
    public float shadowThreshold = 0.35f;

    [Space(75)]
    public Transform shadowTracker;

    [Space(75)]
    public SpriteRenderer[] shadows;

    private void Update()
    {
        for (int i = 0; i < shadows.Length; i++)
        {
            if (shadows[i].transform.position.y < shadowTracker.position.y)
            {
                float distance = Vector2.Distance(shadows[i].transform.position, shadowTracker.position);

                if (distance >= shadowThreshold)
                {
                    // Alpha falls linearly beyond the threshold; with maxAlpha 255, range 5 and
                    // threshold 0.35, a distance of 2.35 gives 51 × 3 = 153, so alpha 153/255 =
                    // 0.6. Within the threshold the shadow is fully opaque.
                    float newAlpha = (maxAlpha / shadowRange) * (shadowRange - (distance - shadowThreshold));
                    shadows[i].color = new Color(1f, 1f, 1f, newAlpha / 255);
                }
                else
                {
                    shadows[i].color = new Color(1f, 1f, 1f, 1f);
                }


            }
        }
    }
}
