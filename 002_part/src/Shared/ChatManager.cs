using System;
using System.Collections.Generic;

/// <summary>A line for the chat: a tip (messagetype 1) or a talk, on the talk's channel.</summary>
public class ChatMessageInfo
{
    public int messagetype;
    public Proto_SC_ToolTip tooltip;
    public Proto_SC_TalkEx talk;
}

/// <summary>The chat layer: the glyph indexes of the text sprite sheet that shows currency signs in text, and the chat's lines.</summary>
public class ChatManager : Manager<ChatManager>
{
    /// <summary>Glyph index by sprite name; the sheet holds the currency icons in currency order.</summary>
    public readonly Dictionary<string, int> OtherAssetDic = new Dictionary<string, int>();
    /// <summary>The chat's lines, oldest first.</summary>
    public readonly List<ChatMessageInfo> Messages = new List<ChatMessageInfo>();

    public void AddMessage(ChatMessageInfo info)
    {
        Messages.Add(info);
    }

    protected override void OnInit()
    {
        foreach (PROTO_CURRENCY type in Enum.GetValues(typeof(PROTO_CURRENCY)))
        {
            string name = Manager<RoleManager>.Instance.GetCurrenyResName(type);
            if (!OtherAssetDic.ContainsKey(name)) OtherAssetDic[name] = OtherAssetDic.Count;
        }
    }
}
