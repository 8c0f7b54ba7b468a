/*
 * Tests the table that running clients share in MultiClient.db. Each test advances the engine one
 * simulated second per frame and then reads the MultiClientData table through its own SQLite
 * connection to see what the client wrote. The constructor opens that connection and pushes a team
 * message with u1 and u2 online and u4 offline, so the client's own row should carry those online
 * uids. Put writes rows for other windows, and Rows reads every row sorted by Window. Dispose
 * closes the test connection before the base fixture disposes the client.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MultiClientTests : SettingsFixture
{
    /// <summary>
    /// Query maps result columns onto these properties by name, so they must match the
    /// MultiClientData column names.
    /// </summary>
    public class Row
    {
        public string Window { get; set; }
        public string Uid1 { get; set; }
        public string Uid2 { get; set; }
        public string Uid3 { get; set; }
        public int UpdateTime { get; set; }
        public int LoginTime { get; set; }
    }

    /// <summary>
    /// The window key under which the running client stores its own row: the process window handle
    /// as a string.
    /// </summary>
    private static readonly string Self = AppManager.GetProcessWnd().ToString();
    private readonly SQLite.SQLiteConnection m_Db;

    public MultiClientTests()
    {
        // The same file the client writes to, so rows planted here and locks taken here are seen
        // by the client.
        m_Db = new SQLite.SQLiteConnection(Path.Combine(m_Client.DataFolder, "MLOrigin", "MultiClient.db"));
        // The expected row has Uid1 = u1, Uid2 null and Uid3 = u2, so the offline u4 leaves its
        // slot empty instead of u2 moving up.
        m_Client.Send(LSSPROTO.LSSPROTO_TEAM_MULTI_FUNC, new Proto_SC_MultiInfo { Players =
            { new Proto_MultiPlayer { Uid = "u1", Online = 1 }, new Proto_MultiPlayer { Uid = "u4", Online = 0 }, new Proto_MultiPlayer { Uid = "u2", Online = 1 } } });
    }

    public override void Dispose()
    {
        m_Db.Dispose();
        base.Dispose();
    }

    private Row[] Rows() => m_Db.Query<Row>("select * from MultiClientData order by Window").ToArray();

    /// <summary>
    /// Using insert or replace means writing the same window again refreshes its UpdateTime instead
    /// of adding a second row. The fixed LoginTime of 5 is what appears as ":5" in the report.
    /// </summary>
    private void Put(string window, string uid, int updateTime) =>
        m_Db.Execute("insert or replace into MultiClientData (Window, Uid2, UpdateTime, LoginTime) values (?, ?, ?, 5)", window, uid, updateTime);

    [Fact]
    public void TheWindowsRowIsKeptEvery30sAndReportedEvery180sButNotWhileKicked()
    {
        // After 31 one-second frames, the first 30 s refresh has happened, so UpdateTime is 30 to
        // 32 s after LoginTime.
        Engine.RunFrames(31, 1f);
        Row self = Rows().Single(r => r.Window == Self);
        Assert.Equal(("u1", null, "u2"), (self.Uid1, self.Uid2, self.Uid3));
        Assert.InRange(self.UpdateTime - self.LoginTime, 30, 32);
        // 31 + 150 = 181 s, which is past the 180 s report point.
        Engine.RunFrames(150, 1f);
        var report = m_Client.Received<Proto_CS_ClientLimit>(LSSPROTO.LSSPROTO_CLIENTLIMIT_FUNC);
        Assert.Equal(new[] { "u1", "u2" }, report.List.Single().Players);
        // The report carries the row's LoginTime, not its UpdateTime.
        Assert.Equal(self.LoginTime, report.List.Single().Time);

        // After the kick, the own row is still the only row, but for 200 s it is neither rewritten
        // nor reported.
        m_Client.Send(LSSPROTO.LSSPROTO_KICK_FUNC, new Proto_CS_Logout());
        int updated = Rows().Single().UpdateTime;
        Engine.RunFrames(200, 1f);
        Assert.Equal(updated, Rows().Single().UpdateTime);
        Assert.Null(m_Client.Server.WaitFor((int)LSSPROTO.LSSPROTO_CLIENTLIMIT_FUNC, 50));
    }

    [Fact]
    public void ALockedFileFailsOneRefreshAndTheNextComes30sLater()
    {
        Engine.RunFrames(31, 1f);
        int updated = Rows().Single().UpdateTime, logged = Debug.Lines.Count;
        // An exclusive transaction on the test connection locks the file, so the client's refresh
        // near 60 s throws. Exactly one "locked" exception over 35 s shows that it does not retry
        // in between.
        m_Db.Execute("begin exclusive");
        Engine.RunFrames(35, 1f);
        Assert.Single(Debug.Lines.Skip(logged), l => l.StartsWith("exception") && l.Contains("locked"));
        m_Db.Execute("rollback");
        Engine.RunFrames(30, 1f);
        // The value read at 31 s was written near 30 s, and the refresh near 90 s succeeds again.
        // The gap is therefore 60 s, with 2 s of frame slack.
        Assert.InRange(Rows().Single().UpdateTime - updated, 60, 62);
    }

    [Fact]
    public void RowsOlderThan60sAreDroppedAndTheReportListsEachLiveRow()
    {
        int now = TimeManager.GetServerTime();
        // "a-old" is 61 s stale, one second past the 60 s limit, so the first refresh deletes it
        // while the fresh "b-live" stays.
        Put("a-old", "x1", now - 61);
        Put("b-live", "x2", now);
        Engine.RunFrames(31, 1f);
        Assert.Equal(new[] { Self, "b-live" }, Rows().Select(r => r.Window));
        Engine.RunFrames(140, 1f);
        // Without this rewrite at about 171 s, "b-live" would be older than 60 s by the 181 s
        // report and would be dropped from it.
        Put("b-live", "x2", TimeManager.GetServerTime());
        Engine.RunFrames(10, 1f);
        var report = m_Client.Received<Proto_CS_ClientLimit>(LSSPROTO.LSSPROTO_CLIENTLIMIT_FUNC);
        // There is one entry per live row, in Rows' window order: the players joined with commas,
        // then ":" and the row's LoginTime. The own row gives u1,u2 with its login time, and the
        // planted row gives x2 with 5.
        Assert.Equal(new[] { "u1,u2:" + Rows()[0].LoginTime, "x2:5" }, report.List.Select(l => string.Join(",", l.Players) + ":" + l.Time));
    }
}
