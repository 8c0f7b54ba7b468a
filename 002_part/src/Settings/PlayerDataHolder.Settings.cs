/// <summary>Fills the characters from the server's data and raises the events of what changed.</summary>
public static partial class PlayerDataHolder
{
    public static void UpdatePlayers(Proto_SC_PlayerData msg)
    {
        // An empty MainUid keeps the current main character. The selected character falls back to
        // the main one only while none is selected.
        if (!string.IsNullOrEmpty(msg.MainUid)) MainPlayerUid = msg.MainUid;
        if (string.IsNullOrEmpty(SelectPlayerUid)) SelectPlayerUid = MainPlayerUid;
        foreach (Proto_PlayerData p in msg.Players)
        {
            // An unknown uid gets a new entry holding just its uid, so its first comparison is
            // against whatever a fresh PlayerData starts with.
            if (!Players.TryGetValue(p.Uid, out PlayerData data)) Players[p.Uid] = data = new PlayerData { uid = p.Uid };
            // Both change flags must be computed before the fields below are overwritten;
            // afterwards they would compare equal values.
            bool fsChanged = data.etcFlag != (PROTO_CHAR_FS)p.EtcFlag;
            bool goldChanged = data.gold != p.Gold || data.vigor != p.Vigor || data.dayVigor != p.DayVigor || data.crystal != p.Crystal
                || data.lockCrystal != p.LockCrystal || data.integralNum != p.IntegralNum || data.petResetItemNum != p.PetResetItemNum;
            data.name = p.Name;
            data.head = p.Head;
            data.lockFlag = p.LockFlag;
            data.etcFlag = (PROTO_CHAR_FS)p.EtcFlag;
            data.repairBattle = p.RepairBattle;
            data.gold = p.Gold;
            data.vigor = p.Vigor;
            data.dayVigor = p.DayVigor;
            data.crystal = p.Crystal;
            data.lockCrystal = p.LockCrystal;
            data.integralNum = p.IntegralNum;
            data.petResetItemNum = p.PetResetItemNum;
            data.familyName = p.FamilyName;
            data.familyJob = p.FamilyJob;
            // The two specific events fire only on a real change, after every field is set, so
            // handlers read new values. OnPlayerDataChanged fires for every player in the message.
            if (fsChanged) OnFsChanged?.Invoke(p.Uid);
            if (goldChanged) OnGoldChanged?.Invoke(p.Uid);
            OnPlayerDataChanged?.Invoke(p.Uid);
        }
    }
}
