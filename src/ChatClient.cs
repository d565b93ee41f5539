/*
 * The connection to the chat server. StartConnectThread connects on a background thread, says who
 * the player is and then reads the server's lines into incomingChatMessages, which ChatUI empties
 * on the main thread. Lines the player sends go out at once and are also queued in
 * outgoingChatMessages, because the server passes a line only to the others on its channel; ChatUI
 * shows the player's own lines from that queue.
 *
 * Every packet is a 4-byte little-endian length and one BSON document. The client sends
 * {ID:"Hello", nick, uID}, {ID:"Join", ch:[channel names]}, channel lines made by ChatHelper
 * (cID is the channel's place in the join list, counted from 1) and {ID:"Private", to, msg}.
 * The server sends channel lines as ChatHelper makes them plus the sender's nick and uID, and
 * private lines as {ID:"Private", nick, uID, msg}.
 *
 * The server's address is the setting CHAT_SERVER_HOST (loopback when not set) and its port
 * CHAT_SERVER_PORT (defaultPort when not set).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Kernys.Bson;
using UnityEngine;

public class ChatClient : MonoBehaviour
{
    public const int defaultPort = 10002;

    private const string nickKey = "nick";
    private const string userIDKey = "uID";
    private const string channelsKey = "ch";
    private const string targetKey = "to";
    private const string privateMessageKey = "msg";

    /// <summary>
    /// A queue that the connection thread and the main thread can both use.
    /// </summary>
    public class MessageQueue
    {
        private readonly Queue<ChatMessage> queue = new Queue<ChatMessage>();

        public int Count
        {
            get { lock (queue) { return queue.Count; } }
        }

        public void Enqueue(ChatMessage message)
        {
            lock (queue) { queue.Enqueue(message); }
        }

        public ChatMessage Dequeue()
        {
            lock (queue) { return queue.Dequeue(); }
        }
    }

    public MessageQueue incomingChatMessages = new MessageQueue();
    public MessageQueue outgoingChatMessages = new MessageQueue();

    private readonly object sendLock = new object();
    private readonly List<BSONObject> pendingPackets = new List<BSONObject>();
    private List<Channel> joinedChannels = new List<Channel>();
    private TcpClient tcpClient;
    private NetworkStream stream;
    private volatile bool connected;
    private string nick;
    private string userID;

    public static string GetServerHost()
    {
        string host = Environment.GetEnvironmentVariable("CHAT_SERVER_HOST");
        return string.IsNullOrEmpty(host) ? IPAddress.Loopback.ToString() : host;
    }

    public static int GetServerPort()
    {
        int port;
        return int.TryParse(Environment.GetEnvironmentVariable("CHAT_SERVER_PORT"), out port) ? port : defaultPort;
    }

    public bool IsConnected()
    {
        return connected;
    }

    /// <summary>
    /// Drops any earlier connection and connects again as the given player. Packets sent before the
    /// connection is up wait and go out right after the greeting.
    /// </summary>
    public void StartConnectThread(string nick, string userID)
    {
        Close();
        this.nick = nick;
        this.userID = userID;
        TcpClient newClient = new TcpClient();
        lock (sendLock)
        {
            tcpClient = newClient;
        }
        new Thread(() => ConnectAndRead(newClient)) { IsBackground = true, Name = "ChatClient" }.Start();
    }

    public void SendJoinChannelsRequest(List<Channel> channels)
    {
        List<string> names = new List<string>();
        foreach (Channel channel in channels)
        {
            names.Add(channel.GetChannelName());
        }
        lock (sendLock)
        {
            joinedChannels = new List<Channel>(channels);
        }
        Send(new BSONObject { { "ID", "Join" }, { channelsKey, names } });
    }

    /// <summary>
    /// Sends a line on a joined channel. A line that ChatHelper does not count as valid (no text,
    /// or a channel that was not joined) is not sent.
    /// </summary>
    public void SendChatMessage(Channel channel, string message)
    {
        long channelId;
        lock (sendLock)
        {
            channelId = joinedChannels.IndexOf(channel) + 1;
        }
        BSONObject bson = ChatHelper.CreateChatMessage(channelId, message);
        if (!ChatHelper.IsValidChatMessage(bson))
        {
            return;
        }
        Send(bson);
        outgoingChatMessages.Enqueue(new ChatMessage(message, DateTime.Now, channel.GetChannelType(), nick, userID, channel.GetChannelName()));
    }

    /// <summary>
    /// Sends a private line to one player, by user id. An empty line is not sent.
    /// </summary>
    public void SendPrivateMessage(string targetUserID, string message)
    {
        if (string.IsNullOrEmpty(message))
        {
            return;
        }
        Send(new BSONObject { { "ID", "Private" }, { targetKey, targetUserID }, { privateMessageKey, message } });
        outgoingChatMessages.Enqueue(new ChatMessage(message, DateTime.Now, ChatMessage.ChannelTypes.FRIEND_MESSAGE, nick, userID, targetUserID));
    }

    private void OnDestroy()
    {
        Close();
    }

    private void Close()
    {
        lock (sendLock)
        {
            connected = false;
            pendingPackets.Clear();
            if (tcpClient != null)
            {
                tcpClient.Close();
                tcpClient = null;
                stream = null;
            }
        }
    }

    private void ConnectAndRead(TcpClient client)
    {
        string host = GetServerHost();
        int port = GetServerPort();
        try
        {
            client.Connect(host, port);
            lock (sendLock)
            {
                if (client != tcpClient)
                {
                    client.Close();
                    return;
                }
                stream = client.GetStream();
                Write(new BSONObject { { "ID", "Hello" }, { nickKey, nick }, { userIDKey, userID } });
                foreach (BSONObject packet in pendingPackets)
                {
                    Write(packet);
                }
                pendingPackets.Clear();
                connected = true;
            }
            Debug.Log("Connected to chat server " + host + ":" + port);

            BSONObject message;
            while ((message = Read(client.GetStream())) != null)
            {
                HandleMessage(message);
            }
        }
        catch (Exception e)
        {
            if (client == tcpClient)
            {
                Debug.Log("Chat server " + host + ":" + port + ": " + e.Message);
            }
        }
        lock (sendLock)
        {
            if (client == tcpClient)
            {
                connected = false;
            }
        }
    }

    private void HandleMessage(BSONObject message)
    {
        switch (message["ID"].stringValue)
        {
            case "Chat":
                long channelId;
                string text;
                ChatHelper.ParseChannelAndMessageFromBSON(message, out channelId, out text);
                Channel channel = null;
                lock (sendLock)
                {
                    if (channelId > 0 && channelId <= joinedChannels.Count)
                    {
                        channel = joinedChannels[(int)channelId - 1];
                    }
                }
                if (channel != null)
                {
                    incomingChatMessages.Enqueue(new ChatMessage(text, DateTime.Now, channel.GetChannelType(), message[nickKey], message[userIDKey], channel.GetChannelName()));
                }
                break;
            case "Private":
                incomingChatMessages.Enqueue(new ChatMessage(message[privateMessageKey], DateTime.Now, ChatMessage.ChannelTypes.FRIEND_MESSAGE, message[nickKey], message[userIDKey], userID));
                break;
        }
    }

    private void Send(BSONObject packet)
    {
        lock (sendLock)
        {
            if (!connected)
            {
                pendingPackets.Add(packet);
                return;
            }
            try
            {
                Write(packet);
            }
            catch (Exception e)
            {
                Debug.Log("Chat message could not be sent: " + e.Message);
            }
        }
    }

    // Called with sendLock held.
    private void Write(BSONObject packet)
    {
        byte[] payload = SimpleBSON.Dump(packet);
        byte[] data = new byte[payload.Length + 4];
        Buffer.BlockCopy(BitConverter.GetBytes(payload.Length), 0, data, 0, 4);
        Buffer.BlockCopy(payload, 0, data, 4, payload.Length);
        stream.Write(data, 0, data.Length);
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
}
