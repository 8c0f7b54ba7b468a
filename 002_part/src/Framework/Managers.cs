using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The base of the game's managers: each is created once, on first use or by the start, and gets
/// OnInit then; OnDisConnect when the server connection drops; OnDestroy on shutdown.
/// </summary>
public abstract class ManagerBase
{
    internal static readonly List<ManagerBase> s_All = new List<ManagerBase>();

    protected virtual void OnInit()
    {
    }

    protected virtual void OnDisConnect()
    {
    }

    protected virtual void OnDestroy()
    {
    }

    internal void Init()
    {
        OnInit();
    }

    public static void DisConnectAll()
    {
        foreach (ManagerBase m in s_All.ToArray()) m.OnDisConnect();
    }

    /// <summary>Destroys every manager, newest first; the next use creates them anew.</summary>
    public static void DestroyAll()
    {
        for (int i = s_All.Count - 1; i >= 0; i--)
        {
            ManagerBase m = s_All[i];
            s_All.RemoveAt(i);
            m.OnDestroy();
            m.Forget();
        }
    }

    internal abstract void Forget();
}

public abstract class Manager<T> : ManagerBase where T : Manager<T>, new()
{
    private static T s_Instance;

    public static T Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new T();
                s_All.Add(s_Instance);
                s_Instance.Init();
            }
            return s_Instance;
        }
    }

    internal override void Forget()
    {
        s_Instance = null;
    }
}

/// <summary>A plain shared object, created on first use.</summary>
public class Singleton<T> where T : class, new()
{
    private static T s_Instance;

    public static T Instance => s_Instance ?? (s_Instance = new T());

    public static void Reset()
    {
        s_Instance = null;
    }
}

public class SingletonExt<T> : Singleton<T> where T : class, new()
{
}

/// <summary>A scene object of which there is one: it registers itself when the scene (the start) creates it.</summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    public static T instance { get; private set; }

    protected virtual void Awake()
    {
        instance = (T)this;
    }

    protected virtual void OnDestroy()
    {
        if (instance == this) instance = null;
    }
}
