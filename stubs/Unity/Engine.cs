// Stand-in for the Unity engine's player loop: calls Awake, OnEnable, Start, Update, LateUpdate,
// OnDisable and OnDestroy, runs coroutines, advances Time, and runs work posted from other threads.
// A test or the example host steps it with RunFrames.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Frames advance only when RunFrames or RunUntil is called, each moving Time by the given
    /// deltaTime and calling Start, Update, coroutines, Ticks and LateUpdate in that order; unlike
    /// Unity, FixedUpdate is never called and no wall clock is read.
    /// </summary>
    public static class Engine
    {
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly ConcurrentQueue<Action> s_Posted = new ConcurrentQueue<Action>();

        /// <summary>Ticked once a frame after Update, for the tween and timer stand-ins.</summary>
        public static event Action Ticks;

        public static int FrameCount { get; private set; }

        /// <summary>Runs an action on the frame loop at the next frame; safe from any thread.</summary>
        public static void Post(Action action)
        {
            s_Posted.Enqueue(action);
        }

        public static void RunFrames(int count, float deltaTime = 1f / 30f)
        {
            for (int i = 0; i < count; i++) RunFrame(deltaTime);
        }

        /// <summary>Runs frames of deltaTime until the condition holds or the frames run out.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 300, float deltaTime = 1f / 30f)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                RunFrame(deltaTime);
                if (s_Posted.IsEmpty) System.Threading.Thread.Sleep(1);
            }
            return condition();
        }

        private static void RunFrame(float deltaTime)
        {
            FrameCount++;
            Time.Advance(deltaTime);
            while (s_Posted.TryDequeue(out Action action)) action();
            foreach (MonoBehaviour mb in Live())
            {
                if (mb.m_Started) continue;
                mb.m_Started = true;
                Call(mb, "Start");
            }
            foreach (MonoBehaviour mb in Live())
                if (mb.m_Started) Call(mb, "Update");
            foreach (Coroutine co in s_Coroutines.ToArray()) Step(co);
            s_Coroutines.RemoveAll(c => c.m_Done);
            Ticks?.Invoke();
            foreach (MonoBehaviour mb in Live())
                if (mb.m_Started) Call(mb, "LateUpdate");
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
        }

        private static List<MonoBehaviour> Live()
        {
            return s_Behaviours.FindAll(b => !b.m_Destroyed && b.isActiveAndEnabled);
        }

        internal static void Register(Behaviour b)
        {
            if (!(b is MonoBehaviour mb)) return;
            s_Behaviours.Add(mb);
            if (mb.gameObject.activeInHierarchy) Wake(mb);
        }

        private static void Wake(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.m_Destroyed) Call(mb, "OnEnable");
        }

        internal static void ActivityChanged(GameObject go, bool active)
        {
            foreach (GameObject g in go.SelfAndDescendants())
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.m_Destroyed || !s_Behaviours.Contains(mb)) continue;
                    if (active && g.activeInHierarchy) Wake(mb);
                    else if (!active && mb.m_Awoken && mb.enabled)
                    {
                        Call(mb, "OnDisable");
                        StopCoroutines(mb);
                    }
                }
        }

        internal static void EnabledChanged(MonoBehaviour mb, bool enabled)
        {
            if (enabled) Wake(mb);
            else if (mb.m_Awoken) Call(mb, "OnDisable");
        }

        internal static void Call(MonoBehaviour mb, string method)
        {
            for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m == null) continue;
                try
                {
                    // A Start declared as IEnumerator is invoked but its returned iterator is
                    // dropped, so its body never runs, unlike Unity, which runs it as a coroutine.
                    m.Invoke(mb, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
                return;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_Owner = owner };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in s_Coroutines)
                if (co.m_Owner == (object)owner && co.m_Stack.Contains(routine)) co.m_Done = true;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_Coroutines)
                if (co.m_Owner == (object)owner) co.m_Done = true;
        }

        private static bool Waiting(Coroutine co)
        {
            switch (co.m_Waiting)
            {
                case null:
                    return false;
                case WaitForSeconds w:
                    return Time.time < co.m_WaitUntil;
                case WaitForSecondsRealtime w:
                    return Time.realtimeSinceStartup < co.m_WaitUntil;
                case CustomYieldInstruction c:
                    return c.keepWaiting;
                case Coroutine other:
                    return !other.m_Done;
                case AsyncOperation op:
                    return !op.isDone;
                // WaitForEndOfFrame and WaitForFixedUpdate land here and resume on the next frame,
                // whereas Unity resumes them at the end of the same frame or after the next
                // physics step.
                default:
                    return false;
            }
        }

        private static void Step(Coroutine co)
        {
            if (co.m_Done) return;
            if (co.m_Owner is object && (co.m_Owner.m_Destroyed || !co.m_Owner.gameObject.activeInHierarchy))
            {
                co.m_Done = true;
                return;
            }
            if (Waiting(co)) return;
            co.m_Waiting = null;
            while (co.m_Stack.Count > 0)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.m_Done = true;
                    return;
                }
                if (!more)
                {
                    co.m_Stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                co.m_Waiting = current;
                if (current is WaitForSeconds w) co.m_WaitUntil = Time.time + w.m_Seconds;
                if (current is WaitForSecondsRealtime r) co.m_WaitUntil = Time.realtimeSinceStartup + r.waitTime;
                if (current is CustomYieldInstruction || current is Coroutine || current is AsyncOperation)
                {
                    if (Waiting(co)) return;
                    co.m_Waiting = null;
                    continue;
                }
                return;
            }
            co.m_Done = true;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime { get; set; }
        private readonly float m_Until;
        public WaitForSecondsRealtime(float time) { waitTime = time; m_Until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < m_Until;
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// isDone can be set here and starts true, and progress is only 0 or 1; in Unity the engine
        /// sets isDone and progress reports partial completion.
        /// </summary>
        public bool isDone { get; set; } = true;
        public float progress => isDone ? 1f : 0f;
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Real time here is the sum of the deltaTimes passed to RunFrames, not the wall clock as
        /// in Unity, so WaitForSecondsRealtime counts simulated time.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount => Engine.FrameCount;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
    }
}
