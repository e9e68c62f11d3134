// A small replacement for the DOTween tweening library, written for this project (CoinsRunner without Unity).
// Minimal stand-ins for DOTween Pro's DOTweenAnimation and DOTweenPath components (they move localPosition).
using System;
using UnityEngine;

namespace DG.Tweening {

    // What both components share: the start position remembered on the first play, and the rewind to it.
    public abstract class DOTweenComponent : MonoBehaviour {
        public float duration = 1;
        [NonSerialized] public Tween tween;

        bool hasStart;
        protected Vector3 startPosition;

        protected bool CanPlay() {
            if (tween != null && tween.IsPlaying()) return false;
            if (!hasStart) {
                startPosition = transform.localPosition;
                hasStart = true;
            }
            return true;
        }

        public void DORewind() {
            if (tween != null) tween.killed = true;
            tween = null;
            if (hasStart) transform.localPosition = startPosition;
        }
    }

    public class DOTweenAnimation : DOTweenComponent {
        public AnimationCurve easeCurve;
        public Vector3 endValueV3;

        public void DOPlay() {
            if (!CanPlay()) return;
            ValueTweener<Vector3> t = ShortcutExtensions.LocalMove(transform, endValueV3, duration);
            t.SetStart(startPosition);
            t.curve = easeCurve;
            tween = DOTweenDriver.Add(t);
        }
    }

    public class DOTweenPath : DOTweenComponent {
        public Vector3[] wayPoints;

        public void DOPlay() {
            if (!CanPlay()) return;
            Vector3[] points = new Vector3[(wayPoints != null ? wayPoints.Length : 0) + 1];
            points[0] = startPosition;
            for (int i = 1; i < points.Length; i++) points[i] = wayPoints[i - 1];
            ValueTweener<float> t = new ValueTweener<float>(transform, () => 0f,
                p => transform.localPosition = PointAt(points, p), (a, b, k) => a + (b - a) * k, 1f, duration);
            t.SetStart(0f);
            tween = DOTweenDriver.Add(t);
        }

        // The point at fraction p of the path's total length (linear between points).
        static Vector3 PointAt(Vector3[] points, float p) {
            float total = 0f;
            for (int i = 1; i < points.Length; i++) total += (points[i] - points[i - 1]).magnitude;
            if (total <= 0f || p <= 0f) return points[0];
            float left = p * total;
            for (int i = 1; i < points.Length; i++) {
                float len = (points[i] - points[i - 1]).magnitude;
                if (left <= len && len > 0f) return Vector3.Lerp(points[i - 1], points[i], left / len);
                left -= len;
            }
            return points[points.Length - 1];
        }
    }
}
