// Stand-in for the chat server: listens on loopback and passes chat lines between the players
// connected to it. Packets are a 4-byte little-endian length and one BSON document. A client says
// who it is ({ID:"Hello", nick, uID}), joins channels by name ({ID:"Join", ch:[names]}; a
// channel's cID is its place in that list, counted from 1), sends a line on a channel
// ({ID:"Chat", cID, cM}), which goes to the other members of the channel with the sender's nick
// and uID and each receiver's own cID, and sends a private line ({ID:"Private", to, msg}), which
// goes to the players with that uID as {ID:"Private", nick, uID, msg}. The sender gets no copy.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Kernys.Bson;

namespace LocalChatServer
{
    public class ChatServer
    {
        public const int DefaultPort = 10002;

        public readonly int port;

        private readonly object stateLock = new object();
        private readonly List<Session> sessions = new List<Session>();
        private TcpListener listener;
        private volatile bool running;

        public ChatServer(int port)
        {
            this.port = port;
        }

        // Setting: CHAT_SERVER_PORT (default 10002).
        public static ChatServer FromSettings()
        {
            int port;
            if (!int.TryParse(Environment.GetEnvironmentVariable("CHAT_SERVER_PORT"), out port))
            {
                port = DefaultPort;
            }
            return new ChatServer(port);
        }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            running = true;
            new Thread(AcceptLoop) { IsBackground = true, Name = "ChatServer" }.Start();
            Log("listening on 127.0.0.1:" + port);
        }

        public void Stop()
        {
            running = false;
            listener?.Stop();
            List<Session> open;
            lock (stateLock)
            {
                open = new List<Session>(sessions);
            }
            foreach (Session session in open)
            {
                session.client.Close();
            }
            Log("stopped");
        }

        // Whether a player (by uID) has joined the channel.
        public bool IsInChannel(string userID, string channelName)
        {
            lock (stateLock)
            {
                foreach (Session session in sessions)
                {
                    if (session.userID == userID && session.channels.Contains(channelName))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static void Log(string text)
        {
            Console.WriteLine("[ChatServer] " + text);
        }

        private void AcceptLoop()
        {
            while (running)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    break;
                }
                Session session = new Session(client);
                lock (stateLock)
                {
                    sessions.Add(session);
                }
                new Thread(() => ReadLoop(session)) { IsBackground = true, Name = "ChatServerSession" }.Start();
            }
        }

        private void ReadLoop(Session session)
        {
            try
            {
                BSONObject message;
                while ((message = Read(session.stream)) != null)
                {
                    lock (stateLock)
                    {
                        HandleMessage(session, message);
                    }
                }
            }
            catch (Exception)
            {
            }
            lock (stateLock)
            {
                sessions.Remove(session);
            }
            session.client.Close();
            if (session.nick != null)
            {
                Log(session.nick + " left");
            }
        }

        // Called with stateLock held.
        private void HandleMessage(Session session, BSONObject m)
        {
            switch (m["ID"].stringValue)
            {
                case "Hello":
                    session.nick = m["nick"].stringValue;
                    session.userID = m["uID"].stringValue;
                    Log(session.nick + " (" + session.userID + ") connected");
                    break;
                case "Join":
                    session.channels = m["ch"].stringListValue;
                    Log(session.nick + " joined " + string.Join(", ", session.channels));
                    break;
                case "Chat":
                    int index = (int)m["cID"].int64Value - 1;
                    if (index < 0 || index >= session.channels.Count)
                    {
                        break;
                    }
                    string channel = session.channels[index];
                    foreach (Session other in sessions)
                    {
                        int otherIndex = other.channels.IndexOf(channel);
                        if (other != session && otherIndex >= 0)
                        {
                            other.Send(new BSONObject { { "ID", "Chat" }, { "cID", (long)(otherIndex + 1) }, { "cM", m["cM"].stringValue }, { "nick", session.nick }, { "uID", session.userID } });
                        }
                    }
                    break;
                case "Private":
                    string target = m["to"].stringValue;
                    foreach (Session other in sessions)
                    {
                        if (other != session && other.userID == target)
                        {
                            other.Send(new BSONObject { { "ID", "Private" }, { "nick", session.nick }, { "uID", session.userID }, { "msg", m["msg"].stringValue } });
                        }
                    }
                    break;
            }
        }

        private static BSONObject Read(Stream input)
        {
            byte[] lengthBytes = new byte[4];
            if (!ReadExactly(input, lengthBytes))
            {
                return null;
            }
            byte[] payload = new byte[BitConverter.ToInt32(lengthBytes, 0)];
            return ReadExactly(input, payload) ? SimpleBSON.Load(payload) : null;
        }

        private static bool ReadExactly(Stream input, byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = input.Read(buffer, read, buffer.Length - read);
                if (n <= 0)
                {
                    return false;
                }
                read += n;
            }
            return true;
        }

        private class Session
        {
            public readonly TcpClient client;
            public readonly NetworkStream stream;
            public string nick;
            public string userID;
            public List<string> channels = new List<string>();

            public Session(TcpClient client)
            {
                this.client = client;
                stream = client.GetStream();
            }

            public void Send(BSONObject message)
            {
                byte[] payload = SimpleBSON.Dump(message);
                byte[] packet = new byte[payload.Length + 4];
                Buffer.BlockCopy(BitConverter.GetBytes(payload.Length), 0, packet, 0, 4);
                Buffer.BlockCopy(payload, 0, packet, 4, payload.Length);
                try
                {
                    stream.Write(packet, 0, packet.Length);
                }
                catch (Exception)
                {
                    client.Close();
                }
            }
        }
    }
}
