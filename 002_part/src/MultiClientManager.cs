/*
 * Each running client keeps one row in a shared SQLite file under the user's application-data
 * folder. The row is keyed by its process window handle and holds the UIDs of its online team
 * members, its login time and its last update time. Init inserts or updates that row. Each tick
 * after that refreshes the row and drops stale rows every 30 s, and every 180 s sends all fresh
 * rows to the server in one message. Every access opens its own connection and closes it in a
 * finally, so the connection field is set only inside those blocks.
 */
using System;
using System.IO;
using SQLite4Unity3d;
using System.Collections.Generic;

public class MultiClientManager : Manager<MultiClientManager>
{
    /// <summary>
    /// Window is the primary key, so each window handle has at most one row; Uid1 to Uid5 hold team
    /// positions 0 to 4.
    /// </summary>
    protected class MultiClientData
    {
        /// <summary>
        /// 窗口标识
        /// </summary>
        [PrimaryKey]
        public string Window { get; set; }
        /// <summary>
        /// 队伍UID
        /// </summary>
        public string Uid1 { get; set; }
        public string Uid2 { get; set; }
        public string Uid3 { get; set; }
        public string Uid4 { get; set; }
        public string Uid5 { get; set; }
        /// <summary>
        /// 更新时间
        /// </summary>
        public int UpdateTime { get; set; }
        /// <summary>
        /// 上线时间
        /// </summary>
        public int LoginTime { get; set; }
    }

    Hotfix.Core.MEventHandle updateHandle;
    /// <summary>
    /// Seconds added up toward the row refresh and the report; each is reset when its action runs.
    /// </summary>
    private float m_TimeUpdateData;
    private float m_SendTime;
    private string m_DBPath;
    private SQLiteConnection m_DBConnection;
    /// <summary>
    /// Text of the process window handle, used as the key of this client's own row.
    /// </summary>
    private string m_WidnowHandle;
    /// <summary>
    /// Server time read once at init and written into every row this client saves, so it stays
    /// fixed across refreshes and is reported as Time.
    /// </summary>
    private int m_LoginTime;

    protected override void OnInit()
    {
        base.OnInit();
        // The handle is kept so OnDestroy can unregister this tick.
        updateHandle = SingletonExt<EventCenter>.Instance.UpdateBeat.Add(OnUpdate);

        string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MLOrigin");
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        m_DBPath = Path.Combine(path, "MultiClient.db");

        var white = AppManager.GetProcessWnd();
        m_WidnowHandle = white.ToString();

        m_LoginTime = TimeManager.GetServerTime();

        // The connection is closed even when a query throws, e.g. on a file another client holds
        // locked.
        try
        {
            OpenDB();
            // Insert or update is chosen by existence, since inserting a second row with the same
            // Window would break the primary key.
            if (!CheckSelfExist())
            {
                InsertData();
            }
            else
            {
                UpdateData();
            }
        }
        finally
        {
            CloseDB();
        }
    }

    protected override void OnDisConnect()
    {

    }

    protected override void OnDestroy()
    {
        SingletonExt<EventCenter>.Instance.UpdateBeat.Remove(updateHandle);
        updateHandle = null;
        m_TimeUpdateData = 0;
        m_WidnowHandle = "";
        m_SendTime = 0;
    }

    private void OnUpdate()
    {
        // While kicked, the timers stop, so this row is no longer refreshed and other clients stop
        // reporting it once it is older than 60.
        if (Manager<NetManager>.Instance.IsKickFlag)
        {
            return;
        }

        m_TimeUpdateData += Timer.deltaTime;
        m_SendTime += Timer.deltaTime;
        if (m_TimeUpdateData >= 30)
        {
            // A failed refresh, e.g. on a locked file, closes its connection and waits for the
            // next 30 s like a done one.
            try
            {
                OpenDB();
                if (!CheckSelfExist())
                {
                    InsertData();
                }
                else
                {
                    UpdateData();
                }
                // The purge runs after this client's own row is refreshed, so its own fresh
                // UpdateTime keeps it.
                CleanDeadData();
            }
            finally
            {
                m_TimeUpdateData = 0;
                CloseDB();
            }
        }

        if (m_SendTime >= 180)
        {
            // Reset before the try, so a failed report also waits a full 180 s.
            m_SendTime = 0;
            try
            {
                OpenDB();
                SendToServer();
            }
            finally
            {
                CloseDB();
            }
        }
    }

    private void OpenDB()
    {
        // A new connection per use, opened read-write and created if missing; FullMutex serializes
        // its use across threads.
        m_DBConnection = new SQLiteConnection(m_DBPath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, false);
        // Makes sure the table exists in a fresh file before any query runs.
        m_DBConnection.CreateTable<MultiClientData>();
    }

    private void CloseDB()
    {
        // The null check lets the finally blocks call this even when OpenDB threw before the field
        // was assigned.
        m_DBConnection?.Dispose();
        m_DBConnection = null;
    }

    private void InsertData()
    {
        MultiClientData data = CreateData();
        m_DBConnection.Insert(data);
    }

    private void UpdateData()
    {
        MultiClientData data = CreateData();
        m_DBConnection.Update(data);
    }

    private void CleanDeadData()
    {
        // Example: at server time 1000 the cutoff is 940, so a row updated at 939 is deleted and
        // one updated at 940 is kept.
        var updateTime = TimeManager.GetServerTime() - 60;
        string cmd = $"delete from MultiClientData where UpdateTime < ?";
        m_DBConnection.Execute(cmd, updateTime);
    }

    private bool CheckSelfExist()
    {
        var item = m_WidnowHandle;
        string cmd = $"select count(*) from MultiClientData where Window == ?";
        return m_DBConnection.ExecuteScalar<int>(cmd, item) > 0;
    }

    private MultiClientData CreateData()
    {
        MultiClientData data = new MultiClientData();
        data.Window = m_WidnowHandle;
        // Without team info all five UIDs stay null, and Update then clears any UIDs the row held.
        if (Manager<TeamManager>.Instance.MultiInfo != null)
        {
            for (int i = 0; i < Manager<TeamManager>.Instance.MultiInfo.Players.Count; i++)
            {
                var item = Manager<TeamManager>.Instance.MultiInfo.Players[i];
                if (string.IsNullOrEmpty(item.Uid) || item.Online < 1)
                {
                    continue;
                }

                // The slot follows the list position, so skipped players leave gaps. If player 1
                // is offline, Uid1 and Uid3 are set and Uid2 stays null; positions past 4 are
                // dropped.
                switch (i)
                {
                    case 0:
                        data.Uid1 = item.Uid;
                        break;
                    case 1:
                        data.Uid2 = item.Uid;
                        break;
                    case 2:
                        data.Uid3 = item.Uid;
                        break;
                    case 3:
                        data.Uid4 = item.Uid;
                        break;
                    case 4:
                        data.Uid5 = item.Uid;
                        break;
                    default:
                        break;
                }
            }
        }

        data.LoginTime = m_LoginTime;
        // The fresh UpdateTime on each save is what keeps this row out of the purge and in the
        // report.
        data.UpdateTime = TimeManager.GetServerTime();
        return data;
    }

    private void SendToServer()
    {
        // Same 60 cutoff as CleanDeadData, so only rows the purge would keep are sent.
        var updateTime = TimeManager.GetServerTime() - 60;
        string cmd = $"select * from MultiClientData where UpdateTime >= ?";
        List<MultiClientData> dataList = m_DBConnection.Query<MultiClientData>(cmd, updateTime);
        // With no fresh rows nothing is sent.
        if (dataList.Count > 0)
        {
            Proto_CS_ClientLimit info = new Proto_CS_ClientLimit();
            for (int i = 0; i < dataList.Count; i++)
            {
                Proto_ClientLimit limit = new Proto_ClientLimit();
                // Empty UIDs are left out, but a row with none still adds an entry with an empty
                // player list.
                if (!string.IsNullOrEmpty(dataList[i].Uid1))
                {
                    limit.Players.Add(dataList[i].Uid1);
                }
                if (!string.IsNullOrEmpty(dataList[i].Uid2))
                {
                    limit.Players.Add(dataList[i].Uid2);
                }
                if (!string.IsNullOrEmpty(dataList[i].Uid3))
                {
                    limit.Players.Add(dataList[i].Uid3);
                }
                if (!string.IsNullOrEmpty(dataList[i].Uid4))
                {
                    limit.Players.Add(dataList[i].Uid4);
                }
                if (!string.IsNullOrEmpty(dataList[i].Uid5))
                {
                    limit.Players.Add(dataList[i].Uid5);
                }
                limit.Time = dataList[i].LoginTime;
                info.List.Add(limit);
            }

            Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_CLIENTLIMIT_FUNC, info);
        }
    }
}
