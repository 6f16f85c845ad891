// Stand-in for DOTween (DG.Tweening): tweens, their settings and controls, driven by game time
// through the host's frame tick.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InQuad, OutQuad, InOutQuad, InCubic, InExpo }

    public enum LoopType { Restart, Yoyo }

    public abstract class Tween
    {
        public TweenCallback onComplete;

        internal readonly object target;
        internal readonly float duration;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal bool autoKill = true;

        // Seconds into the whole run (all loops); 0 is the start value.
        internal float position;
        internal bool started;
        internal bool playing = true;
        internal bool backwards;
        internal bool killed;

        internal Tween(object target, float duration)
        {
            this.target = target;
            this.duration = duration;
            TweenManager.Add(this);
        }

        /// <summary>Reads the start value from the target.</summary>
        internal abstract void Capture();

        /// <summary>Sets the target to the value at the given eased progress of one loop (0 start, 1 end).</summary>
        internal abstract void Apply(float progress);

        float Total
        {
            get { return loops < 0 ? float.PositiveInfinity : duration * loops; }
        }

        internal void Start()
        {
            if (!started)
            {
                started = true;
                Capture();
            }
        }

        /// <summary>Moves to a position in seconds and sets the target's value there.</summary>
        internal void Goto(float pos)
        {
            Start();
            position = pos;
            int loop;
            float fraction;
            if (pos >= Total)
            {
                loop = loops - 1;
                fraction = 1f;
            }
            else if (duration <= 0f)
            {
                loop = 0;
                fraction = 0f;
            }
            else
            {
                loop = (int)(pos / duration);
                fraction = (pos - loop * duration) / duration;
            }
            if (loopType == LoopType.Yoyo && loop % 2 == 1) fraction = 1f - fraction;
            Apply(Evaluate(ease, fraction));
        }

        internal void Step(float deltaTime)
        {
            if (target is UnityEngine.Object o && !o)
            {
                killed = true;
                return;
            }
            if (!playing) return;
            if (backwards)
            {
                float back = position - deltaTime;
                if (back <= 0f)
                {
                    back = 0f;
                    playing = false;
                }
                Goto(back);
                return;
            }
            float next = position + deltaTime;
            if (next < Total)
            {
                Goto(next);
                return;
            }
            Goto(Total);
            playing = false;
            if (autoKill) killed = true;
            if (onComplete != null) onComplete();
        }

        static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.InCubic: return t * t * t;
                case Ease.InExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1f));
            }
            return t;
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener(object target, float duration) : base(target, duration)
        {
        }
    }

    /// <summary>A tween between two values of one type, read and written through the target's accessors.</summary>
    internal sealed class ValueTween<T> : Tweener
    {
        readonly Func<T> get;
        readonly Action<T> set;
        readonly Func<T, T, float, T> lerp;
        readonly T end;
        T start;

        internal ValueTween(object target, float duration, Func<T> get, Action<T> set, Func<T, T, float, T> lerp, T end)
            : base(target, duration)
        {
            this.get = get;
            this.set = set;
            this.lerp = lerp;
            this.end = end;
        }

        internal override void Capture()
        {
            start = get();
        }

        internal override void Apply(float progress)
        {
            set(lerp(start, end, progress));
        }
    }

    /// <summary>
    /// Keeps the live tweens and steps them once per frame, after the game's updates. A tween
    /// created during a step starts on the next frame.
    /// </summary>
    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static TweenManager()
        {
            Stubs.Runtime.Tick += Update;
            Stubs.Runtime.Resetting += tweens.Clear;
        }

        internal static void Add(Tween tween)
        {
            tweens.Add(tween);
        }

        /// <summary>The live tweens whose target is the component, its transform or its game object.</summary>
        internal static List<Tween> Of(UnityEngine.Component component)
        {
            object transform = null, gameObject = null;
            if (component)
            {
                transform = component.transform;
                gameObject = component.gameObject;
            }
            List<Tween> found = new List<Tween>();
            foreach (Tween tween in tweens)
            {
                if (tween.killed) continue;
                object target = tween.target;
                if (ReferenceEquals(target, component) || (target != null && (ReferenceEquals(target, transform) || ReferenceEquals(target, gameObject))))
                {
                    found.Add(tween);
                }
            }
            return found;
        }

        static void Update()
        {
            float deltaTime = UnityEngine.Time.deltaTime;
            Exception first = null;
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.killed) continue;
                try
                {
                    tween.Step(deltaTime);
                }
                catch (Exception e)
                {
                    if (first == null) first = e;
                }
            }
            tweens.RemoveAll(t => t.killed);
            // Every tween has had its step; the first failure goes to the host like any game error.
            if (first != null) ExceptionDispatchInfo.Capture(first).Throw();
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>Sets the number of loops; -1 loops for ever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        /// <summary>With false, a finished tween stays alive to be played again.</summary>
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            t.autoKill = autoKillOnCompletion;
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween where it is, without its onComplete.</summary>
        public static void Kill(this Tween t)
        {
            if (t == null) return;
            t.killed = true;
        }

        /// <summary>Plays the tween from where it is back to its start value.</summary>
        public static void PlayBackwards(this Tween t)
        {
            if (t == null || t.killed) return;
            t.Start();
            t.backwards = true;
            t.playing = t.position > 0f;
        }
    }
}
