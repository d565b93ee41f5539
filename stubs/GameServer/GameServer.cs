// Stand-in for the game server: listens on loopback, reads the client's packets (4-byte little-endian
// length + one BSON document {m0..mN, messageCount}, AES encrypted after the key exchange) and answers
// each message as the client's handlers expect. Players and worlds live in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Kernys.Bson;

namespace LocalGameServer
{
    public partial class GameServer
    {
        public const int DefaultPort = 10001;
        public const int DefaultGameVersion = 25;

        public readonly int port;
        // Folder of the CSV data files served to the client (ocsvcache_<type>.<ext>).
        public readonly string csvFolder;
        public int gameVersion = DefaultGameVersion;
        // While set, players are refused at the door with MaintenanceBreakOnConnect.
        public bool maintenanceBreak = false;

        internal readonly object stateLock = new object();
        internal readonly List<ClientSession> sessions = new List<ClientSession>();
        internal readonly Dictionary<string, ServerPlayer> playersByCognitoId = new Dictionary<string, ServerPlayer>();
        internal readonly Dictionary<string, ServerWorld> worlds = new Dictionary<string, ServerWorld>();
        internal readonly CsvFiles csvFiles;

        private TcpListener listener;
        private Thread acceptThread;
        private volatile bool running;
        private int nextUserNumber = 1;

        public GameServer(int port, string csvFolder)
        {
            this.port = port;
            this.csvFolder = csvFolder;
            csvFiles = new CsvFiles(csvFolder);
        }

        // Settings: GAME_SERVER_PORT (default 10001), GAME_SERVER_CSV_DIR (default src/Resources/ocsvfiles
        // found upwards from the working folder), GAME_SERVER_VERSION (default 25, the client's).
        public static GameServer FromSettings()
        {
            int port;
            if (!int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out port))
            {
                port = DefaultPort;
            }
            string folder = Environment.GetEnvironmentVariable("GAME_SERVER_CSV_DIR");
            if (string.IsNullOrEmpty(folder))
            {
                folder = FindCsvFolder(Directory.GetCurrentDirectory());
            }
            GameServer server = new GameServer(port, folder);
            int version;
            if (int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_VERSION"), out version))
            {
                server.gameVersion = version;
            }
            return server;
        }

        private static string FindCsvFolder(string start)
        {
            for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "src", "Resources", "ocsvfiles");
                if (Directory.Exists(candidate))
                {
                    return candidate;
                }
            }
            return Path.Combine(start, "src", "Resources", "ocsvfiles");
        }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            running = true;
            acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "GameServer" };
            acceptThread.Start();
            Log("listening on 127.0.0.1:" + port + ", CSV files from " + csvFolder);
        }

        public void Stop()
        {
            running = false;
            listener?.Stop();
            List<ClientSession> open;
            lock (stateLock)
            {
                open = new List<ClientSession>(sessions);
            }
            foreach (ClientSession session in open)
            {
                session.Close();
            }
            Log("stopped");
        }

        // Tells every connected player when the maintenance break starts.
        public void AnnounceMaintenanceBreak(DateTime start)
        {
            lock (stateLock)
            {
                foreach (ClientSession session in sessions)
                {
                    session.Send(new BSONObject { ["ID"] = "MaintenanceBreak", ["DateTime"] = start.Ticks });
                }
            }
        }

        internal static void Log(string text)
        {
            Console.WriteLine("[GameServer] " + text);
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
                ClientSession session = new ClientSession(this, client);
                lock (stateLock)
                {
                    sessions.Add(session);
                }
                session.Start();
            }
        }

        internal void SessionClosed(ClientSession session)
        {
            lock (stateLock)
            {
                sessions.Remove(session);
                if (session.player != null)
                {
                    LeaveWorld(session);
                    session.player.session = null;
                    Log(session.player.name + " disconnected");
                }
            }
        }

        internal ServerPlayer GetOrCreatePlayer(string cognitoId)
        {
            ServerPlayer player;
            if (!playersByCognitoId.TryGetValue(cognitoId, out player))
            {
                int number = nextUserNumber++;
                player = new ServerPlayer(cognitoId, "U" + number.ToString("D6"), "Player" + number);
                // A new player starts the first tutorial quest.
                player.tutorialQuest["questId"] = Crafting.tutorialQuests.Count > 0 ? Crafting.tutorialQuests[0] : string.Empty;
                playersByCognitoId[cognitoId] = player;
                Log("new player " + player.userId + " for identity " + cognitoId);
            }
            return player;
        }

        // A player that the server already knows (an account made in an earlier run), past the tutorial.
        public void AddReturningPlayer(string cognitoId, string name)
        {
            lock (stateLock)
            {
                ServerPlayer player = GetOrCreatePlayer(cognitoId);
                player.name = name;
                player.realName = name;
                player.tutorialState = ServerPlayer.TutorialCompleted;
            }
        }

        // The player is playing on another device.
        public void ConnectElsewhere(string cognitoId)
        {
            lock (stateLock)
            {
                GetOrCreatePlayer(cognitoId).connectedElsewhere = true;
            }
        }

        internal ServerPlayer FindPlayerByName(string name)
        {
            foreach (ServerPlayer player in playersByCognitoId.Values)
            {
                if (string.Equals(player.name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return player;
                }
            }
            return null;
        }

        internal ServerPlayer FindPlayerById(string userId)
        {
            foreach (ServerPlayer player in playersByCognitoId.Values)
            {
                if (player.userId == userId)
                {
                    return player;
                }
            }
            return null;
        }

        internal ServerWorld GetOrCreateWorld(string worldName)
        {
            ServerWorld world;
            if (!worlds.TryGetValue(worldName, out world))
            {
                world = new ServerWorld(worldName, csvFiles);
                if (worldName == TutorialWorldName)
                {
                    LayOutTutorialWorld(world);
                }
                else if (worldName == BonusWorldName)
                {
                    world.SetBlock(world.spawnX + BonusBoxOffsetX, world.spawnY, csvFiles.GetBlockNumber("BonusBox", 400));
                }
                worlds[worldName] = world;
                Log("created world " + worldName);
            }
            return world;
        }

        internal void LeaveWorld(ClientSession session)
        {
            ServerWorld world = session.player.world;
            if (world == null)
            {
                return;
            }
            CancelTradesOf(session.player);
            world.players.Remove(session.player);
            session.player.world = null;
            SendToWorld(world, new BSONObject { ["ID"] = "PlayerLeft", ["UserID"] = session.player.userId }, null);
        }

        // Sends to every player in the world except the one given.
        internal void SendToWorld(ServerWorld world, BSONObject message, ServerPlayer except)
        {
            foreach (ServerPlayer player in world.players)
            {
                if (player != except && player.session != null)
                {
                    player.session.Send(message);
                }
            }
        }
    }
}
