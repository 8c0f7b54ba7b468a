using System.Collections.Generic;
using UnityEngine;

/// <summary>The sound device is not part of the client: the ambient loops are kept as positioned objects.</summary>
public partial class AudioManager
{
    public static readonly List<Transform> Envs = new List<Transform>();

    public static void DespawnEnv(Transform env)
    {
        Envs.Remove(env);
        if (env != null)
            Object.Destroy(env.gameObject);
    }
}

public partial class AudioUtil
{
    public int CurrentBGM { get; private set; } = -1;

    public void PlayBGM(int id, bool loop, bool fade, float fadeTime)
    {
        CurrentBGM = id;
    }

    /// <summary>Starts the ambient loop of that index at a world point.</summary>
    public Transform PlayEnv(int index, Vector3 worldPos)
    {
        Transform env = new GameObject("Env" + index).transform;
        env.position = worldPos;
        AudioManager.Envs.Add(env);
        return env;
    }
}
