// Familiars from the start: the FAM food machine makes a familiar food, a familiar eats and is named,
// the Evolverator evolves a familiar of the highest level into its next form, each through the
// game's own menus and the server stand-in. The wrench on a machine opens its menu; the familiar's
// item in the inventory opens its info.
using System;
using Kernys.Bson;
using UnityEngine;
using Xunit;

public class FamiliarTests
{
    const string WorldName = "FAMWORLD";

    static readonly PlayerData.InventoryKey food = new PlayerData.InventoryKey(World.BlockType.FAMFoodBasic, PlayerData.InventoryItemType.FAMFood);
    static readonly PlayerData.InventoryKey sand = new PlayerData.InventoryKey(World.BlockType.Sand, PlayerData.InventoryItemType.Block);
    static readonly PlayerData.InventoryKey soilSeed = new PlayerData.InventoryKey(World.BlockType.SoilBlock, PlayerData.InventoryItemType.Seed);
    static readonly PlayerData.InventoryKey gremlin = new PlayerData.InventoryKey(World.BlockType.FamiliarGremlin1A, PlayerData.InventoryItemType.Familiar);
    static readonly PlayerData.InventoryKey evolvedGremlin = new PlayerData.InventoryKey(World.BlockType.FamiliarGremlin2A, PlayerData.InventoryItemType.Familiar);

    static void Give(Start start, PlayerData.InventoryKey key, int amount)
    {
        start.Host.GameServer.GiveItem(Host.ReturningPlayerId, (int)key.blockType, (int)key.itemType, amount);
    }

    static int ServerCount(Start start, PlayerData.InventoryKey key)
    {
        return start.Host.GameServer.GetItemCount(Host.ReturningPlayerId, (int)key.blockType, (int)key.itemType);
    }

    // A machine two blocks right of the entrance, with the record class the client makes for it.
    static BasicTypes.Vector2i PutMachine(Start start, World.BlockType machine)
    {
        var (x, y) = start.Host.GameServer.GetSpawnPoint(WorldName);
        start.Host.GameServer.PutItemBlock(WorldName, x + 2, y, (int)machine, new BSONObject { ["class"] = machine + "Data" });
        return new BasicTypes.Vector2i(x + 2, y);
    }

    static bool Pressable(BaseMenuUI menu, string path)
    {
        var button = menu.transform.Find(path);
        return WorldSteps.Visible(menu) && button.gameObject.activeInHierarchy;
    }

    // Confirms the blue popup a button opened, and waits for it to go.
    static void Confirm(Start start)
    {
        var popup = WorldSteps.Menu<BluePopupUI>(start);
        WorldSteps.Press(popup.transform, "PositiveButton");
        Assert.True(start.RunUntil(() => popup.GetTweenState() == MenuTweenState.Hidden, 2f), "the popup stays");
    }

    // The back button on the production question cancels it: nothing is spent.
    [Fact]
    public void BackOnTheFoodMachinesQuestionCancelsTheProduction()
    {
        using (var start = new Start(WorldName))
        {
            var mapPoint = PutMachine(start, World.BlockType.FAMFoodMachine);
            Give(start, sand, 3);
            Give(start, soilSeed, 1);
            Assert.True(start.RunUntil(WorldSteps.InWorld, 20f), "not in the world");

            WrenchTests.TakeWrench(start);
            WrenchTests.Tap(start, mapPoint);
            WorldSteps.Press(WorldSteps.Menu<FFMUI>(start).transform, "PopupBG/MainGroup/BodyBG/ProductionArea/ProduceButton");
            var popup = WorldSteps.Menu<BluePopupUI>(start);
            InputHost.PressKey(KeyCode.Escape);
            InputHost.ReleaseKey(KeyCode.Escape);
            Assert.True(start.RunUntil(() => popup.GetTweenState() == MenuTweenState.Hidden, 2f), "the popup stays");
            start.RunUntil(() => false, 1f);
            Assert.Equal(3, ServerCount(start, sand));
            Assert.Equal(1, ServerCount(start, soilSeed));
        }
    }

    [Fact]
    public void TheFoodMachineMakesAFamiliarFoodFromItsItems()
    {
        using (var start = new Start(WorldName))
        {
            var mapPoint = PutMachine(start, World.BlockType.FAMFoodMachine);
            Give(start, sand, 3);
            Give(start, soilSeed, 1);
            start.Host.GameServer.SetGems(Host.ReturningPlayerId, 100);
            Assert.True(start.RunUntil(WorldSteps.InWorld, 20f), "not in the world");

            WrenchTests.TakeWrench(start);
            WrenchTests.Tap(start, mapPoint);
            var machine = WorldSteps.Menu<FFMUI>(start);
            const string produce = "PopupBG/MainGroup/BodyBG/ProductionArea/ProduceButton";
            Assert.Equal("FAM Food Basic", WorldSteps.Text(machine.transform, "PopupBG/MainGroup/BodyBG/CraftableTitleBG/CraftableTitleLabel"));

            // Produced: the items go, the machine works on the food.
            WorldSteps.Press(machine.transform, produce);
            Confirm(start);
            var data = (FAMFoodMachineData)ControllerHelper.worldController.world.GetWorldItemData(mapPoint);
            Assert.True(start.RunUntil(() => data.GetBlockTypeOfItemBeingCrafted() == World.BlockType.FAMFoodBasic, 3f), "not producing");
            Assert.Equal(0, StaticPlayer.playerData.GetCount(sand) + StaticPlayer.playerData.GetCount(soilSeed));
            Assert.Equal(0, ServerCount(start, sand) + ServerCount(start, soilSeed));
            Assert.False(data.HasCraftingFinished());

            // An hour's wait bought off with gems (a gem a minute), then the food collected.
            Assert.True(start.RunUntil(() => WorldSteps.Visible(machine), 2f));
            WorldSteps.Press(machine.transform, produce);
            Confirm(start);
            Assert.True(start.RunUntil(() => data.HasCraftingFinished(), 3f), "still producing");
            Assert.Equal(40, StaticPlayer.playerData.GetGemAmount());
            Assert.Equal(40, start.Host.GameServer.GetGems(Host.ReturningPlayerId));
            Assert.True(start.RunUntil(() => WorldSteps.Text(machine.transform, produce + "/ProduceButtonLabel") == "Collect", 2f));
            WorldSteps.Press(machine.transform, produce);
            var claim = WorldSteps.Menu<GenericClaimPopupUI>(start);
            Assert.Equal(1, StaticPlayer.playerData.GetCount(food));
            Assert.Equal(1, ServerCount(start, food));
            Assert.Equal(World.BlockType.None, data.GetBlockTypeOfItemBeingCrafted());
            Assert.Equal("FAM Food Basic Produced!", WorldSteps.Text(claim.transform, "HeaderText"));
            WorldSteps.Press(claim.transform, "ActionButton");
            Assert.True(start.RunUntil(() => !WorldSteps.Visible(claim), 2f));

            // Another bought outright costs more than the 40 gems left: the popup about it leads to
            // the gem shop.
            Assert.True(start.RunUntil(() => WorldSteps.Visible(machine), 2f));
            WorldSteps.Press(machine.transform, "PopupBG/MainGroup/BodyBG/CraftableIconArea/BuyNowButton");
            var noGems = WorldSteps.Menu<PopupBuyMoreGems>(start);
            Assert.Equal("Not Enough Gems!", noGems.titleText.text);
            noGems.buyButton.Press();
            WorldSteps.Menu<MainMenuShop>(start);
            var grid = MainMenuShopLogic.GetInstance().transformShopGrid;
            Assert.True(start.RunUntil(() => grid.childCount == IapItems.GetIAPCategoryList("Gems").Count, 2f), "not the gems");
            Assert.Equal(1, StaticPlayer.playerData.GetCount(food));
            Assert.Equal(40, start.Host.GameServer.GetGems(Host.ReturningPlayerId));
        }
    }

    [Fact]
    public void AFoodMachineThePlayerPlacesOpensByTheWrench()
    {
        using (var start = new Start(WorldName))
        {
            start.Host.GameServer.GiveItem(Host.ReturningPlayerId, (int)World.BlockType.FAMFoodMachine, (int)PlayerData.InventoryItemType.Block, 1);
            Assert.True(start.RunUntil(WorldSteps.InWorld, 20f), "not in the world");
            var (x, y) = start.Host.GameServer.GetSpawnPoint(WorldName);
            var mapPoint = new BasicTypes.Vector2i(x + 2, y);

            WorldTests.SelectItem(start, World.BlockType.FAMFoodMachine, PlayerData.InventoryItemType.Block);
            WorldTests.Tap(start, mapPoint);
            Assert.True(start.RunUntil(() => ControllerHelper.worldController.world.GetWorldItemData(mapPoint) is FAMFoodMachineData, 2f), "no record");
            Assert.Equal("FAMFoodMachineData", start.Host.GameServer.GetWorldItem(WorldName, x + 2, y)["class"].stringValue);
            WrenchTests.TakeWrench(start);
            WrenchTests.Tap(start, mapPoint);
            Assert.Equal("FAM Food Basic", WorldSteps.Text(WorldSteps.Menu<FFMUI>(start).transform, "PopupBG/MainGroup/BodyBG/CraftableTitleBG/CraftableTitleLabel"));
        }
    }

    [Fact]
    public void AFamiliarEatsItsFoodAndIsNamedOnce()
    {
        using (var start = new Start(WorldName))
        {
            start.Host.GameServer.GiveFamiliar(Host.ReturningPlayerId, (int)World.BlockType.FamiliarGremlin1A, 1, 0);
            Give(start, soilSeed, 2);
            Assert.True(start.RunUntil(WorldSteps.InWorld, 20f), "not in the world");

            // The familiar's info, from its item's actions: those a finger held on its inventory
            // slot pops up, then Info.
            var slot = ControllerHelper.gameplayUI.GetInventoryControl().GetTransformWithInventoryKey(gremlin).Find("Button").gameObject;
            InputHost.Press(0, new Vector2(640f, 300f), slot);
            var actions = WorldSteps.Menu<ActionPopupUI>(start);
            InputHost.Release(0);
            start.RunUntil(() => false, 0.4f);
            WorldSteps.Press(actions.transform, "Button3");
            var info = WorldSteps.Menu<FamiliarInfoUI>(start);
            Assert.Equal("Race:   Familiar Gremlin1 A", WorldSteps.Text(info.transform, "RaceLabel"));
            Assert.Equal("Eats: Soil Block", WorldSteps.Text(info.transform, "EatsLabel"));
            Assert.Equal("(you have: 2)", WorldSteps.Text(info.transform, "YouHaveLabel"));

            // The familiar is drawn: its animator plays idle, and its expression when fed.
            var familiar = UnityEngine.Object.FindObjectOfType<FamiliarAnimator>();
            Assert.Equal(FamiliarType.Gremlin1A, familiar.familiarType);
            Assert.Equal(FamiliarAnimationNames.Idle, familiar.GetCurrentAnimation());

            // Level 1 eats one food: the familiar is at level 2, here and on the server.
            WorldSteps.Press(info.transform, "FeedButton");
            Assert.Equal(FamiliarAnimationNames.Expression, familiar.GetCurrentAnimation());
            var data = (InventoryIFamiliar)StaticPlayer.playerData.GetInventoryData(gremlin);
            Assert.True(start.RunUntil(() => data.GetLevel() == 2, 3f), "not fed");
            Assert.Equal(0, data.GetFoodEatenThisLevel());
            Assert.Equal(1, StaticPlayer.playerData.GetCount(soilSeed));
            Assert.Equal(1, ServerCount(start, soilSeed));
            Assert.Equal(2, start.Host.GameServer.GetInventoryData(Host.ReturningPlayerId, (int)gremlin.blockType, (int)gremlin.itemType)["level"].int32Value);

            // Named through the name input, once confirmed.
            info.transform.Find("NameInput").GetComponent<TMPro.TMP_InputField>().OnSelect(null);
            Assert.True(JalvovikInputField.IsOpen());
            CustomKeyboard.Type("Gizmo\n");
            WorldSteps.Press(WorldSteps.Menu<SimpleInputUI>(start).transform, "PositiveButton");
            Assert.True(start.RunUntil(() => data.GetIsNameChanged(), 3f), "not named");
            Assert.Equal("Gizmo", data.GetName());
            Assert.Equal("Name: Gizmo", WorldSteps.Text(info.transform, "NameLabel"));
            Assert.False(info.transform.Find("NameInput").gameObject.activeSelf);
            Assert.Equal("Gizmo", start.Host.GameServer.GetInventoryData(Host.ReturningPlayerId, (int)gremlin.blockType, (int)gremlin.itemType)["name"].stringValue);
        }
    }

    [Fact]
    public void TheEvolveratorEvolvesAFamiliarOfTheHighestLevel()
    {
        using (var start = new Start(WorldName))
        {
            var mapPoint = PutMachine(start, World.BlockType.FAMEvolverator);
            start.Host.GameServer.GiveFamiliar(Host.ReturningPlayerId, (int)World.BlockType.FamiliarGremlin1A, ConfigData.familiarMaxLevel, 0, "Gizmo");
            start.Host.GameServer.SetGems(Host.ReturningPlayerId, 1200);
            Assert.True(start.RunUntil(WorldSteps.InWorld, 20f), "not in the world");

            WrenchTests.TakeWrench(start);
            WrenchTests.Tap(start, mapPoint);
            var evolverator = WorldSteps.Menu<FAMEvolveratorUI>(start);
            const string crafting = "PopupBG/MainGroup/BodyBG/ProductionArea/CraftingGroup/";
            Assert.Equal("Familiar Gremlin1 A Evolution", WorldSteps.Text(evolverator.transform, "PopupBG/MainGroup/BodyBG/EvolutionTitleBG/EvolutionTitleLabel"));
            Assert.True(Pressable(evolverator, crafting + "InfoGroup/InfoSlotContainer2/PurchaseButton"), "not both forms offered");

            // The first form for its price: the familiar goes into the machine.
            WorldSteps.Press(evolverator.transform, crafting + "InfoGroup/InfoSlotContainer1/PurchaseButton");
            Confirm(start);
            var data = (FAMEvolveratorData)ControllerHelper.worldController.world.GetWorldItemData(mapPoint);
            Assert.True(start.RunUntil(() => data.GetBlockTypeOfFamiliarBeingEvolved() == World.BlockType.FamiliarGremlin2A, 3f), "not evolving");
            Assert.Equal(0, StaticPlayer.playerData.GetCount(gremlin));
            Assert.Equal(0, ServerCount(start, gremlin));
            Assert.Equal(200, StaticPlayer.playerData.GetGemAmount());

            // Its two hours bought off, the evolved familiar collected: level 1, its name kept.
            Assert.True(start.RunUntil(() => Pressable(evolverator, crafting + "ProgressGroup/ProgressMainButton"), 2f));
            WorldSteps.Press(evolverator.transform, crafting + "ProgressGroup/ProgressMainButton");
            Confirm(start);
            Assert.True(start.RunUntil(() => data.HasEvolvingFinished(), 3f), "still evolving");
            Assert.Equal(80, start.Host.GameServer.GetGems(Host.ReturningPlayerId));
            Assert.True(start.RunUntil(() => WorldSteps.Text(evolverator.transform, crafting + "ProgressGroup/ProgressMainButton/ProgressMainButtonLabel") == "Collect", 2f));
            WorldSteps.Press(evolverator.transform, crafting + "ProgressGroup/ProgressMainButton");
            WorldSteps.Menu<GenericClaimPopupUI>(start);
            Assert.Equal(1, StaticPlayer.playerData.GetCount(evolvedGremlin));
            Assert.Equal(1, ServerCount(start, evolvedGremlin));
            var evolved = (InventoryIFamiliar)StaticPlayer.playerData.GetInventoryData(evolvedGremlin);
            Assert.Equal(1, evolved.GetLevel());
            Assert.Equal("Gizmo", evolved.GetName());
            Assert.Equal(World.BlockType.None, data.GetBlockTypeOfFamiliarBeingEvolved());
        }
    }
}
