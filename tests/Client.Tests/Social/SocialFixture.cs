using Google.Protobuf;
using UnityEngine;
using Xunit;
using static ClientHarness;

/// <summary>In the game as u1 (main) and u2, with the server stand-in's family, activity and red-dot replies at hand.</summary>
public abstract class SocialFixture : SettingsFixture
{
    protected static Proto_FamilyListInfo Fam(string id, int level = 1) =>
        new Proto_FamilyListInfo { Id = id, Name = "会" + id, Level = level, Num = 3, Maxnum = 30, PresidentName = "长" + id, Memo = "介绍" + id, Badge = 2 };

    protected static Proto_SC_Family List(int page, int total, params Proto_FamilyListInfo[] rows) =>
        new Proto_SC_Family { Type = "家族列表", FamilyList = new Proto_FamilyList { NowPage = page, TotalPage = total, Info = { rows } } };

    /// <summary>u1 joins a family with that rank.</summary>
    protected void Join(int job)
    {
        var u1 = U1;
        (u1.FamilyName, u1.FamilyJob) = ("龙门", job);
        SendPlayers(u1, U2);
    }

    protected void Reply(LSSPROTO code, IMessage msg) => m_Client.Send(code, msg);

    protected void Family(Proto_SC_Family msg) => Reply(LSSPROTO.LSSPROTO_FAMILY_FUNC, msg);

    protected T Sent<T>(LSSPROTO code) where T : IMessage<T>, new() => m_Client.Received<T>(code);

    protected (string, int, string, string, string) SentFamily()
    {
        var m = Sent<Proto_CS_Family>(LSSPROTO.LSSPROTO_FAMILY_FUNC);
        return (m.Type, m.Num, m.Str1, m.Str2, m.Str3);
    }

    protected void NoneSent(LSSPROTO code)
    {
        Frames(3);
        Assert.Null(m_Client.Server.WaitFor((int)code, 50));
    }

    /// <summary>Clicks the button of the i-th tab under the tab group.</summary>
    protected static void Tab(string group, int i) =>
        Host.Find(group).transform.GetChild(i).Find("button").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();

    protected static bool Active(string path) => Host.Find(path).activeInHierarchy;

    protected static void Confirm() => Host.Click("Btn_Confirm");
}
