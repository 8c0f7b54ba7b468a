/*
 * A verification-code prompt shown on the Error UI layer. Open stores the operation code, player
 * uid, texts and callback, then opens the panel; OnShow copies them into the widgets and wires the
 * buttons. The get-code button sends the uid and the operation's number to the server. Confirm
 * reads the typed code, closes the panel and hands the code to the stored callback.
 */
using System;
using TMPro;
using UnityEngine;

/// <summary>The operations that need a verification code sent to the player.</summary>
public enum MessageCode
{
    /// <summary>Dissolving the family.</summary>
    JSGH = 120,
    /// <summary>Handing the family to another member.</summary>
    ZYGH = 121
}

/// <summary>
/// The verification prompt: its get-code button asks the server to send the player a code for the
/// operation; confirming closes it and passes the typed code on.
/// </summary>
public class messageCodePanel : UIPanel, IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/messagecodepanel.prefab";

    private TextMeshProUGUI m_Txt_Title;
    private TextMeshProUGUI m_Txt_Content;
    private TMP_InputField m_ITxt_Code;
    private CustomButton m_Btn_GetCode;
    private CustomButton m_Btn_Confirm;
    private CustomButton m_Btn_Cancel;
    private MessageCode m_Code;
    private string m_Uid, m_Content, m_Title, m_OkText, m_CancelText;
    private Action<string> m_OnConfirm;

    public messageCodePanel() : base(EUILayer.Error)
    {
    }

    public string GetResPath()
    {
        return RESPATH;
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        UnityEngine.Object[] objs = collectorObj.GetComponent<ReferenceCollector>().ReferenceMap;
        m_Txt_Title = objs[0] as TextMeshProUGUI;
        m_Txt_Content = objs[1] as TextMeshProUGUI;
        m_ITxt_Code = objs[2] as TMP_InputField;
        m_Btn_GetCode = objs[3] as CustomButton;
        m_Btn_Confirm = objs[4] as CustomButton;
        m_Btn_Cancel = objs[5] as CustomButton;
    }

    public void ClearGeneralObjects()
    {
        m_Txt_Title = m_Txt_Content = null;
        m_ITxt_Code = null;
        m_Btn_GetCode = m_Btn_Confirm = m_Btn_Cancel = null;
    }

    public void Open(MessageCode code, string uid, string content, string title, string okText, string cancelText, Action<string> onConfirm)
    {
        (m_Code, m_Uid, m_Content, m_Title, m_OkText, m_CancelText, m_OnConfirm) = (code, uid, content, title, okText, cancelText, onConfirm);
        // OnShow reads these fields, so they have to be stored before Open() shows the panel.
        Open();
    }

    protected override void OnShow()
    {
        m_Txt_Title.text = m_Title;
        m_Txt_Content.text = m_Content;
        m_Btn_Confirm.Title.text = m_OkText;
        m_Btn_Cancel.Title.text = m_CancelText;
        // The code box is emptied on each show, so a code typed for an earlier operation is not
        // confirmed again.
        m_ITxt_Code.text = "";
        m_Btn_GetCode.onClick.AddListener(() =>
        {
            // A null uid is sent as "", and the operation is sent as its enum number, e.g. ZYGH
            // goes out as 121.
            Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_MESSAGE_CODE_FUNC, new Proto_CS_MessageCode { Uid = m_Uid ?? "", Code = (int)m_Code });
        });
        m_Btn_Cancel.onClick.AddListener(Close);
        m_Btn_Confirm.onClick.AddListener(() =>
        {
            // The code is read before Close and the callback runs after it, so onConfirm sees the
            // prompt already closed. An empty box still calls back, with "".
            string code = m_ITxt_Code.text;
            Close();
            m_OnConfirm?.Invoke(code);
        });
    }
}
