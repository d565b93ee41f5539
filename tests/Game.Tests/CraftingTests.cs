// Crafting and conversion from the start: the replicator makes a blueprint's item from the blueprint
// and its shards, items convert into a shard and shards fuse into a rarer one, each through the
// game's own menus and the server stand-in. Nothing opens these menus in this version (README,
// "Parts this version doesn't join"): a test opens a menu through RootUI.
using System;
using Xunit;

public class CraftingTests
{
    const string WorldName = "CRAFTWORLD";

    static PlayerData.InventoryKey Key(World.BlockType blockType, PlayerData.InventoryItemType itemType) => new PlayerData.InventoryKey(blockType, itemType);

    static readonly PlayerData.InventoryKey blueprint = Key(World.BlockType.BlueprintGoldenToilet, PlayerData.InventoryItemType.Blueprint);
    static readonly PlayerData.InventoryKey magicShard = Key(World.BlockType.ShardMagic, PlayerData.InventoryItemType.Shard);
    static readonly PlayerData.InventoryKey fireShard = Key(World.BlockType.ShardFire, PlayerData.InventoryItemType.Shard);
    static readonly PlayerData.InventoryKey toilet = Key(World.BlockType.GoldenToilet, PlayerData.InventoryItemType.Block);
    static readonly PlayerData.InventoryKey sand = Key(World.BlockType.Sand, PlayerData.InventoryItemType.Block);
    static readonly PlayerData.InventoryKey largeLock = Key(World.BlockType.LockLarge, PlayerData.InventoryItemType.Block);

    static void Give(Start start, PlayerData.InventoryKey key, int amount)
    {
        start.Host.GameServer.GiveItem(Host.ReturningPlayerId, (int)key.blockType, (int)key.itemType, amount);
    }

    static int ServerCount(Start start, PlayerData.InventoryKey key)
    {
        return start.Host.GameServer.GetItemCount(Host.ReturningPlayerId, (int)key.blockType, (int)key.itemType);
    }

    [Fact]
    public void TheReplicatorMakesTheBlueprintsItemFromTheBlueprintAndItsShards()
    {
        using (var start = new Start(WorldName))
        {
            Give(start, blueprint, 1);
            Give(start, magicShard, 3);
            Give(start, fireShard, 1);
            Assert.True(start.RunUntil(WorldSteps.InWorld, 20f), "not in the world");

            // A slot a blueprint of the data files; ours can be made.
            ControllerHelper.rootUI.OnOrOffMenu(typeof(ItemReplicatorUI));
            var replicator = WorldSteps.Menu<ItemReplicatorUI>(start);
            var slot = replicator.GetComponentInChildren<ItemReplicatorUISlot>();
            Assert.Equal("Golden Toilet", WorldSteps.Text(slot.transform, "ItemNameLabel"));
            Assert.True(slot.transform.Find("CreateButton").gameObject.activeSelf);

            // Create, and confirm: the server takes the blueprint and the shards and gives the toilet.
            WorldSteps.Press(slot.transform, "CreateButton");
            WorldSteps.Press(WorldSteps.Menu<BluePopupUI>(start).transform, "PositiveButton");
            var claim = WorldSteps.Menu<ClaimReplicatorItemUI>(start);
            Assert.Equal(1, StaticPlayer.playerData.GetCount(toilet));
            Assert.Equal(0, StaticPlayer.playerData.GetCount(blueprint));
            Assert.Equal(0, StaticPlayer.playerData.GetCount(magicShard));
            Assert.Equal(0, StaticPlayer.playerData.GetCount(fireShard));
            Assert.Equal(1, ServerCount(start, toilet));
            Assert.Equal(0, ServerCount(start, blueprint) + ServerCount(start, magicShard) + ServerCount(start, fireShard));
            Assert.Equal("Golden Toilet Created!", claim.headerLabel.text);

            // The shards fly into the blueprint, which turns into the toilet; then it is claimed.
            Assert.True(start.RunUntil(() => claim.claimButton.enabled, 5f), "the claim button stays off");
            WorldSteps.Press(claim.transform, "ClaimButton");
            Assert.True(start.RunUntil(() => !WorldSteps.Visible(claim), 2f), "not claimed");
        }
    }

    [Fact]
    public void WithoutAllItsShardsABlueprintIsNotMade()
    {
        using (var start = new Start(WorldName))
        {
            Give(start, blueprint, 1);
            Give(start, magicShard, 2);
            Assert.True(start.RunUntil(WorldSteps.InWorld, 20f), "not in the world");
            ControllerHelper.rootUI.OnOrOffMenu(typeof(ItemReplicatorUI));
            var slot = WorldSteps.Menu<ItemReplicatorUI>(start).GetComponentInChildren<ItemReplicatorUISlot>();

            // The slot shows the blueprint and its hint, no create button.
            Assert.True(slot.HasBlueprint());
            Assert.False(slot.HasAllShards());
            Assert.False(slot.transform.Find("CreateButton").gameObject.activeSelf);
            Assert.True(slot.transform.Find("StatusLabel").gameObject.activeSelf);

            // Asked anyway, the server refuses: nothing changes hands.
            ControllerHelper.networkClient.actionBlueprintItemCrafted = slot.ConvertMaterialsToResultItem;
            OutgoingMessages.CraftBlueprint(blueprint);
            start.RunUntil(() => false, 1f);
            Assert.Equal(1, StaticPlayer.playerData.GetCount(blueprint));
            Assert.Equal(2, StaticPlayer.playerData.GetCount(magicShard));
            Assert.Equal(0, StaticPlayer.playerData.GetCount(toilet));
            Assert.Equal(1, ServerCount(start, blueprint));
            Assert.Equal(2, ServerCount(start, magicShard));
            Assert.Null(ControllerHelper.rootUI.GetUIElementOfType<ClaimReplicatorItemUI>());
        }
    }

    // Items convert, the conversion rate at a time, into the shard of the rarity their complexity
    // gives (sand: common, the magic shard; a large lock: uncommon, the fire shard); magic shards
    // (common) fuse into a random shard of the next rarity; too few are not fused.
    [Fact]
    public void ItemsConvertIntoTheShardOfTheirRarityAndShardsFuseIntoARarerOne()
    {
        using (var start = new Start(WorldName))
        {
            Give(start, sand, ConfigData.shardConversionRate + 1);
            Give(start, largeLock, ConfigData.shardConversionRate);
            Give(start, magicShard, ConfigData.shardConversionRate - 1);
            Assert.True(start.RunUntil(WorldSteps.InWorld, 20f), "not in the world");

            ConvertItemsUI.SetShardConversionUIValues(sand, ConfigData.shardConversionRate);
            ControllerHelper.rootUI.OnOrOffMenu(typeof(ConvertItemsUI));
            var convert = WorldSteps.Menu<ConvertItemsUI>(start);
            Assert.Equal("Combine Items", convert.titleTextMesh.text);
            WorldSteps.Press(convert.transform, "ConvertButton");
            var claim = WorldSteps.Menu<ConvertItemsClaimUI>(start);
            Assert.Equal(1, StaticPlayer.playerData.GetCount(sand));
            Assert.Equal(ConfigData.shardConversionRate, StaticPlayer.playerData.GetCount(magicShard));
            Assert.Equal(1, ServerCount(start, sand));
            Assert.Equal(ConfigData.shardConversionRate, ServerCount(start, magicShard));
            Assert.Equal("Shard Magic Created!", claim.headerLabel.text);
            Assert.True(start.RunUntil(() => { WorldSteps.Press(claim.transform, "ClaimButton"); return !WorldSteps.Visible(claim); }, 5f), "not claimed");
            WorldSteps.Press(convert.transform, "CloseButton");
            Assert.True(start.RunUntil(() => !convert.gameObject.activeSelf, 2f), "not closed");

            ConvertItemsUI.SetShardConversionUIValues(largeLock, ConfigData.shardConversionRate);
            ControllerHelper.rootUI.OnOrOffMenu(typeof(ConvertItemsUI));
            Assert.EndsWith("into 1 Shard Fire:", WorldSteps.Menu<ConvertItemsUI>(start).descriptionTextMesh.text);
            WorldSteps.Press(convert.transform, "ConvertButton");
            claim = WorldSteps.Menu<ConvertItemsClaimUI>(start);
            Assert.Equal("Shard Fire Created!", claim.headerLabel.text);
            Assert.Equal(0, ServerCount(start, largeLock));
            Assert.Equal(1, ServerCount(start, fireShard));
            Assert.True(start.RunUntil(() => { WorldSteps.Press(claim.transform, "ClaimButton"); return !WorldSteps.Visible(claim); }, 5f), "not claimed");
            WorldSteps.Press(convert.transform, "CloseButton");

            ConvertShardsUI.SetShardConversionUIValues(magicShard);
            ControllerHelper.rootUI.OnOrOffMenu(typeof(ConvertShardsUI));
            var fuse = WorldSteps.Menu<ConvertShardsUI>(start);
            Assert.Equal("Fuse Shards", fuse.titleTextMesh.text);
            WorldSteps.Press(fuse.transform, "ConvertButton");
            WorldSteps.Menu<ConvertShardsClaimUI>(start);
            Assert.Equal(0, StaticPlayer.playerData.GetCount(magicShard));
            Assert.Equal(2, StaticPlayer.playerData.GetCount(fireShard));
            Assert.Equal(2, ServerCount(start, fireShard));

            // With no magic shards left: a popup tells how many are needed.
            ControllerHelper.rootUI.OnOrOffMenu(typeof(ConvertShardsClaimUI));
            start.RunUntil(() => false, 0.5f);
            WorldSteps.Press(fuse.transform, "ConvertButton");
            var popup = WorldSteps.Menu<BluePopupUI>(start);
            Assert.Equal("Not Enough Shards", WorldSteps.Text(popup.transform, "HeaderText"));
            Assert.Equal(2, ServerCount(start, fireShard));
        }
    }
}

// Steps the world job tests share: in the world, a menu shown, a button pressed, a text read.
static class WorldSteps
{
    public static bool InWorld()
    {
        var controller = ControllerHelper.worldController;
        return ControllerHelper.networkClient != null && ControllerHelper.networkClient.playerConnectionStatus == PlayerConnectionStatus.InRoom
            && controller != null && controller.player != null && controller.player.gameObject.activeInHierarchy
            && controller.player.GetComponent<Prime31.CharacterController2D>().isGrounded;
    }

    public static bool Visible(BaseMenuUI menu) => menu != null && menu.gameObject.activeInHierarchy && menu.GetTweenState() == MenuTweenState.Visible;

    // The menu once it is shown (its opening tween done).
    public static T Menu<T>(Start start) where T : BaseMenuUI
    {
        T menu = null;
        Assert.True(start.RunUntil(() => Visible(menu = ControllerHelper.rootUI.GetUIElementOfType<T>()), 3f), typeof(T).Name + " not shown");
        return menu;
    }

    public static void Press(UnityEngine.Transform root, string path)
    {
        root.Find(path).GetComponent<UnityEngine.UI.Button>().Press();
    }

    public static string Text(UnityEngine.Transform root, string path) => root.Find(path).GetComponent<TMPro.TextMeshProUGUI>().text;
}
