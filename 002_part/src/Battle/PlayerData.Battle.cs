using System.Collections.Generic;

/// <summary>What the battle reads of a character: its HP and MP in battle, its fighting pet, its injury.</summary>
public partial class PlayerData
{
    public int hp, maxHp, mp, maxMp;
    /// <summary>The pet slot that fights beside the character; -1 for none.</summary>
    public short battlePetID = -1;
    public int Injury;
    /// <summary>0 inside an arena, where an injury does not stop auto-battle.</summary>
    public int encounterStatus;

    public string Uid => uid;
}

public static partial class PlayerDataHolder
{
    /// <summary>The main character's skills.</summary>
    public static Dictionary<int, MagicData> magicDatas => GetMagicDatasFromUid(MainPlayerUid);

    public static Dictionary<string, PlayerData> GetAllPlayers() => Players;

    public static void RefreshData(DataRefreshType type, string uid)
    {
        OnPlayerDataChanged?.Invoke(uid);
    }
}
