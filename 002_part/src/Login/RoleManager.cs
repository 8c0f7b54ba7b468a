using UnityEngine;

/// <summary>Requests about the player's own character.</summary>
public class RoleManager : Manager<RoleManager>
{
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

    public void SendOpenVigor(string uid)
    {
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_OPEN_VIGOR_FUNC, new Proto_CS_Uid { Uid = uid });
    }

    public void SendPlayerUpdate(uint type)
    {
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_PLAYER_UPDATE_FUNC, new Proto_CS_PlayerUpdate { Type = type });
    }

    /// <summary>Asks the server to run the event of a cell the player stepped on.</summary>
    public void SendMapEvent(MapEventType type, int eventId, int x, int y)
    {
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_MAP_EVENT_FUNC, new Proto_CS_MapEvent { Type = (int)type, EventId = eventId, X = x, Y = y });
    }
}
