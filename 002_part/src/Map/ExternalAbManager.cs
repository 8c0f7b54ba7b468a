using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>A picture's metadata: its walk value (hit % 100 is a MapHit) and its footprint in cells.</summary>
public struct PicInfo
{
    public bool IsValid;
    public int hit;
    public int atarix;
    public int atariy;
}

/// <summary>
/// The numbered pictures of the external asset bundles. The art is blank (a sprite named after the
/// number); the metadata comes from assets/res/picinfo.json. Async loads finish on the next frame.
/// </summary>
public static class ExternalAbManager
{
    private static readonly Lazy<Dictionary<uint, PicInfo>> s_PicInfos = new Lazy<Dictionary<uint, PicInfo>>(() =>
        JsonConvert.DeserializeObject<Dictionary<uint, PicInfo>>(File.ReadAllText(Path.Combine(Resources.AssetRoot, "assets/res/picinfo.json")))
            .ToDictionary(p => p.Key, p => new PicInfo { IsValid = true, hit = p.Value.hit, atarix = p.Value.atarix, atariy = p.Value.atariy }));
    private static readonly HashSet<int> s_Loading = new HashSet<int>();
    private static int s_LastHandle;

    public static PicInfo GetStaticPicInfo(uint id)
    {
        s_PicInfos.Value.TryGetValue(id, out PicInfo info);
        return info;
    }

    public static Sprite LoadSprite(uint id)
    {
        return Resources.Load<Sprite>("graphic/" + id);
    }

    /// <summary>Returns the load's handle (never 0); done gets the sprite on the next frame unless RemoveLoad cancels it.</summary>
    public static int LoadSpriteAsync(uint id, Action<UnityEngine.Object> done)
    {
        int handle = ++s_LastHandle;
        s_Loading.Add(handle);
        Engine.Post(() =>
        {
            if (s_Loading.Remove(handle))
                done(LoadSprite(id));
        });
        return handle;
    }

    public static void LoadSpriteAsync(SpriteRenderer renderer, uint id)
    {
        LoadSpriteAsync(id, sprite => renderer.sprite = sprite as Sprite);
    }

    public static void RemoveLoad(int handle)
    {
        s_Loading.Remove(handle);
    }

    public static void DisposeAsset(UnityEngine.Object asset)
    {
    }
}

/// <summary>The ground tiles' sprites: those the picture metadata knows; null for any other number.</summary>
public class TileSpriteAtlas
{
    public Sprite GetTileSprite(uint id)
    {
        return ExternalAbManager.GetStaticPicInfo(id).IsValid ? Resources.Load<Sprite>("tile/" + id) : null;
    }
}

/// <summary>Loads the client's assets by path.</summary>
public class ResourceManager
{
    public static ResourceManager Instance { get; } = new ResourceManager();

    public UnityEngine.Object LoadAsset(string path, Type type)
    {
        return Resources.Load(path, type);
    }

    public void DisposeAsset(UnityEngine.Object asset)
    {
    }
}
