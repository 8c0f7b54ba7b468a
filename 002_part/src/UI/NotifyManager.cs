using System.Collections.Generic;
using UnityEngine;

/// <summary>The short tips shown over the screen, newest last.</summary>
public class NotifyManager : Manager<NotifyManager>
{
    public readonly List<string> Tips = new List<string>();
    public readonly List<Proto_SC_ToolTip> ToolTips = new List<Proto_SC_ToolTip>();

    public void Tip(string msg, bool important = true)
    {
        Tips.Add(msg);
        Debug.Log("tip: " + msg);
    }

    /// <summary>A tip of gains (experience, a level, an item), shown as its kind says.</summary>
    public void Tip(Proto_SC_ToolTip tip)
    {
        ToolTips.Add(tip);
    }

    /// <summary>Opens the confirm box; confirming closes it and calls callbackConfirm.</summary>
    public void ShowMessageBox(string content, string title = "", System.Action callbackConfirm = null, string txt_confirm = "", string txt_cancel = "",
        MessageBoxType type = MessageBoxType.Confirm, System.Action callbackCancel = null)
    {
        UIManager.GetUIPanel<MessageBoxPanel>().Open(content, title, txt_confirm, callbackConfirm);
    }

    /// <summary>Asks to confirm a purchase; onConfirm runs when it is confirmed.</summary>
    public void ShowBuyItemPanel(string title, PROTO_CURRENCY currency, int totalPrice, int num, System.Action onConfirm, Proto_ItemData item)
    {
        UIManager.GetUIPanel<BuyItemPanel>().Open(title, currency, totalPrice, num, onConfirm, item);
    }

    /// <summary>Opens the input box starting with text; confirming passes the typed text to onConfirm.</summary>
    public void ShowChangeName(string hint, string title, string text, System.Action<string> onConfirm, ChangeNameData.ChangeNameType type)
    {
        UIManager.GetUIPanel<ChangeNamePanel>().Open(hint, title, text, onConfirm, type);
    }

    /// <summary>Asks for a number from 1 to max (default itemDefaultCount, else 1); confirming calls onOk with it.</summary>
    public void ShowSelectNum(string tips, string title, string label, int max, System.Action<int> onOk, string itemDefaultCount = null)
    {
        UIManager.GetUIPanel<SelectNumPanel>().Open(tips, title, label, max, onOk, itemDefaultCount);
    }

    /// <summary>Opens the verification prompt of the operation; confirming passes the typed code to onConfirm.</summary>
    public void ShowVerificationMessage(MessageCode code, string uid, string content, string title, string okText, string cancelText, System.Action<string> onConfirm)
    {
        UIManager.GetUIPanel<messageCodePanel>().Open(code, uid, content, title, okText, cancelText, onConfirm);
    }
}

/// <summary>The sound effects: the audio device is not part of the client, so it only keeps what was played.</summary>
public partial class AudioUtil
{
    public readonly List<int> PlayedSE = new List<int>();

    public void PlaySE(int id)
    {
        PlayedSE.Add(id);
    }
}
