// The wrench on world items and the locks, from the start: the wrench taken from the belt and a
// world item tapped opens its settings, the settings saved reach the server stand-in; a lock's
// rights, kicking and banning visitors, and locks converted into others.
using System;
using Kernys.Bson;
using Prime31;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Vector2i = BasicTypes.Vector2i;

public class WrenchTests
{
    const string WorldName = "WRENCHWORLD";
    const string Me = Host.ReturningPlayerId;

    static WorldController Controller => ControllerHelper.worldController;

    static bool InWorld()
    {
        return ControllerHelper.networkClient != null && ControllerHelper.networkClient.playerConnectionStatus == PlayerConnectionStatus.InRoom
            && Controller != null && Controller.player != null && Controller.player.gameObject.activeInHierarchy
            && Controller.player.GetComponent<CharacterController2D>().isGrounded;
    }

    // A finger tapping the world at a map point (on the screen where the main camera shows it).
    internal static void Tap(Start start, Vector2i mapPoint)
    {
        Vector3 screen = ControllerHelper.mainCamera.WorldToScreenPoint(Controller.ConvertMapPointToWorldPoint(mapPoint));
        InputHost.Press(0, new Vector2(screen.x, screen.y));
        start.RunUntil(() => false, 0.1f);
        InputHost.Release(0);
        start.RunUntil(() => false, 0.1f);
    }

    // A finger on a UI object (a button, a slot), lifted a moment later.
    static void Press(Start start, GameObject target)
    {
        InputHost.Press(0, new Vector2(640f, 100f), target);
        start.RunUntil(() => false, 0.1f);
        InputHost.Release(0);
        start.RunUntil(() => false, 0.1f);
    }

    static BeltControl Belt => ControllerHelper.gameplayUI.GetInventoryControl().transform.parent.GetComponentInChildren<BeltControl>();

    // The wrench's slot is the belt's second tool slot.
    internal static void TakeWrench(Start start)
    {
        Transform wrench = null;
        int tools = 0;
        foreach (Transform child in Belt.transform)
        {
            if (child.name == "BeltMain" && ++tools == 2) wrench = child;
        }
        Press(start, wrench.Find("Button").gameObject);
        Assert.Equal(WorldController.SelectedTool.ToolWrench, Controller.selectedTool);
    }

    static Transform Menu<T>() => Menu(typeof(T));

    static Transform Menu(Type menu) => ControllerHelper.rootUI.GetMenufromCache(menu).transform;

    // The menu on top and shown (its buttons answer then).
    static bool IsOpen<T>() where T : BaseMenuUI => IsOpen(typeof(T));

    static bool IsOpen(Type menu)
    {
        return ControllerHelper.rootUI.GetTopMostMenuItem() == menu && ControllerHelper.rootUI.GetMenufromCache(menu).GetTweenState() == MenuTweenState.Visible;
    }

    static void WaitOpen<T>(Start start) where T : BaseMenuUI => WaitOpen(start, typeof(T));

    static void WaitOpen(Start start, Type menu)
    {
        Assert.True(start.RunUntil(() => IsOpen(menu), 3f), menu.Name + " not open");
    }

    static void WaitClosed(Start start, Type menu)
    {
        Assert.True(start.RunUntil(() => !ControllerHelper.rootUI.DoesOrderOfMenusContain(menu)
            && ControllerHelper.rootUI.GetMenufromCache(menu).GetTweenState() == MenuTweenState.Hidden, 2f), menu.Name + " not closed");
    }

    // The wrench on the world item at the map point: its settings open.
    static void Wrench<T>(Start start, Vector2i mapPoint) where T : BaseMenuUI
    {
        Tap(start, mapPoint);
        WaitOpen<T>(start);
    }

    static void Click<T>(Start start, string path) => Click(start, typeof(T), path);

    static void Click(Start start, Type menu, string path)
    {
        Press(start, Menu(menu).Find(path).gameObject);
    }

    static TMP_InputField Field<T>(string path) => Menu<T>().Find(path).GetComponent<TMP_InputField>();

    // Types into the field and ends the edit (enter).
    static void Type(TMP_InputField field, string text)
    {
        field.text = string.Empty;
        field.SimulateTyping(text);
        field.OnSubmit(null);
    }

    static BSONValue Saved(Start start, Vector2i mapPoint, string key)
    {
        BSONObject item = start.Host.GameServer.GetWorldItem(WorldName, mapPoint.x, mapPoint.y);
        return item != null && item.ContainsKey(key) ? item[key] : null;
    }

    // Waits until the server keeps the value for the world item's key.
    static void WaitSaved(Start start, Vector2i mapPoint, string key, Func<BSONValue, bool> check)
    {
        Assert.True(start.RunUntil(() => { var value = Saved(start, mapPoint, key); return value != null && check(value); }, 2f), key + " not saved");
    }

    [Fact]
    public void WrenchASignAndItsTextShowsToThoseWhoWalkToIt()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            var (x, y) = server.GetSpawnPoint(WorldName);
            var sign = new Vector2i(x + 2, y);
            server.PutWorldItem(WorldName, sign.x, sign.y, (int)World.BlockType.Sign);
            server.SetWorldItemValue(WorldName, sign.x, sign.y, "text", "Old text");
            server.PutSeed(WorldName, x + 1, y, (int)World.BlockType.SoilBlock, 600);
            Assert.True(start.RunUntil(InWorld, 20f));

            // The wrench on the sign: its text shows, the new one typed and accepted goes to the server.
            TakeWrench(start);
            Wrench<ItemSignUI>(start, sign);
            var field = Field<ItemSignUI>("MessageInputField");
            Assert.Equal("Old text", field.text);
            Type(field, "Welcome home");
            Click<ItemSignUI>(start, "PositiveButton");
            WaitSaved(start, sign, "text", value => value.stringValue == "Welcome home");
            Assert.Equal("Welcome home", ((ISign)Controller.world.GetWorldItemData(sign)).GetText());
            Assert.False(IsOpen<ItemSignUI>());

            // Walking to the sign: the growing tree on the way shows how long it still grows, and
            // standing at the sign shows its text over it.
            var right = ControllerHelper.gameplayUI.transform.Find("MoveAndActionButtonsParent/-- Movement Buttons --/RightMoveButtonX").gameObject;
            InputHost.Press(0, new Vector2(200f, 100f), right);
            Assert.True(start.RunUntil(() => TreeText() != null, 3f), "no tree text");
            Assert.Contains(TextManager.GetBlockTypeName(World.BlockType.SoilBlock), TreeText());
            Assert.True(start.RunUntil(() => Controller.player.GetPlayerMapPoint() == sign, 3f), "not at the sign");
            InputHost.Release(0);
            Assert.True(start.RunUntil(() => SignBubbleText() == "Welcome home", 2f), "no sign text");
        }
    }

    [Fact]
    public void ASignTextWithAnUnclosedTagIsKept()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            var (x, y) = server.GetSpawnPoint(WorldName);
            var sign = new Vector2i(x + 2, y);
            server.PutWorldItem(WorldName, sign.x, sign.y, (int)World.BlockType.Sign);
            Assert.True(start.RunUntil(InWorld, 20f));

            TakeWrench(start);
            Wrench<ItemSignUI>(start, sign);
            Type(Field<ItemSignUI>("MessageInputField"), "Press <space to jump");
            Click<ItemSignUI>(start, "PositiveButton");
            WaitSaved(start, sign, "text", value => value.stringValue == "Press <space to jump");
        }
    }

    [Fact]
    public void AHelloBotGreetsOneWhoComesForAWhile()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            var (x, y) = server.GetSpawnPoint(WorldName);
            server.PutWorldItem(WorldName, x + 3, y, (int)World.BlockType.HelloBot);
            server.SetWorldItemValue(WorldName, x + 3, y, "text", "Hello there");
            Assert.True(start.RunUntil(InWorld, 20f));
            Assert.True(start.RunUntil(() => SignBubbleText() == "Hello there", 2f), "no greeting");
            Assert.True(start.RunUntil(() => SignBubbleText() == null, 7f), "the greeting stays");
        }
    }

    [Fact]
    public void DoorAndPortalSettingsAreSavedAndAPortalLeadsOnlyToAValidWorldName()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            var (x, y) = server.GetSpawnPoint(WorldName);
            var door = new Vector2i(x + 2, y);
            var portal = new Vector2i(x - 2, y);
            server.PutWorldItem(WorldName, door.x, door.y, (int)World.BlockType.Door);
            server.PutWorldItem(WorldName, portal.x, portal.y, (int)World.BlockType.Portal);
            Assert.True(start.RunUntil(InWorld, 20f));
            TakeWrench(start);

            // A new door is locked (only its owner uses it); opened, anyone does.
            var doorData = (IDoor)Controller.world.GetWorldItemData(door);
            Assert.True(doorData.GetIsLocked());
            Wrench<ItemDoorUI>(start, door);
            Click<ItemDoorUI>(start, "OpenToggleButton");
            Assert.Equal("Anyone can use this door", Menu<ItemDoorUI>().Find("OpenText").GetComponent<TextMeshProUGUI>().text);
            Click<ItemDoorUI>(start, "PositiveButton");
            WaitSaved(start, door, "isLocked", value => !value.boolValue);
            Assert.False(doorData.GetIsLocked());

            // A world name with a space is no world: the accept button is off until the name is one.
            Wrench<PortalMenuUI>(start, portal);
            Type(Field<PortalMenuUI>("TargetWorldInputfield"), "NO WORLD");
            var accept = Menu<PortalMenuUI>().Find("PositiveButton").GetComponent<Button>();
            Assert.False(accept.enabled);
            var bubble = UnityEngine.Object.FindObjectOfType<WorldHelperBubble>();
            Assert.True(bubble != null && bubble.gameObject.activeInHierarchy, "no helper bubble");
            Assert.Equal("Illegal characters.", bubble.transform.Find("Label").GetComponent<TextMeshProUGUI>().text);
            Click<PortalMenuUI>(start, "PositiveButton");
            Assert.True(IsOpen<PortalMenuUI>());
            Type(Field<PortalMenuUI>("TargetWorldInputfield"), "OTHERWORLD");
            Type(Field<PortalMenuUI>("TargetIDInputField"), "GATE1");
            Type(Field<PortalMenuUI>("PortalNameInputfield"), "To the other world");
            Assert.True(accept.enabled);
            Click<PortalMenuUI>(start, "OpenToggleButton");
            Click<PortalMenuUI>(start, "PositiveButton");
            WaitSaved(start, portal, "targetWorldID", value => value.stringValue == "OTHERWORLD");
            Assert.Equal("GATE1", Saved(start, portal, "targetEntryPointID").stringValue);
            Assert.Equal("To the other world", Saved(start, portal, "name").stringValue);
            Assert.True(Saved(start, portal, "isLocked").boolValue);
            var portalData = (IPortal)Controller.world.GetWorldItemData(portal);
            Assert.Equal("OTHERWORLD", portalData.GetTargetWorldID());
            Assert.True(portalData.GetIsLocked());
        }
    }

    // The object named so among the menu's objects.
    static GameObject Row<T>(string name)
    {
        foreach (var child in Menu<T>().GetComponentsInChildren<Transform>(true))
        {
            if (child.name == name) return child.gameObject;
        }
        return null;
    }

    static bool Visible(string userId) => NetworkPlayers.IsPlayerInWorld(userId);

    // Whether the player may break or set what is at the map point, by the world's rights.
    static bool MayModify(Vector2i mapPoint, string userId)
    {
        return Controller.world.DoesPlayerHaveRightToModifyMapPoint(mapPoint, userId, true, World.BlockType.None, null);
    }

    [Fact]
    public void TheWorldLockOwnerGivesRightsAndKicksAndBansVisitors()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            var (x, y) = server.GetSpawnPoint(WorldName);
            var worldLock = new Vector2i(x + 2, y);
            server.PutLock(WorldName, worldLock.x, worldLock.y, (int)World.BlockType.LockWorld, Me);
            string friend = server.AddBot(WorldName, "Friend", x - 6, y);
            string stranger = server.AddBot(WorldName, "Stranger", x - 7, y);
            string pest = server.AddBot(WorldName, "Pest", x - 8, y);
            Assert.True(start.RunUntil(() => InWorld() && Visible(friend) && Visible(stranger) && Visible(pest), 20f));
            var soil = new Vector2i(x - 3, y - 1);
            Assert.True(MayModify(soil, StaticPlayer.playerData.playerId));
            Assert.False(MayModify(soil, friend));

            // The rights given to the friend in the lock's rights list reach the server, and the
            // friend may build in the world from then on; the others still may not.
            TakeWrench(start);
            Wrench<ItemLockWorldUI>(start, worldLock);
            string friendRow = "ButtonRights " + PlayerIdNameHelper.CombineIdAndName(friend, "Friend");

            // Rights given and then cancelled stay as they were.
            Click<ItemLockWorldUI>(start, "EditRightsButton");
            WaitOpen<LockRightsUI>(start);
            Press(start, Row<LockRightsUI>(friendRow));
            Click<LockRightsUI>(start, "NegativeButton");
            WaitClosed(start, typeof(LockRightsUI));
            Assert.False(MayModify(soil, friend));
            Assert.Empty(Saved(start, worldLock, "playersWhoHaveAccessToLock").stringListValue);

            Click<ItemLockWorldUI>(start, "EditRightsButton");
            WaitOpen<LockRightsUI>(start);
            Press(start, Row<LockRightsUI>(friendRow));
            Click<LockRightsUI>(start, "PositiveButton");
            WaitSaved(start, worldLock, "playersWhoHaveAccessToLock", value => value.stringListValue.Count == 1
                && PlayerIdNameHelper.GetPlayerIdFromCombined(value.stringListValue[0]) == friend);
            Assert.True(MayModify(soil, friend));
            Assert.False(MayModify(soil, stranger));
            Assert.Equal("You and 1 other players.", Menu<ItemLockWorldUI>().Find("RightsText").GetComponent<TextMeshProUGUI>().text);

            // The stranger kicked and the pest banned: both leave the world, the pest for good; the
            // friend with rights is not on the list.
            WaitOpen<ItemLockWorldUI>(start);
            Click<ItemLockWorldUI>(start, "BanKickButton");
            WaitOpen<LockBanKickUI>(start);
            Assert.Null(Row<LockBanKickUI>("ButtonKickBan " + PlayerIdNameHelper.CombineIdAndName(friend, "Friend")));
            Press(start, Row<LockBanKickUI>("ButtonKickBan " + PlayerIdNameHelper.CombineIdAndName(stranger, "Stranger")));
            Click<LockBanKickUI>(start, "PopupBG/BanHeaderBG");
            Press(start, Row<LockBanKickUI>("ButtonKickBan " + PlayerIdNameHelper.CombineIdAndName(pest, "Pest")));
            Click<LockBanKickUI>(start, "PositiveButton");
            Assert.True(start.RunUntil(() => !Visible(stranger) && !Visible(pest), 2f), "not kicked");
            Assert.True(Visible(friend));
            Assert.Null(server.GetPlayerPlace("bot-Stranger").world);
            Assert.Null(server.GetPlayerPlace("bot-Pest").world);
            Assert.False(server.IsBannedFromWorld("bot-Stranger", WorldName));
            Assert.True(server.IsBannedFromWorld("bot-Pest", WorldName));

            // Back at the lock's settings: opened to everyone, and no hitting.
            WaitOpen<ItemLockWorldUI>(start);
            Click<ItemLockWorldUI>(start, "OpenToggleButton");
            Click<ItemLockWorldUI>(start, "PunchingToggleButton");
            Click<ItemLockWorldUI>(start, "PositiveButton");
            WaitSaved(start, worldLock, "isOpen", value => value.boolValue);
            Assert.False(Saved(start, worldLock, "punchingAllowed").boolValue);
            Assert.True(MayModify(soil, stranger));
            Assert.False(Controller.world.GetLockWorldHelper().GetIsPunchingAllowed());
        }
    }

    // A tip over the game (the first item of a kind got or selected) closes on a tap on it once it
    // says so (after two seconds).
    static void CloseTip(Start start)
    {
        if (ControllerHelper.rootUI.GetTopMostMenuItem() != typeof(InstructionPopupUI)) return;
        start.RunUntil(() => false, 2.2f);
        Press(start, ControllerHelper.rootUI.GetMenufromCache(typeof(InstructionPopupUI)).gameObject);
        Assert.NotEqual(typeof(InstructionPopupUI), ControllerHelper.rootUI.GetTopMostMenuItem());
    }

    // The texts floating over the world (the notifications).
    static bool Notified(string text)
    {
        foreach (var shown in UnityEngine.Object.FindObjectsOfType<TextMeshPro>())
        {
            if (shown.gameObject.activeInHierarchy && shown.text == text) return true;
        }
        return false;
    }

    [Fact]
    public void InAWorldLockedBySomeoneElseTheWrenchOpensNothingAndNamesTheOwner()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            var (x, y) = server.GetSpawnPoint(WorldName);
            server.AddReturningPlayer("lock-owner", "OWNER");
            server.PutLock(WorldName, x + 3, y, (int)World.BlockType.LockWorld, "lock-owner");
            var sign = new Vector2i(x + 2, y);
            server.PutWorldItem(WorldName, sign.x, sign.y, (int)World.BlockType.Sign);
            Assert.True(start.RunUntil(InWorld, 20f));
            Assert.False(MayModify(sign, StaticPlayer.playerData.playerId));

            TakeWrench(start);
            Tap(start, sign);
            Assert.True(start.RunUntil(() => Notified("Owner: OWNER"), 1f), "owner not shown");
            Tap(start, new Vector2i(x + 3, y));
            start.RunUntil(() => false, 0.5f);
            Assert.Equal(typeof(GameplayUI), ControllerHelper.rootUI.GetTopMostMenuItem());
        }
    }

    // The inventory drawer's slot of the item pressed, as the user selects it.
    static void SelectItem(Start start, World.BlockType blockType, PlayerData.InventoryItemType itemType)
    {
        var slot = ControllerHelper.gameplayUI.GetInventoryControl().GetTransformWithInventoryKey(new PlayerData.InventoryKey(blockType, itemType));
        Press(start, slot.Find("Button").gameObject);
        CloseTip(start);
    }

    [Fact]
    public void ASmallLockSetIsTheSettersAndOpenedLetsOthersBuildInItsArea()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            var (x, y) = server.GetSpawnPoint(WorldName);
            server.GiveItem(Me, (int)World.BlockType.LockSmall, (int)PlayerData.InventoryItemType.Block, 1);
            string builder = server.AddBot(WorldName, "Builder", x - 6, y);
            Assert.True(start.RunUntil(() => InWorld() && Visible(builder), 20f));

            // The lock set: the server makes it the setter's, and it claims the area around it.
            var smallLock = new Vector2i(x + 2, y);
            Press(start, ControllerHelper.gameplayUI.GetInventoryControl().transform.Find("UIDrawerButtonX").gameObject);
            SelectItem(start, World.BlockType.LockSmall, PlayerData.InventoryItemType.Block);
            Tap(start, smallLock);
            WaitSaved(start, smallLock, "playerWhoOwnsLockId", value => value.stringValue == StaticPlayer.playerData.playerId);
            var lockData = (ILockSmall)Controller.world.GetWorldItemData(smallLock);
            Assert.True(start.RunUntil(() => lockData.GetPlayerWhoOwnsLockId() == StaticPlayer.playerData.playerId, 2f), "not the setter's");
            Assert.Equal(World.GetLockSmallAreaSize(World.BlockType.LockSmall), lockData.GetLockMapPoints().Count);
            var soil = new Vector2i(x + 2, y - 1);
            Assert.Same(lockData, Controller.world.GetLockSmallOfMapPoint(soil));
            Assert.False(MayModify(soil, builder));
            Assert.True(MayModify(new Vector2i(x - 6, y - 1), builder));

            // Opened by its owner: anyone builds in its area.
            TakeWrench(start);
            Wrench<ItemLockSmallUI>(start, smallLock);
            Click<ItemLockSmallUI>(start, "OpenToggleButton");
            Click<ItemLockSmallUI>(start, "PositiveButtonX");
            WaitSaved(start, smallLock, "isOpen", value => value.boolValue);
            Assert.True(MayModify(soil, builder));
            Assert.False(MayModify(smallLock, builder));
        }
    }

    static PlayerData.InventoryKey Key(World.BlockType blockType) => new PlayerData.InventoryKey(blockType);

    static int ServerCount(Start start, World.BlockType blockType)
    {
        var key = Key(blockType);
        return start.Host.GameServer.GetItemCount(Me, (int)key.blockType, (int)key.itemType);
    }

    // The conversion screen for the lock, opened by code: nothing opens it in this version (README).
    static void OpenConversion(Start start, World.BlockType lockType, bool compress)
    {
        CompressWorldLockUI.SetCompressWorldLockUIValues(Key(lockType), compress);
        ControllerHelper.rootUI.OnOrOffMenu(typeof(CompressWorldLockUI));
        WaitOpen<CompressWorldLockUI>(start);
    }

    [Fact]
    public void AHundredWorldLocksCompressIntoAPlatinumLockAndBack()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            var worldLock = Key(World.BlockType.LockWorld);
            server.GiveItem(Me, (int)worldLock.blockType, (int)worldLock.itemType, ConfigData.worldLockConversionRate);
            Assert.True(start.RunUntil(InWorld, 20f));

            OpenConversion(start, World.BlockType.LockWorld, true);
            Click<CompressWorldLockUI>(start, "ConvertButton");
            Assert.True(start.RunUntil(() => StaticPlayer.playerData.GetCount(Key(World.BlockType.LockPlatinum)) == 1, 2f), "no platinum lock");
            Assert.Equal(0, StaticPlayer.playerData.GetCount(worldLock));
            Assert.Equal(1, ServerCount(start, World.BlockType.LockPlatinum));
            Assert.Equal(0, ServerCount(start, World.BlockType.LockWorld));
            Assert.True(start.RunUntil(() => !ControllerHelper.rootUI.DoesOrderOfMenusContain(typeof(CompressWorldLockUI)), 3f), "conversion not closed");
            // The first platinum lock got brings a tip.
            Assert.True(start.RunUntil(() => ControllerHelper.rootUI.GetTopMostMenuItem() == typeof(InstructionPopupUI), 2f), "no tip");
            CloseTip(start);

            OpenConversion(start, World.BlockType.LockPlatinum, false);
            Click<CompressWorldLockUI>(start, "ConvertButton");
            Assert.True(start.RunUntil(() => StaticPlayer.playerData.GetCount(worldLock) == ConfigData.worldLockConversionRate, 2f), "no world locks back");
            Assert.Equal(0, StaticPlayer.playerData.GetCount(Key(World.BlockType.LockPlatinum)));
            Assert.Equal(ConfigData.worldLockConversionRate, ServerCount(start, World.BlockType.LockWorld));
            Assert.Equal(0, ServerCount(start, World.BlockType.LockPlatinum));
        }
    }

    [Fact]
    public void TooFewWorldLocksAreNotCompressed()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            var worldLock = Key(World.BlockType.LockWorld);
            server.GiveItem(Me, (int)worldLock.blockType, (int)worldLock.itemType, 10);
            Assert.True(start.RunUntil(InWorld, 20f));

            OpenConversion(start, World.BlockType.LockWorld, true);
            Click<CompressWorldLockUI>(start, "ConvertButton");
            WaitOpen<BluePopupUI>(start);
            start.RunUntil(() => false, 0.5f);
            Assert.Equal(10, StaticPlayer.playerData.GetCount(worldLock));
            Assert.Equal(10, ServerCount(start, World.BlockType.LockWorld));
            Assert.Equal(0, ServerCount(start, World.BlockType.LockPlatinum));
        }
    }

    // A world item's settings: the block, where it stands from the spawn point, the menu the wrench
    // opens, what the user changes there before accepting, and what the server then keeps.
    sealed class ItemRow
    {
        public World.BlockType block;
        public int dx, dy;
        public Type menu;
        public string[] clicks;
        public string key;
        public Func<BSONValue, bool> saved;
    }

    static bool IsDirection(BSONValue value, BlockDirection direction) => value.int32Value == (int)direction;

    [Fact]
    public void EachItemTheWrenchOpensSavesItsSettings()
    {
        var rows = new[]
        {
            new ItemRow { block = World.BlockType.ArrowSign, dx = 1, menu = typeof(ItemArrowSignUI), clicks = new[] { "ArrowScaleGroup/ArrowSignButton2", "PositiveButton" },
                key = "blockDirection", saved = value => IsDirection(value, BlockDirection.Up) },
            new ItemRow { block = World.BlockType.Torch, dx = 2, menu = typeof(ItemTorchUI), clicks = new[] { "TorchScaleGroup/TorchLeftButton", "PositiveButton" },
                key = "blockDirection", saved = value => IsDirection(value, BlockDirection.Left) },
            new ItemRow { block = World.BlockType.SpikeTrap, dx = 2, dy = 2, menu = typeof(ItemTrapUI), clicks = new[] { "TrapScaleGroup/TrapButton3", "SyncButtons/SyncButton2", "PositiveButton" },
                key = "trapSyncIndex", saved = value => value.int32Value == 2 },
            new ItemRow { block = World.BlockType.HugeMetalFan, dx = -2, dy = 2, menu = typeof(ItemMetalFanUI), clicks = new[] { "MetalFanScaleGroup/MetalFanLeftButton", "PositiveButtonX" },
                key = "blockDirection", saved = value => IsDirection(value, BlockDirection.Left) },
            new ItemRow { block = World.BlockType.Gramophone, dx = 3, menu = typeof(ItemMusicUI), clicks = new[] { "NextSongButton", "PositiveButtonX" } },
            new ItemRow { block = World.BlockType.SmallChest, dx = -1, menu = typeof(ItemStorageUI), clicks = new[] { "PopupBG/BodyBG/StorageBlueBG/StorageScaleGroup/StorageSlot 00/Button", "PopupBG/PositiveButton" },
                key = "storageItemsAmounts", saved = value => value.int32ListValue.Count == 0 },
        };
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            var (x, y) = server.GetSpawnPoint(WorldName);
            foreach (var row in rows)
            {
                server.PutWorldItem(WorldName, x + row.dx, y + row.dy, (int)row.block);
            }
            // The trap laid out facing up, the torch burning, a sand block kept in the chest.
            server.SetWorldItemValue(WorldName, x + 2, y + 2, "blockDirection", (int)BlockDirection.Up);
            server.SetWorldItemValue(WorldName, x + 2, y, "isFlameOn", true);
            var sand = Key(World.BlockType.Sand);
            server.SetWorldItemValue(WorldName, x - 1, y, "storageItemsAsInventoryKeys", new System.Collections.Generic.List<int> { PlayerData.InventoryKey.InventoryKeyToInt(sand) });
            server.SetWorldItemValue(WorldName, x - 1, y, "storageItemsAmounts", new System.Collections.Generic.List<int> { 1 });
            Assert.True(start.RunUntil(InWorld, 20f));
            TakeWrench(start);

            foreach (var row in rows)
            {
                var at = new Vector2i(x + row.dx, y + row.dy);
                Tap(start, at);
                WaitOpen(start, row.menu);
                foreach (var click in row.clicks)
                {
                    Click(start, row.menu, click);
                }
                WaitClosed(start, row.menu);
                if (row.key != null)
                {
                    WaitSaved(start, at, row.key, row.saved);
                }
            }

            // The music chosen plays in the world; the sand taken from the chest is in the inventory.
            Assert.True(start.RunUntil(() => server.GetMusicIndex(WorldName) == 1, 2f), "music not saved");
            Assert.Equal(1, Controller.world.musicIndex);
            Assert.Equal(1, StaticPlayer.playerData.GetCount(sand));
            Assert.Equal(1, ServerCount(start, World.BlockType.Sand));
            Assert.Equal(2, ((ITrap)Controller.world.GetWorldItemData(new Vector2i(x + 2, y + 2))).GetTrapSyncIndex());
            Assert.True(Saved(start, new Vector2i(x + 2, y), "isFlameOn").boolValue, "the torch went out");
        }
    }

    // Slides the amount in the slider menu and accepts it.
    static void Slide(Start start, int value)
    {
        WaitOpen<SliderUI>(start);
        Menu<SliderUI>().Find("SliderItems/Slider").GetComponent<Slider>().value = value;
        Click<SliderUI>(start, "BottomItems/PositiveButton");
    }

    static void Show(Type menu) => ControllerHelper.rootUI.OnOrOffMenu(menu);

    // Waits until the camera, which follows the player and makes room for the drawers, stands still.
    static void WaitCameraStill(Start start)
    {
        Transform camera = ControllerHelper.mainCamera.transform;
        Vector3 was;
        int waits = 0;
        do
        {
            was = camera.position;
            start.RunUntil(() => false, 0.1f);
        } while ((camera.position - was).sqrMagnitude > 1e-4f && ++waits < 30);
    }

    // A world item screen: its block, where it stands from the spawn point and its record's class
    // (the wrench on it opens the screen), or for a screen no block opens in this version how it is
    // opened (values set, menu shown); what the user does there, and what the server then keeps.
    sealed class ScreenRow
    {
        public Type menu;
        public World.BlockType block;
        public int dx, dy;
        public string className;
        public Action open;
        public Action<Start> edit;
        public Func<Start, Vector2i, bool> saved;
    }

    [Fact]
    public void TheWrenchOpensEachOtherItemScreenAndItSavesItsSettings()
    {
        var rows = new[]
        {
            new ScreenRow { menu = typeof(ItemGiftBoxUI), block = World.BlockType.GiftBox, dx = 1, className = nameof(GiftBoxData),
                edit = start => { Click<ItemGiftBoxUI>(start, "PopupBG/SetAmountButton"); Slide(start, 3); WaitOpen<ItemGiftBoxUI>(start); Click<ItemGiftBoxUI>(start, "PopupBG/PositiveButton"); },
                saved = (start, at) => Saved(start, at, "takeAmount")?.int32Value == 3 },
            new ScreenRow { menu = typeof(ItemDeathCounterUI), block = World.BlockType.DeathCounter, dx = 2,
                edit = start => { Click<ItemDeathCounterUI>(start, "AdjustButton"); Slide(start, 5); WaitOpen<ItemDeathCounterUI>(start); Click<ItemDeathCounterUI>(start, "PositiveButton"); },
                saved = (start, at) => start.Host.GameServer.GetWorldValue(WorldName, "PlayerMaxDeathsCount") == 5 && Controller.world.GetPlayerMaxDeathsCount() == 5 },
            new ScreenRow { menu = typeof(ItemBattleBarrierUI), block = World.BlockType.BattleBarrierBasic, dx = 3, className = nameof(BattleBarrierBasicData),
                edit = start => { Click<ItemBattleBarrierUI>(start, "OpenToggleButton"); Click<ItemBattleBarrierUI>(start, "PositiveButton"); },
                saved = (start, at) => Saved(start, at, "isOpen")?.boolValue == true },
            new ScreenRow { menu = typeof(ItemRatingBoardUI),
                open = () => ItemRatingBoardUI.SetRatingBoardValues(Controller.world),
                edit = start => { Click<ItemRatingBoardUI>(start, "RatingGroup/Star4"); Click<ItemRatingBoardUI>(start, "PositiveButton"); },
                saved = (start, at) => start.Host.GameServer.GetWorldValue(WorldName, "Rating " + StaticPlayer.playerData.playerId) == 4 },
            new ScreenRow { menu = typeof(ItemScoreBoardUI), block = World.BlockType.ScoreBoard, dx = -1,
                edit = start => { Click<ItemScoreBoardUI>(start, "ResetButton"); WaitOpen<PopupUI>(start); Click<PopupUI>(start, "PositiveButton"); },
                saved = (start, at) => start.Host.GameServer.GetRaceScoreCount(WorldName) == 0 },
            new ScreenRow { menu = typeof(ItemAmateurRadioUI), block = World.BlockType.AmateurRadio, dx = -2, className = nameof(AmateurRadioData),
                edit = start => { Click<ItemAmateurRadioUI>(start, "TuneButton"); Slide(start, 900); WaitOpen<ItemAmateurRadioUI>(start); Click<ItemAmateurRadioUI>(start, "NegativeButton"); },
                saved = (start, at) => Saved(start, at, "frequency")?.int32Value == 900 },
            new ScreenRow { menu = typeof(ItemDemonAltarUI), block = World.BlockType.DemonAltar, dx = -3,
                edit = start =>
                {
                    Assert.Equal(TextManager.GetBlockTypeName(World.BlockType.DemonAltar), Menu<ItemDemonAltarUI>().Find("HeaderText").GetComponent<TextMeshProUGUI>().text);
                    Click<ItemDemonAltarUI>(start, "CloseButton");
                },
                saved = (start, at) => true },
            new ScreenRow { menu = typeof(ItemQuestNPCUI), block = World.BlockType.QuestNPC, dx = 1, dy = 2, className = nameof(QuestNPCData),
                edit = start => { Click<ItemQuestNPCUI>(start, "QuestNPCScaleGroup/QuestNPCRightButton"); Click<ItemQuestNPCUI>(start, "PositiveButton"); },
                saved = (start, at) => Saved(start, at, "blockDirection")?.int32Value == (int)BlockDirection.Right },
            new ScreenRow { menu = typeof(ItemRuleUI), block = World.BlockType.RuleBot, dx = 2, dy = 2, className = nameof(RuleBotData),
                edit = start => { Click<ItemRuleUI>(start, "DoubleJumpToggleButton"); Click<ItemRuleUI>(start, "PositiveButton"); },
                saved = (start, at) => Saved(start, at, "isDoubleJumpAllowed")?.boolValue == false },
            new ScreenRow { menu = typeof(AIEnemySpawnerUI), block = World.BlockType.AIEnemySpawnerBasic, dx = -1, dy = 2, className = nameof(AIEnemySpawnerBasicData),
                edit = start => { Type(Field<AIEnemySpawnerUI>("OffsetY/InputField"), "2"); Click<AIEnemySpawnerUI>(start, "PositiveButton"); },
                saved = (start, at) => Saved(start, at, "offsetY")?.int32Value == 2 },
            new ScreenRow { menu = typeof(BlockSpawnerUI), block = World.BlockType.TreasureSpawner, dx = -2, dy = 2, className = nameof(TreasureSpawnerData),
                edit = start =>
                {
                    Press(start, Menu<BlockSpawnerUI>().Find("PopupBG/BodyBG/Group/Viewport/Content").GetChild(1).Find("Wrapper/ToggleButton").gameObject);
                    Click<BlockSpawnerUI>(start, "PositiveButton");
                },
                saved = (start, at) => Saved(start, at, "possibleBlockTypes")?.int32ListValue.Count > 0 },
            new ScreenRow { menu = typeof(PortalIDPopupUI),
                open = () => PortalIDPopupUI.SetID("GATE1"),
                edit = start => { Assert.Equal("GATE1", Field<PortalIDPopupUI>("PortalNameInputfield").text); Click<PortalIDPopupUI>(start, "PositiveButton"); },
                saved = (start, at) => true },
        };
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            var (x, y) = server.GetSpawnPoint(WorldName);
            foreach (var row in rows)
            {
                if (row.block != World.BlockType.None) server.PutWorldItem(WorldName, x + row.dx, y + row.dy, (int)row.block, row.className);
            }
            // A race result on the score board, five sand blocks in the gift box given one at a time.
            server.AddRaceScore(WorldName, "U999999", 12000, 1);
            Assert.Equal(1, server.GetRaceScoreCount(WorldName));
            server.SetWorldItemValue(WorldName, x + 1, y, "itemInventoryKeyAsInt", PlayerData.InventoryKey.InventoryKeyToInt(Key(World.BlockType.Sand)));
            server.SetWorldItemValue(WorldName, x + 1, y, "itemAmount", 5);
            server.SetWorldItemValue(WorldName, x + 1, y, "takeAmount", 1);
            Assert.True(start.RunUntil(InWorld, 20f));
            TakeWrench(start);

            foreach (var row in rows)
            {
                var at = new Vector2i(x + row.dx, y + row.dy);
                if (row.open == null)
                {
                    WaitCameraStill(start);
                    Tap(start, at);
                }
                else
                {
                    row.open();
                    Show(row.menu);
                }
                WaitOpen(start, row.menu);
                row.edit(start);
                WaitClosed(start, row.menu);
                Assert.True(start.RunUntil(() => row.saved(start, at), 2f), row.menu.Name + " not saved");
            }
        }
    }

    // The text shown over a tree (the world item texts), or null.
    static string TreeText()
    {
        foreach (var box in UnityEngine.Object.FindObjectsOfType<WorldItemText>())
        {
            var text = box.transform.Find("Bg/TreeText").GetComponent<TextMeshProUGUI>().text;
            if (box.gameObject.activeInHierarchy && !string.IsNullOrEmpty(text)) return text;
        }
        return null;
    }

    // The text of the sign bubble shown, or null.
    static string SignBubbleText()
    {
        var bubbles = GameObject.Find("SignWorldMessagesParent");
        if (bubbles == null) return null;
        foreach (Transform bubble in bubbles.transform)
        {
            if (bubble.gameObject.activeSelf) return bubble.GetComponentInChildren<TextMeshProUGUI>().text;
        }
        return null;
    }
}
