using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's sound: the audio device is not part of the client, so it keeps the volumes (0..100), the mute
/// and the ambient loops as positioned objects.
/// </summary>
public static class AudioManager
{
    public static int SEVolume = 100;
    public static int BGMVolume = 100;
    public static bool mute;
    public static readonly List<Transform> Envs = new List<Transform>();

    /// <summary>Stops the music (BGM -1 is none).</summary>
    public static void StopBGM(bool fade, float fadeTime)
    {
        Singleton<AudioUtil>.Instance.PlayBGM(-1, false, fade, fadeTime);
    }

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
