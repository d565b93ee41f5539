// Stand-in for the game server's connection to one client: packet framing, the AES encryption after
// the key exchange, and the message handlers (ClientSession.Messages.cs).
using System;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using Kernys.Bson;

namespace LocalGameServer
{
    internal partial class ClientSession
    {
        private readonly GameServer server;
        private readonly TcpClient client;
        private readonly NetworkStream stream;
        private readonly object sendLock = new object();
        private byte[] aesKey;
        private byte[] aesIV;
        private volatile bool closed;

        public ServerPlayer player;

        public ClientSession(GameServer server, TcpClient client)
        {
            this.server = server;
            this.client = client;
            stream = client.GetStream();
        }

        public void Start()
        {
            new Thread(ReadLoop) { IsBackground = true, Name = "GameServerSession" }.Start();
        }

        public void Close()
        {
            closed = true;
            client.Close();
        }

        public void Send(BSONObject message)
        {
            if (closed)
            {
                return;
            }
            BSONObject pack = new BSONObject { ["m0"] = message, ["messageCount"] = 1 };
            byte[] payload = SimpleBSON.Dump(pack);
            if (aesKey != null)
            {
                payload = Crypt(payload, true);
            }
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
            catch (Exception)
            {
                Close();
            }
        }

        private void ReadLoop()
        {
            byte[] lengthBytes = new byte[4];
            try
            {
                while (!closed && ReadExactly(lengthBytes))
                {
                    byte[] payload = new byte[BitConverter.ToInt32(lengthBytes, 0)];
                    if (!ReadExactly(payload))
                    {
                        break;
                    }
                    if (aesKey != null)
                    {
                        payload = Crypt(payload, false);
                    }
                    BSONObject pack = SimpleBSON.Load(payload);
                    int count = pack["messageCount"].int32Value;
                    for (int i = 0; i < count; i++)
                    {
                        BSONObject message = (BSONObject)pack["m" + i];
                        lock (server.stateLock)
                        {
                            try
                            {
                                HandleMessage(message);
                            }
                            catch (Exception e)
                            {
                                GameServer.Log("handling " + message["ID"].stringValue + " failed: " + e.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (!closed)
                {
                    GameServer.Log("connection error: " + e.GetBaseException().Message);
                }
            }
            closed = true;
            client.Close();
            server.SessionClosed(this);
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

        private byte[] Crypt(byte[] data, bool encrypt)
        {
            using (Aes aes = Aes.Create())
            {
                aes.KeySize = 128;
                ICryptoTransform transform = encrypt ? aes.CreateEncryptor(aesKey, aesIV) : aes.CreateDecryptor(aesKey, aesIV);
                using (MemoryStream memory = new MemoryStream())
                {
                    using (CryptoStream crypto = new CryptoStream(memory, transform, CryptoStreamMode.Write))
                    {
                        crypto.Write(data, 0, data.Length);
                        crypto.FlushFinalBlock();
                    }
                    return memory.ToArray();
                }
            }
        }

        // Makes the AES key and IV, sends them encrypted with the client's RSA public key, and from
        // then on encrypts both ways.
        private void ShareKey(byte[] clientPublicKey)
        {
            byte[] key;
            byte[] iv;
            using (Aes aes = Aes.Create())
            {
                aes.KeySize = 128;
                aes.GenerateKey();
                aes.GenerateIV();
                key = aes.Key;
                iv = aes.IV;
            }
            byte[] keyAndIV = new byte[key.Length + iv.Length];
            Buffer.BlockCopy(key, 0, keyAndIV, 0, key.Length);
            Buffer.BlockCopy(iv, 0, keyAndIV, key.Length, iv.Length);

            byte[] encrypted;
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.ImportCspBlob(clientPublicKey);
                encrypted = rsa.Encrypt(keyAndIV, true);
            }

            Send(new BSONObject { ["ID"] = "SharePublicKey", ["AESBytes"] = encrypted });
            aesKey = key;
            aesIV = iv;
        }
    }
}
