/*
 * Shows a confirm box. Open stores the content, title, confirm label and callback, then opens the
 * panel. OnShow copies them onto the widgets bound by InitGeneralObjects and wires the two
 * buttons, so the values must be stored before the panel shows.
 */
using System;
using TMPro;
using UnityEngine;

/// <summary>The confirm box: a title, a text, a confirm button that closes and calls back, and a cancel button.</summary>
public class MessageBoxPanel : UIPanel, IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/messageboxpanel.prefab";

    private TextMeshProUGUI m_Txt_Content;
    private CustomButton m_Btn_Confirm;
    private TextMeshProUGUI m_Txt_Confirm;
    private CustomButton m_Btn_Cancel;
    private TextMeshProUGUI m_Txt_Title;
    private string m_Content;
    private string m_Title;
    private string m_ConfirmText;
    private Action m_CallbackConfirm;

    public MessageBoxPanel() : base(EUILayer.Error)
    {
    }

    public string GetResPath()
    {
        return RESPATH;
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        // The widgets come from ReferenceMap by position: 0 content, 1 confirm button, 2 confirm
        // label, 3 cancel button, 4 title. The prefab's list must keep this order, or the as casts
        // yield null.
        var objs = collectorObj.GetComponent<ReferenceCollector>().ReferenceMap;
        m_Txt_Content = objs[0] as TextMeshProUGUI;
        m_Btn_Confirm = objs[1] as CustomButton;
        m_Txt_Confirm = objs[2] as TextMeshProUGUI;
        m_Btn_Cancel = objs[3] as CustomButton;
        m_Txt_Title = objs[4] as TextMeshProUGUI;
    }

    public void ClearGeneralObjects()
    {
        m_Txt_Content = null;
        m_Btn_Confirm = null;
        m_Txt_Confirm = null;
        m_Btn_Cancel = null;
        m_Txt_Title = null;
    }

    public void Open(string content, string title, string txt_confirm, Action callbackConfirm)
    {
        m_Content = content;
        m_Title = title;
        // A null or empty label falls back to the fixed confirm text, so callers may pass null to
        // keep it.
        m_ConfirmText = string.IsNullOrEmpty(txt_confirm) ? "确 定" : txt_confirm;
        m_CallbackConfirm = callbackConfirm;
        Open();
    }

    protected override void OnShow()
    {
        m_Txt_Content.text = m_Content;
        m_Txt_Title.text = m_Title;
        m_Txt_Confirm.text = m_ConfirmText;
        m_Btn_Cancel.onClick.AddListener(Close);
        // Confirm closes the box before the callback runs. A null callback makes confirm behave
        // like cancel.
        m_Btn_Confirm.onClick.AddListener(() =>
        {
            Close();
            m_CallbackConfirm?.Invoke();
        });
    }
}
