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
    public void ShowMessageBox(string content, string txt_confirm = "", System.Action callbackConfirm = null)
    {
        UIManager.GetUIPanel<MessageBoxPanel>().Open(content, txt_confirm, callbackConfirm);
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
