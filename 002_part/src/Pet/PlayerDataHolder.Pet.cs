using System;
using System.Collections.Generic;

/// <summary>The five pet slots of the characters, by uid.</summary>
public static partial class PlayerDataHolder
{
    private static readonly Dictionary<string, List<PetData>> s_Pets = new Dictionary<string, List<PetData>>();

    /// <summary>Raised with the uid whose pets changed.</summary>
    public static event Action<string> OnPetDataChanged;

    /// <summary>Raised with the uid one of whose pets learnt or lost a skill.</summary>
    public static event Action<string> OnPetSkillChanged;

    /// <summary>Set once the player asked not to confirm each reroll again.</summary>
    public static bool ResetPetTipFlag;

    /// <summary>The main character's pets.</summary>
    public static List<PetData> petDatas => GetPetDatasFromUid(MainPlayerUid);

    /// <summary>The five slots of the uid, empty ones included.</summary>
    public static List<PetData> GetPetDatasFromUid(string uid)
    {
        if (!s_Pets.TryGetValue(uid ?? "", out List<PetData> pets))
        {
            s_Pets[uid ?? ""] = pets = new List<PetData>();
            for (int i = 0; i < 5; i++) pets.Add(new PetData());
        }
        return pets;
    }

    /// <summary>Puts each pet into the slot of its Index, empties the other slots, takes the slot of the pet in the
    /// Battle status (-1 for none) as the character's battlePetID and raises OnPetDataChanged.</summary>
    public static void SetPetDatas(string uid, IEnumerable<Proto_PetInfo> pets)
    {
        List<PetData> slots = GetPetDatasFromUid(uid);
        foreach (PetData slot in slots) slot.data = null;
        foreach (Proto_PetInfo pet in pets) slots[pet.Index].data = pet;
        GetPlayerFromUid(uid).battlePetID = (short)slots.FindIndex(p => p.data?.DepartureBattleStatus == (int)PetDepartureBattleStatus.Battle);
        OnPetDataChanged?.Invoke(uid);
    }

    public static void SetPetSkills(string uid, int index, IEnumerable<Proto_TechData> skills)
    {
        Proto_PetInfo pet = GetPetDatasFromUid(uid)[index].data;
        pet.PetSkills.Clear();
        pet.PetSkills.AddRange(skills);
        OnPetSkillChanged?.Invoke(uid);
    }
}
