/*
 * Keeps listener lists in which disposing a handle removes exactly the entry it was issued for.
 * Dispatch copies the delegates to an array first. As a result, a listener that adds or removes
 * listeners during a dispatch changes only later dispatches, and a listener removed mid-dispatch
 * still runs in the current one.
 */
using System;
using System.Collections.Generic;

namespace Hotfix.Core
{
    /// <summary>A subscription to an MEvent; removing it stops the calls.</summary>
    public class MEventHandle : IDisposable
    {
        internal Action m_Remove;

        public void Dispose()
        {
            m_Remove?.Invoke();
            // Clearing the action makes a second Dispose do nothing.
            m_Remove = null;
        }
    }

    /// <summary>A list of listeners: Add returns the handle that Remove takes, Dispatch calls them in order.</summary>
    public class MEventBase<TDelegate> where TDelegate : Delegate
    {
        protected readonly List<(MEventHandle handle, TDelegate call)> m_Calls = new List<(MEventHandle, TDelegate)>();

        public MEventHandle Add(TDelegate call)
        {
            var handle = new MEventHandle();
            m_Calls.Add((handle, call));
            // Removal matches by handle identity, so a delegate added twice has two entries, and
            // each is removed separately.
            handle.m_Remove = () => m_Calls.RemoveAll(c => c.handle == handle);
            return handle;
        }

        public void Remove(MEventHandle handle)
        {
            // A null handle is ignored.
            handle?.Dispose();
        }

        protected TDelegate[] Calls()
        {
            return m_Calls.ConvertAll(c => c.call).ToArray();
        }
    }

    public class MEvent : MEventBase<Action>
    {
        public void Dispatch()
        {
            foreach (Action call in Calls()) call();
        }
    }

    public class MEvent<T> : MEventBase<Action<T>>
    {
        public void Dispatch(T arg)
        {
            foreach (Action<T> call in Calls()) call(arg);
        }
    }

    public class MEvent<T1, T2> : MEventBase<Action<T1, T2>>
    {
        public void Dispatch(T1 arg1, T2 arg2)
        {
            foreach (Action<T1, T2> call in Calls()) call(arg1, arg2);
        }
    }
}
