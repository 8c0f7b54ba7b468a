/// <summary>Requests about the character's skills, build schemes and job schemes.</summary>
public partial class RoleManager
{
    private void OnCharacterInfo(byte[] data)
    {
        PlayerDataHolder.SetCharacterInfo(NetManager.ReadMsg<Proto_SC_CharacterInfo>(data));
    }

    /// <summary>A skill request: "新增技能栏" asks for one more skill slot.</summary>
    public void SendPlayerSkills(string type)
    {
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_PLAYER_SKILL_FUNC, new Proto_CS_PlayerSkills { Type = type });
    }

    /// <summary>Uses the tech of the skill in that slot on the map.</summary>
    public void SendUseTech(int magicIndex, int techIndex)
    {
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_USE_TECH_FUNC, new Proto_CS_UseTech { MagicIndex = magicIndex, TechIndex = techIndex });
    }

    public void SendChangeBPName(string uid, int index, string name)
    {
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_CHANGE_BPNAME_FUNC, new Proto_CS_ChangeBPName { KUid = uid, Index = index, Name = name });
    }

    /// <summary>A job-scheme request: "开通储存" (index -1) unlocks a slot, "删除职业" deletes the scheme.</summary>
    public void SendChangeJob(string type, string uid, int index)
    {
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_CHANGE_JOB_FUNC, new Proto_CS_ChangeJob { Type = type, KUid = uid, Index = index });
    }
}
