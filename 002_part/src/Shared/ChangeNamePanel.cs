/*
 * Shows a one-field input box. Open stores the hint, title, starting text, confirm callback and
 * the kind of name being edited, then opens the panel. OnShow fills the widgets bound by
 * InitGeneralObjects and wires the buttons. Type stays readable afterwards, so a caller can tell
 * which name the box is editing.
 */
using System;
using TMPro;
using UnityEngine;

public class ChangeNameData
{
    /// <summary>
    /// Tells which name the box edits. The panel only stores it in Type and never reads it itself.
    /// </summary>
    public enum ChangeNameType
    {
        Pet,
        BPName
    }
}

/// <summary>The input box: a title, a hint and the text field starting with the given text; confirm closes it and passes the text on.</summary>
public class ChangeNamePanel : UIPanel, IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/changenamepanel.prefab";

    private TextMeshProUGUI m_Txt_Title;
    private TextMeshProUGUI m_Txt_Hint;
    private TMP_InputField m_ITxt_Name;
    private CustomButton m_Btn_Confirm;
    private CustomButton m_Btn_Cancel;
    private string m_Hint;
    private string m_Title;
    private string m_Text;
    private Action<string> m_OnConfirm;

    public ChangeNameData.ChangeNameType Type { get; private set; }

    public ChangeNamePanel() : base(EUILayer.Popup)
    {
    }

    public string GetResPath()
    {
        return RESPATH;
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        // The widgets are bound by ReferenceMap position: 0 title, 1 hint, 2 input field, 3
        // confirm button, 4 cancel button. The prefab's list must keep this order.
        var objs = collectorObj.GetComponent<ReferenceCollector>().ReferenceMap;
        m_Txt_Title = objs[0] as TextMeshProUGUI;
        m_Txt_Hint = objs[1] as TextMeshProUGUI;
        m_ITxt_Name = objs[2] as TMP_InputField;
        m_Btn_Confirm = objs[3] as CustomButton;
        m_Btn_Cancel = objs[4] as CustomButton;
    }

    public void ClearGeneralObjects()
    {
        m_Txt_Title = null;
        m_Txt_Hint = null;
        m_ITxt_Name = null;
        m_Btn_Confirm = null;
        m_Btn_Cancel = null;
    }

    public void Open(string hint, string title, string text, Action<string> onConfirm, ChangeNameData.ChangeNameType type)
    {
        m_Hint = hint;
        m_Title = title;
        m_Text = text;
        m_OnConfirm = onConfirm;
        Type = type;
        Open();
    }

    protected override void OnShow()
    {
        m_Txt_Title.text = m_Title;
        m_Txt_Hint.text = m_Hint;
        m_ITxt_Name.text = m_Text;
        m_Btn_Cancel.onClick.AddListener(Close);
        m_Btn_Confirm.onClick.AddListener(() =>
        {
            // The text is read before Close, while the input field is still bound. The callback
            // gets it exactly as typed, with no trimming or empty check.
            string text = m_ITxt_Name.text;
            Close();
            m_OnConfirm?.Invoke(text);
        });
    }
}
