// Stand-in for DG.Tweening (a third-party tween library that no registry serves): the extension
// methods the scripts call, each a real tween from the current value to the target over its
// duration (eased out), advanced by the engine's frame loop. A shake ends where it started.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public class Tween
    {
        internal readonly UnityEngine.Object target;
        internal readonly float duration;
        internal readonly Action<float> apply;
        internal float elapsed;

        internal Tween(UnityEngine.Object target, float duration, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.apply = apply;
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(UnityEngine.Object target, float duration, Action<float> apply) : base(target, duration, apply) { }
    }

    public static class DOTween
    {
        static readonly List<Tweener> running = new List<Tweener>();

        internal static Tweener Add(UnityEngine.Object target, float duration, Action<float> apply)
        {
            var tween = new Tweener(target, duration, apply);
            running.Add(tween);
            return tween;
        }

        /// <summary>Advances every tween; one whose target was destroyed is dropped.</summary>
        internal static void Tick(float dt)
        {
            foreach (var tween in running.ToArray())
            {
                if (tween.target == null) { running.Remove(tween); continue; }
                tween.elapsed += dt;
                float t = tween.duration <= 0 ? 1 : Math.Min(1, tween.elapsed / tween.duration);
                tween.apply(t);
                if (t >= 1) running.Remove(tween);
            }
        }

        internal static void Clear() => running.Clear();

        internal static float OutQuad(float t) => t * (2 - t);
    }

    public static class ShortcutExtensions
    {
        static Tweener Move(Transform t, Vector3 to, float duration)
        {
            var from = t.position;
            return DOTween.Add(t, duration, k => t.position = Vector3.Lerp(from, to, DOTween.OutQuad(k)));
        }

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) => Move(t, endValue, duration);
        /// <summary>
        /// Here DOLocalMove tweens the world position, as DOMove does; DOTween's DOLocalMove tweens
        /// localPosition, which differs whenever the transform has a parent.
        /// </summary>
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration) => Move(t, endValue, duration);

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration)
        {
            float from = t.localPosition.x;
            return DOTween.Add(t, duration, k => t.localPosition = new Vector3(from + (endValue - from) * DOTween.OutQuad(k), t.localPosition.y, t.localPosition.z));
        }

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration)
        {
            float from = t.localPosition.y;
            return DOTween.Add(t, duration, k => t.localPosition = new Vector3(t.localPosition.x, from + (endValue - from) * DOTween.OutQuad(k), t.localPosition.z));
        }

        public static Tweener DORotateQuaternion(this Transform t, Quaternion endValue, float duration)
        {
            var from = t.rotation;
            return DOTween.Add(t, duration, k => t.rotation = Quaternion.Slerp(from, endValue, DOTween.OutQuad(k)));
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration)
        {
            var from = t.localScale;
            return DOTween.Add(t, duration, k => t.localScale = Vector3.Lerp(from, Vector3.one * endValue, DOTween.OutQuad(k)));
        }

        public static Tweener DOScaleY(this Transform t, float endValue, float duration)
        {
            float from = t.localScale.y;
            return DOTween.Add(t, duration, k => t.localScale = new Vector3(t.localScale.x, from + (endValue - from) * DOTween.OutQuad(k), t.localScale.z));
        }

        /// <summary>Random offsets up to strength, fading out, then back at the start.</summary>
        public static Tweener DOShakePosition(this Transform t, float duration, float strength, int vibrato, float randomness, bool snapping, bool fadeOut)
        {
            // vibrato, randomness and snapping are ignored here, and a fresh random offset is
            // drawn every frame; in DOTween, vibrato sets how much the shake vibrates and snapping
            // rounds values to integers.
            var from = t.localPosition;
            return DOTween.Add(t, duration, k => t.localPosition = k >= 1 ? from
                : from + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), 0) * strength * (fadeOut ? 1 - k : 1));
        }

        /// <summary>Random turns up to strength degrees about z, fading out, then back at the start.</summary>
        public static Tweener DOShakeRotation(this Transform t, float duration, float strength, int vibrato, float randomness)
        {
            var from = t.rotation;
            return DOTween.Add(t, duration, k => t.rotation = k >= 1 ? from
                : from * Quaternion.Euler(0, 0, UnityEngine.Random.Range(-1f, 1f) * strength * (1 - k)));
        }

        public static Tweener DOFade(this Image image, float endValue, float duration)
        {
            float from = image.color.a;
            return DOTween.Add(image, duration, k => image.color = new Color(image.color.r, image.color.g, image.color.b, from + (endValue - from) * DOTween.OutQuad(k)));
        }

        public static Tweener DOFade(this AudioSource source, float endValue, float duration)
        {
            float from = source.volume;
            return DOTween.Add(source, duration, k => source.volume = from + (endValue - from) * DOTween.OutQuad(k));
        }
    }
}
