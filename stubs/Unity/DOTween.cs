// Stand-in for the DOTween plug-in (DG.Tweening): tweens step on the engine stand-in's frame loop,
// set their value each frame and fire their completion callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Tweens read their start value on their first step, then set a straight-line blend of start
    /// and end by elapsed time over duration, and are stepped once a frame from Engine.Ticks, so
    /// the ease given to SetEase never shapes the curve, unlike DOTween.
    /// </summary>
    public enum Ease
    {
        Unset,
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        OutBack,
        InBack,
        OutBounce
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental
    }

    public enum RotateMode
    {
        Fast,
        FastBeyond360,
        WorldAxisAdd,
        LocalAxisAdd
    }

    public delegate void TweenCallback();

    public class Tween
    {
        internal object m_Target;
        internal float m_Duration, m_Elapsed, m_Delay;
        internal bool m_Unscaled, m_Killed, m_Started;
        internal int m_Loops = 1;
        internal Action<float> m_Apply;
        internal Action m_Begin;
        internal TweenCallback m_OnComplete, m_OnKill, m_OnStart, m_OnUpdate;

        public bool IsActive() => !m_Killed;
        public bool IsPlaying() => !m_Killed;

        public void Kill(bool complete = false)
        {
            if (m_Killed) return;
            if (complete)
            {
                Start();
                m_Apply?.Invoke(1f);
                m_OnComplete?.Invoke();
            }
            m_Killed = true;
            m_OnKill?.Invoke();
        }

        public void Complete() => Kill(true);

        internal void Start()
        {
            if (m_Started) return;
            m_Started = true;
            m_Begin?.Invoke();
            m_OnStart?.Invoke();
        }

        internal void Step(float dt)
        {
            if (m_Killed) return;
            if (m_Delay > 0)
            {
                m_Delay -= dt;
                return;
            }
            Start();
            m_Elapsed += dt;
            float t = m_Duration <= 0 ? 1f : Mathf.Clamp01(m_Elapsed / m_Duration);
            m_Apply?.Invoke(t);
            m_OnUpdate?.Invoke();
            if (t < 1f) return;
            if (m_Loops < 0 || --m_Loops > 0)
            {
                m_Elapsed = 0;
                return;
            }
            m_Killed = true;
            m_OnComplete?.Invoke();
            m_OnKill?.Invoke();
        }
    }

    public class Tweener : Tween
    {
        internal Action<object> m_ChangeStart;

        public Tweener ChangeStartValue(object newStartValue, float newDuration = -1)
        {
            m_ChangeStart?.Invoke(newStartValue);
            if (newDuration >= 0) m_Duration = newDuration;
            return this;
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> s_Tweens = new List<Tween>();
        private static bool s_Hooked;

        internal static T Add<T>(T tween, object target) where T : Tween
        {
            if (!s_Hooked)
            {
                s_Hooked = true;
                Engine.Ticks += Tick;
            }
            tween.m_Target = target;
            s_Tweens.Add(tween);
            return tween;
        }

        private static void Tick()
        {
            foreach (Tween t in s_Tweens.ToArray()) t.Step(t.m_Unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
            s_Tweens.RemoveAll(t => t.m_Killed);
        }

        public static int Kill(object target, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in s_Tweens.ToArray())
                if (Equals(t.m_Target, target) && !t.m_Killed)
                {
                    t.Kill(complete);
                    n++;
                }
            return n;
        }

        public static void KillAll(bool complete = false)
        {
            foreach (Tween t in s_Tweens.ToArray()) t.Kill(complete);
        }

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return Make(null, getter, setter, endValue, duration, Mathf.Lerp);
        }

        internal static Tweener Make<T>(object target, Func<T> getter, Action<T> setter, T end, float duration, Func<T, T, float, T> lerp)
        {
            T start = default(T);
            var tw = new Tweener { m_Duration = duration };
            bool fixedStart = false;
            tw.m_Begin = () => { if (!fixedStart) start = getter(); };
            tw.m_ChangeStart = v =>
            {
                start = v is T tv ? tv : (T)Convert.ChangeType(v is Vector3 v3 && typeof(T) == typeof(float) ? v3.x : v, typeof(T));
                fixedStart = true;
            };
            tw.m_Apply = t =>
            {
                if (target is UnityEngine.Object o && !o) return;
                setter(lerp(start, end, t));
            };
            return Add(tw, target);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.m_Unscaled = isIndependentUpdate; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.m_Delay = delay; return t; }
        /// <summary>
        /// LoopType is ignored, so Yoyo and Incremental replay from the start like Restart, unlike
        /// DOTween, which reverses or accumulates the change.
        /// </summary>
        public static T SetLoops<T>(this T t, int loops, LoopType type = LoopType.Restart) where T : Tween { t.m_Loops = loops; return t; }
        /// <summary>
        /// A tween here is always killed when its loops end, even after SetAutoKill(false), which
        /// in DOTween keeps it alive.
        /// </summary>
        public static T SetAutoKill<T>(this T t, bool autoKill = true) where T : Tween => t;
        /// <summary>
        /// The id is stored in the target slot and replaces any target, so DOTween.Kill with the
        /// old target no longer finds the tween; DOTween keeps id and target apart and matches
        /// either one.
        /// </summary>
        public static T SetId<T>(this T t, object id) where T : Tween { t.m_Target = id; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.m_Target = target; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.m_OnComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.m_OnKill = action; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.m_OnStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.m_OnUpdate = action; return t; }
        public static T Play<T>(this T t) where T : Tween => t;
        /// <summary>
        /// Pause does nothing here; in DOTween it stops the tween until Play.
        /// </summary>
        public static T Pause<T>(this T t) where T : Tween => t;
    }

    public static class ShortcutExtensions
    {
        private static Vector3 Lerp3(Vector3 a, Vector3 b, float t) => Vector3.Lerp(a, b, t);

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => DOTween.Make(target, () => target.localScale, v => target.localScale = v, Vector3.one * endValue, duration, Lerp3);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => DOTween.Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, Lerp3);

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => DOTween.Make(target, () => target.position, v => target.position = v, endValue, duration, Lerp3);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => DOTween.Make(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, Lerp3);

        /// <summary>Fast turns the shortest way (never past 180 degrees an axis); the other modes turn the whole way to the end angles.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => DOTween.Make(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration, mode == RotateMode.Fast ? LerpShortest : Lerp3);

        private static Vector3 LerpShortest(Vector3 a, Vector3 b, float t)
            => Lerp3(a, a + new Vector3(Mathf.DeltaAngle(a.x, b.x), Mathf.DeltaAngle(a.y, b.y), Mathf.DeltaAngle(a.z, b.z)), t);

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
