/*
 * An element badge view that binds its single value text from reference 0 of the collector and
 * clears it again.
 */
using UnityEngine;

/// <summary>An element badge: its value.</summary>
public class Com_Attribute : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/common/com_attribute.prefab";

    public ReferenceCollector collector;
    public TMPro.TextMeshProUGUI m_Txt_Value;

    public string GetResPath()
    {
        return RESPATH;
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        // The GameObject overload takes the object's ExportUI component and binds through the
        // ReferenceCollector overload.
        InitGeneralObjects(collectorObj.GetComponent<ExportUI>());
    }

    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        m_Txt_Value = collector.ReferenceMap[0] as TMPro.TextMeshProUGUI;
    }

    public void ClearGeneralObjects()
    {
        collector = null;
        m_Txt_Value = null;
    }
}
