using System.Collections.Generic;

/// <summary>A character's pet slot: the pet (null when empty) and whether the slot is in use.</summary>
public class PetData
{
    public Proto_PetInfo data;
    public int useFlag;
}

/// <summary>The characters' pets by slot.</summary>
public static partial class PlayerDataHolder
{
    public const int PetSlotCount = 5;
    private static readonly Dictionary<string, List<PetData>> s_Pets = new Dictionary<string, List<PetData>>();

    /// <summary>The main character's pets.</summary>
    public static List<PetData> petDatas => GetPetDatasFromUid(MainPlayerUid);

    /// <summary>The character's five pet slots.</summary>
    public static List<PetData> GetPetDatasFromUid(string uid)
    {
        if (!s_Pets.TryGetValue(uid ?? "", out List<PetData> pets))
        {
            s_Pets[uid ?? ""] = pets = new List<PetData>();
            for (int i = 0; i < PetSlotCount; i++) pets.Add(new PetData());
        }
        return pets;
    }
}
