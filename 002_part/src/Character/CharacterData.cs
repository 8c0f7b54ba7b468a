using System;
using System.Collections.Generic;
using System.Linq;

// Namespaces that the character files import and that hold nothing of what they use.
namespace Framework
{
}

namespace LZ4
{
}

namespace Hotfix_UI
{
}

/// <summary>Where a tech may be used.</summary>
[Flags]
public enum TECH_FIELD
{
    NONE = 0,
    NORMALMAP = 1 << 0,
    BATTLE = 1 << 1
}

/// <summary>One skill of a character: its slot, level, experience and techs (by tech index, up to 10).</summary>
public class MagicData
{
    public int index;
    public int useFlag;
    public int skillId;
    public string name;
    public int level;
    public int Exp;
    public int nextExp;
    public int requireSlot;
    public Proto_TechData[] techs = new Proto_TechData[10];
    public bool forgetInBatlle;
}

public partial class PlayerData
{
    public int level;
    public int Job;
    public string JobName;
    public int HaveSkillLimit;
    public uint animationDataID;
    public uint weaponsAnimid;
    public uint baseAnimid;
}

/// <summary>The characters' skills, by uid; each character has the skill slots 0..14.</summary>
public static partial class PlayerDataHolder
{
    private static readonly Dictionary<string, Dictionary<int, MagicData>> s_Magics = new Dictionary<string, Dictionary<int, MagicData>>();

    /// <summary>The skills of the uid by slot, 0..14; an empty slot holds a MagicData with useFlag 0.</summary>
    public static Dictionary<int, MagicData> GetMagicDatasFromUid(string uid)
    {
        if (!s_Magics.TryGetValue(uid ?? "", out Dictionary<int, MagicData> magics))
            s_Magics[uid ?? ""] = magics = Enumerable.Range(0, 15).ToDictionary(i => i, i => new MagicData());
        return magics;
    }

    /// <summary>Takes the character's level, job, model, injury, encounter status and skills and raises OnPlayerDataChanged.</summary>
    public static void SetCharacterInfo(Proto_SC_CharacterInfo info)
    {
        PlayerData data = GetPlayerFromUid(info.KUid);
        if (data == null) return;
        data.level = info.Level;
        data.Job = info.Job;
        data.JobName = info.JobName;
        data.HaveSkillLimit = info.HaveSkillLimit;
        data.animationDataID = info.AnimationDataID;
        data.weaponsAnimid = info.WeaponsAnimid;
        data.baseAnimid = info.BaseAnimid;
        data.Injury = info.Injury;
        data.encounterStatus = info.EncounterStatus;
        Dictionary<int, MagicData> magics = GetMagicDatasFromUid(info.KUid);
        foreach (Proto_MagicData m in info.Magics)
        {
            var magic = new MagicData { index = m.Index, useFlag = m.UseFlag, skillId = m.SkillId, name = m.Name, level = m.Level, Exp = m.Exp, nextExp = m.NextExp, requireSlot = m.RequireSlot };
            foreach (Proto_TechData tech in m.Techs) magic.techs[tech.Index] = tech;
            magics[m.Index] = magic;
        }
        OnPlayerDataChanged?.Invoke(info.KUid);
    }
}
