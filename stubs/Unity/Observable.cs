// Stand-in for the UniRx plug-in's observables: Observable.Start runs its function on a worker
// thread, ObserveOnMainThread hands the values back to the engine's frame loop, FromCoroutine runs a
// coroutine on the loop; disposing a subscription stops its deliveries.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace UniRx
{
    public struct Unit
    {
    }

    internal sealed class AnonymousObservable<T> : IObservable<T>
    {
        private readonly Func<IObserver<T>, IDisposable> m_Subscribe;
        public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) { m_Subscribe = subscribe; }
        public IDisposable Subscribe(IObserver<T> observer) => m_Subscribe(observer);
    }

    internal sealed class Sink<T> : IObserver<T>, IDisposable
    {
        private readonly Action<T> m_Next;
        private readonly Action<Exception> m_Error;
        private readonly Action m_Done;
        private volatile bool m_Disposed;
        internal IDisposable Upstream;

        public Sink(Action<T> next, Action<Exception> error, Action done)
        {
            m_Next = next;
            // With no error handler the exception is only logged. In UniRx, a Subscribe call
            // without onError rethrows it instead.
            m_Error = error ?? Debug.LogException;
            m_Done = done;
        }

        public void OnNext(T value) { if (!m_Disposed) m_Next?.Invoke(value); }
        public void OnError(Exception error) { if (!m_Disposed) m_Error(error); }
        public void OnCompleted() { if (!m_Disposed) m_Done?.Invoke(); }

        public void Dispose()
        {
            m_Disposed = true;
            Upstream?.Dispose();
        }
    }

    /// <summary>Runs the coroutines that FromCoroutine starts.</summary>
    public class MainThreadDispatcher : MonoBehaviour
    {
        private static MainThreadDispatcher s_Instance;
        internal static MainThreadDispatcher Instance => s_Instance != null ? s_Instance : s_Instance = new GameObject("MainThreadDispatcher").AddComponent<MainThreadDispatcher>();
    }

    public static class Observable
    {
        public static IObservable<T> Start<T>(Func<T> function)
        {
            return new AnonymousObservable<T>(o =>
            {
                Task.Factory.StartNew(() =>
                {
                    T result;
                    try
                    {
                        result = function();
                    }
                    catch (Exception e)
                    {
                        o.OnError(e);
                        return;
                    }
                    o.OnNext(result);
                    o.OnCompleted();
                }, TaskCreationOptions.LongRunning);
                return null;
            });
        }

        /// <summary>
        /// As UniRx: disposing stops the coroutine before its next step, while what it yielded (a wait, a
        /// nested IEnumerator) runs to its end; an exception of a step goes to OnError.
        /// </summary>
        public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine)
        {
            return new AnonymousObservable<Unit>(o =>
            {
                var cancel = new Unsubscriber(null);
                MainThreadDispatcher.Instance.StartCoroutine(Run(coroutine(), o, cancel));
                return cancel;
            });
        }

        private static IEnumerator Run(IEnumerator body, IObserver<Unit> o, Unsubscriber cancel)
        {
            while (!cancel.IsDisposed)
            {
                bool more;
                try
                {
                    more = body.MoveNext();
                }
                catch (Exception e)
                {
                    o.OnError(e);
                    yield break;
                }
                if (!more)
                {
                    o.OnNext(default(Unit));
                    o.OnCompleted();
                    yield break;
                }
                yield return body.Current;
            }
        }

        /// <summary>Ticks 0, 1, 2... every period of game time, on the frame loop.</summary>
        public static IObservable<long> Interval(TimeSpan period)
        {
            return new AnonymousObservable<long>(o =>
            {
                Coroutine co = MainThreadDispatcher.Instance.StartCoroutine(Tick(period, o));
                return new Unsubscriber(() => MainThreadDispatcher.Instance.StopCoroutine(co));
            });
        }

        private static IEnumerator Tick(TimeSpan period, IObserver<long> o)
        {
            for (long i = 0; ; i++)
            {
                yield return new WaitForSeconds((float)period.TotalSeconds);
                o.OnNext(i);
            }
        }

        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source)
        {
            return new AnonymousObservable<T>(o => source.Subscribe(new Sink<T>(
                v => Engine.Post(() => o.OnNext(v)), e => Engine.Post(() => o.OnError(e)), () => Engine.Post(o.OnCompleted))));
        }

        public static IObservable<T> DoOnError<T>(this IObservable<T> source, Action<Exception> onError)
        {
            return new AnonymousObservable<T>(o => source.Subscribe(new Sink<T>(o.OnNext, e =>
            {
                onError(e);
                o.OnError(e);
            }, o.OnCompleted)));
        }
    }

    public static class ObservableExtensions
    {
        private static IDisposable Make<T>(IObservable<T> source, Action<T> onNext, Action<Exception> onError)
        {
            var sink = new Sink<T>(onNext, onError, null);
            sink.Upstream = source.Subscribe(sink);
            return sink;
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source) => Make(source, null, null);
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => Make(source, onNext, null);
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) => Make(source, onNext, onError);
    }

    /// <summary>Disposes the subscriptions added to its GameObject when that object is destroyed (at once if it is gone).</summary>
    public class ObservableDestroyTrigger : MonoBehaviour
    {
        internal readonly List<IDisposable> m_Disposables = new List<IDisposable>();

        private void OnDestroy()
        {
            foreach (IDisposable d in m_Disposables) d.Dispose();
        }
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (gameObject == null)
            {
                disposable.Dispose();
                return disposable;
            }
            ObservableDestroyTrigger trigger = gameObject.GetComponent<ObservableDestroyTrigger>() ?? gameObject.AddComponent<ObservableDestroyTrigger>();
            trigger.m_Disposables.Add(disposable);
            return disposable;
        }

        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            return disposable.AddTo(component.gameObject);
        }
    }
}
