/*
 * The types nested in World: the block types with the numbers the world's BSON, the messages and
 * the data files carry, the names of the other layers' "none" value, the enums of backgrounds,
 * gems, layouts, tags and classes, and the small records the world keeps (ratings, race scores,
 * basic info for the world lists).
 */
using System;
using System.Xml.Serialization;

public partial class World
{
    /// <summary>
    /// Every block, background, water, wearable, weapon, familiar and item. The numbers are stored
    /// and sent, so they never change: new members get new numbers. Blocks, items, wearables and
    /// weapons are kept below 750, the bound of DataFactory's, EnumTools' and GenericStorage's
    /// tables. A wearable's number is the index of its entry in WearableHotSpotsValidity's table
    /// (the entry lists the hot spots it covers); other members sit where that table has no entry.
    /// </summary>
    public enum BlockType
    {
        // Other spellings of None that some files use. With this order, 0 prints as "None"
        // (checked on net10.0: ToString picks one of the equal names by the runtime's lookup).
        NONE = 0,
        Null = 0,
        NULL = 0,
        None = 0,
        Empty = 0,
        AIR = 0,

        // Terrain, backgrounds, water and the planted tree
        SoilBlock = 1,
        Bedrock = 2,
        Granite = 3,
        Sand = 4,
        Marble = 5,
        Obsidian = 6,
        Lava = 7,
        EndLava = 8,
        EndLavaRock = 9,
        CaveWall = 10,
        Water = 11,
        QuickSand = 12,
        Tree = 13,
        DirtWithRedFlowers = 14,
        OrangeBlock = 15,
        GlowBlockBlue = 16,
        GlowBlockGreen = 17,
        GlowBlockOrange = 18,
        GlowBlockRed = 19,
        SkullBlock = 20,
        BoneDust = 21,
        SpiderWeb = 22,
        CloudPlatform = 23,
        NetherPlatform = 24,
        NetherBridge = 25,
        NetherLavaFall = 26,
        Spikes = 27,

        // Locks: every lock lies between PowerLockBlock and AdvancedLockBlock
        PowerLockBlock = 100,
        LockSmall = 101,
        LockMedium = 102,
        LockLarge = 103,
        LockBattle = 104,
        LockWorld = 105,
        LockGold = 106,
        LockDiamond = 107,
        LockPlatinum = 108,
        LockWorldBattle = 109,
        LockWorldDark = 110,
        LockClan = 111,
        AdvancedLockBlock = 112,

        // Wearables: the body parts the character is built from, in the order of their hot spots
        BasicFace = 38,
        BasicEyebrows = 39,
        BasicEyeballs = 40,
        BasicPupil = 41,
        BasicMouth = 42,
        BasicLegs = 43,
        BasicTorso = 44,
        BasicTopArm = 45,
        BasicBottomArm = 46,
        BasicEyelashes = 47,
        // Clothes: a cape on the Back hot spot; the new player's jumpsuits and their hats
        CapeAchievementBlue = 202,
        JumpsuitMale = 570,
        Underwear = 572,
        JumpsuitFemale = 581,
        HatJumpsuitMale = 582,
        HatJumpsuitFemale = 583,

        // Weapons
        WeaponAK47 = 150,
        WeaponBeretta = 151,
        WeaponClaymore = 152,
        WeaponExecutionerAxe = 153,
        WeaponKatana = 154,
        WeaponPickAxe = 155,
        WeaponPitchFork = 156,
        WeaponRevolver = 157,
        WeaponShortSword = 158,
        WeaponSpartanSword = 159,
        WeaponWalkingCane = 160,

        // World items, decorations and other blocks (260 to 399, then from 507)
        AchievementMedalBronze = 260,
        AchievementMedalGold = 261,
        AchievementMedalSilver = 262,
        AIEnemySpawnerBasic = 263,
        AmateurRadio = 264,
        Armchair = 265,
        ArmChairLeopard = 266,
        ArrowSign = 267,
        ATM = 268,
        BarnDoor = 269,
        BarStool = 270,
        Bat = 271,
        Bathtub = 272,
        BattleBarrierBasic = 273,
        BattleBarrierBones = 274,
        BattleScoreBoard = 275,
        Bed = 276,
        BlackCandles = 277,
        BlackLeatherChair = 278,
        Bonfire = 279,
        BonusDoorVIP = 280,
        BonusGrandPrize = 281,
        BookPodium = 282,
        Brazier = 283,
        BreakableItemQuestSummer = 284,
        BunnyPlushToy = 285,
        Buzzsaw = 286,
        Cake = 287,
        CandleStand = 288,
        CastleDoor = 289,
        CeilingLampWhite = 290,
        CelticCross = 291,
        CheckPoint = 292,
        CheckpointBonfire = 293,
        CheckPointSpawner = 294,
        Chicken = 295,
        ChickPlushToy = 296,
        ChurchBell = 297,
        Coffin = 298,
        Cow = 299,
        DeathCounter = 300,
        DemonAltar = 301,
        Dice = 302,
        DiscoBall = 303,
        DiscoBlock = 304,
        Door = 305,
        DungeonDoor = 306,
        ElectricChair = 307,
        EntrancePortal = 308,
        FAMEvolverator = 309,
        FAMFoodMachine = 310,
        FireBallShooterTrap = 311,
        FireBarrel = 312,
        Fireplace = 313,
        FireTrap = 314,
        FishBowl = 315,
        Fishtank = 316,
        FlatScreenTV = 317,
        FloorLamp = 318,
        FossilAlligatorPart1 = 319,
        FossilAlligatorPart2 = 320,
        FossilAlligatorPart3 = 321,
        FossilAlligatorPart4 = 322,
        FossilAngelPart1 = 323,
        FossilAngelPart2 = 324,
        FossilAngelPart3 = 325,
        FossilAngelPart4 = 326,
        FossilTRexPart1 = 327,
        FossilTRexPart2 = 328,
        FossilTRexPart3 = 329,
        FossilTRexPart4 = 330,
        FossilTRexPart5 = 331,
        FossilTRexPart6 = 332,
        FossilTRexPart7 = 333,
        FossilTRexPart8 = 334,
        FossilTRexPart9 = 335,
        Fountain = 336,
        Gargoyle = 337,
        GiftBox = 338,
        GingerbreadSign = 339,
        GlassDoor = 340,
        GlassDoorTinted = 341,
        GlowingContainer = 342,
        GoldenToilet = 343,
        Gramophone = 344,
        GraveSlant = 345,
        Gravestone = 346,
        GummyBearGreen = 347,
        GummyBearOrange = 348,
        GummyBearRed = 349,
        HatchMetal = 350,
        HatchWooden = 351,
        HauntedMirror = 352,
        Headstone = 353,
        HelloBot = 354,
        HotTub = 355,
        HugeMetalFan = 356,
        IronChandelier = 357,
        KiddieRide = 358,
        Lantern = 359,
        LavaLamp = 360,
        LEDSign = 361,
        LifeGuardChair = 362,
        LockPart = 363,
        MagicCauldron = 364,
        Mailbox = 365,
        ManekiNekoL = 366,
        ManekiNekoR = 367,
        MarbleFireplace = 368,
        MetalChairBlue = 369,
        MetalChairGreen = 370,
        MetalChairPink = 371,
        MetalChairRed = 372,
        MetalChairYellow = 373,
        MimicCoffin = 374,
        MiniatureSpaceship = 375,
        MirrorWardrobe = 376,
        Mushroom = 377,
        MushroomGreen = 378,
        NetherCrystal = 379,
        NetherDeathCounter = 380,
        NetherExit = 381,
        NetherFireBallShooterTrap = 382,
        NetherFireTrap = 383,
        NetherGiftBox = 384,
        NetherKey = 385,
        NetherSpikeTrap = 386,
        NetherTreasure = 387,
        NoteBoard = 388,
        OldTV = 389,
        OldWallLamp = 390,
        OpenSign = 391,
        OrbCandyBackground = 392,
        OrbCandyBackgroundRed = 393,
        OrbCandyBackgroundYellow = 394,
        OuijaBoard = 395,
        ParrotCage = 396,
        PennantBlack = 397,
        PinballBumper = 398,
        PoisonTrap = 399,
        Portal = 507,
        PotOfGems = 508,
        PumpkinLantern = 509,
        QuestNPC = 510,
        RadioactiveBarrel = 511,
        RavenTree = 512,
        RuleBot = 513,
        Safe = 514,
        Sargophagus = 515,
        ScifiComputer = 516,
        ScifiDoor = 517,
        ScifiGenerator = 518,
        ScifiLights = 519,
        ScoreBoard = 520,
        SellOMat = 521,
        ShardMagic = 522,
        Sheep = 523,
        Sign = 524,
        SmallChest = 525,
        SnowLantern = 526,
        SpikeBall = 527,
        SpikeTrap = 528,
        SpiralPillar = 529,
        SpringBoard = 530,
        Stereos = 531,
        SwingChair = 532,
        TaikoDrum = 533,
        TeslaSphere = 534,
        Throne = 535,
        ToiletSeat = 536,
        TombStone = 537,
        Torch = 538,
        TorchWater = 539,
        TrapdoorMetalPlatform = 540,
        TreasureSpawner = 541,
        TutorialBot = 542,
        TVChair = 543,
        VikingFigurehead = 544,
        VortexPortal = 545,
        Wardrobe = 546,
        WaterBed = 547,
        Whiteboard = 548,
        WinterBells = 549,
        WoodenChair = 550,
        WorldKey = 551,
        YardLamp = 552,
        ZombieTrap = 553,

        // Crafting and familiar items: a blueprint (the replicator makes its result), a second shard
        // and the familiar food the FAM food machine makes
        BlueprintGoldenToilet = 554,
        ShardFire = 555,
        FAMFoodBasic = 556,

        Undefined = 738,

        // Familiars and the world-of-the-week trophy keep the numbers InventoryDataFactory indexes
        FamiliarGremlin1A = 1086,
        FamiliarGremlin2A = 1087,
        FamiliarGremlin3A = 1088,
        FamiliarGremlin4A = 1089,
        FamiliarGremlin4B = 1090,
        FamiliarGremlin5A = 1091,
        FamiliarGremlin5C = 1092,
        FamiliarCrow1A = 1093,
        FamiliarCrow2A = 1094,
        FamiliarBunny1A = 1095,
        FamiliarBunny2A = 1096,
        FamiliarBunny3A = 1097,
        FamiliarBunny4A = 1098,
        FamiliarBunny4B = 1099,
        FamiliarBot1A = 1100,
        FamiliarBot2A = 1101,
        FamiliarBot3A = 1102,
        FamiliarBot3B = 1103,
        FamiliarNinjaPickle1A = 1127,
        FamiliarWhale1A = 1128,
        FamiliarGhost1A = 1312,
        FamiliarSkull1A = 1313,
        FamiliarPumpkin1A = 1314,
        FamiliarEye1A = 1315,
        FamiliarGhost2A = 1360,
        FamiliarGhost2B = 1361,
        FamiliarSkull2A = 1362,
        WotwTrophy = 1370,
        FamiliarNetherBall1A = 1423,
        FamiliarNinjaPickle2A = 1457,
        FamiliarSnowman1A = 1458,
        FamiliarSnowman2A = 1459,
        FamiliarSnowman3A = 1460,
        FamiliarBunny2B = 1461,
        FamiliarGremlin2B = 1462,
        FamiliarPenguin1A = 1463,
        FamiliarPenguin2A = 1464,
        FamiliarPenguin3A = 1465,

        END_OF_THE_ENUM = 1468
    }

    /// <summary>
    /// The background layer holds BlockType values; these name its empty cell.
    /// </summary>
    public static class BlockBackgroundType
    {
        public const BlockType None = BlockType.None;
        public const BlockType Undefined = BlockType.Undefined;
    }

    /// <summary>
    /// The water layer holds BlockType values; these name its empty cell.
    /// </summary>
    public static class BlockWaterType
    {
        public const BlockType None = BlockType.None;
        public const BlockType Undefined = BlockType.Undefined;
    }

    /// <summary>
    /// The world's sky. Sent as its number (0 to 6) in ChangeBackground messages.
    /// </summary>
    public enum LayerBackgroundType
    {
        ForestBackground = 0,
        NightBackground = 1,
        SpaceBackground = 2,
        DesertBackground = 3,
        IceBackground = 4,
        StarBackground = 5,
        CandyBackground = 6
    }

    /// <summary>
    /// Gem collectables; ConfigData holds each one's value (SetGem1Value ... SetGem5Value).
    /// </summary>
    public enum GemType
    {
        Gem1 = 0,
        Gem2 = 1,
        Gem3 = 2,
        Gem4 = 3,
        Gem5 = 4
    }

    public enum WorldLayoutType
    {
        Basic = 0,
        BasicWithBots = 1,
        EmptyWhenIniting = 2,
        PerformanceTestFull = 3,
        PerformanceTestFullWithoutCollectables = 4,
        PerformanceTestFullWithoutTrees = 5,
        PerformanceTestMedium = 6,
        PerformanceTestMediumWithoutCollectables = 7,
        PerformanceTestMediumWithoutTrees = 8
    }

    /// <summary>
    /// The kind of a block, read from the world blocks data file by name.
    /// </summary>
    public enum BlockClass
    {
        None = 0,
        Generic = 1,
        Background = 2,
        Water = 3,
        Tree = 4,
        Decoration = 5,
        Furniture = 6,
        Light = 7,
        Sign = 8,
        Door = 9,
        DoorVIP = 10,
        DoorScifi = 11,
        Hatch = 12,
        Platform = 13,
        Portal = 14,
        EntrancePortal = 15,
        LockSmall = 16,
        LockWorld = 17,
        CheckPoint = 18,
        Trap = 19,
        MusicPlayer = 20,
        Storage = 21,
        BonusBox = 22,
        BonusBoxVIP = 23,
        Animal = 24,
        Bot = 25,
        Wearable = 26,
        Weapon = 27,
        Consumable = 28,
        Familiar = 29,
        Machine = 30
    }

    /// <summary>
    /// What a block is made of, for its sounds; read from the world blocks data file by name.
    /// </summary>
    public enum BlockMaterialClass
    {
        None = 0,
        Generic = 1,
        Soil = 2,
        Sand = 3,
        Stone = 4,
        Wood = 5,
        Metal = 6,
        Glass = 7,
        Vegetation = 8,
        Soft = 9,
        Liquid = 10,
        Indestructible = 11
    }

    /// <summary>
    /// Whether the world's AI enemies act.
    /// </summary>
    public enum AIEnemyActionState
    {
        Inactive = 0,
        Active = 1
    }

    /// <summary>
    /// One player's rating of this world (1 to 5).
    /// </summary>
    public class WorldRating
    {
        public string userId = string.Empty;
        public int rating;

        public WorldRating() { }

        public WorldRating(string userId, int rating)
        {
            this.userId = userId;
            this.rating = rating;
        }
    }

    /// <summary>
    /// One player's result on the world's race (score board).
    /// </summary>
    public class ScorePair
    {
        public string userId = string.Empty;
        public double raceTimeInMilliseconds;
        public int deaths;

        public ScorePair() { }

        public ScorePair(string userId, double raceTimeInMilliseconds, int deaths)
        {
            this.userId = userId;
            this.raceTimeInMilliseconds = raceTimeInMilliseconds;
            this.deaths = deaths;
        }
    }

    /// <summary>
    /// What the world lists (top rated, world of the week) show of a world.
    /// </summary>
    public class WorldBasicInfo
    {
        public string worldName = string.Empty;
        public string worldOwnerName = string.Empty;
        public WorldTag worldTag = WorldTag.None;
        public int ratingCount;
        public float ratingAverage;
        public DateTime worldOfTheWeekDate = DateTime.MinValue;
    }

    /// <summary>
    /// One cell of a block layer: what stands there and how many hits it still takes.
    /// </summary>
    public class LayerBlock
    {
        public BlockType blockType = BlockType.None;
        public int hitsRequired;
        [XmlIgnore]
        public bool isWaiting;
        [XmlIgnore]
        public int waitingKey = -1;
        [XmlIgnore]
        public bool isWaitingTree;
    }
}
