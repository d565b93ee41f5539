// Chat lines through the game's ChatClient and the chat server stand-in on loopback.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LocalChatServer;
using UnityEngine;
using Xunit;

public class ChatTests : IDisposable
{
	private readonly ChatServer server;

	public ChatTests()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		Environment.SetEnvironmentVariable("CHAT_SERVER_PORT", port.ToString());
		server = new ChatServer(port);
		server.Start();
	}

	public void Dispose()
	{
		server.Stop();
	}

	private static ChatClient Connect(string nick, string userID, params Channel[] channels)
	{
		ChatClient client = new GameObject("ChatClient").AddComponent<ChatClient>();
		client.StartConnectThread(nick, userID);
		client.SendJoinChannelsRequest(new List<Channel>(channels));
		return client;
	}

	private static bool WaitFor(Func<bool> condition)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!condition())
		{
			if (watch.ElapsedMilliseconds > 5000)
			{
				return false;
			}
			Thread.Sleep(10);
		}
		return true;
	}

	private static ChatMessage Next(ChatClient client)
	{
		Assert.True(WaitFor(() => client.incomingChatMessages.Count > 0));
		return client.incomingChatMessages.Dequeue();
	}

	[Fact]
	public void LineOnAChannelReachesTheOthersOnThatChannel()
	{
		NetworkClient.currentWorld = "CHATWORLD";
		Channel world = new LocalChannel(new Channel.ChannelFormatting());
		Channel clan = new ClanChannel(new Channel.ChannelFormatting());
		ChatClient alice = Connect("Alice", "U1", world);
		ChatClient bob = Connect("Bob", "U2", world);
		ChatClient carol = Connect("Carol", "U3", clan);
		Assert.True(WaitFor(() => server.IsInChannel("U1", "#CHATWORLD") && server.IsInChannel("U2", "#CHATWORLD") && server.IsInChannel("U3", "#CLAN")));

		alice.SendChatMessage(world, "hello world");

		ChatMessage received = Next(bob);
		Assert.Equal("hello world", received.message);
		Assert.Equal("#CHATWORLD", received.channel);
		Assert.Equal((int)ChatUI.ChannelTypes.LOCAL, received.channelType);
		Assert.Equal("Alice", received.nick);
		Assert.Equal("U1", received.userID);

		// The sender shows its own line from the outgoing queue; the server sends it no copy, so the
		// first line Alice receives is Bob's answer.
		Assert.True(alice.IsConnected());
		Assert.Equal(1, alice.outgoingChatMessages.Count);
		Assert.Equal("hello world", alice.outgoingChatMessages.Dequeue().message);
		bob.SendChatMessage(world, "hi Alice");
		Assert.Equal("hi Alice", Next(alice).message);

		// Carol is on another channel: the first line she gets is her own channel's.
		Connect("Dave", "U4", clan).SendChatMessage(clan, "clan line");
		received = Next(carol);
		Assert.Equal("clan line", received.message);
		Assert.Equal((int)ChatUI.ChannelTypes.CLAN, received.channelType);
	}

	[Fact]
	public void PrivateLineReachesOnlyItsTarget()
	{
		Channel clan = new ClanChannel(new Channel.ChannelFormatting());
		ChatClient alice = Connect("Alice", "U1", clan);
		ChatClient bob = Connect("Bob", "U2", clan);
		ChatClient carol = Connect("Carol", "U3", clan);
		Assert.True(WaitFor(() => server.IsInChannel("U1", "#CLAN") && server.IsInChannel("U2", "#CLAN") && server.IsInChannel("U3", "#CLAN")));

		alice.SendPrivateMessage("U2", "just for you");

		ChatMessage received = Next(bob);
		Assert.Equal("just for you", received.message);
		Assert.Equal((int)ChatMessage.ChannelTypes.FRIEND_MESSAGE, received.channelType);
		Assert.Equal("Alice", received.nick);
		Assert.Equal("U1", received.userID);

		alice.SendPrivateMessage("U3", "now you");
		Assert.Equal("now you", Next(carol).message);
		Assert.Equal(2, alice.outgoingChatMessages.Count);
	}

	[Fact]
	public void EmptyLineIsNotSent()
	{
		NetworkClient.currentWorld = "EMPTYWORLD";
		Channel world = new LocalChannel(new Channel.ChannelFormatting());
		ChatClient alice = Connect("Alice", "U1", world);
		ChatClient bob = Connect("Bob", "U2", world);
		Assert.True(WaitFor(() => server.IsInChannel("U1", "#EMPTYWORLD") && server.IsInChannel("U2", "#EMPTYWORLD")));

		Assert.False(ChatHelper.IsValidChatMessage(ChatHelper.CreateChatMessage(1, string.Empty)));
		alice.SendChatMessage(world, string.Empty);
		alice.SendChatMessage(world, "after the empty one");

		Assert.Equal("after the empty one", Next(bob).message);
		Assert.Equal(1, alice.outgoingChatMessages.Count);
	}
}
