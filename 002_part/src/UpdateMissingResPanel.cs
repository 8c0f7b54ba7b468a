/*
 * Progress popup that follows the hotfix update manager's state changes. Each state that is not
 * Complete sets the slider and percent text from CurProgress and the tip from CurMsg, and a
 * Complete state closes the panel. The handler is added in OnShow and removed in OnDestroy through
 * the stored handle.
 */
using Hotfix.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UpdateMissingResPanel : UIPanel, IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/routeselectpanel/updatemissingrespanel.prefab";

    public ReferenceCollector collector;
    public Slider m_USld_Updating;
    public TextMeshProUGUI m_Txt_Tip;
    public TextMeshProUGUI m_Txt_Progress;

    /// <summary>
    /// The handle returned by Add, which Remove needs to unsubscribe.
    /// </summary>
    private MEventHandle m_UpdataEvent;

    public string GetResPath()
    {
        return RESPATH;
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        var collector = collectorObj.GetComponent<ReferenceCollector>();
        if (collector != null)
        {
            InitGeneralObjects(collector);
        }
    }

    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        var references = collector.ReferenceMap;
        this.m_USld_Updating = references[0] as UnityEngine.UI.Slider;
        this.m_Txt_Tip = references[1] as TMPro.TextMeshProUGUI;
        this.m_Txt_Progress = references[2] as TMPro.TextMeshProUGUI;
    }

    public void ClearGeneralObjects()
    {
        this.collector = null;
        this.m_USld_Updating = null;
        this.m_Txt_Tip = null;
        this.m_Txt_Progress = null;
    }
    public UpdateMissingResPanel() : 
            base(EUILayer.Bottom)
    {
    }


    protected override void OnShow()
    {
        m_UpdataEvent = Manager<HotfixUpdateManager>.Instance.StateChangeEvent.Add(OnUpdataResource);
    }

    protected override void OnDestroy()
    {
        Manager<HotfixUpdateManager>.Instance.StateChangeEvent.Remove(m_UpdataEvent);
        m_UpdataEvent = null;
    }
    private void OnUpdataResource(HotfixUpdateState state)
    {
        // On Complete the panel closes and returns before touching its widgets.
        if (state.State==EInnerUpdateState.Complete)
        {
            Close();
            return;
        }
        m_USld_Updating.value = state.CurProgress;
        // CurProgress is a fraction, so 0.4567 becomes "45.67%" with F2 formatting.
        m_Txt_Progress.text = (state.CurProgress * 100).ToString("F2") + "%";
        m_Txt_Tip.text = state.CurMsg;
    }
}
