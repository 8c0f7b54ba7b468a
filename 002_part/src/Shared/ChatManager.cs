using System;
using System.Collections.Generic;

/// <summary>The chat layer: here, the glyph indexes of the text sprite sheet that shows currency signs in text.</summary>
public class ChatManager : Manager<ChatManager>
{
    /// <summary>Glyph index by sprite name; the sheet holds the currency icons in currency order.</summary>
    public readonly Dictionary<string, int> OtherAssetDic = new Dictionary<string, int>();

    protected override void OnInit()
    {
        foreach (PROTO_CURRENCY type in Enum.GetValues(typeof(PROTO_CURRENCY)))
        {
            string name = Manager<RoleManager>.Instance.GetCurrenyResName(type);
            if (!OtherAssetDic.ContainsKey(name)) OtherAssetDic[name] = OtherAssetDic.Count;
        }
    }
}
