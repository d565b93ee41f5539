/*
 * Handles the local side of block hits, block destruction, seed planting and the wrench menus. It
 * also converts between map and world coordinates, sums wind force from nearby wind blocks, and
 * forwards UI input and tool selection to the player. A hit runs as a coroutine that records the
 * block's remaining hits, calls the supplied hitter delegate, then chooses a destroy animation, a
 * hit effect or an obstructed shake from how those hits changed. The wind methods share the fields
 * windPosition, playerObjectPositionInWind, windForce and tempMapPoint, so each wind helper is
 * meant to run only after GetWindXForce or GetWindYForce has reset them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using BasicTypes;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public partial class WorldController: MonoBehaviour
{
	/// <summary>
	/// Coroutine for a hit that lands after timeToWait seconds. The hitter delegate returns true
	/// when the hit removed the block; otherwise the hits left on the block's layer before and
	/// after the hitter ran decide which effect to show. Only the local player gets the inventory
	/// and storage checks, bonus-box menus and notifications, while remote hits use that player's
	/// network data. Each call ends by activating one pooled destroy or hit animation.
	/// </summary>
	IEnumerator WaitToDoGenericBlockHit(float timeToWait, Vector2i mapPoint, World.BlockType blockType, World.BlockType topArmBlockType, PlayerData.InventoryItemType inventoryItemType, BlockHitter hitter, BlockSetter setter, BlockChanger changer, string playerId, bool isTouchingBlock, bool isLocalPlayer)
	{
		yield return new WaitForSeconds(timeToWait);

		// In the bonus world, hitting a bonus box opens the daily bonus menu; the flag passed is
		// true for the regular box and false for the VIP box.
		if (isLocalPlayer)
			if (StaticPlayer.playerData.isInBonusWorld)
				if (ConfigData.IsBlockBonusBox(blockType))
				{
					DailyBonusUI.SetDailyBonusUIValues(true);
					ControllerHelper.rootUI.OnOrOffMenu(typeof(DailyBonusUI));
				}
				else if (ConfigData.IsBlockBonusBoxVIP(blockType))
				{
					DailyBonusUI.SetDailyBonusUIValues(false);
					ControllerHelper.rootUI.OnOrOffMenu(typeof(DailyBonusUI));
				}

		bool wasBlockDestroyed = false;
		// Remaining hits on the block's own layer, read before the hitter runs so the later
		// comparison can tell whether this hit reduced them. It stays 0 for block types whose item
		// type is none of the three layers.
		int tempBlockHitsLeft = 0;
		if (ConfigData.GetBlockTypeInventoryItemType(blockType) == PlayerData.InventoryItemType.Block)
			tempBlockHitsLeft = world.GetBlockHitsLeft(mapPoint.x, mapPoint.y);
		else if (ConfigData.GetBlockTypeInventoryItemType(blockType) == PlayerData.InventoryItemType.BlockBackground)
			tempBlockHitsLeft = world.GetBlockBackgroundHitsLeft(mapPoint.x, mapPoint.y);
		else if (ConfigData.GetBlockTypeInventoryItemType(blockType) == PlayerData.InventoryItemType.BlockWater)
			tempBlockHitsLeft = world.GetBlockWaterHitsLeft(mapPoint.x, mapPoint.y);

		bool noSpaceInInventory = false;
		bool blockIsStorageWithItems = false;
		if (isLocalPlayer)
		{
			// Only blocks that return to the inventory need free space. A lock that decays on this
			// hit skips the check, so a full inventory does not stop it.
			if (ConfigData.GetShouldGiveBlockBackIntoInventory(blockType)) 
			{
				//since we are in waiting state, we will want to stop the process if block is lock and we are able to remove it
				if (!ConfigData.IsBlockLock(blockType) || (ConfigData.IsBlockLock(blockType) && !world.IsLockDecayedWhenPlayerHitsIt(world.GetWorldItemData(mapPoint), StaticPlayer.playerData.playerId)))
				{
					// tempInventoryKey is a shared field reused as the lookup key; one unit of
					// this block is tested against the inventory.
					tempInventoryKey.blockType = blockType;
					tempInventoryKey.itemType = ConfigData.GetBlockTypeInventoryItemType(blockType);
					if (StaticPlayer.playerData.CanPlayerPick(tempInventoryKey, 1, false) != PickUpResult.All)
					{
						// The full-inventory notification only appears for players with rights to
						// the tile, but the hit is blocked either way.
						if (ControllerHelper.worldController.world.DoesPlayerHaveRightToModifyItemData(mapPoint, StaticPlayer.playerData))
							ControllerHelper.notificationController.MakeNotification(NotificationController.NotificationType.InventoryFull, mapPoint);
						noSpaceInInventory = true;
					}
				}
			}
			//We will always get world item data, also if its specified as getworlditemdata never returns null and is empty data. The isStorage checks if we do not actually have any block data or item data there
			//with storage we can check if there are some other items there, and if there are, we will not let user take that away
			if (!noSpaceInInventory && world.GetWorldItemData(mapPoint) != null && world.GetWorldItemData(mapPoint) is IStorage)
			{
				// A storage block that still holds items cannot be taken; the notification is
				// again shown only to players with rights.
				blockIsStorageWithItems = ((IStorage)world.GetWorldItemData(mapPoint)).GetIsSomethingIn();

				if (blockIsStorageWithItems && ControllerHelper.worldController.world.DoesPlayerHaveRightToModifyItemData(mapPoint, StaticPlayer.playerData))
					ControllerHelper.notificationController.MakeNotification(NotificationController.NotificationType.MustBeEmpty, mapPoint);
				
			}
		}

		//WARNING: we need to rewrite interface so that we can NOT write to playerdata storage if we need to check someone elses. This does not work here as 2 players player datass are used here
		PlayerData myPlayerData = StaticPlayer.playerData;
		// Chooses whose data the hitter evaluates: the local player's when the hit came from them,
		// otherwise the network player's for playerId.
		if (StaticPlayer.playerData.playerId.Equals(playerId))
			myPlayerData = StaticPlayer.playerData;
		else
			myPlayerData = NetworkPlayers.GetNetworkPlayerData(playerId);


		// Short-circuit order matters: the hitter is not called at all when the inventory is full
		// or the storage holds items, so those hits never change the block.
		if (!noSpaceInInventory && !blockIsStorageWithItems && hitter(mapPoint, topArmBlockType, playerId, isTouchingBlock, myPlayerData))
		{
			// Destruction and the drop are applied here only when the network client is disabled
			// and the tutorial is finished; in every other case wasBlockDestroyed is still set, so
			// the destroy animation plays.
			if (isNetworkClientDisabled && StaticPlayer.playerData.GetTutorialState() == PlayerData.TutorialState.TutorialCompleted)
			{
				DestroyBlock(mapPoint, setter, changer, blockType, isLocalPlayer);
				// One unit of the block's item type is added as a collectable at the tile and
				// passed to DoCollectableBlock.
				DoCollectableBlock(world.AddCollectable(blockType, 1, ConfigData.GetBlockTypeInventoryItemType(blockType), mapPoint));
			}
			wasBlockDestroyed = true;
		}
		else
		{
			// These three flags drive HitBlockEffect: whether any effect shows, whether it uses
			// the obstructed style, and whether it shows as a rights failure.
			bool doesBlockHaveEffect = false, isWrongRights = false, isObstructingEffect = false;
			// Protected case: the block has a negative hit count, is a lock, or a world lock
			// exists whose owner is not the hitting player.
			if(ConfigData.GetHitsRequired(blockType) < 0 || ConfigData.IsBlockLock(blockType) || (world.GetLockWorldHelper() != null && !world.GetLockWorldHelper().GetPlayerWhoOwnsLockId().Equals(playerId)))
			{
				// A lock that decays on this hit shows a normal effect only if its block hits
				// dropped.
				if (ConfigData.IsBlockLock(blockType) && world.IsLockDecayedWhenPlayerHitsIt(world.GetWorldItemData(mapPoint), StaticPlayer.playerData.playerId))
				{
					if (ConfigData.GetBlockTypeInventoryItemType(blockType) == PlayerData.InventoryItemType.Block && tempBlockHitsLeft > world.GetBlockHitsLeft(mapPoint.x, mapPoint.y))
						doesBlockHaveEffect = true;
				}
				else
				{
					// Unbreakable blocks, locks that do not decay and tiles under another player's
					// world lock show the obstructed effect, and also the rights-failure style
					// when the player cannot modify the tile.
					doesBlockHaveEffect = true;
					isObstructingEffect = true;
					if(!world.DoesPlayerHaveRightToModifyMapPoint(mapPoint, playerId, ConfigData.GetBlockTypeInventoryItemType(blockType) == PlayerData.InventoryItemType.Block, World.BlockType.None, myPlayerData))
						isWrongRights = true;
				}
			}
			else if (blockIsStorageWithItems)
			{

			}
			else if (ConfigData.GetBlockTypeInventoryItemType(blockType) == PlayerData.InventoryItemType.Block && tempBlockHitsLeft > world.GetBlockHitsLeft(mapPoint.x, mapPoint.y))
				doesBlockHaveEffect = true;
			else if (ConfigData.GetBlockTypeInventoryItemType(blockType) == PlayerData.InventoryItemType.BlockBackground && tempBlockHitsLeft > world.GetBlockBackgroundHitsLeft(mapPoint.x, mapPoint.y))
				doesBlockHaveEffect = true;
			else if (ConfigData.GetBlockTypeInventoryItemType(blockType) == PlayerData.InventoryItemType.BlockWater && tempBlockHitsLeft > world.GetBlockWaterHitsLeft(mapPoint.x, mapPoint.y))
				doesBlockHaveEffect = true;

			// For ordinary blocks the branches above show an effect only when the recorded count
			// exceeds the current one, e.g. 3 before and 2 after; an unchanged count shows
			// nothing. A full inventory or filled storage overrides that: the block shakes without
			// damage and the effect is forced to obstructed and wrong rights.
			if (noSpaceInInventory || blockIsStorageWithItems)
			{
				doesBlockHaveEffect = true;
				isObstructingEffect = true;
				isWrongRights = true;

				ControllerHelper.worldController.ShakeWithoutDamage(mapPoint, ReviveData.LayerType.Block, isTouchingBlock);
			}

			if(doesBlockHaveEffect)
			{
				// Trees take their particle colour from the planted seed's block type; a tree with
				// no seed data, or a seed type of None, gets no hit effect.
				if(blockType == World.BlockType.Tree)
				{
					World.BlockType treePlantedBlockType = World.BlockType.None;
					SeedData seedData = world.GetSeedDataAt(mapPoint);
					if(seedData != null)
					{
						treePlantedBlockType = seedData.blockType;
					}

					if(treePlantedBlockType != World.BlockType.None)
						HitBlockEffect(mapPoint, blockGameObjects[mapPoint.x, mapPoint.y], ConfigData.GetBlockParticleColor(treePlantedBlockType), blockType, isWrongRights, isObstructingEffect, isLocalPlayer, playerId);
				}
				else
					HitBlockEffect(mapPoint, blockGameObjects[mapPoint.x, mapPoint.y], ConfigData.GetBlockParticleColor(blockType), blockType, isWrongRights, isObstructingEffect, isLocalPlayer, playerId);
			}
		}


		if(wasBlockDestroyed)
		{
			// The animation pools are used round-robin: with a pool of 4 and index 3, the index
			// becomes 4 % 4 = 0. The index advances even when the slot is null, and then nothing
			// plays.
			destroyEffectAnimationsIndex++;
			destroyEffectAnimationsIndex %= destroyEffectAnimations.Length;

			if(destroyEffectAnimations[destroyEffectAnimationsIndex] != null)
			{
				Vector3 pos = ConvertMapPointToWorldPoint(mapPoint);
				// The effect is placed at the tile's world point plus a random offset inside the
				// block type's configured X and Y ranges, element 0 being the lower bound and
				// element 1 the upper.
				pos.x += UnityEngine.Random.Range(ConfigData.GetBlockHitEffectOffsetX(blockType)[0], ConfigData.GetBlockHitEffectOffsetX(blockType)[1]);
				pos.y += UnityEngine.Random.Range(ConfigData.GetBlockHitEffectOffsetY(blockType)[0], ConfigData.GetBlockHitEffectOffsetY(blockType)[1]);

				destroyEffectAnimations[destroyEffectAnimationsIndex].Activate(pos, false);
			}
		}
		else
		{
			// Hit effects rotate through their own pool with a separate index, so a destroy never
			// consumes a hit slot.
			hitEffectAnimationsIndex++;
			hitEffectAnimationsIndex %= hitEffectAnimations.Length;

			if(hitEffectAnimations[hitEffectAnimationsIndex] != null)
			{
				Vector3 pos = ConvertMapPointToWorldPoint(mapPoint);
				pos.x += UnityEngine.Random.Range(ConfigData.GetBlockHitEffectOffsetX(blockType)[0], ConfigData.GetBlockHitEffectOffsetX(blockType)[1]);
				pos.y += UnityEngine.Random.Range(ConfigData.GetBlockHitEffectOffsetY(blockType)[0], ConfigData.GetBlockHitEffectOffsetY(blockType)[1]);

				hitEffectAnimations[hitEffectAnimationsIndex].Activate(pos, false);
			}
		}
	}


	/// <summary>
	/// Clears a block and applies its side effects in order: empty the tile through the setter and
	/// changer delegates, count a Break quest for the local player, play the destroy effect, stop
	/// music when needed, drop tree state and refresh free-space tracking.
	/// </summary>
	public void DestroyBlock(Vector2i mapPoint, BlockSetter setter, BlockChanger changer, World.BlockType blockType, bool isLocalPlayer)
	{
		World.BlockType treePlantedBlockType = World.BlockType.None;
		// The seed type is read before the setter clears the tile, because trees use it for the
		// destroy colour and the seed itself is removed further down.
		if(world.GetSeedDataAt(mapPoint) != null)
		{
			treePlantedBlockType = world.GetSeedDataAt(mapPoint).blockType;
		}

		setter(World.BlockType.None, mapPoint, string.Empty, string.Empty, false);
		changer(World.BlockType.None, mapPoint, true, isLocalPlayer, 0);
		if (isLocalPlayer)
			StaticPlayer.playerData.UpdateQuestTracking(DailyQuest.ExtraArgsType.Break, blockType);
		if(blockType == World.BlockType.Tree)
		{
			DestroyBlockEffect(mapPoint, ConfigData.GetBlockParticleColor(treePlantedBlockType), blockType, isLocalPlayer);
		}
		else
		{			
			DestroyBlockEffect(mapPoint, ConfigData.GetBlockParticleColor(blockType), blockType, isLocalPlayer);
		}

		// Music switches to index 0 only when the destroyed block was a music player and the world
		// reports no other music players for this point.
		if (ConfigData.IsBlockMusicPlayer(blockType))
		{
			bool shouldTriggerToStopMusic = true;

			shouldTriggerToStopMusic = !world.DoesWorldContainsOtherMusicPlayers(mapPoint);
			
			if(shouldTriggerToStopMusic)
				ControllerHelper.worldController.PlayMusic(0);
		}

		// Tree visuals and planted seed data are removed after the destroy effect has already used
		// the seed's colour.
		if (blockType == World.BlockType.Tree)
		{
			RemoveTreeVisualization(mapPoint);
			world.RemovePlantedSeed(mapPoint);
		}

		// Free space is recomputed since the tile is now empty.
		ControllerHelper.freeSpaceController.ForceUpdate();
	}

	/// <summary>
	/// Throws a seed onto a tile, either planting on empty ground or cross-breeding with a tree
	/// already there. All checks must pass: the tile is inside the world, within the seed's range
	/// of the player, empty or a tree, allowed by locks, not already waiting for a block, and on
	/// row 0 or above a block that accepts seeds.
	/// </summary>
	public bool SetSeedWithTool(World.BlockType blockType, Vector2i mapPoint, float timeToWait)
	{
		if(world.IsMapPointInWorld(mapPoint) && world.IsMapPointNearEnough(mapPoint, player.GetPlayerMapPoint(), ConfigData.GetBlockRange(blockType)))
		{
			if (world.GetBlockType(mapPoint.x, mapPoint.y) == World.BlockType.None || world.GetBlockType(mapPoint.x, mapPoint.y) == World.BlockType.Tree)
			{
				if (CanSetCheckByLocks(mapPoint, blockType) && !world.IsWaitingForBlock(mapPoint))
				{
					// Row 0 has no block below, so it skips the support check; any higher row
					// needs a block directly below that accepts seeds.
					if (mapPoint.y == 0 || (mapPoint.y > 0 && ConfigData.CanPlaceSeedTopOf(world.GetBlockType(mapPoint.x, mapPoint.y - 1))))
					{
						SeedData seedDataAt = world.GetSeedDataAt(mapPoint);
						World.BlockType resultingBlockType = World.BlockType.None;
						
						// Cross-breeding is only considered when a seed is already planted; the
						// pair of existing seed type and thrown seed type gives the result.
						if (seedDataAt != null)
							resultingBlockType = Seeds.GetCrossBreedingResult(new BlockTuple(seedDataAt.blockType, blockType));

						// Proceeds for a fresh plant, or for a tree whose pair has a non-None
						// result and that has not been cross-bred already.
						if (seedDataAt == null || (resultingBlockType != World.BlockType.None && !seedDataAt.isAlreadyCrossBred))
						{
							int waitingBlockObject = -1;
							// The waiting tree placeholder is only shown for a fresh plant; a
							// cross-breed marks the tile waiting with object id -1.
							if(seedDataAt == null)
								waitingBlockObject = ControllerHelper.waitingBLockController.ShowWaitingTree(blockType, mapPoint, timeToWait);

							// Marking the tile as waiting before the message is sent makes
							// repeated calls on this tile fail the IsWaitingForBlock check while
							// the flag stays set.
							world.SetIsWaitingForBlock(true, mapPoint, waitingBlockObject, true);
							StaticPlayer.playerData.RemoveItemFromInventory(blockType, PlayerData.InventoryItemType.Seed);

                            OutgoingMessages.SendSetSeedMessage(mapPoint, blockType);

                            // The throw animation is aimed at the tile: the player faces it, and
                            // target, block type and tool are set before the animation starts.
                            player.CheckIfShouldFlipPlayer(mapPoint);
							player.SetThrowBlockTargetPosition(ConvertMapPointToWorldPoint(mapPoint));
							player.SetThrowBlockBlockType(ControllerHelper.worldController.currentSelectedBlockType);
							player.SetThrowBlockSelectedTool(ControllerHelper.worldController.selectedTool);
							player.PlayMainAnimation(AnimationNames.ThrowBlock, ConvertMapPointToWorldPoint(mapPoint).x, ConvertMapPointToWorldPoint(mapPoint).y, player.CountRotatingTopArmAngle(mapPoint));
							player.SetPupilsDirection(player.CountPupilsDirection(mapPoint));

							ControllerHelper.freeSpaceController.ForceUpdate();
						}
					}
				}
			}
		}

        return false;
	}

	/// <summary>
	/// Opens the configuration menu for the block at mapPoint when it is in the world, within
	/// default range, and supports the wrench.
	/// </summary>
	public void TryToToolWrenchBlock(Vector2i mapPoint)
	{
		if(world.IsMapPointInWorld(mapPoint) && world.IsMapPointNearEnough(mapPoint, player.GetPlayerMapPoint(), ConfigData.defaultRange) && world.DoesMapPointSupportTool(mapPoint, PlayerTool.WrenchTool))
		{
			ControllerHelper.audioManager.PlaySelectionClick();
			bool rightsToModify = true;

			// The wrench needs both rights to the tile's item data and permission to set a block
			// from the player's position. Failing either shows the tile's owner, or a plain
			// no-rights notice when the owner string is empty, and opens no menu.
			if (rightsToModify)
			{
				// Wrench item should take block's world item data into account
				if(!ControllerHelper.worldController.world.DoesPlayerHaveRightToModifyItemData(mapPoint, StaticPlayer.playerData) ||
					!world.CanPlayerSetBlockByPlayerPointAndTargetPoint(player.GetPlayerMapPoint(), mapPoint, world.GetBlockType(mapPoint), StaticPlayer.playerData))
				{
					// ownerString is a shared parameter array whose first element is the owner
					// name handed to the notification.
					ownerString[0] = ControllerHelper.worldController.world.GetOwnerOfTheMapPoint(mapPoint);
					if(ownerString[0] == string.Empty)
					{
						ControllerHelper.notificationController.MakeNotification(NotificationController.NotificationType.NoRights, mapPoint);
					}
					else
					{
						ControllerHelper.notificationController.SetParametersAndMakeNotification(NotificationController.NotificationType.Owner, mapPoint, ownerString);
					}
					return;
				}

			}

			// Dispatch by block type; the first matching branch wins. Most menus get the tile's
			// item data and a callback that redraws the block through ChangeBlock after edits,
			// while doors recheck their collider instead.
			if (ConfigData.IsAnyDoor(world.GetBlockType(mapPoint)))
			{
				ItemDoorUI.SetItemDoorUIValues(world.worldItemsData[mapPoint.x][mapPoint.y], mapPoint, delegate {CheckDoorCollider(mapPoint);});
				ControllerHelper.rootUI.OnOrOffMenu(typeof(ItemDoorUI));
			}
			else if (world.GetBlockType(mapPoint) == World.BlockType.ArrowSign)
			{
				ItemArrowSignUI.SetItemArrowSignUIValues(mapPoint, world.worldItemsData[mapPoint.x][mapPoint.y], delegate{ChangeBlock(world.GetBlockType(mapPoint), mapPoint, false, true);});
				ControllerHelper.rootUI.OnOrOffMenu(typeof(ItemArrowSignUI));
			}
			else if (world.GetBlockType(mapPoint) == World.BlockType.Sign || world.GetBlockType(mapPoint) == World.BlockType.NoteBoard || world.GetBlockType(mapPoint) == World.BlockType.Whiteboard || world.GetBlockType(mapPoint) == World.BlockType.LEDSign || world.GetBlockType(mapPoint) == World.BlockType.HelloBot)
			{
				ItemSignUI.SetItemSignUIValues(world.worldItemsData[mapPoint.x][mapPoint.y], mapPoint, delegate{ChangeBlock(world.GetBlockType(mapPoint), mapPoint, false, true);});
				ControllerHelper.rootUI.OnOrOffMenu(typeof(ItemSignUI));
			}
			else if (ConfigData.IsBlockTrap(world.GetBlockType(mapPoint)))
			{
				ItemTrapUI.SetItemTrapUIValues(mapPoint, world.worldItemsData[mapPoint.x][mapPoint.y], delegate { ChangeBlock (world.GetBlockType(mapPoint), mapPoint, false, true); });
				ControllerHelper.rootUI.OnOrOffMenu (typeof(ItemTrapUI));
			}
			else if (world.GetBlockType(mapPoint) == World.BlockType.Torch)
			{
				ItemTorchUI.SetItemTorchUIValues(world.worldItemsData[mapPoint.x][mapPoint.y], mapPoint, delegate{ChangeBlock(world.GetBlockType(mapPoint), mapPoint, false, true);});
				ControllerHelper.rootUI.OnOrOffMenu(typeof(ItemTorchUI));
			}
			else if (world.GetBlockType(mapPoint) == World.BlockType.Portal || world.GetBlockType(mapPoint) == World.BlockType.VortexPortal)
			{
				PortalMenuUI.SetupPortalMenu(world.worldItemsData[mapPoint.x][mapPoint.y], mapPoint);
				ControllerHelper.rootUI.OnOrOffMenu(typeof(PortalMenuUI));
			}
			else if (world.GetBlockType(mapPoint) == World.BlockType.HugeMetalFan)
			{
				ItemMetalFanUI.SetItemMetalFanUIValues(world.worldItemsData[mapPoint.x][mapPoint.y], mapPoint, delegate {ChangeBlock(world.GetBlockType(mapPoint), mapPoint, false, true);});
				ControllerHelper.rootUI.OnOrOffMenu(typeof(ItemMetalFanUI));
			}
			else if (ConfigData.IsBlockMusicPlayer(world.GetBlockType(mapPoint)))
			{
				// The menu title is the Gramophone text for gramophones and the Stereos text for
				// every other music player.
				string gramophoneName = world.GetBlockType(mapPoint) == World.BlockType.Gramophone ? (TextManager.GetText("Gramophone")) : (TextManager.GetText("Stereos"));
				ItemMusicUI.SetItemMusicUIValues(gramophoneName, world.musicIndex, mapPoint);
				ControllerHelper.rootUI.OnOrOffMenu(typeof(ItemMusicUI));
			}
			else if(ConfigData.IsBlockLockWorld(world.GetBlockType(mapPoint)))
			{
				ItemLockWorldUI.SetItemLockWorldUIValues(world.worldItemsData[mapPoint.x][mapPoint.y], mapPoint);
				ControllerHelper.rootUI.OnOrOffMenu(typeof(ItemLockWorldUI));
			}
			else if (ConfigData.IsBlockLockSmall(world.GetBlockType(mapPoint)))
			{
				ItemLockSmallUI.SetItemLockSmallUIValues(world.worldItemsData[mapPoint.x][mapPoint.y], mapPoint);
				ControllerHelper.rootUI.OnOrOffMenu(typeof(ItemLockSmallUI));
			}
			else if (world.GetBlockType(mapPoint) == World.BlockType.SmallChest || world.GetBlockType(mapPoint) == World.BlockType.Safe ||
				world.GetBlockType(mapPoint) == World.BlockType.Wardrobe || world.GetBlockType(mapPoint) == World.BlockType.MirrorWardrobe)
			{
				// Storage-type menus open through a callback: the menu opens only if locking the
				// item succeeded; otherwise an item-in-use notification appears.
				ItemStorageUI.SetItemStorageUIValues(mapPoint, world.worldItemsData[mapPoint.x][mapPoint.y], delegate(bool lockSuccess) {
					if (lockSuccess) {
						ControllerHelper.rootUI.OnOrOffMenu (typeof(ItemStorageUI));
					} else {
						ControllerHelper.notificationController.MakeNotification(NotificationController.NotificationType.ItemInUse, mapPoint);
					}
				});
			}
			else if (world.GetBlockType(mapPoint) == World.BlockType.GiftBox)
			{
				ItemGiftBoxUI.SetGiftBoxValues(mapPoint, world.worldItemsData[mapPoint.x][mapPoint.y], delegate(bool lockSuccess) {
					if (lockSuccess) {
						ControllerHelper.rootUI.OnOrOffMenu (typeof(ItemGiftBoxUI));
					} else {
						ControllerHelper.notificationController.MakeNotification(NotificationController.NotificationType.ItemInUse, mapPoint);
					}
				});
			}
			else if (world.GetBlockType(mapPoint) == World.BlockType.FAMFoodMachine)
			{
				FFMUI.SetFFMUIValues(mapPoint, world.worldItemsData[mapPoint.x][mapPoint.y], delegate(bool lockSuccess) {
					if (lockSuccess) {
						ControllerHelper.rootUI.OnOrOffMenu (typeof(FFMUI));
					} else {
						ControllerHelper.notificationController.MakeNotification(NotificationController.NotificationType.ItemInUse, mapPoint);
					}
				});
			}
			else if (world.GetBlockType(mapPoint) == World.BlockType.FAMEvolverator)
			{
				FAMEvolveratorUI.SetFAMEvolveratorUIValues(mapPoint, world.worldItemsData[mapPoint.x][mapPoint.y], delegate(bool lockSuccess) {
					if (lockSuccess) {
						ControllerHelper.rootUI.OnOrOffMenu (typeof(FAMEvolveratorUI));
					} else {
						ControllerHelper.notificationController.MakeNotification(NotificationController.NotificationType.ItemInUse, mapPoint);
					}
				});
			}
			else if (world.GetBlockType(mapPoint) == World.BlockType.DeathCounter)
			{
				ItemDeathCounterUI.SetDeathCounterValues(mapPoint, world.GetPlayerMaxDeathsCount());
				ControllerHelper.rootUI.OnOrOffMenu(typeof(ItemDeathCounterUI));
			}
			else if (world.GetBlockType(mapPoint) == World.BlockType.BattleBarrierBasic || world.GetBlockType(mapPoint) == World.BlockType.BattleBarrierBones)
			{
				ItemBattleBarrierUI.SetItemBattleBarrierUIValues(world.worldItemsData[mapPoint.x][mapPoint.y], mapPoint, delegate{ChangeBlock(world.GetBlockType(mapPoint), mapPoint, false, true);});
				ControllerHelper.rootUI.OnOrOffMenu(typeof(ItemBattleBarrierUI));
			}
			else if (world.GetBlockType(mapPoint) == World.BlockType.ScoreBoard || world.GetBlockType(mapPoint) == World.BlockType.BattleScoreBoard)
			{
				// One menu serves both boards; the block type picks race or battle scores.
				ItemScoreBoardUI.SetScoreBoardValues(world.GetBlockType(mapPoint) == World.BlockType.ScoreBoard ? ItemScoreBoardUI.ScoreBoardType.RaceScore : ItemScoreBoardUI.ScoreBoardType.BattleScore, mapPoint);
				ControllerHelper.rootUI.OnOrOffMenu(typeof(ItemScoreBoardUI));
			}
			else if (world.GetBlockType(mapPoint) == World.BlockType.AmateurRadio)
			{
				ItemAmateurRadioUI.SetAmateurRadioUIValues(mapPoint, world.worldItemsData[mapPoint.x][mapPoint.y]);
				ControllerHelper.rootUI.OnOrOffMenu(typeof(ItemAmateurRadioUI));
			}
			else if (world.GetBlockType(mapPoint) == World.BlockType.DemonAltar)
			{
				ItemDemonAltarUI.SetItemDemonAltarUIValues(world.GetBlockType(mapPoint));
				ControllerHelper.rootUI.OnOrOffMenu(typeof(ItemDemonAltarUI));
			}
			else if (world.GetBlockType(mapPoint) == World.BlockType.QuestNPC)
			{
				ItemQuestNPCUI.SetItemQuestNPCUIValues(world.worldItemsData[mapPoint.x][mapPoint.y], mapPoint, delegate{ChangeBlock(world.GetBlockType(mapPoint), mapPoint, false, true);});
				ControllerHelper.rootUI.OnOrOffMenu(typeof(ItemQuestNPCUI));
			}
			else if (world.GetBlockType(mapPoint) == World.BlockType.RuleBot)
			{
				ItemRuleUI.SetItemRuleUIValues(mapPoint, world.worldItemsData[mapPoint.x][mapPoint.y]);
				ControllerHelper.rootUI.OnOrOffMenu(typeof(ItemRuleUI));
			}
			else if (world.GetBlockType(mapPoint) == World.BlockType.AIEnemySpawnerBasic)
			{
				AIEnemySpawnerUI.SetAIEnemySpawnerUIValues(mapPoint, world.worldItemsData[mapPoint.x][mapPoint.y]);
				ControllerHelper.rootUI.OnOrOffMenu(typeof(AIEnemySpawnerUI));
			}
			else if (world.GetBlockType(mapPoint) == World.BlockType.TreasureSpawner || world.GetBlockType(mapPoint) == World.BlockType.CheckPointSpawner)
			{
				BlockSpawnerUI.SetBlockSpawnerUIValues(mapPoint, world.worldItemsData[mapPoint.x][mapPoint.y]);
				ControllerHelper.rootUI.OnOrOffMenu(typeof(BlockSpawnerUI));
			}
			else if (world.GetBlockType(mapPoint) == World.BlockType.TutorialBot)
			{
				// The tutorial bot opens through its own menu controller instead of OnOrOffMenu.
				ControllerHelper.tutorialBotMenuUI.OpenMenu(world.worldItemsData[mapPoint.x][mapPoint.y], mapPoint);
			}
			else if (world.GetBlockType(mapPoint) == World.BlockType.Mailbox)
			{
			}
		}
	}
	
	/// <summary>
	/// After a storage menu closes, an empty storage gets the alternate sprite with its animation
	/// on, and a filled one gets the normal look with its animation off; shadows are then rechecked
	/// for the tile. wib must implement IStorage, as the cast throws InvalidCastException
	/// otherwise.
	/// </summary>
	public void AdjustStorageAfterClose(WorldItemBase wib, Vector2i mapPoint)
	{
		wib.useAnotherSprite = !((IStorage)wib).GetIsSomethingIn();
		if (wib.useAnotherSprite)
			ActivateSpriteAnimation(mapPoint);
		else
			DeactivateSpriteAnimation(mapPoint);

		CheckShadowsWhenChangingBlock(mapPoint);
	}
	/// <summary>
	/// Finds the tile whose block object is the given one by scanning every tile column by column,
	/// so the cost grows with world size. When nothing matches it returns (0,0), the same value as
	/// tile (0,0).
	/// </summary>
	public Vector2i GetWorldPositionFromCollider(GameObject colliderGameObject)
	{
		for (int i = 0; i < world.worldSizeX; i++)
		{
			for (int j = 0; j < world.worldSizeY; j++)
			{
				if (blockGameObjects[i, j] == colliderGameObject)
				{
					return new Vector2i(i, j);
				}
			}
		}
		return new Vector2i(0, 0);
	}
	public Vector3 ConvertMapPointToWorldPoint(Vector2i mapPoint)
	{
		return ConvertMapPointToWorldPoint(mapPoint.x, mapPoint.y);
	}

	public Vector3 ConvertMapPointToWorldPoint(int x, int y)
	{
		// Scales tile indices by tile size with no offset, e.g. tile (3,2) with 0.5 by 0.5 tiles
		// maps to (1.5, 1, 0).
		return new Vector3(x * ConfigData.tileSizeX, y * ConfigData.tileSizeY, 0);
	}

	public Vector3 ConvertPlayerMapPointToWorldPoint(Vector2i mapPoint)
	{
		return ConvertPlayerMapPointToWorldPoint(mapPoint.x, mapPoint.y);
	}

	public Vector3 ConvertPlayerMapPointToWorldPoint(int x, int y)
	{
		// Player positions sit half a tile lower than block positions: with tileSizeY 1, y 3 maps
		// to 2.5.
		return new Vector3(x * ConfigData.tileSizeX, y * ConfigData.tileSizeY - (ConfigData.tileSizeY * 0.5f), 0);
	}
	
	public Vector2i ConvertWorldPointToMapPoint(Vector3 worldPoint)
	{
		// Delegates to PositionConversions; the ref overload below does its rounding inline.
		return PositionConversions.ConvertWorldPointToMapPoint(worldPoint.x, worldPoint.y);
	}

	public void ConvertWorldPointToMapPoint(Vector3 worldPoint, ref Vector2i mapPoint)
	{
		// Adding half a tile before truncating rounds to the nearest tile: with tileSizeX 1, x 2.4
		// gives 2 and 2.6 gives 3. The int cast truncates toward zero, so -0.7 becomes -0.2 and
		// also lands on tile 0.
		mapPoint.x = (int)((worldPoint.x + ConfigData.tileSizeX * 0.5f )/ ConfigData.tileSizeX);
		mapPoint.y = (int)((worldPoint.y + ConfigData.tileSizeY * 0.5f) / ConfigData.tileSizeY);
	}

	/// <summary>
	/// Sums horizontal wind from the tile at the player's body height and three tiles on each side.
	/// The body tile pushes with the full configured force in its own direction, while side tiles
	/// count only when they blow toward the player and are scaled down by distance.
	/// </summary>
	public float GetWindXForce(Vector3 playerObjectPosition, bool isGrounded)
	{
		// Resets the shared sum and records the origin that the distance falloff is measured from.
		playerObjectPositionInWind = playerObjectPosition;
		windPosition = playerObjectPosition;
		windForce = 0;

		//wind can not get to players feet but only to its body. There is 0 wind for feets. We always assume 1 meter in wind loop (players size is 2 meter tall)
		windPosition.y += (ConfigData.tileSizeY * 0.5f);

		tempMapPoint = ConvertWorldPointToMapPoint(windPosition);
		// The body tile only counts while its animation is on; Right adds and Left subtracts the
		// grounded or airborne force.
		if (ConfigData.IsBlockWind(world.GetBlockType(tempMapPoint)))
		{
			if(ControllerHelper.worldController.world.GetWorldItemData(tempMapPoint).isAnimationOn)
			{			
				switch(ControllerHelper.worldController.world.GetWorldItemData(tempMapPoint).blockDirection)
				{ 
					case BlockDirection.Right:
					windForce += (isGrounded ? ConfigData.GetWindForceXGrounded(world.GetBlockType(tempMapPoint)) : ConfigData.GetWindForceXNotGrounded(world.GetBlockType(tempMapPoint)));
					break;
					case BlockDirection.Left:
					windForce += ((isGrounded ? ConfigData.GetWindForceXGrounded(world.GetBlockType(tempMapPoint)) : ConfigData.GetWindForceXNotGrounded(world.GetBlockType(tempMapPoint))) * -1);
					break;
				}
			}
		}
		

		// The probe zigzags by growing steps, visiting offsets +1, -1, +2, -2, +3 and -3 tiles.
		// Tiles to the right count only Left-blowing wind and tiles to the left only Right-blowing
		// wind, so a fan blowing away from the player adds nothing.
		windPosition.x += ConfigData.tileSizeX;
		WindXLeftForceHelper(isGrounded);

		windPosition.x -= ConfigData.tileSizeX * 2;
		WindXRightForceHelper(isGrounded);

		windPosition.x += ConfigData.tileSizeX * 3;
		WindXLeftForceHelper(isGrounded);

		windPosition.x -= ConfigData.tileSizeX * 4;
		WindXRightForceHelper(isGrounded);

		windPosition.x += ConfigData.tileSizeX * 5;
		WindXLeftForceHelper(isGrounded);

		windPosition.x -= ConfigData.tileSizeX * 6;
		WindXRightForceHelper(isGrounded);

		return windForce;
	}

	/// <summary>
	/// Adds a negative, distance-scaled force from an animated, left-blowing wind block at the
	/// current probe position.
	/// </summary>
	void WindXLeftForceHelper(bool isGrounded)
	{
		tempMapPoint = ConvertWorldPointToMapPoint(windPosition);
		if (ConfigData.IsBlockWind(world.GetBlockType(tempMapPoint)))
		{
			if (ControllerHelper.worldController.world.GetWorldItemData(tempMapPoint).isAnimationOn)
			{ 				
				if (ControllerHelper.worldController.world.GetWorldItemData(tempMapPoint).blockDirection == BlockDirection.Left)
				{
					windForce += CountWindLeftForce(isGrounded, world.GetBlockType(tempMapPoint));
				}


			}
		}
	}

	/// <summary>
	/// Mirror of the left helper: adds a positive force from an animated, right-blowing wind block.
	/// </summary>
	void WindXRightForceHelper(bool isGrounded)
	{
		tempMapPoint = ConvertWorldPointToMapPoint(windPosition);
		if (ConfigData.IsBlockWind(world.GetBlockType(tempMapPoint)))
		{
			if (ControllerHelper.worldController.world.GetWorldItemData(tempMapPoint).isAnimationOn)
			{				
				if (ControllerHelper.worldController.world.GetWorldItemData(tempMapPoint).blockDirection == BlockDirection.Right)
				{
					windForce += CountWindRightForce(isGrounded, world.GetBlockType(tempMapPoint));
				}			
			}
		}
	}
	
	/// <summary>
	/// Vertical counterpart of GetWindXForce, probing offsets 0, +1, -1, +2, -2, +3 and -3 tiles
	/// along Y. Blocks here count whether or not their animation is on.
	/// </summary>
	public float GetWindYForce(Vector3 playerObjectPosition)
	{
		playerObjectPositionInWind = playerObjectPosition;
		windPosition = playerObjectPosition;
		windForce = 0;
		windPosition.y += (ConfigData.tileSizeY * 0.5f);
		
		tempMapPoint = ConvertWorldPointToMapPoint(windPosition);
		if (ConfigData.IsBlockWind(world.GetBlockType(tempMapPoint)))
		{
			// The body tile adds the full Up force or subtracts the full Down force.
			switch(ControllerHelper.worldController.world.GetWorldItemData(tempMapPoint).blockDirection)
			{ 
			case BlockDirection.Up: 
				windForce += ConfigData.GetWindForceUp(world.GetBlockType(tempMapPoint));
				break;
			case BlockDirection.Down:
				windForce += ConfigData.GetWindForceDown(world.GetBlockType(tempMapPoint)) * -1;
				break;
			}
		}
		
		// Tiles above count only Down-blowing wind and tiles below only Up-blowing wind.
		windPosition.y += ConfigData.tileSizeY;
		WindYDownForceHelper();
		
		windPosition.y -= ConfigData.tileSizeY * 2;
		WindYUpForceHelper();
		
		windPosition.y += ConfigData.tileSizeY * 3;
		WindYDownForceHelper();
		
		windPosition.y -= ConfigData.tileSizeY * 4;
		WindYUpForceHelper();
		
		windPosition.y += ConfigData.tileSizeY * 5;
		WindYDownForceHelper();
		
		windPosition.y -= ConfigData.tileSizeY * 6;
		WindYUpForceHelper();
		
		return windForce;
	}
	
	/// <summary>
	/// Reads windPosition as set by GetWindYForce; calling it on its own uses whatever position was
	/// left from the last probe.
	/// </summary>
	void WindYDownForceHelper()
	{
		tempMapPoint = ConvertWorldPointToMapPoint(windPosition);
		if (ConfigData.IsBlockWind(world.GetBlockType(tempMapPoint)))
		{
			if (ControllerHelper.worldController.world.GetWorldItemData(tempMapPoint).blockDirection == BlockDirection.Down)
			{
				windForce += CountWindDownForce(world.GetBlockType(tempMapPoint));
			}
		}
	}
	
	void WindYUpForceHelper()
	{
		tempMapPoint = ConvertWorldPointToMapPoint(windPosition);
		if (ConfigData.IsBlockWind(world.GetBlockType(tempMapPoint)))
		{
			if (ControllerHelper.worldController.world.GetWorldItemData(tempMapPoint).blockDirection == BlockDirection.Up)
			{
				windForce += CountWindUpForce(world.GetBlockType(tempMapPoint));
			}			
		}		
	}

	float CountWindLeftForce(bool isGrounded, World.BlockType blockType)
	{
		// Left wind uses the same magnitude as right wind with a factor of -1.
		return CountWindLeftRightForce(isGrounded, blockType, -1);
	}
	float CountWindRightForce(bool isGrounded, World.BlockType blockType)
	{
		return CountWindLeftRightForce(isGrounded, blockType, 1);
	}
	CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat CountWindLeftRightForce(bool isGrounded, World.BlockType blockType, CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat directionFactor)
	{
		// Force times direction times a linear falloff. Lerp clamps its t to 0..1, so the factor
		// is 1 at distance 0, 0.5 at half of maxWindDistance, and 0 at or beyond it. The distance
		// runs from the player position to the probe, which already includes the half-tile lift.
		return ((isGrounded ? ConfigData.GetWindForceXGrounded(blockType) : ConfigData.GetWindForceXNotGrounded(blockType)) * directionFactor
		* Mathf.Lerp(0, 1, 1 - Vector3.Distance(playerObjectPositionInWind, windPosition) / ConfigData.maxWindDistance));
	}
	
	float CountWindDownForce(World.BlockType blockType)
	{
		// Down force is negated so it lowers the result, with the same distance falloff.
		return (ConfigData.GetWindForceDown(blockType) * -1)
			* Mathf.Lerp(0, 1, 1 - Vector3.Distance(playerObjectPositionInWind, windPosition) / ConfigData.maxWindDistance);
	}
	
	float CountWindUpForce(World.BlockType blockType)
	{
		return ConfigData.GetWindForceUp(blockType)
			* Mathf.Lerp(0, 1, 1 - Vector3.Distance(playerObjectPositionInWind, windPosition) / ConfigData.maxWindDistance);
	}
	
	public void OnButtonOverDown(int button)
	{
		// Both pointer entry points route to the same handler.
		OnButtonDown(button);
	}
	
	public void OnButtonDown(int button)
	{
		// The int from the UI is cast to UIActionButtonName; presses are dropped while there is no
		// player.
		if(player != null)
			player.OnButtonDown((UIActionButtonName)button);
		
	}
	
	public void OnButtonUp(int button)
	{
		if(player != null)
			player.OnButtonUp((UIActionButtonName)button);
		
	}

	public void ChangeBackgroundFromDebugUI()
	{
		// Cycles Forest, Night, Space, Desert, Ice, Star, Candy and back to Forest; any other
		// background also jumps to Forest.
		if(world.GetBackgroundType() == World.LayerBackgroundType.ForestBackground)
			ChangeBackground(World.LayerBackgroundType.NightBackground);
		else if(world.GetBackgroundType() == World.LayerBackgroundType.NightBackground)
			ChangeBackground(World.LayerBackgroundType.SpaceBackground);
		else if(world.GetBackgroundType() == World.LayerBackgroundType.SpaceBackground)
			ChangeBackground(World.LayerBackgroundType.DesertBackground);
		else if(world.GetBackgroundType() == World.LayerBackgroundType.DesertBackground)
			ChangeBackground(World.LayerBackgroundType.IceBackground);
		else if(world.GetBackgroundType() == World.LayerBackgroundType.IceBackground)
			ChangeBackground(World.LayerBackgroundType.StarBackground);
		else if(world.GetBackgroundType() == World.LayerBackgroundType.StarBackground)
			ChangeBackground(World.LayerBackgroundType.CandyBackground);
		else
			ChangeBackground(World.LayerBackgroundType.ForestBackground);

	}

	public bool ChangeBackground(World.LayerBackgroundType backgroundType)
	{
		// Updates the world's stored type and the visual background only when the type differs, so
		// the result tells whether anything changed.
		if(backgroundType != world.GetBackgroundType())
		{
			world.SetBackgroundType(backgroundType);
			SetBackground(backgroundType);

			return true;
		}

		return false;
	}

	public void SelectTool(SelectedTool selection)
	{
		selectedTool = selection;
	}

	public void SelectActiveUISelector(GameObject go)
	{
		activeUIBlockSelector = go;
		// Caches the selector's child Text, if one exists, for the block count display, then takes
		// the tool, block type and item type from the selector's ActionBlockData component.
		if (activeUIBlockSelector != null && activeUIBlockSelector.transform.Find("Text") != null)
		{
			currentBlockCountText = activeUIBlockSelector.transform.Find("Text").GetComponent<Text>();
		}
		ActionBlockData data = go.GetComponent<ActionBlockData>();
		selectedTool = data.tool;
		SelectActiveBlock ( data.blockType , data.inventoryItemType );
	}

	public SelectedTool GetCurrentlySelectedTool()
	{
		return selectedTool;
	}
}
