// Stand-in for DOTween (DG.Tweening): tweens that interpolate over scaled time, driven by the frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public class Tween
    {
        internal UnityEngine.Object target;
        internal float duration, elapsed;
        internal Action<float> apply;
        internal bool playing = true;

        public bool IsPlaying() => playing;
        /// <summary>
        /// The includeLoops argument is ignored, since tweens here never loop; in DOTween it picks
        /// between the whole run and the current loop.
        /// </summary>
        public float ElapsedPercentage(bool includeLoops = true) => duration > 0 ? Math.Min(1, elapsed / duration) : 1;
    }

    public class Tweener : Tween { }

    /// <summary>Runs the tweens each frame; a destroyed target kills its tween.</summary>
    internal static class TweenEngine
    {
        static List<Tween> tweens = new List<Tween>();

        internal static void Reset() => tweens.Clear();

        static bool Gone(UnityEngine.Object target) =>
            target is Component c ? c == null || c.gameObject == null : !ReferenceEquals(target, null) && target == null;

        internal static Tweener Start(UnityEngine.Object target, float duration, Action<float> apply)
        {
            var t = new Tweener { target = target, duration = duration, apply = apply };
            if (duration <= 0) { apply(1); t.playing = false; }
            else tweens.Add(t);
            return t;
        }

        internal static void Kill(UnityEngine.Object target)
        {
            foreach (var t in tweens) if (ReferenceEquals(t.target, target)) t.playing = false;
        }

        internal static void Update()
        {
            foreach (var t in tweens.ToList())
            {
                if (!t.playing || Gone(t.target)) { t.playing = false; continue; }
                t.elapsed += Time.deltaTime;
                float k = Math.Min(1, t.elapsed / t.duration);
                t.apply(1 - (1 - k) * (1 - k));
                if (k >= 1) t.playing = false;
            }
            tweens.RemoveAll(t => !t.playing);
        }
    }

    public static class ShortcutExtensions
    {
        static Color Alpha(Color c, float a) { c.a = a; return c; }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        { float from = target.alpha; return TweenEngine.Start(target, duration, k => target.alpha = Mathf.Lerp(from, endValue, k)); }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        { float from = target.color.a; return TweenEngine.Start(target, duration, k => target.color = Alpha(target.color, Mathf.Lerp(from, endValue, k))); }

        public static Tweener DOFade(this Text target, float endValue, float duration)
        { float from = target.color.a; return TweenEngine.Start(target, duration, k => target.color = Alpha(target.color, Mathf.Lerp(from, endValue, k))); }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        { float from = target.volume; return TweenEngine.Start(target, duration, k => target.volume = Mathf.Lerp(from, endValue, k)); }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        { Color from = target.color; return TweenEngine.Start(target, duration, k => target.color = Color.Lerp(from, endValue, k)); }

        public static Tweener DOColor(this Material target, Color endValue, float duration)
        { Color from = target.color; return TweenEngine.Start(target, duration, k => target.color = Color.Lerp(from, endValue, k)); }

        /// <summary>
        /// There is no complete argument here, so a killed tween stays where it stopped; DOTween's
        /// DOKill(true) first moves the target to its end value.
        /// </summary>
        public static void DOKill(this Component target) => TweenEngine.Kill(target);

        public static void DOKill(this Material target) => TweenEngine.Kill(target);

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        { Vector3 from = target.position; return TweenEngine.Start(target, duration, k => target.position = Vector3.Lerp(from, endValue, k)); }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            float from = target.localPosition.y;
            return TweenEngine.Start(target, duration, k => { var p = target.localPosition; p.y = Mathf.Lerp(from, endValue, k); target.localPosition = p; });
        }

        /// <summary>
        /// Vibrato, randomness and fade-out options are missing here, and each frame takes a new
        /// random offset that shrinks linearly to none. DOTween's shake takes those options and
        /// moves between a set number of points.
        /// </summary>
        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1)
        {
            Vector3 start = target.localScale;
            return TweenEngine.Start(target, duration, k => target.localScale = k >= 1 ? start : start + UnityEngine.Random.insideUnitSphere * strength * (1 - k));
        }

        public static Tweener DOValue(this Slider target, float endValue, float duration)
        { float from = target.value; return TweenEngine.Start(target, duration, k => target.value = Mathf.Lerp(from, endValue, k)); }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        { Vector2 from = target.anchoredPosition; return TweenEngine.Start(target, duration, k => target.anchoredPosition = from + (endValue - from) * k); }
    }
}
