using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>A page or group header: a toggle with a name that calls back with its ItemIndex when clicked.</summary>
public class Com_PageToggle : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/common/old/com_pagetoggle.prefab";

    public ReferenceCollector collector;
    public Toggle Toggle;
    public TextMeshProUGUI m_Txt_Name;
    public int ItemIndex;

    /// <summary>Shows the toggle on (selected or expanded) or off, without calling back.</summary>
    public bool IsClick
    {
        get { return Toggle.isOn; }
        set { Toggle.SetIsOnWithoutNotify(value); }
    }

    public string GetResPath() => RESPATH;

    public void InitGeneralObjects(GameObject collectorObj)
    {
        var lcollector = collectorObj.GetComponent<ReferenceCollector>();
        if (lcollector != null) InitGeneralObjects(lcollector);
    }

    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        Toggle = collector.GetComponent<Toggle>();
        m_Txt_Name = collector.ReferenceMap[0] as TextMeshProUGUI;
    }

    public void ClearGeneralObjects()
    {
        collector = null;
        Toggle = null;
        m_Txt_Name = null;
    }

    public void SetClickCallBack(Action<int> callBack)
    {
        Toggle.onValueChanged.AddListener(_ => callBack(ItemIndex));
    }
}
