using UnityEngine;

/// <summary>Requests about the player's own character.</summary>
public partial class RoleManager : Manager<RoleManager>
{
    protected override void OnInit()
    {
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_PLAYER_DATA_FUNC, OnPlayerData);
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_CHARACTER_INFO_FUNC, OnCharacterInfo);
    }

    protected override void OnDestroy()
    {
        Manager<NetManager>.Instance.Unregister(LSSPROTO.LSSPROTO_PLAYER_DATA_FUNC, OnPlayerData);
        Manager<NetManager>.Instance.Unregister(LSSPROTO.LSSPROTO_CHARACTER_INFO_FUNC, OnCharacterInfo);
    }

    /// <summary>The characters' data; the first time the main player is known its settings are applied.</summary>
    private void OnPlayerData(byte[] data)
    {
        bool first = PlayerDataHolder.playerData == null;
        PlayerDataHolder.UpdatePlayers(NetManager.ReadMsg<Proto_SC_PlayerData>(data));
        if (first && PlayerDataHolder.playerData != null) SystemSettingPanel.initSystem();
    }

    /// <summary>Sends the character's flag word (PROTO_CHAR_FS).</summary>
    public void SendConfig(int flags, string uid)
    {
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_CONFIG_FUNC, new Proto_CS_Config { Flag = flags, Uid = uid });
    }

    /// <summary>Shows how much of a currency the character holds.</summary>
    public void ShowMoneyTips(string uid, PROTO_CURRENCY type, Vector2 position, bool showAdd)
    {
        PlayerData player = PlayerDataHolder.GetPlayerFromUid(uid);
        long amount = type switch
        {
            PROTO_CURRENCY.PROTO_CURRENCY_GOLD => player.gold,
            PROTO_CURRENCY.PROTO_CURRENCY_CRYSTAL => player.crystal,
            PROTO_CURRENCY.PROTO_CURRENCY_BIND_CRYSTAL => player.lockCrystal,
            PROTO_CURRENCY.PROTO_CURRENCY_CARD => player.vigor,
            _ => player.petResetItemNum
        };
        Manager<NotifyManager>.Instance.Tip(type + ": " + amount, false);
    }

    /// <summary>The currency's sprite name, also its glyph's name in the text sprite sheet.</summary>
    public string GetCurrenyResName(PROTO_CURRENCY type)
    {
        return "com_icon_" + type.ToString().Substring("PROTO_CURRENCY_".Length).ToLowerInvariant();
    }

    public string GetCurrenyRes(PROTO_CURRENCY type)
    {
        return "assets/res/art/ui/atlastex/common_moli/" + GetCurrenyResName(type) + ".png";
    }

    /// <summary>How much of the currency the character holds.</summary>
    public int GetCurrenyNum(string uid, PROTO_CURRENCY type)
    {
        PlayerData player = PlayerDataHolder.GetPlayerFromUid(uid);
        if (player == null) return 0;
        return (int)(type switch
        {
            PROTO_CURRENCY.PROTO_CURRENCY_GOLD => player.gold,
            PROTO_CURRENCY.PROTO_CURRENCY_CRYSTAL => player.crystal,
            PROTO_CURRENCY.PROTO_CURRENCY_BIND_CRYSTAL => player.lockCrystal,
            PROTO_CURRENCY.PROTO_CURRENCY_CRYSTAL_ALL => player.crystal + player.lockCrystal,
            PROTO_CURRENCY.PROTO_CURRENCY_SHARE_POINT => player.integralNum,
            PROTO_CURRENCY.PROTO_CURRENCY_CARD => player.vigor,
            _ => player.petResetItemNum
        });
    }

    /// <summary>Locks an item or pet slot (Type names which).</summary>
    public void SendSecurityInfo(Proto_CS_Lock info)
    {
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_SECURITY_FUNC, info);
    }

    public void SendOpenVigor(string uid)
    {
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_OPEN_VIGOR_FUNC, new Proto_CS_Uid { Uid = uid });
    }

    public void SendPlayerUpdate(uint type)
    {
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_PLAYER_UPDATE_FUNC, new Proto_CS_PlayerUpdate { Type = type });
    }

    /// <summary>Asks the server about the character's auto-battle (e.g. "停止挂机", stop it).</summary>
    public void SendAutoBattle(string text, string uid)
    {
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_AUTO_BATTLE_FUNC, new Proto_CS_AutoBattle { Text = text, Uid = uid });
    }

    /// <summary>Asks the server to run the event of a cell the player stepped on.</summary>
    public void SendMapEvent(MapEventType type, int eventId, int x, int y)
    {
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_MAP_EVENT_FUNC, new Proto_CS_MapEvent { Type = (int)type, EventId = eventId, X = x, Y = y });
    }
}
