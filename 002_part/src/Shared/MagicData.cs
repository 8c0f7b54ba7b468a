using System.Collections.Generic;

/// <summary>A skill in one of a character's slots: its techs by level (index), and whether it is forgotten in battle.</summary>
public class MagicData
{
    public int index;
    public int skillId;
    public Proto_TechData[] techs = new Proto_TechData[0];
    public bool forgetInBatlle;
}

/// <summary>The characters' skills by slot.</summary>
public static partial class PlayerDataHolder
{
    public const int MagicSlotCount = 15;
    private static readonly Dictionary<string, Dictionary<int, MagicData>> s_Magics = new Dictionary<string, Dictionary<int, MagicData>>();

    /// <summary>The main character's skills.</summary>
    public static Dictionary<int, MagicData> magicDatas => GetMagicDatasFromUid(MainPlayerUid);

    /// <summary>The character's skills by slot 0-14 (an empty slot holds skill 0 without techs).</summary>
    public static Dictionary<int, MagicData> GetMagicDatasFromUid(string uid)
    {
        if (!s_Magics.TryGetValue(uid ?? "", out Dictionary<int, MagicData> magics))
        {
            s_Magics[uid ?? ""] = magics = new Dictionary<int, MagicData>();
            for (int i = 0; i < MagicSlotCount; i++) magics[i] = new MagicData { index = i };
        }
        return magics;
    }

    public static Dictionary<string, PlayerData> GetAllPlayers() => Players;

    public static void RefreshData(DataRefreshType type, string uid)
    {
        OnPlayerDataChanged?.Invoke(uid);
    }
}
