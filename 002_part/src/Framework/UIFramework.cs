using System;
using System.Collections.Generic;
using System.Linq;
using Hotfix.Core;
using UnityEngine;

namespace Moli
{
    public enum EUILayer
    {
        Bottom,
        Normal,
        Panel,
        Popup,
        PopUp,
        TipMin,
        Error
    }

    [Flags]
    public enum EUIRepelType
    {
        None = 0,
        Never = 1,
        RepelOthers = 2,
        PenetrationOther = 4,
        Single_NotC_Single = 8,
        PopNode = 16,
        PopPanel = 32
    }
}

public enum EUIType
{
    None
}

public enum EUIState
{
    None,
    InitFinished,
    Opened,
    Displayed,
    Hidden,
    Closed
}

/// <summary>A panel's view: the prefab path it loads and the binding of its ReferenceMap entries.</summary>
public interface IUIGeneral
{
    string GetResPath();
    void InitGeneralObjects(GameObject collectorObj);
    void ClearGeneralObjects();
}

/// <summary>The ordered references of a view, filled from its prefab.</summary>
public class ReferenceCollector : MonoBehaviour
{
    public UnityEngine.Object[] ReferenceMap = new UnityEngine.Object[0];
}

/// <summary>An embedded sub-view: its own ReferenceMap, bound by a Com_* part.</summary>
public class ExportUI : ReferenceCollector
{
}

/// <summary>
/// A screen of the game. UIManager creates it, loads its view, binds it, runs OnShow, ticks Update
/// while NeedUpdate is set, and on Close runs OnDestroy, drops the trusted event handles and
/// ClearGeneralObjects.
/// </summary>
public abstract class UIPanel
{
    private readonly List<MEventHandle> m_Handles = new List<MEventHandle>();

    protected UIPanel(EUILayer layer, EUIRepelType repleMode = EUIRepelType.None, EUIRepelType repleMode2 = EUIRepelType.None, EUIType type = 0)
    {
        Layer = layer;
        RepelMode = repleMode;
    }

    public EUILayer Layer { get; }
    public EUIRepelType RepelMode { get; }
    public EUIState eUIState { get; internal set; }
    public bool NeedUpdate { get; set; }
    public int customRepelGroupId { get; set; }
    public GameObject gameObject { get; internal set; }

    public void Open()
    {
        UIManager.Show(this);
    }

    public void Close()
    {
        UIManager.Close(this);
    }

    public void SetHide(bool hide)
    {
        if (gameObject == null) return;
        gameObject.SetActive(!hide);
        eUIState = hide ? EUIState.Hidden : EUIState.Opened;
    }

    public void TrustEventHandle(MEventHandle handle)
    {
        m_Handles.Add(handle);
    }

    protected virtual void OnShow()
    {
    }

    protected virtual void OnDestroy()
    {
    }

    protected virtual void Update()
    {
    }

    internal void RunShow() => OnShow();
    internal void RunUpdate() => Update();

    internal void RunDestroy()
    {
        OnDestroy();
        foreach (MEventHandle h in m_Handles) h.Dispose();
        m_Handles.Clear();
    }
}

public static class UIManager
{
    private static readonly Dictionary<Type, UIPanel> s_Panels = new Dictionary<Type, UIPanel>();
    private static readonly List<UIPanel> s_Open = new List<UIPanel>();
    private static GameObject s_Root;

    /// <summary>The camera that draws the UI; screen points are tested against it.</summary>
    public static Camera UICamera { get; set; }

    /// <summary>Whether the pointer is over the UI, so a click belongs to it and not to the map.</summary>
    public static bool IsClickUI() => UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject();

    /// <summary>A screenshot of the area at its size; the stand-in screen draws no art, so it is white.</summary>
    public static void CaptureScreenTexture(Action<Texture2D> callback, RectTransform area)
    {
        var shot = new Texture2D((int)area.sizeDelta.x, (int)area.sizeDelta.y);
        shot.SetPixels32(Enumerable.Repeat(new Color32(255, 255, 255, 255), shot.width * shot.height).ToArray());
        callback(shot);
    }

    /// <summary>The open panels, oldest first.</summary>
    public static IReadOnlyList<UIPanel> OpenPanels => s_Open;

    public static T GetUIPanel<T>() where T : UIPanel, new()
    {
        if (!s_Panels.TryGetValue(typeof(T), out UIPanel panel)) s_Panels[typeof(T)] = panel = new T();
        return (T)panel;
    }

    private static Transform LayerRoot(EUILayer layer)
    {
        if (s_Root == null) s_Root = new GameObject("UIRoot", typeof(RectTransform));
        Transform t = s_Root.transform.Find(layer.ToString());
        if (t == null)
        {
            t = new GameObject(layer.ToString(), typeof(RectTransform)).transform;
            t.SetParent(s_Root.transform, false);
        }
        return t;
    }

    internal static void Show(UIPanel panel)
    {
        if (s_Open.Contains(panel))
        {
            panel.SetHide(false);
            return;
        }
        var view = (IUIGeneral)panel;
        GameObject prefab = Resources.Load<GameObject>(view.GetResPath());
        if (prefab == null) throw new InvalidOperationException("no view at " + view.GetResPath());
        if (panel.RepelMode != EUIRepelType.None && panel.RepelMode != EUIRepelType.Never)
            foreach (UIPanel other in s_Open.ToArray())
                if (other.Layer == panel.Layer && (other.RepelMode & EUIRepelType.Never) == 0) other.Close();
        panel.gameObject = UnityEngine.Object.Instantiate(prefab, LayerRoot(panel.Layer));
        panel.gameObject.name = panel.GetType().Name;
        view.InitGeneralObjects(panel.gameObject);
        panel.eUIState = EUIState.InitFinished;
        s_Open.Add(panel);
        panel.RunShow();
        if (panel.eUIState == EUIState.InitFinished) panel.eUIState = EUIState.Opened;
    }

    internal static void Close(UIPanel panel)
    {
        if (!s_Open.Remove(panel)) return;
        panel.RunDestroy();
        ((IUIGeneral)panel).ClearGeneralObjects();
        UnityEngine.Object.Destroy(panel.gameObject);
        panel.gameObject = null;
        panel.NeedUpdate = false;
        panel.eUIState = EUIState.Closed;
        s_Panels.Remove(panel.GetType());
    }

    /// <summary>Ticks the open panels that ask for it; the start calls it once a frame.</summary>
    public static void Update()
    {
        foreach (UIPanel panel in s_Open.ToArray())
            if (panel.NeedUpdate && panel.eUIState != EUIState.Hidden && s_Open.Contains(panel)) panel.RunUpdate();
    }

    /// <summary>Closes every panel, newest first.</summary>
    public static void CloseAll()
    {
        foreach (UIPanel panel in s_Open.AsEnumerable().Reverse().ToArray()) panel.Close();
    }
}
