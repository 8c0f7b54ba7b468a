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
        Error,
        StackTop,
        UI,
        tip,
        Core,
        Module,
        Middle
    }

    [Flags]
    public enum EUIRepelType
    {
        None = 0,
        Never = 1,
        RepelOthers = 2,
        PenetrationOther = 4,
        Single_NotC_Single = 8,
        Single_NotC = 16,
        WinPanel = 32,
        RepelUIRoot = 64,
        RepelUIWinPanel = 128,
        RepelOtherOnOpen = 256,
        PlayClosedByOther = 512,
        ClosedByOther = 1024,
        CloseOtherBlockMaskOpenOther = 2048,
        CloseOtherBlockMaskOpenOtherCantClsoeUI_BackEscCantClose = 4096,
        PopNode = 8192,
        PopPanel = 16384,
        No = None,
        PassDistance = 32768,
        ThisAndPassRejectReceive = 65536
    }
}

public enum EUIType
{
    None,
    Panel
}

public enum EUIState
{
    None,
    InitFinished,
    Opened,
    /// <summary>The shown state under the name the panels test.</summary>
    RunShow = Opened,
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

    internal UIPanel Copy() => (UIPanel)MemberwiseClone();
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

    /// <summary>A screenshot of the area at its size: white, with each shown RawImage or Image texture under it drawn over its rect.</summary>
    public static void CaptureScreenTexture(Action<Texture2D> callback, RectTransform area)
    {
        var shot = new Texture2D((int)area.sizeDelta.x, (int)area.sizeDelta.y);
        Color32[] pixels = Enumerable.Repeat(new Color32(255, 255, 255, 255), shot.width * shot.height).ToArray();
        foreach (UnityEngine.UI.Graphic graphic in area.GetComponentsInChildren<UnityEngine.UI.Graphic>())
        {
            Texture2D texture = (graphic as UnityEngine.UI.RawImage)?.texture as Texture2D ?? (graphic as UnityEngine.UI.Image)?.sprite?.texture;
            RectTransform rect = graphic.rectTransform;
            int w = (int)rect.sizeDelta.x, h = (int)rect.sizeDelta.y;
            if (texture == null || texture.width == 0 || w <= 0 || h <= 0) continue;
            Vector2 corner = new Vector2(area.sizeDelta.x * area.pivot.x - w * rect.pivot.x, area.sizeDelta.y * area.pivot.y - h * rect.pivot.y);
            for (Transform t = rect; t != area; t = t.parent) corner += ((RectTransform)t).anchoredPosition;
            int left = (int)corner.x, bottom = (int)corner.y;
            Color32[] from = texture.GetPixels32();
            for (int y = Math.Max(0, -bottom); y < h && bottom + y < shot.height; y++)
                for (int x = Math.Max(0, -left); x < w && left + x < shot.width; x++)
                    pixels[(bottom + y) * shot.width + left + x] = from[y * texture.height / h * texture.width + x * texture.width / w];
        }
        shot.SetPixels32(pixels);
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
            // Opened again, e.g. with new data: the shown view closes on a copy (its OnDestroy may drop
            // that data) and the panel is built afresh, so that OnShow shows the new data.
            UIPanel shown = panel.Copy();
            s_Open[s_Open.IndexOf(panel)] = shown;
            Close(shown);
            s_Panels[panel.GetType()] = panel;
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
