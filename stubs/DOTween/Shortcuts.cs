// Stand-in for DOTween's shortcut extensions (DG.Tweening): the DO... calls on transforms and UI
// graphics that the game makes, and the per-target controls DOKill and DORewind.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static readonly System.Random shakeRandom = new System.Random(1);

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return a * (1f - t) + b * t;
        }

        internal static Vector2 Lerp(Vector2 a, Vector2 b, float t)
        {
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }

        internal static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new ValueTween<Vector3>(target, duration, () => target.localScale, v => target.localScale = v, Lerp, endValue);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return new ValueTween<Vector3>(target, duration, () => target.position, v => target.position = v, Lerp, endValue);
        }

        /// <summary>Turns the euler angles to the end value, each axis the short way round.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return new ValueTween<Vector3>(target, duration, () => target.eulerAngles, v => target.eulerAngles = v, (a, b, t) =>
                new Vector3(Lerp(a.x, a.x + Turn(a.x, b.x), t), Lerp(a.y, a.y + Turn(a.y, b.y), t), Lerp(a.z, a.z + Turn(a.z, b.z), t)), endValue);
        }

        static float Turn(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f;
            if (d < -180f) d += 360f;
            return d;
        }

        /// <summary>
        /// Jolts the position by up to strength on x and y each frame around the start position
        /// (smaller as it ends when fadeOut), and puts it back there at the end.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato, float randomness, bool snapping, bool fadeOut)
        {
            Tweener tween = new ValueTween<Vector3>(target, duration, () => target.position, v => target.position = v, (start, unused, t) =>
            {
                if (t >= 1f) return start;
                float size = fadeOut ? strength * (1f - t) : strength;
                float dx = (float)(shakeRandom.NextDouble() * 2 - 1) * size;
                float dy = (float)(shakeRandom.NextDouble() * 2 - 1) * size;
                if (snapping)
                {
                    dx = (float)Math.Round(dx);
                    dy = (float)Math.Round(dy);
                }
                return start + new Vector3(dx, dy, 0f);
            }, Vector3.zero);
            return tween.SetEase(Ease.Linear);
        }

        /// <summary>Kills the tweens of the component, its transform or game object; returns how many.</summary>
        public static int DOKill(this Component target)
        {
            int count = 0;
            foreach (Tween tween in TweenManager.Of(target))
            {
                tween.killed = true;
                count++;
            }
            return count;
        }

        /// <summary>Puts the tweens of the component, its transform or game object back at their start and pauses them.</summary>
        public static int DORewind(this Component target, bool includeDelay = true)
        {
            int count = 0;
            foreach (Tween tween in TweenManager.Of(target))
            {
                tween.backwards = false;
                tween.playing = false;
                tween.Goto(0f);
                count++;
            }
            return count;
        }
    }

    /// <summary>The UI shortcuts, in the same namespace as the game imports.</summary>
    public static class ShortcutExtensionsUI
    {
        static Tweener Fade(Graphic target, float endValue, float duration)
        {
            return new ValueTween<float>(target, duration, () => target.color.a, a =>
            {
                Color c = target.color;
                target.color = new Color(c.r, c.g, c.b, a);
            }, ShortcutExtensions.Lerp, endValue);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return Fade(target, endValue, duration);
        }

        public static Tweener DOFade(this Text target, float endValue, float duration)
        {
            return Fade(target, endValue, duration);
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return new ValueTween<Color>(target, duration, () => target.color, c => target.color = c, (a, b, t) =>
                new Color(ShortcutExtensions.Lerp(a.r, b.r, t), ShortcutExtensions.Lerp(a.g, b.g, t), ShortcutExtensions.Lerp(a.b, b.b, t), ShortcutExtensions.Lerp(a.a, b.a, t)), endValue);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return new ValueTween<Vector2>(target, duration, () => target.anchoredPosition, v => target.anchoredPosition = v, ShortcutExtensions.Lerp, endValue);
        }

        /// <summary>Moves only y; x stays whatever it is.</summary>
        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return new ValueTween<float>(target, duration, () => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), ShortcutExtensions.Lerp, endValue);
        }

        /// <summary>
        /// Types the text out: the number of characters shown grows with the progress (linear
        /// unless SetEase says otherwise) and ends at the full text. Rich-text tags are not treated apart.
        /// </summary>
        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true)
        {
            string text = endValue ?? string.Empty;
            Tweener tween = new ValueTween<string>(target, duration, () => target.text, s => target.text = s,
                (start, end, t) => end.Substring(0, Math.Min(end.Length, (int)(end.Length * t))), text);
            return tween.SetEase(Ease.Linear);
        }
    }
}
