using Hotfix.Core;
using UnityEngine;

/// <summary>The game's scene object: it holds the processers of the map and the battle, runs the screen's transitions and opens the battle's panel.</summary>
public class GameManagerHotfix : MonoSingleton<GameManagerHotfix>
{
    public MapProcesser mapProcesser;
    public BattleProcesser battleProcesser;
    private MEventHandle m_ScreenEffect;
    private MEventHandle m_BattlePanel;

    protected override void Awake()
    {
        base.Awake();
        mapProcesser = new MapProcesser(this);
        m_ScreenEffect = SingletonExt<EventCenter>.Instance.ScreenEffect.Add(ScreenTransitionPanel.OnScreenEffect);
        m_BattlePanel = Manager<BattleManager>.Instance.OnEvent.Add(BattlePanel.OnBattleEvent);
    }

    protected override void OnDestroy()
    {
        m_ScreenEffect.Dispose();
        m_BattlePanel.Dispose();
        base.OnDestroy();
    }
}

/// <summary>A part of the game run by the game manager: started with OnInit, stopped with OnDestroy.</summary>
public abstract class ProcesserBase
{
    protected ProcesserBase(GameManagerHotfix gameManagerHotfix)
    {
        MGameManagerHotfix = gameManagerHotfix;
    }

    protected GameManagerHotfix MGameManagerHotfix { get; }

    public virtual void OnInit()
    {
    }

    public virtual void OnDestroy()
    {
    }
}

/// <summary>The map's part: a warp is complete once no map is loading.</summary>
public class MapProcesser : ProcesserBase
{
    public MapProcesser(GameManagerHotfix gameManagerHotfix) : base(gameManagerHotfix)
    {
    }

    public bool warpCompleted => !MapManager.MapLoading;
}

/// <summary>Shows and hides the screen's groups of panels: "Main" on the map, "Battle" in a fight.</summary>
public static class UIGroupLoader
{
    public static readonly System.Collections.Generic.HashSet<string> ShownGroups = new System.Collections.Generic.HashSet<string> { "Main" };

    public static void ShowGroup(string name) => ShownGroups.Add(name);
    public static void HideGroup(string name) => ShownGroups.Remove(name);
}

/// <summary>The banner that shows a name over the field for a moment.</summary>
public class MapNamePanel : PlainPanel
{
    public MapNamePanel() : base(EUILayer.Popup)
    {
    }

    public string MapName { get; private set; }

    public void Open(string name)
    {
        MapName = name;
        Open();
    }
}

/// <summary>The camera's blur; off while the screen is captured.</summary>
public class GaussBlur : MonoBehaviour
{
}

public static class NetworkUtils
{
    /// <summary>A text token of the server: percent-escaped, so that it holds no '|'.</summary>
    public static string UStr(string text) => System.Uri.UnescapeDataString(text);
}
