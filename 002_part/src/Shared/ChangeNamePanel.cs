using System;
using TMPro;
using UnityEngine;

/// <summary>The name box: a prompt, an input with its placeholder, confirm (closes and calls back with the text) and cancel.</summary>
public class ChangeNamePanel : UIPanel, IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/changenamepanel.prefab";

    private TextMeshProUGUI m_Txt_Title;
    private TextMeshProUGUI m_Txt_Tips;
    private TMP_InputField m_Input_Name;
    private CustomButton m_Btn_Confirm;
    private CustomButton m_Btn_Cancel;
    private string m_Title;
    private string m_Tips;
    private string m_Placeholder;
    private Action<string> m_OnOk;

    public ChangeNamePanel() : base(EUILayer.Popup)
    {
    }

    public string GetResPath()
    {
        return RESPATH;
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        var objs = collectorObj.GetComponent<ReferenceCollector>().ReferenceMap;
        m_Txt_Title = objs[0] as TextMeshProUGUI;
        m_Txt_Tips = objs[1] as TextMeshProUGUI;
        m_Input_Name = objs[2] as TMP_InputField;
        m_Btn_Confirm = objs[3] as CustomButton;
        m_Btn_Cancel = objs[4] as CustomButton;
    }

    public void ClearGeneralObjects()
    {
        m_Txt_Title = m_Txt_Tips = null;
        m_Input_Name = null;
        m_Btn_Confirm = m_Btn_Cancel = null;
    }

    public void Open(string tips, string title, string placeholder, Action<string> onOk)
    {
        m_Tips = tips;
        m_Title = title;
        m_Placeholder = placeholder;
        m_OnOk = onOk;
        Open();
    }

    protected override void OnShow()
    {
        m_Txt_Title.text = m_Title;
        m_Txt_Tips.text = m_Tips;
        m_Input_Name.placeholder.text = m_Placeholder;
        m_Btn_Cancel.onClick.AddListener(Close);
        m_Btn_Confirm.onClick.AddListener(() =>
        {
            string name = m_Input_Name.text;
            Close();
            m_OnOk?.Invoke(name);
        });
    }
}
