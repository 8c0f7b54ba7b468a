using System.Collections.Generic;
using UnityEngine;

/// <summary>The short tips shown over the screen, newest last.</summary>
public class NotifyManager : Manager<NotifyManager>
{
    public readonly List<string> Tips = new List<string>();

    public void Tip(string msg, bool important = true)
    {
        Tips.Add(msg);
        Debug.Log("tip: " + msg);
    }

    /// <summary>Opens the confirm box; confirming closes it and calls callbackConfirm.</summary>
    public void ShowMessageBox(string content, string txt_confirm = "", System.Action callbackConfirm = null)
    {
        UIManager.GetUIPanel<MessageBoxPanel>().Open(content, txt_confirm, callbackConfirm);
    }

    /// <summary>The confirm box with its confirm text (the box shows no title or cancel text).</summary>
    public void ShowMessageBox(string content, string title, System.Action callbackConfirm, string txt_confirm, string txt_cancel)
    {
        ShowMessageBox(content, txt_confirm, callbackConfirm);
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
