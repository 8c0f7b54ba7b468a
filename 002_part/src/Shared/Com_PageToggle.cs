using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A tab: the toggle on its root, a button that turns it on and reports ItemIndex to the click
/// callback, its labels and its red dot.
/// </summary>
public class Com_PageToggle : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/common/old/com_pagetoggle.prefab";

    public ReferenceCollector collector;
    public Toggle Toggle;
    public CustomButton button;
    public TextMeshProUGUI m_Txt_Name;
    public TextMeshProUGUI m_Txt_UnName;
    public GameObject m_Obj_dot;

    private Action<int> m_ClickCallBack;

    public int ItemIndex { get; set; }

    /// <summary>The selected look: the toggle shown on, without notifying.</summary>
    public bool IsClick
    {
        get { return Toggle.isOn; }
        set { Toggle.SetIsOnWithoutNotify(value); }
    }

    public string GetResPath()
    {
        return RESPATH;
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        InitGeneralObjects(collectorObj.GetComponent<ReferenceCollector>());
    }

    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        UnityEngine.Object[] objs = collector.ReferenceMap;
        Toggle = collector.GetComponent<Toggle>();
        button = objs[0] as CustomButton;
        m_Txt_Name = objs[1] as TextMeshProUGUI;
        m_Txt_UnName = objs[2] as TextMeshProUGUI;
        m_Obj_dot = objs[3] as GameObject;
        button.onClick.AddListener(() =>
        {
            Toggle.isOn = true;
            m_ClickCallBack?.Invoke(ItemIndex);
        });
    }

    public void ClearGeneralObjects()
    {
        button?.onClick.RemoveAllListeners();
        collector = null;
        Toggle = null;
        button = null;
        m_Txt_Name = null;
        m_Txt_UnName = null;
        m_Obj_dot = null;
        m_ClickCallBack = null;
    }

    public void SetClickCallBack(Action<int> callBack)
    {
        m_ClickCallBack = callBack;
    }
}
