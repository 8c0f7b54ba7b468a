using System.Collections.Generic;

/// <summary>A line for the chat: a tip (messagetype 1) or a talk, on the talk's channel.</summary>
public class ChatMessageInfo
{
    public int messagetype;
    public Proto_SC_ToolTip tooltip;
    public Proto_SC_TalkEx talk;
}

/// <summary>The chat's lines, oldest first.</summary>
public partial class ChatManager : Manager<ChatManager>
{
    public readonly List<ChatMessageInfo> Messages = new List<ChatMessageInfo>();

    public void AddMessage(ChatMessageInfo info)
    {
        Messages.Add(info);
    }
}
