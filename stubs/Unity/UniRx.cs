// Stand-in for the UniRx plug-in: the message broker.
using System;
using System.Collections.Generic;

namespace UniRx
{
    public interface IMessageBroker
    {
        void Publish<T>(T message);
        IObservable<T> Receive<T>();
    }

    /// <summary>
    /// Unlike UniRx's MessageBroker, which is also IDisposable and throws once disposed, this stub
    /// cannot be disposed; observers sit in plain per-type lists.
    /// </summary>
    public class MessageBroker : IMessageBroker
    {
        public static readonly IMessageBroker Default = new MessageBroker();

        private readonly Dictionary<Type, List<object>> m_Observers = new Dictionary<Type, List<object>>();

        public void Publish<T>(T message)
        {
            if (!m_Observers.TryGetValue(typeof(T), out List<object> list)) return;
            foreach (IObserver<T> o in list.ToArray()) o.OnNext(message);
        }

        public IObservable<T> Receive<T>() => new Receiver<T>(this);

        private sealed class Receiver<T> : IObservable<T>
        {
            private readonly MessageBroker m_Broker;

            public Receiver(MessageBroker broker)
            {
                m_Broker = broker;
            }

            public IDisposable Subscribe(IObserver<T> observer)
            {
                if (!m_Broker.m_Observers.TryGetValue(typeof(T), out List<object> list))
                    m_Broker.m_Observers[typeof(T)] = list = new List<object>();
                list.Add(observer);
                return new Unsubscriber(() => list.Remove(observer));
            }
        }
    }

    internal sealed class Unsubscriber : IDisposable
    {
        private Action m_Dispose;

        public Unsubscriber(Action dispose)
        {
            m_Dispose = dispose;
        }

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
            m_Dispose?.Invoke();
            m_Dispose = null;
        }
    }
}
