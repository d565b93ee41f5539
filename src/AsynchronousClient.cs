/*
 * The TCP link to the game server. A packet on the wire is a 4-byte little-endian length followed by
 * that many bytes: one BSON document of messages (m0, m1, ..., messageCount) as OutgoingMessages
 * packs them; after the key exchange the document bytes are AES encrypted. A background thread reads
 * whole packets into a queue; NetworkClient takes them on the main thread, in order, so a packet that
 * arrives after the key is read with the key. The server address comes from the settings
 * GAME_SERVER_HOST and GAME_SERVER_PORT (environment variables), or from serverReconnectAddress when
 * the server has told the client to reconnect elsewhere.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

public class AsynchronousClient
{
	public const string defaultHost = "127.0.0.1";
	public const int defaultPort = 10001;
	private const int connectTimeoutMilliseconds = 5000;
	private const int maxPacketLength = 64 * 1024 * 1024;

	// "host:port" given by the server in a DoReconnect message; cleared once a world is joined.
	public static string serverReconnectAddress = null;
	// Server time when the announced maintenance break starts.
	public static DateTime maintenanceStartTime = DateTime.MaxValue;

	private TcpClient tcpClient;
	private NetworkStream stream;
	private Thread receiveThread;
	private readonly object sendLock = new object();
	private readonly Queue<byte[]> receivedPackets = new Queue<byte[]>();
	private volatile bool isConnected = false;

	private byte[] aesKey;
	private byte[] aesIV;

	public static string GetServerHost()
	{
		if (!string.IsNullOrEmpty(serverReconnectAddress))
		{
			return serverReconnectAddress.Split(':')[0];
		}
		string host = Environment.GetEnvironmentVariable("GAME_SERVER_HOST");
		return string.IsNullOrEmpty(host) ? defaultHost : host;
	}

	public static int GetServerPort()
	{
		int port;
		if (!string.IsNullOrEmpty(serverReconnectAddress) && serverReconnectAddress.Contains(":")
			&& int.TryParse(serverReconnectAddress.Split(':')[1], out port))
		{
			return port;
		}
		if (int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out port))
		{
			return port;
		}
		return defaultPort;
	}

	public bool StartClient()
	{
		string host = GetServerHost();
		int port = GetServerPort();
		try
		{
			tcpClient = new TcpClient();
			tcpClient.NoDelay = true;
			if (!tcpClient.ConnectAsync(host, port).Wait(connectTimeoutMilliseconds) || !tcpClient.Connected)
			{
				Debug.Log("Could not connect to server " + host + ":" + port + " (timed out)");
				tcpClient.Close();
				return false;
			}
		}
		catch (Exception e)
		{
			Debug.Log("Could not connect to server " + host + ":" + port + ": " + e.GetBaseException().Message);
			return false;
		}

		stream = tcpClient.GetStream();
		isConnected = true;
		receiveThread = new Thread(ReceiveLoop);
		receiveThread.IsBackground = true;
		receiveThread.Start();
		Debug.Log("Connected to server " + host + ":" + port);
		return true;
	}

	public bool IsConnected()
	{
		return isConnected;
	}

	public void SetEncryptionKey(byte[] key, byte[] iv)
	{
		aesKey = key;
		aesIV = iv;
	}

	public bool IsEncrypted()
	{
		return aesKey != null;
	}

	public void Send(byte[] document)
	{
		if (!isConnected)
		{
			return;
		}
		byte[] payload = aesKey != null ? CryptoFunctions.AESEncryptWithKeyAndIV(document, aesKey, aesIV) : document;
		byte[] packet = new byte[payload.Length + 4];
		Buffer.BlockCopy(BitConverter.GetBytes(payload.Length), 0, packet, 0, 4);
		Buffer.BlockCopy(payload, 0, packet, 4, payload.Length);
		try
		{
			lock (sendLock)
			{
				stream.Write(packet, 0, packet.Length);
			}
		}
		catch (Exception e)
		{
			Debug.Log("Sending to server failed: " + e.GetBaseException().Message);
			isConnected = false;
		}
	}

	// Returns the next received packet as plain BSON bytes, or null when none is waiting.
	public byte[] GetNextPacket()
	{
		byte[] payload;
		lock (receivedPackets)
		{
			if (receivedPackets.Count == 0)
			{
				return null;
			}
			payload = receivedPackets.Dequeue();
		}
		return aesKey != null ? CryptoFunctions.AESDecryptWithKeyAndIV(payload, aesKey, aesIV) : payload;
	}

	public void Close()
	{
		isConnected = false;
		try
		{
			if (tcpClient != null)
			{
				tcpClient.Close();
			}
		}
		catch (Exception)
		{
		}
	}

	private void ReceiveLoop()
	{
		byte[] lengthBytes = new byte[4];
		try
		{
			while (isConnected)
			{
				if (!ReadExactly(lengthBytes))
				{
					break;
				}
				int length = BitConverter.ToInt32(lengthBytes, 0);
				if (length < 0 || length > maxPacketLength)
				{
					throw new IOException("Bad packet length " + length);
				}
				byte[] payload = new byte[length];
				if (!ReadExactly(payload))
				{
					break;
				}
				lock (receivedPackets)
				{
					receivedPackets.Enqueue(payload);
				}
			}
		}
		catch (Exception e)
		{
			if (isConnected)
			{
				Debug.Log("Receiving from server failed: " + e.GetBaseException().Message);
			}
		}
		isConnected = false;
	}

	private bool ReadExactly(byte[] buffer)
	{
		int read = 0;
		while (read < buffer.Length)
		{
			int n = stream.Read(buffer, read, buffer.Length - read);
			if (n <= 0)
			{
				return false;
			}
			read += n;
		}
		return true;
	}
}
