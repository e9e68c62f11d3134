// A small replacement for the DOTween tweening library, written for this project (CoinsRunner without Unity).
// Core types: Tween, Tweener, Ease, TweenCallback, the chaining extensions and the hidden driver.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {

    public delegate void TweenCallback();

    /// <summary>
    /// Only these three eases exist here, where DOTween has many more.
    /// </summary>
    public enum Ease { Linear, OutBounce, InOutBounce }

    public abstract class Tween {
        internal UnityEngine.Object target;
        internal DOTweenDriver owner;
        internal float duration;
        internal float delay;
        internal int loops = 1;
        /// <summary>
        /// Tweens default to Linear here, whereas DOTween's default ease is OutQuad.
        /// </summary>
        internal Ease ease = Ease.Linear;
        internal AnimationCurve curve;
        internal TweenCallback onComplete;
        internal bool killed;
        internal bool complete;
        bool started;
        float elapsed;
        int cyclesDone;

        public bool IsPlaying() {
            return !killed && !complete && owner != null && target != null;
        }

        // Captures the start value (called lazily, on the first update after the delay).
        protected abstract void Begin();
        // Sets the value for a raw progress p in [0, 1] of the current cycle.
        protected abstract void Apply(float p);
        // Puts the value back to its start (if the start was captured).
        protected abstract void ResetToStart();

        protected float Eased(float p) {
            if (curve != null) return curve.Evaluate(p);
            if (p <= 0f) return 0f;
            if (p >= 1f) return 1f;
            switch (ease) {
                case Ease.OutBounce: return OutBounce(p);
                case Ease.InOutBounce:
                    return p < 0.5f ? (1f - OutBounce(1f - 2f * p)) * 0.5f : OutBounce(2f * p - 1f) * 0.5f + 0.5f;
                default: return p;
            }
        }

        static float OutBounce(float p) {
            const float k = 7.5625f, d = 2.75f;
            if (p < 1f / d) return k * p * p;
            if (p < 2f / d) { p -= 1.5f / d; return k * p * p + 0.75f; }
            if (p < 2.5f / d) { p -= 2.25f / d; return k * p * p + 0.9375f; }
            p -= 2.625f / d;
            return k * p * p + 0.984375f;
        }

        internal void Advance(float dt) {
            if (killed || complete) return;
            if (target == null) { killed = true; return; }
            if (delay > 0f) {
                delay -= dt;
                if (delay > 0f) return;
                dt = -delay;
                delay = 0f;
            }
            if (!started) {
                started = true;
                Begin();
            }
            elapsed += dt;
            while (elapsed >= duration) {
                Apply(1f);
                cyclesDone++;
                if (loops >= 0 && cyclesDone >= loops) {
                    complete = true;
                    if (onComplete != null) onComplete();
                    return;
                }
                if (duration <= 0f) { elapsed = 0f; return; }
                elapsed -= duration;
            }
            Apply(elapsed / duration);
        }

        internal void Rewind() {
            if (target != null) ResetToStart();
            killed = true;
        }
    }

    public abstract class Tweener : Tween {
    }

    // Tweens any value between a start (read when the tween starts, or fixed) and an end.
    internal sealed class ValueTweener<T> : Tweener {
        readonly Func<T> getter;
        readonly Action<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly T end;
        T start;
        bool hasStart;

        internal ValueTweener(UnityEngine.Object target, Func<T> getter, Action<T> setter, Func<T, T, float, T> lerp, T end, float duration) {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.lerp = lerp;
            this.end = end;
            this.duration = duration;
        }

        internal void SetStart(T value) {
            start = value;
            hasStart = true;
        }

        protected override void Begin() {
            if (!hasStart) {
                start = getter();
                hasStart = true;
            }
        }

        protected override void Apply(float p) {
            float e = Eased(p);
            if (e == 1f) setter(end);
            else if (e == 0f) setter(start);
            else setter(lerp(start, end, e));
        }

        protected override void ResetToStart() {
            if (hasStart) setter(start);
        }
    }

    // Shakes a position randomly around its start, ending exactly where it began.
    internal sealed class ShakeTweener : Tweener {
        readonly Func<Vector3> getter;
        readonly Action<Vector3> setter;
        readonly float strength;
        readonly int vibrato;
        readonly float randomness;
        readonly bool snapping;
        readonly bool fadeOut;
        Vector3 start;
        bool hasStart;
        int segment = -1;
        float angle;
        Vector3 offset;

        internal ShakeTweener(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, float duration,
                float strength, int vibrato, float randomness, bool snapping, bool fadeOut) {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.duration = duration;
            this.strength = strength;
            this.vibrato = Math.Max(1, vibrato);
            this.randomness = randomness;
            this.snapping = snapping;
            this.fadeOut = fadeOut;
        }

        protected override void Begin() {
            start = getter();
            hasStart = true;
            angle = UnityEngine.Random.Range(0f, 360f);
        }

        protected override void Apply(float p) {
            if (p >= 1f) {
                segment = -1;
                setter(start);
                return;
            }
            int s = (int)(p * vibrato);
            if (s != segment) {
                segment = s;
                // Swing roughly to the opposite side each time, turned by up to +-randomness degrees.
                angle += 180f + UnityEngine.Random.Range(-randomness, randomness);
                float power = strength * (fadeOut ? 1f - p : 1f);
                float rad = angle * Mathf.PI / 180f;
                offset = new Vector3(Mathf.Cos(rad) * power, Mathf.Sin(rad) * power, 0f);
            }
            // Each segment holds one fixed offset, so the position jumps from point to point,
            // whereas DOTween moves smoothly between its shake points.
            Vector3 v = start + offset;
            if (snapping) v = new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
            setter(v);
        }

        protected override void ResetToStart() {
            if (hasStart) setter(start);
        }
    }

    public static class TweenSettingsExtensions {
        public static T SetLoops<T>(this T t, int loops) where T : Tween {
            t.loops = loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween {
            t.delay = delay;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween {
            t.onComplete = action;
            return t;
        }
    }

    // Hidden object that advances all running tweens each frame; made on first use.
    internal class DOTweenDriver : MonoBehaviour {
        static DOTweenDriver instance;
        readonly List<Tween> tweens = new List<Tween>();

        internal static T Add<T>(T tween) where T : Tween {
            if (instance == null) instance = new GameObject("[DOTween]").AddComponent<DOTweenDriver>();
            tween.owner = instance;
            instance.tweens.Add(tween);
            return tween;
        }

        internal static int Rewind(UnityEngine.Object target) {
            if (instance == null) return 0;
            int count = 0;
            foreach (Tween t in instance.tweens.ToArray()) {
                if (t.killed || !ReferenceEquals(t.target, target)) continue;
                t.Rewind();
                count++;
            }
            return count;
        }

        void Update() {
            float dt = Time.deltaTime;
            foreach (Tween t in tweens.ToArray()) {
                t.Advance(dt);
            }
            tweens.RemoveAll(t => t.killed || t.complete);
        }
    }
}
