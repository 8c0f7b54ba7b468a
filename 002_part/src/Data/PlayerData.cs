using System;
using System.Collections.Generic;

/// <summary>What the client knows of one of its characters.</summary>
public partial class PlayerData
{
    public string uid;
    public string name;
    public int head;
    public PROTO_CHAR_FS etcFlag;
    public int repairBattle;
    public long gold;
    public int vigor;
    public int dayVigor;
    public long crystal;
    public long lockCrystal;
    public long integralNum;
    public int petResetItemNum;
    /// <summary>0 while the character has no security code.</summary>
    public int lockFlag;
}

[Flags]
public enum PROTO_CHAR_FS
{
    PROTO_CHAR_FS_NONE = 0,
    PROTO_CHAR_FS_PARTY = 1 << 0,
    PROTO_CHAR_FS_DUEL = 1 << 1,
    PROTO_CHAR_FS_TRADECARD = 1 << 2,
    PROTO_CHAR_FS_TRADEITEM = 1 << 3,
    PROTO_CHAR_FS_BATTLE_INJURY = 1 << 4,
    PROTO_CHAR_FS_SHIELDSTREET = 1 << 5,
    PROTO_CHAR_FS_LOOKEDSTREET = 1 << 6,
    PROTO_CHAR_FS_SHIELDPLAYER = 1 << 7,
    PROTO_CHAR_FS_MUSIC = 1 << 8,
    PROTO_CHAR_FS_EFFECT = 1 << 9,
    PROTO_CHAR_FS_BATTLE_CARD = 1 << 10,
    PROTO_CHAR_FS_BATTLELOCK = 1 << 11,
    PROTO_CHAR_FS_STALL_ONE = 1 << 12,
    PROTO_CHAR_FS_SHIELDPET = 1 << 13,
    PROTO_CHAR_FS_BATTLERANDOM = 1 << 14
}

public enum PROTO_CURRENCY
{
    PROTO_CURRENCY_GOLD = 1,
    PROTO_CURRENCY_CRYSTAL = 2,
    PROTO_CURRENCY_BIND_CRYSTAL = 3,
    PROTO_CURRENCY_CARD = 4,
    PROTO_CURRENCY_ITEMSTONE = 5,
    PROTO_CURRENCY_SHARE_POINT = 11,
    /// <summary>Crystal and bound crystal together.</summary>
    PROTO_CURRENCY_CRYSTAL_ALL = 12
}

public enum UpdateType
{
    UpdateType_Currency = 1
}

/// <summary>The client's characters, by uid, and the events raised when the server changes them.</summary>
public static partial class PlayerDataHolder
{
    public static readonly Dictionary<string, PlayerData> Players = new Dictionary<string, PlayerData>();
    public static ServerGroupInfo currentServerGroupInfo;
    public static ServerInfo currentServerInfo;
    public static string MainPlayerUid;
    public static string SelectPlayerUid;

    public static event Action<string> OnGoldChanged;
    public static event Action<string> OnFsChanged;
    public static event Action<string> OnPlayerDataChanged;

    public static PlayerData playerData => GetPlayerFromUid(MainPlayerUid);

    public static PlayerData GetPlayerFromUid(string uid)
    {
        return uid != null && Players.TryGetValue(uid, out PlayerData data) ? data : null;
    }
}
