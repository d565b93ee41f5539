// Stand-in for the game server's tutorial world (ConfigData.tutorialWorldName), where a new player
// goes after character creation. It is laid out when first asked for: ground up to the entrance
// on the left, tutorial bots along the way that tell what to do (their customData makes the client
// highlight the jump button (1), the action button (0) or point a finger at the orange blocks (2);
// their deltaKey names the step the client records), a block to jump over, a wall of orange blocks
// (where the client's finger animation looks for them) to break, and at the end a door to another
// world: going through it completes the tutorial.
using Kernys.Bson;

namespace LocalGameServer
{
    public partial class GameServer
    {
        public const string TutorialWorldName = "TUTORIAL";
        public const int TutorialSurface = 38;
        public const int TutorialEntranceX = 48;
        // The door at the end and the world it names.
        public const int TutorialDoorX = 73;
        public const string TutorialDoorTarget = "START";

        // The player's PlayerData.TutorialState, as the server keeps it (set before the player comes).
        public void SetTutorialState(string cognitoId, int tutorialState)
        {
            lock (stateLock)
            {
                GetOrCreatePlayer(cognitoId).tutorialState = tutorialState;
            }
        }

        // The tutorial bots of the tutorial world: x on the ground, text, body animation, custom data.
        public static readonly (int x, string text, int bodyAnimation, int customData, string deltaKey)[] TutorialBots =
        {
            (50, "Hi! Walk with the arrow buttons. Something in the way? Tap the jump button!", 3, 1, "tutorial_01_jump"),
            (58, "Blocks can be punched: tap the action button, or tap the block.", 2, 0, "tutorial_02_punch"),
            (62, "Break the orange blocks to get through!", 5, 2, "tutorial_03_break"),
            (70, "Well done! Go through the door to start your adventure.", 1, -1, "tutorial_04_door"),
        };

        // The orange blocks the client's finger points at, in the order it points at them.
        public static readonly (int x, int y)[] TutorialOrangeBlocks = { (65, 40), (65, 39), (65, 38), (66, 38), (67, 38) };

        private void LayOutTutorialWorld(ServerWorld world)
        {
            int soilBlock = csvFiles.GetBlockNumber("SoilBlock", 1);
            int bedrock = csvFiles.GetBlockNumber("Bedrock", 2);
            int caveWall = csvFiles.GetBlockNumber("CaveWall", 10);
            int orangeBlock = csvFiles.GetBlockNumber("OrangeBlock", 15);
            int entrancePortal = csvFiles.GetBlockNumber("EntrancePortal", 308);
            int portal = csvFiles.GetBlockNumber("Portal", 507);
            int sign = csvFiles.GetBlockNumber("Sign", 524);
            int tutorialBot = csvFiles.GetBlockNumber("TutorialBot", 542);

            for (int x = 0; x < ServerWorld.Width; x++)
            {
                for (int y = 0; y < ServerWorld.Height; y++)
                {
                    world.SetBlock(x, y, y < 2 ? bedrock : y < TutorialSurface ? soilBlock : ServerWorld.None);
                    world.backgrounds[x, y] = y < TutorialSurface ? caveWall : ServerWorld.None;
                }
            }
            // Walls of bedrock on both ends, and above the orange wall up to the top.
            for (int y = TutorialSurface; y < ServerWorld.Height; y++)
            {
                world.SetBlock(TutorialEntranceX - 4, y, bedrock);
                world.SetBlock(TutorialDoorX + 3, y, bedrock);
                if (y > 40)
                {
                    world.SetBlock(65, y, bedrock);
                }
            }
            world.spawnX = TutorialEntranceX;
            world.spawnY = TutorialSurface;
            world.SetBlock(TutorialEntranceX, TutorialSurface - 1, bedrock);
            world.SetBlock(TutorialEntranceX, TutorialSurface, entrancePortal);

            world.SetBlock(TutorialEntranceX - 2, TutorialSurface, sign);
            world.worldItems[(TutorialEntranceX - 2) * ServerWorld.Height + TutorialSurface]["text"] = "Welcome to the tutorial!";

            foreach (var bot in TutorialBots)
            {
                world.SetBlock(bot.x, TutorialSurface, tutorialBot);
                BSONObject data = world.worldItems[bot.x * ServerWorld.Height + TutorialSurface];
                data["text"] = bot.text;
                data["bodyAnimation"] = bot.bodyAnimation;
                data["playFaceAnimation"] = true;
                data["faceAnimation"] = 7; // talking
                data["direction"] = 7;
                data["deltaKey"] = bot.deltaKey;
                data["customData"] = bot.customData;
            }
            world.SetBlock(53, TutorialSurface, soilBlock);
            foreach (var (x, y) in TutorialOrangeBlocks)
            {
                world.SetBlock(x, y, orangeBlock);
            }

            world.SetBlock(TutorialDoorX, TutorialSurface, portal);
            BSONObject door = world.worldItems[TutorialDoorX * ServerWorld.Height + TutorialSurface];
            door["targetWorldID"] = TutorialDoorTarget;
            door["targetEntryPointID"] = string.Empty;
            door["name"] = "Start playing";
            door["entryPointID"] = string.Empty;
            door["isLocked"] = false;
        }
    }
}
