/*
 * Base for the character tests. The constructor pushes character info for u1 and u2 through the
 * client, and View instantiates a Com_ part's prefab, names it, binds the part to it and remembers
 * it. Dispose destroys those views, blanks the first 15 magic slots of both characters and clears
 * the battle flag before the settings fixture tears down, so state changed in one test does not
 * leak into the next.
 */
using System.Collections.Generic;
using Google.Protobuf;
using UnityEngine;

/// <summary>In the game with u1 (level 30, job 13) and u2 (level 5, job 1); the Com_ parts' views are made here.</summary>
public abstract class CharacterFixture : SettingsFixture
{
    private readonly List<GameObject> m_Views = new List<GameObject>();

    protected CharacterFixture()
    {
        SendInfo(Info("u1", 30, 13));
        SendInfo(Info("u2", 5, 1));
    }

    protected static Proto_SC_CharacterInfo Info(string uid, int level, int job, int limit = 5, params Proto_MagicData[] magics) =>
        new Proto_SC_CharacterInfo { KUid = uid, Level = level, Job = job, JobName = "魔术师", HaveSkillLimit = limit, AnimationDataID = 100002, Magics = { magics } };

    protected void SendInfo(Proto_SC_CharacterInfo info) => m_Client.Send(LSSPROTO.LSSPROTO_CHARACTER_INFO_FUNC, info);

    protected T Sent<T>(LSSPROTO code) where T : IMessage<T>, new() => m_Client.Received<T>(code);

    protected T View<T>(T com, string name = null) where T : IUIGeneral
    {
        GameObject go = Object.Instantiate(Resources.Load<GameObject>(com.GetResPath()));
        // The name defaults to the part's type name; tests pass their own when several views of
        // one type must be told apart by path.
        go.name = name ?? typeof(T).Name;
        m_Views.Add(go);
        com.InitGeneralObjects(go);
        return com;
    }

    public override void Dispose()
    {
        m_Views.ForEach(v => Object.Destroy(v));
        foreach (string uid in new[] { "u1", "u2" })
            for (int i = 0; i < 15; i++) PlayerDataHolder.GetMagicDatasFromUid(uid)[i] = new MagicData();
        BattleDataHolder.IsInBattle = false;
        base.Dispose();
    }
}
