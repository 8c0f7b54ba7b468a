/*
 * Runs the client's network manager against a local stub server. The constructor points the
 * settings at the stub, stores an account, hooks the manager's Update onto the engine tick, and
 * waits until both ends see the connection. Incoming frames are handled inside that Update, so the
 * tests pump them with Engine.RunUntil. They then check that handlers and disconnect callbacks run
 * on the test thread. Dispose unhooks the tick before destroying all managers and the stub.
 */
using System;
using System.Threading;
using GameServer;
using Google.Protobuf;
using UnityEngine;
using Xunit;

public class NetManagerTests : IDisposable
{
    /// <summary>
    /// Manager that counts OnDisConnect calls and records the thread of the last one, so a test can
    /// see how often and on which thread a disconnect reaches the managers.
    /// </summary>
    public class DisconnectProbe : Manager<DisconnectProbe>
    {
        public int DisConnects;
        public int ThreadId;

        protected override void OnDisConnect()
        {
            DisConnects++;
            ThreadId = Environment.CurrentManagedThreadId;
        }
    }

    private readonly GameServerStub m_Server = new GameServerStub();
    /// <summary>
    /// Kept in a field so that Dispose can remove the same delegate it added to Engine.Ticks.
    /// </summary>
    private readonly Action m_Tick = () => Manager<NetManager>.Instance.Update();

    public NetManagerTests()
    {
        m_Server.Start();
        NetSettings.Host = "127.0.0.1";
        NetSettings.Port = m_Server.Port;
        PlayerDataHolder.accountId = "acc01";
        PlayerDataHolder.accountPwd = "pw01";
        Engine.Ticks += m_Tick;
        Manager<NetManager>.Instance.Connect();
        Assert.True(Engine.RunUntil(() => NetworkManager.isAvaliable && m_Server.Connected));
    }

    public void Dispose()
    {
        Engine.Ticks -= m_Tick;
        ManagerBase.DestroyAll();
        m_Server.Dispose();
    }

    [Fact]
    public void LogsInThenExchangesFramesOnTheFrameLoop()
    {
        // The login frame goes out on connect with the account stored in the constructor; WaitFor
        // gives the stub up to 5000 ms to receive it.
        Proto_CS_Login login = NetManager.ReadMsg<Proto_CS_Login>(m_Server.WaitFor((int)LSSPROTO.LSSPROTO_LOGIN_FUNC, 5000));
        Assert.Equal(("acc01", "pw01"), (login.Account, login.Password));

        Proto_CS_ClientLimit got = null;
        int thread = 0;
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_CLIENTLIMIT_FUNC, data =>
        {
            got = NetManager.ReadMsg<Proto_CS_ClientLimit>(data);
            thread = Environment.CurrentManagedThreadId;
        });
        var sent = new Proto_CS_ClientLimit();
        sent.List.Add(new Proto_ClientLimit { Players = { "u1", "u2" }, Time = 42 });
        m_Server.Send((int)LSSPROTO.LSSPROTO_CLIENTLIMIT_FUNC, sent.ToByteArray());
        Assert.True(Engine.RunUntil(() => got != null));
        // The handler ran on the thread that pumps the engine, not on a socket thread.
        Assert.Equal(Environment.CurrentManagedThreadId, thread);
        Assert.Equal(sent, got);

        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_CLIENTLIMIT_FUNC, sent);
        Assert.Equal(sent.ToByteArray(), m_Server.WaitFor((int)LSSPROTO.LSSPROTO_CLIENTLIMIT_FUNC, 5000));
    }

    [Fact]
    public void ServerDroppingTheConnectionDisconnectsTheManagersOnTheFrameLoop()
    {
        // Turned off before the drop so the client stays disconnected while the count is checked.
        GameConfig.systemConfig.autoReconnect = false;
        // Reading Instance here creates the probe before the drop, so it exists when the
        // disconnect is passed to the managers.
        DisconnectProbe probe = Manager<DisconnectProbe>.Instance;
        m_Server.Disconnect();
        Assert.True(Engine.RunUntil(() => probe.DisConnects > 0));
        Assert.False(NetworkManager.Client.isConnected);
        Assert.Equal(1, probe.DisConnects);
        Assert.Equal(Environment.CurrentManagedThreadId, probe.ThreadId);
    }
}
