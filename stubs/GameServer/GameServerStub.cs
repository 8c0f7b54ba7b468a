// Stand-in for the game server: listens on 127.0.0.1, speaks the client's framing (4-byte
// little-endian length of the rest, 4-byte little-endian message code, protobuf body), records
// every frame the client sends and sends what its caller gives it. No game rules.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GameServer
{
    public class GameServerStub : IDisposable
    {
        private readonly object m_Lock = new object();
        private readonly List<(int Code, byte[] Body)> m_Received = new List<(int Code, byte[] Body)>();
        private readonly Dictionary<int, int> m_Taken = new Dictionary<int, int>();
        private TcpListener m_Listener;
        private TcpClient m_Client;

        public int Port { get; private set; }

        public bool Connected
        {
            get
            {
                lock (m_Lock) return m_Client != null;
            }
        }

        /// <summary>Every frame received so far, in order (a copy).</summary>
        public List<(int Code, byte[] Body)> Received
        {
            get
            {
                lock (m_Lock) return new List<(int Code, byte[] Body)>(m_Received);
            }
        }

        public void Start()
        {
            m_Listener = new TcpListener(IPAddress.Loopback, 0);
            m_Listener.Start();
            Port = ((IPEndPoint)m_Listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true, Name = "GameServerStub" }.Start();
        }

        /// <summary>The body of the next frame with this code that no earlier WaitFor returned, or null on timeout.</summary>
        public byte[] WaitFor(int code, int timeoutMs)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            lock (m_Lock)
            {
                while (true)
                {
                    m_Taken.TryGetValue(code, out int taken);
                    List<(int Code, byte[] Body)> matches = m_Received.FindAll(f => f.Code == code);
                    if (matches.Count > taken)
                    {
                        m_Taken[code] = taken + 1;
                        return matches[taken].Body;
                    }
                    TimeSpan left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero || !Monitor.Wait(m_Lock, left)) return null;
                }
            }
        }

        public void Send(int code, byte[] body)
        {
            var frame = new byte[8 + body.Length];
            BinaryPrimitives.WriteInt32LittleEndian(frame, 4 + body.Length);
            BinaryPrimitives.WriteInt32LittleEndian(frame.AsSpan(4), code);
            body.CopyTo(frame, 8);
            lock (m_Lock)
            {
                if (m_Client == null) throw new InvalidOperationException("no client is connected");
                m_Client.GetStream().Write(frame, 0, frame.Length);
            }
        }

        public void Disconnect()
        {
            lock (m_Lock)
            {
                m_Client?.Close();
                m_Client = null;
            }
        }

        public void Dispose()
        {
            m_Listener?.Stop();
            Disconnect();
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    TcpClient client = m_Listener.AcceptTcpClient();
                    client.NoDelay = true;
                    lock (m_Lock)
                    {
                        m_Client?.Close();
                        m_Client = client;
                    }
                    new Thread(() => ReadLoop(client)) { IsBackground = true, Name = "GameServerStub reader" }.Start();
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                // the listener was stopped
            }
        }

        private void ReadLoop(TcpClient client)
        {
            try
            {
                Stream stream = client.GetStream();
                var head = new byte[8];
                while (ReadFully(stream, head))
                {
                    int length = BinaryPrimitives.ReadInt32LittleEndian(head);
                    int code = BinaryPrimitives.ReadInt32LittleEndian(head.AsSpan(4));
                    if (length < 4) break;
                    var body = new byte[length - 4];
                    if (!ReadFully(stream, body)) break;
                    lock (m_Lock)
                    {
                        m_Received.Add((code, body));
                        Monitor.PulseAll(m_Lock);
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                // the connection was dropped
            }
            lock (m_Lock)
            {
                if (m_Client == client) m_Client = null;
            }
            client.Close();
        }

        private static bool ReadFully(Stream stream, byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
            {
                n = stream.Read(buffer, read, buffer.Length - read);
                if (n <= 0) return false;
            }
            return true;
        }
    }
}
