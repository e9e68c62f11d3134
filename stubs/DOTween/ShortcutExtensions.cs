// A small replacement for the DOTween tweening library, written for this project (CoinsRunner without Unity).
// The extension shortcuts the game calls (DOColor, DOFade, DOScale, DOLocalMove, shakes, DORewind...).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {

    public static class ShortcutExtensions {

        static float LerpF(float a, float b, float t) {
            return a + (b - a) * t;
        }

        static Vector2 LerpV2(Vector2 a, Vector2 b, float t) {
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration) {
            return DOTweenDriver.Add(new ValueTweener<Color>(target, () => target.color, c => target.color = c,
                Color.Lerp, endValue, duration));
        }

        public static Tweener DOFade(this Image target, float endAlpha, float duration) {
            return DOTweenDriver.Add(new ValueTweener<float>(target, () => target.color.a, a => {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, LerpF, endAlpha, duration));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration) {
            return DOTweenDriver.Add(new ValueTweener<Vector3>(target, () => target.localScale, v => target.localScale = v,
                Vector3.Lerp, new Vector3(endValue, endValue, endValue), duration));
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) {
            return DOTweenDriver.Add(LocalMove(target, endValue, duration));
        }

        internal static ValueTweener<Vector3> LocalMove(Transform target, Vector3 endValue, float duration) {
            return new ValueTweener<Vector3>(target, () => target.localPosition, v => target.localPosition = v,
                Vector3.Lerp, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) {
            return DOTweenDriver.Add(new ValueTweener<float>(target, () => target.localPosition.y, y => {
                Vector3 p = target.localPosition;
                p.y = y;
                target.localPosition = p;
            }, LerpF, endValue, duration));
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength) {
            return DOTweenDriver.Add(new ShakeTweener(target, () => target.localPosition, v => target.localPosition = v,
                duration, strength, 10, 90f, false, true));
        }

        public static Tweener DOShakePosition(this Camera target, float duration, float strength, int vibrato,
                float randomness, bool fadeOut) {
            return DOTweenDriver.Add(new ShakeTweener(target, () => target.transform.localPosition,
                v => target.transform.localPosition = v, duration, strength, vibrato, randomness, false, fadeOut));
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration) {
            return DOTweenDriver.Add(new ValueTweener<Vector2>(target, () => target.sizeDelta, v => target.sizeDelta = v,
                LerpV2, endValue, duration));
        }

        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, float strength, int vibrato,
                float randomness, bool snapping, bool fadeOut) {
            return DOTweenDriver.Add(new ShakeTweener(target, () => target.anchoredPosition,
                v => target.anchoredPosition = v, duration, strength, vibrato, randomness, snapping, fadeOut));
        }

        // Puts every tween whose target is this component back to its start value and kills it.
        public static int DORewind(this Component target) {
            // Unlike DOTween, whose DORewind pauses a rewound tween so it can be played again,
            // this stub kills each one, so the driver drops it on its next update.
            return DOTweenDriver.Rewind(target);
        }
    }
}
