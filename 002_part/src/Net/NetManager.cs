using System;
using System.Collections.Generic;
using Google.Protobuf;
using Hotfix.Core;
using UnityEngine;

/// <summary>Connects and logs in, sends messages and hands received ones to their handlers on the main thread.</summary>
public class NetManager : Manager<NetManager>
{
    private readonly Dictionary<LSSPROTO, Action<byte[]>> m_Handlers = new Dictionary<LSSPROTO, Action<byte[]>>();

    /// <summary>Raised on the main thread after the connection opened and the login went out.</summary>
    public readonly MEvent OnConnected = new MEvent();

    /// <summary>Set when the server kicks the client, cleared by the next connection.</summary>
    public bool IsKickFlag { get; private set; }

    private bool m_Online;

    /// <summary>
    /// Connects to host:port (null/0: NetSettings) and logs in with PlayerDataHolder's account;
    /// reconnect drops a connection that is open.
    /// </summary>
    public void Connect(string host = null, int port = 0, bool reconnect = false)
    {
        if (NetworkManager.Client.IsOpen && !reconnect) return;
        var login = new Proto_CS_Login { Account = PlayerDataHolder.accountId ?? "", Password = PlayerDataHolder.accountPwd ?? "" };
        NetworkManager.Client.Open(host ?? NetSettings.Host, port != 0 ? port : NetSettings.Port, (int)LSSPROTO.LSSPROTO_LOGIN_FUNC, login.ToByteArray());
    }

    public void Register(LSSPROTO code, Action<byte[]> handler)
    {
        m_Handlers.TryGetValue(code, out Action<byte[]> handlers);
        m_Handlers[code] = handlers + handler;
    }

    /// <summary>Removes the handler, or every handler of the code when none is given.</summary>
    public void Unregister(LSSPROTO code, Action<byte[]> handler = null)
    {
        if (handler == null || !m_Handlers.TryGetValue(code, out Action<byte[]> handlers) || (handlers -= handler) == null)
        {
            m_Handlers.Remove(code);
            return;
        }
        m_Handlers[code] = handlers;
    }

    public void SendMessage(LSSPROTO code, IMessage msg)
    {
        NetworkManager.Client.Send((int)code, msg.ToByteArray());
    }

    public static T ReadMsg<T>(byte[] data) where T : IMessage<T>, new()
    {
        var msg = new T();
        msg.MergeFrom(data ?? Array.Empty<byte>());
        return msg;
    }

    /// <summary>Called once a frame by the start: dispatches what arrived, in order.</summary>
    public void Update()
    {
        while (NetworkManager.Client.m_Inbox.TryDequeue(out Action<NetManager> item))
        {
            try
            {
                item(this);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    internal void OnOpened()
    {
        IsKickFlag = false;
        GameConfig.ignoreAutoReconnect = false;
        m_Online = true;
        OnConnected.Dispatch();
    }

    /// <summary>
    /// A connection that dropped by itself (no kick, no logout) is made again with the saved account when
    /// auto-reconnect is on; a battle it dropped in goes on as a reconnect.
    /// </summary>
    protected override void OnDisConnect()
    {
        bool dropped = m_Online;
        m_Online = false;
        if (!dropped || IsKickFlag || GameConfig.ignoreAutoReconnect || !GameConfig.systemConfig.autoReconnect) return;
        if (BattleDataHolder.IsInBattle) BattleDataHolder.ReConnectFlag = true;
        Connect();
    }

    internal void Dispatch(int code, byte[] body)
    {
        if (code == (int)LSSPROTO.LSSPROTO_KICK_FUNC) IsKickFlag = true;
        if (m_Handlers.TryGetValue((LSSPROTO)code, out Action<byte[]> handlers)) handlers(body);
    }

    protected override void OnDestroy()
    {
        m_Handlers.Clear();
        NetworkManager.Client.Reset();
    }
}
