// A small replacement for the DOTween tweening library, written for this project (CoinsRunner without Unity).
// Minimal stand-ins for DOTween Pro's DOTweenAnimation and DOTweenPath components (they move localPosition).
using System;
using UnityEngine;

namespace DG.Tweening {

    public class DOTweenAnimation : MonoBehaviour {
        public float duration = 1;
        public AnimationCurve easeCurve;
        public Vector3 endValueV3;
        [NonSerialized] public Tween tween;

        bool hasStart;
        Vector3 startPosition;

        public void DOPlay() {
            if (tween != null && tween.IsPlaying()) return;
            if (!hasStart) {
                startPosition = transform.localPosition;
                hasStart = true;
            }
            ValueTweener<Vector3> t = ShortcutExtensions.LocalMove(transform, endValueV3, duration);
            t.SetStart(startPosition);
            t.curve = easeCurve;
            tween = DOTweenDriver.Add(t);
        }

        public void DORewind() {
            if (tween != null) tween.killed = true;
            tween = null;
            if (hasStart) transform.localPosition = startPosition;
        }
    }

    public class DOTweenPath : MonoBehaviour {
        public Vector3[] wayPoints;
        public float duration = 1;
        [NonSerialized] public Tween tween;

        bool hasStart;
        Vector3 startPosition;

        public void DOPlay() {
            if (tween != null && tween.IsPlaying()) return;
            if (!hasStart) {
                startPosition = transform.localPosition;
                hasStart = true;
            }
            Vector3[] points = new Vector3[(wayPoints != null ? wayPoints.Length : 0) + 1];
            points[0] = startPosition;
            for (int i = 1; i < points.Length; i++) points[i] = wayPoints[i - 1];
            ValueTweener<float> t = new ValueTweener<float>(transform, () => 0f,
                p => transform.localPosition = PointAt(points, p), (a, b, k) => a + (b - a) * k, 1f, duration);
            t.SetStart(0f);
            tween = DOTweenDriver.Add(t);
        }

        public void DORewind() {
            if (tween != null) tween.killed = true;
            tween = null;
            if (hasStart) transform.localPosition = startPosition;
        }

        // The point at fraction p of the path's total length (linear between points).
        static Vector3 PointAt(Vector3[] points, float p) {
            float total = 0f;
            for (int i = 1; i < points.Length; i++) total += Distance(points[i - 1], points[i]);
            if (total <= 0f || p <= 0f) return points[0];
            if (p >= 1f) return points[points.Length - 1];
            float left = p * total;
            for (int i = 1; i < points.Length; i++) {
                float len = Distance(points[i - 1], points[i]);
                if (left <= len && len > 0f) {
                    float k = left / len;
                    Vector3 a = points[i - 1], b = points[i];
                    return new Vector3(a.x + (b.x - a.x) * k, a.y + (b.y - a.y) * k, a.z + (b.z - a.z) * k);
                }
                left -= len;
            }
            return points[points.Length - 1];
        }

        static float Distance(Vector3 a, Vector3 b) {
            float dx = b.x - a.x, dy = b.y - a.y, dz = b.z - a.z;
            return (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }
    }
}
