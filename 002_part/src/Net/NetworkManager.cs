/*
 * Holds the single TCP session to the game server. Open replaces any current session and starts a
 * background thread that connects, writes the login frame, and then reads frames in a loop. Each
 * received frame becomes a closure on m_Inbox, which the main thread runs later. Send writes
 * frames from the caller's thread. Drop closes a session exactly once and can queue a disconnect
 * notice. Because a new Open creates a new Session, a reader thread still running on an old one
 * sees that session's Closed flag and stops queueing.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

public enum CloseReason
{
    ENUM_CLOSE_REASON_NORMAL,
    ENUM_CLOSE_REASON_RELOGIN,
    ENUM_CLOSE_REASON_TIMEOUT,
    RoundTimeOut
}

public static class NetworkManager
{
    public static readonly NetClient Client = new NetClient();

    public static bool isAvaliable => Client.isConnected;
}

/// <summary>
/// The one server connection. A frame is a 4-byte little-endian length of the rest, a 4-byte
/// little-endian message code and the protobuf body. A reader thread queues what arrives;
/// NetManager.Update hands it out on the main thread.
/// </summary>
public class NetClient
{
    /// <summary>
    /// 16 &lt;&lt; 20 is 16,777,216 bytes. A declared length above this, or below 4, ends the
    /// connection instead of allocating a buffer.
    /// </summary>
    private const int MaxFrame = 16 << 20;

    private class Session
    {
        public readonly TcpClient Tcp = new TcpClient { NoDelay = true };
        public NetworkStream Stream;
        /// <summary>
        /// Volatile because the reader thread writes these flags while the main thread reads them
        /// through isConnected, IsOpen and Send.
        /// </summary>
        public volatile bool Connected;
        public volatile bool Closed;
    }

    private readonly object m_Lock = new object();
    private Session m_Session;
    internal readonly ConcurrentQueue<Action<NetManager>> m_Inbox = new ConcurrentQueue<Action<NetManager>>();

    public bool isConnected
    {
        get
        {
            Session s = m_Session;
            return s != null && s.Connected && !s.Closed;
        }
    }

    /// <summary>Connecting or connected.</summary>
    internal bool IsOpen
    {
        get
        {
            Session s = m_Session;
            return s != null && !s.Closed;
        }
    }

    /// <summary>Drops the connection; the managers get OnDisConnect on the main thread.</summary>
    public void Close(CloseReason reason = CloseReason.ENUM_CLOSE_REASON_NORMAL)
    {
        Debug.Log("net: close, " + reason);
        Drop(m_Session, true);
    }

    /// <summary>Connects on a worker thread and sends the login frame before anything else.</summary>
    internal void Open(string host, int port, int loginCode, byte[] login)
    {
        var s = new Session();
        // The swap happens under m_Lock, the same lock the reader checks Closed under. So once the
        // old session is dropped, its thread can no longer queue anything.
        lock (m_Lock)
        {
            Drop(m_Session, true);
            m_Session = s;
        }
        new Thread(() => Run(s, host, port, loginCode, login)) { IsBackground = true, Name = "NetClient" }.Start();
    }

    /// <summary>Closes without telling the managers and forgets what is queued.</summary>
    internal void Reset()
    {
        Drop(m_Session, false);
        while (m_Inbox.TryDequeue(out _))
        {
        }
    }

    internal void Send(int code, byte[] body)
    {
        Session s = m_Session;
        if (s == null || !s.Connected || s.Closed)
        {
            Debug.LogWarning("net: not connected, message " + code + " dropped");
            return;
        }
        try
        {
            Write(s, code, body);
        }
        catch (Exception e) when (e is IOException || e is ObjectDisposedException)
        {
            Drop(s, true);
        }
    }

    private static void Write(Session s, int code, byte[] body)
    {
        var frame = new byte[8 + body.Length];
        // The length covers the code and the body. A 10-byte body gives a length of 14 and an
        // 18-byte frame.
        BinaryPrimitives.WriteInt32LittleEndian(frame, 4 + body.Length);
        BinaryPrimitives.WriteInt32LittleEndian(frame.AsSpan(4), code);
        body.CopyTo(frame, 8);
        // The per-session lock keeps whole frames from interleaving when two threads write at
        // once.
        lock (s) s.Stream.Write(frame, 0, frame.Length);
    }

    private void Run(Session s, string host, int port, int loginCode, byte[] login)
    {
        try
        {
            s.Tcp.Connect(host, port);
            s.Stream = s.Tcp.GetStream();
            Write(s, loginCode, login);
            // If Close or another Open dropped the session while connecting, no OnOpened is queued
            // for it.
            lock (m_Lock)
            {
                if (s.Closed) return;
                s.Connected = true;
                m_Inbox.Enqueue(m => m.OnOpened());
            }
            var head = new byte[8];
            while (ReadFully(s.Stream, head, 8))
            {
                int length = BinaryPrimitives.ReadInt32LittleEndian(head);
                int code = BinaryPrimitives.ReadInt32LittleEndian(head.AsSpan(4));
                // A length below 4 would make the body size negative.
                if (length < 4 || length > MaxFrame) break;
                var body = new byte[length - 4];
                if (!ReadFully(s.Stream, body, body.Length)) break;
                lock (m_Lock)
                {
                    if (s.Closed) return;
                    m_Inbox.Enqueue(m => m.Dispatch(code, body));
                }
            }
        }
        catch (Exception e)
        {
            // Closing the socket makes the blocked Read throw, so errors after a deliberate close
            // are not logged.
            if (!s.Closed) Debug.LogWarning("net: " + host + ":" + port + " " + e.Message);
        }
        // This runs on every exit path, and it does nothing if the session is already closed.
        Drop(s, true);
    }

    private static bool ReadFully(Stream stream, byte[] buffer, int count)
    {
        for (int read = 0, n; read < count; read += n)
        {
            n = stream.Read(buffer, read, count - read);
            // A Read of 0 means the server closed the stream.
            if (n <= 0) return false;
        }
        return true;
    }

    private void Drop(Session s, bool notify)
    {
        lock (m_Lock)
        {
            // Only the first Drop of a session closes the socket and queues DisConnectAll.
            if (s == null || s.Closed) return;
            s.Closed = true;
            s.Tcp.Close();
            if (notify) m_Inbox.Enqueue(m => ManagerBase.DisConnectAll());
        }
    }
}
