/// <summary>
/// Maps each World.BlockType to the record class that holds its extra state. A lookup table, filled
/// once by the static constructor, answers whether a block type needs such a record, and the switch
/// builds the matching record with the given item id. The table and the switch list the same block
/// types in the same order. A type added to one must be added to the other, or
/// DoesEnumNeedDataClass says true while SpawnDataClassForEnum returns null, or the reverse.
/// </summary>
public static class DataFactory {

	/// <summary>
	/// Indexed by the block type's integer value, where true means a record class exists for that
	/// type. Every entry not set below keeps the default false.
	/// </summary>
	private static bool[] hasData;
	
	/// <summary>
	/// Runs once, before the first use of any DataFactory member, so the table is complete before
	/// DoesEnumNeedDataClass reads it.
	/// </summary>
	static DataFactory() {
		// The 751 entries cover indexes 0 to 750. Every BlockType marked below must convert to an
		// int in that range, or its assignment throws IndexOutOfRangeException while the type
		// initializer runs. That then surfaces as TypeInitializationException on every later use
		// of DataFactory.
		hasData = new bool[751];
		// Each line marks one block type, using whatever int the enum value converts to as the
		// index. The order of lines has no effect, but it mirrors the switch cases below so the
		// two lists can be compared line by line.
		hasData[(int)World.BlockType.Armchair] = true;
		hasData[(int)World.BlockType.ArmChairLeopard] = true;
		hasData[(int)World.BlockType.ArrowSign] = true;
		hasData[(int)World.BlockType.ATM] = true;
		hasData[(int)World.BlockType.BarnDoor] = true;
		hasData[(int)World.BlockType.BarStool] = true;
		hasData[(int)World.BlockType.Bat] = true;
		hasData[(int)World.BlockType.Bathtub] = true;
		hasData[(int)World.BlockType.Bed] = true;
		hasData[(int)World.BlockType.BlackLeatherChair] = true;
		hasData[(int)World.BlockType.BonusDoorVIP] = true;
		hasData[(int)World.BlockType.Brazier] = true;
		hasData[(int)World.BlockType.Buzzsaw] = true;
		// Cake, CandleStand, CeilingLampWhite and CheckPoint records store no fields of their own
		// yet are marked, so true here only means a record class exists.
		hasData[(int)World.BlockType.Cake] = true;
		hasData[(int)World.BlockType.CandleStand] = true;
		// CastleDoor's record adds an isLocked flag, making it the first marked type here with a
		// field of its own.
		hasData[(int)World.BlockType.CastleDoor] = true;
		hasData[(int)World.BlockType.CeilingLampWhite] = true;
		hasData[(int)World.BlockType.CheckPoint] = true;
		hasData[(int)World.BlockType.Chicken] = true;
		hasData[(int)World.BlockType.Coffin] = true;
		hasData[(int)World.BlockType.Cow] = true;
		// Dice is marked because DiceData stores randomDiceNumber, while DiscoBall and DiscoBlock
		// below are marked even though their records keep only base data.
		hasData[(int)World.BlockType.Dice] = true;
		hasData[(int)World.BlockType.DiscoBall] = true;
		hasData[(int)World.BlockType.DiscoBlock] = true;
		hasData[(int)World.BlockType.Door] = true;
		hasData[(int)World.BlockType.DungeonDoor] = true;
		hasData[(int)World.BlockType.EntrancePortal] = true;
		hasData[(int)World.BlockType.FireBarrel] = true;
		hasData[(int)World.BlockType.Fireplace] = true;
		hasData[(int)World.BlockType.FireTrap] = true;
		hasData[(int)World.BlockType.FishBowl] = true;
		hasData[(int)World.BlockType.Fishtank] = true;
		hasData[(int)World.BlockType.FlatScreenTV] = true;
		hasData[(int)World.BlockType.FloorLamp] = true;
		hasData[(int)World.BlockType.Fountain] = true;
		hasData[(int)World.BlockType.Gargoyle] = true;
		hasData[(int)World.BlockType.GlassDoor] = true;
		hasData[(int)World.BlockType.GlassDoorTinted] = true;
		hasData[(int)World.BlockType.GlowingContainer] = true;
		hasData[(int)World.BlockType.GoldenToilet] = true;
		hasData[(int)World.BlockType.Gramophone] = true;
		hasData[(int)World.BlockType.GummyBearGreen] = true;
		hasData[(int)World.BlockType.GummyBearOrange] = true;
		hasData[(int)World.BlockType.GummyBearRed] = true;
		hasData[(int)World.BlockType.HatchMetal] = true;
		hasData[(int)World.BlockType.HatchWooden] = true;
		hasData[(int)World.BlockType.HauntedMirror] = true;
		hasData[(int)World.BlockType.HelloBot] = true;
		hasData[(int)World.BlockType.HotTub] = true;
		hasData[(int)World.BlockType.HugeMetalFan] = true;
		hasData[(int)World.BlockType.IronChandelier] = true;
		hasData[(int)World.BlockType.Lantern] = true;
		hasData[(int)World.BlockType.LavaLamp] = true;
		hasData[(int)World.BlockType.LEDSign] = true;
		hasData[(int)World.BlockType.LockDiamond] = true;
		hasData[(int)World.BlockType.LockGold] = true;
		hasData[(int)World.BlockType.LockLarge] = true;
		hasData[(int)World.BlockType.LockMedium] = true;
		hasData[(int)World.BlockType.LockSmall] = true;
		hasData[(int)World.BlockType.LockWorld] = true;
		hasData[(int)World.BlockType.MagicCauldron] = true;
		hasData[(int)World.BlockType.Mailbox] = true;
		hasData[(int)World.BlockType.ManekiNekoR] = true;
		hasData[(int)World.BlockType.MarbleFireplace] = true;
		hasData[(int)World.BlockType.MetalChairBlue] = true;
		hasData[(int)World.BlockType.MetalChairGreen] = true;
		hasData[(int)World.BlockType.MetalChairPink] = true;
		hasData[(int)World.BlockType.MetalChairRed] = true;
		hasData[(int)World.BlockType.MetalChairYellow] = true;
		hasData[(int)World.BlockType.MiniatureSpaceship] = true;
		hasData[(int)World.BlockType.MirrorWardrobe] = true;
		hasData[(int)World.BlockType.Mushroom] = true;
		hasData[(int)World.BlockType.NoteBoard] = true;
		hasData[(int)World.BlockType.OldTV] = true;
		hasData[(int)World.BlockType.OpenSign] = true;
		hasData[(int)World.BlockType.ParrotCage] = true;
		hasData[(int)World.BlockType.PennantBlack] = true;
		hasData[(int)World.BlockType.Portal] = true;
		hasData[(int)World.BlockType.RadioactiveBarrel] = true;
		hasData[(int)World.BlockType.Safe] = true;
		hasData[(int)World.BlockType.Sargophagus] = true;
		hasData[(int)World.BlockType.ScifiComputer] = true;
		hasData[(int)World.BlockType.ScifiDoor] = true;
		hasData[(int)World.BlockType.ScifiGenerator] = true;
		hasData[(int)World.BlockType.ScifiLights] = true;
		hasData[(int)World.BlockType.SellOMat] = true;
		hasData[(int)World.BlockType.Sheep] = true;
		hasData[(int)World.BlockType.Sign] = true;
		hasData[(int)World.BlockType.SkullBlock] = true;
		hasData[(int)World.BlockType.SmallChest] = true;
		hasData[(int)World.BlockType.SpikeTrap] = true;
		hasData[(int)World.BlockType.Stereos] = true;
		hasData[(int)World.BlockType.SwingChair] = true;
		hasData[(int)World.BlockType.Throne] = true;
		hasData[(int)World.BlockType.Torch] = true;
		hasData[(int)World.BlockType.TutorialBot] = true;
		hasData[(int)World.BlockType.TVChair] = true;
		hasData[(int)World.BlockType.VortexPortal] = true;
		hasData[(int)World.BlockType.Wardrobe] = true;
		hasData[(int)World.BlockType.WaterBed] = true;
		hasData[(int)World.BlockType.Whiteboard] = true;
		hasData[(int)World.BlockType.WinterBells] = true;
		hasData[(int)World.BlockType.WoodenChair] = true;
		// This is the last marked type; any BlockType not listed above stays false and gets null
		// from SpawnDataClassForEnum.
		hasData[(int)World.BlockType.YardLamp] = true;
	}

	/// <summary>
	/// Answers from the table without building a record. The enum value must lie in 0 to 750: a
	/// negative or larger value, such as an arbitrary int cast to BlockType, throws
	/// IndexOutOfRangeException instead of returning false.
	/// </summary>
	public static bool DoesEnumNeedDataClass(World.BlockType bt) {
		// Casts bt to int and reads that index, so a type marked in the static constructor gives
		// true and any other type in range gives false.
		return hasData[(int)bt];
	}

  /// <summary>
  /// Convenience overload that builds the record with item id 0, the same id the records'
  /// parameterless constructors pass on.
  /// </summary>
  public static WorldItemBase SpawnDataClassForEnum(World.BlockType bt) {
    return SpawnDataClassForEnum(bt, 0);
  }

  /// <summary>
  /// Builds a fresh record for the block type and hands it itemId; each shown record constructor
  /// passes that id together with its own BlockType to the base. Every call returns a new instance,
  /// so two calls never share state. Callers need a null check, because types outside the switch
  /// fall through to default.
  /// </summary>
  public static WorldItemBase SpawnDataClassForEnum(World.BlockType bt, int itemId) {
    // Case order has no effect on which record comes back; it follows the hasData list line for
    // line so the two can be checked side by side.
    switch (bt) {
      case World.BlockType.Armchair: return new ArmchairData(itemId);
      case World.BlockType.ArmChairLeopard: return new ArmChairLeopardData(itemId);
      case World.BlockType.ArrowSign: return new ArrowSignData(itemId);
      case World.BlockType.ATM: return new ATMData(itemId);
      case World.BlockType.BarnDoor: return new BarnDoorData(itemId);
      case World.BlockType.BarStool: return new BarStoolData(itemId);
      case World.BlockType.Bat: return new BatData(itemId);
      case World.BlockType.Bathtub: return new BathtubData(itemId);
      case World.BlockType.Bed: return new BedData(itemId);
      case World.BlockType.BlackLeatherChair: return new BlackLeatherChairData(itemId);
      case World.BlockType.BonusDoorVIP: return new BonusDoorVIPData(itemId);
      case World.BlockType.Brazier: return new BrazierData(itemId);
      case World.BlockType.Buzzsaw: return new BuzzsawData(itemId);
      // For example, SpawnDataClassForEnum(World.BlockType.Cake, 7) returns a CakeData built with
      // item id 7 and block type Cake. Its GetAsBSON later writes the base data with the type name
      // "CakeData".
      case World.BlockType.Cake: return new CakeData(itemId);
      case World.BlockType.CandleStand: return new CandleStandData(itemId);
      // CastleDoor returns a CastleDoorData that starts locked, because its isLocked field
      // defaults to true.
      case World.BlockType.CastleDoor: return new CastleDoorData(itemId);
      case World.BlockType.CeilingLampWhite: return new CeilingLampWhiteData(itemId);
      case World.BlockType.CheckPoint: return new CheckPointData(itemId);
      // Chicken and Cow both return records holding an isCollectableStateOn flag that starts
      // false.
      case World.BlockType.Chicken: return new ChickenData(itemId);
      // Coffin returns a CoffinData with isClosed and isPlayerIn false and an empty playerId until
      // SetViaBSON or its setters change them.
      case World.BlockType.Coffin: return new CoffinData(itemId);
      case World.BlockType.Cow: return new CowData(itemId);
      // Dice returns a DiceData whose randomDiceNumber starts at 2.
      case World.BlockType.Dice: return new DiceData(itemId);
      case World.BlockType.DiscoBall: return new DiscoBallData(itemId);
      case World.BlockType.DiscoBlock: return new DiscoBlockData(itemId);
      case World.BlockType.Door: return new DoorData(itemId);
      case World.BlockType.DungeonDoor: return new DungeonDoorData(itemId);
      case World.BlockType.EntrancePortal: return new EntrancePortalData(itemId);
      case World.BlockType.FireBarrel: return new FireBarrelData(itemId);
      case World.BlockType.Fireplace: return new FireplaceData(itemId);
      case World.BlockType.FireTrap: return new FireTrapData(itemId);
      case World.BlockType.FishBowl: return new FishBowlData(itemId);
      case World.BlockType.Fishtank: return new FishtankData(itemId);
      case World.BlockType.FlatScreenTV: return new FlatScreenTVData(itemId);
      case World.BlockType.FloorLamp: return new FloorLampData(itemId);
      case World.BlockType.Fountain: return new FountainData(itemId);
      case World.BlockType.Gargoyle: return new GargoyleData(itemId);
      case World.BlockType.GlassDoor: return new GlassDoorData(itemId);
      case World.BlockType.GlassDoorTinted: return new GlassDoorTintedData(itemId);
      case World.BlockType.GlowingContainer: return new GlowingContainerData(itemId);
      case World.BlockType.GoldenToilet: return new GoldenToiletData(itemId);
      case World.BlockType.Gramophone: return new GramophoneData(itemId);
      case World.BlockType.GummyBearGreen: return new GummyBearGreenData(itemId);
      case World.BlockType.GummyBearOrange: return new GummyBearOrangeData(itemId);
      case World.BlockType.GummyBearRed: return new GummyBearRedData(itemId);
      case World.BlockType.HatchMetal: return new HatchMetalData(itemId);
      case World.BlockType.HatchWooden: return new HatchWoodenData(itemId);
      case World.BlockType.HauntedMirror: return new HauntedMirrorData(itemId);
      case World.BlockType.HelloBot: return new HelloBotData(itemId);
      case World.BlockType.HotTub: return new HotTubData(itemId);
      case World.BlockType.HugeMetalFan: return new HugeMetalFanData(itemId);
      case World.BlockType.IronChandelier: return new IronChandelierData(itemId);
      case World.BlockType.Lantern: return new LanternData(itemId);
      case World.BlockType.LavaLamp: return new LavaLampData(itemId);
      case World.BlockType.LEDSign: return new LEDSignData(itemId);
      case World.BlockType.LockDiamond: return new LockDiamondData(itemId);
      case World.BlockType.LockGold: return new LockGoldData(itemId);
      case World.BlockType.LockLarge: return new LockLargeData(itemId);
      case World.BlockType.LockMedium: return new LockMediumData(itemId);
      case World.BlockType.LockSmall: return new LockSmallData(itemId);
      case World.BlockType.LockWorld: return new LockWorldData(itemId);
      case World.BlockType.MagicCauldron: return new MagicCauldronData(itemId);
      case World.BlockType.Mailbox: return new MailboxData(itemId);
      case World.BlockType.ManekiNekoR: return new ManekiNekoRData(itemId);
      case World.BlockType.MarbleFireplace: return new MarbleFireplaceData(itemId);
      case World.BlockType.MetalChairBlue: return new MetalChairBlueData(itemId);
      case World.BlockType.MetalChairGreen: return new MetalChairGreenData(itemId);
      case World.BlockType.MetalChairPink: return new MetalChairPinkData(itemId);
      case World.BlockType.MetalChairRed: return new MetalChairRedData(itemId);
      case World.BlockType.MetalChairYellow: return new MetalChairYellowData(itemId);
      case World.BlockType.MiniatureSpaceship: return new MiniatureSpaceshipData(itemId);
      case World.BlockType.MirrorWardrobe: return new MirrorWardrobeData(itemId);
      case World.BlockType.Mushroom: return new MushroomData(itemId);
      case World.BlockType.NoteBoard: return new NoteBoardData(itemId);
      case World.BlockType.OldTV: return new OldTVData(itemId);
      case World.BlockType.OpenSign: return new OpenSignData(itemId);
      case World.BlockType.ParrotCage: return new ParrotCageData(itemId);
      case World.BlockType.PennantBlack: return new PennantBlackData(itemId);
      case World.BlockType.Portal: return new PortalData(itemId);
      case World.BlockType.RadioactiveBarrel: return new RadioactiveBarrelData(itemId);
      case World.BlockType.Safe: return new SafeData(itemId);
      case World.BlockType.Sargophagus: return new SargophagusData(itemId);
      case World.BlockType.ScifiComputer: return new ScifiComputerData(itemId);
      case World.BlockType.ScifiDoor: return new ScifiDoorData(itemId);
      case World.BlockType.ScifiGenerator: return new ScifiGeneratorData(itemId);
      case World.BlockType.ScifiLights: return new ScifiLightsData(itemId);
      case World.BlockType.SellOMat: return new SellOMatData(itemId);
      case World.BlockType.Sheep: return new SheepData(itemId);
      case World.BlockType.Sign: return new SignData(itemId);
      case World.BlockType.SkullBlock: return new SkullBlockData(itemId);
      case World.BlockType.SmallChest: return new SmallChestData(itemId);
      case World.BlockType.SpikeTrap: return new SpikeTrapData(itemId);
      case World.BlockType.Stereos: return new StereosData(itemId);
      case World.BlockType.SwingChair: return new SwingChairData(itemId);
      case World.BlockType.Throne: return new ThroneData(itemId);
      case World.BlockType.Torch: return new TorchData(itemId);
      case World.BlockType.TutorialBot: return new TutorialBotData(itemId);
      case World.BlockType.TVChair: return new TVChairData(itemId);
      case World.BlockType.VortexPortal: return new VortexPortalData(itemId);
      case World.BlockType.Wardrobe: return new WardrobeData(itemId);
      case World.BlockType.WaterBed: return new WaterBedData(itemId);
      case World.BlockType.Whiteboard: return new WhiteboardData(itemId);
      case World.BlockType.WinterBells: return new WinterBellsData(itemId);
      case World.BlockType.WoodenChair: return new WoodenChairData(itemId);
      case World.BlockType.YardLamp: return new YardLampData(itemId);
      // Block types with no record class, and any int cast to BlockType that matches no case, land
      // here and yield null rather than an exception. This differs from DoesEnumNeedDataClass,
      // which throws for values outside its table.
      default: return null;
    }
  }
}
