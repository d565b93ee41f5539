/*
 * Turns player-data events and UI actions into one-time tutorial steps. Each Trigger method asks
 * the player's instruction state to complete an event. Only on a true result does it report the
 * completion through OutgoingMessages and show an InstructionPopupUI with a text and image name.
 * Every trigger is gated on a scene object named InstructionEventListener; without it,
 * TriggerEvent returns false and nothing happens. EnteredWorld and ExitedWorld must be called in
 * pairs so the three player-data listeners are added and removed together.
 */
using UnityEngine;
using UnityEngine.UI;

public class InstructionEventListener : MonoBehaviour
{
	static GameObject listenerObject;
	static PlayerData.InstructionEventState state = null;

	/// <summary>
	/// The same delegate instances are handed to both the add and the remove calls.
	/// </summary>
	static InventoryItemAddedOrRemoved InventoryItemAddedOrRemovedEventHolder = new InventoryItemAddedOrRemoved(InventoryItemAddedOrRemovedCallback);
	static InventoryItemAmountChanged InventoryItemAmountChangedEventHolder = new InventoryItemAmountChanged(InventoryItemAmountChanged);
	static GemAmountChangedDelegate GemAmountChangedEventHolder = new GemAmountChangedDelegate(GemAmountChanged);

	public static GameObject GetInstance()
	{
		// The Unity null check also treats a destroyed object as null, so a destroyed object leads
		// to a fresh scene search.
		if (listenerObject == null)
		{
			listenerObject = GameObject.Find("InstructionEventListener");
		}
		return listenerObject;
	}

	public static bool IsNeeded()
	{
		return StaticPlayer.playerData.instructionState.AreInstructionsNeeded();
	}

	public static void UpdateState()
	{
		state = StaticPlayer.playerData.instructionState;
	}

	public static void EnteredWorld()
	{
		if (GetInstance() != null)
		{
			StaticPlayer.playerData.AddListenerForInventoryItemAddedOrRemoved(InventoryItemAddedOrRemovedEventHolder);
			StaticPlayer.playerData.AddListenerForInventoryItemAmountChanged(InventoryItemAmountChangedEventHolder);
			StaticPlayer.playerData.AddListenerForGemAmountChanged(GemAmountChangedEventHolder);
		}
	}

	public static void ExitedWorld()
	{
		if (GetInstance() != null)
		{
			StaticPlayer.playerData.RemoveListenerFromInventoryItemAddedOrRemoved(InventoryItemAddedOrRemovedEventHolder);
			StaticPlayer.playerData.RemoveListenerFromInventoryItemAmountChanged(InventoryItemAmountChangedEventHolder);
			StaticPlayer.playerData.RemoveListenerFromGemAmountChanged(GemAmountChangedEventHolder);
		}
	}

	static bool TriggerEvent(PlayerData.InstructionEventsCompleted triggeredEvent)
	{
		if (GetInstance() == null)
		{
			return false;
		}
		// Callers treat true as the signal to send the completion and show the popup.
		return StaticPlayer.playerData.instructionState.CompleteEvent(triggeredEvent);
	}

	/// <summary>
	/// Amount-based variant: it passes the current count, and the instruction state decides whether
	/// it meets the requirement.
	/// </summary>
	static bool TriggerEvent(PlayerData.InstructionEventsCompleted relatedEvent, PlayerData.InstructionEventAmountChanged amountRequirementEvent, int currentAmount)
	{
		if (GetInstance() == null)
		{
			return false;
		}
		return StaticPlayer.playerData.instructionState.SetEventAmount(relatedEvent, amountRequirementEvent, currentAmount);
	}

	static void InventoryItemAddedOrRemovedCallback(PlayerData.InventoryKey ik)
	{
		// Item changes made while a trade or storage window is open do not trigger tutorials.
		if (InventoryControl.IsTradeOpen() || InventoryControl.IsStorageOpenStatic())
		{
			return;
		}
		// A count above zero means the item is held after the change, so removals that empty a
		// slot are ignored.
		if (StaticPlayer.playerData.GetCount(ik) > 0)
		{
			// The first-item tutorial takes precedence; when it fires, no other popup is shown for
			// the same change.
			if (TriggerGotFirstInventoryItem())
			{
				return;
			}
			// Soil Block and Cave Wall seeds form the crossbreeding pair. For example, getting a
			// Cave Wall seed while one Soil Block seed is already held fires the crossbreeding
			// step.
			if (ik.itemType == PlayerData.InventoryItemType.Seed)
			{
				if (ik.blockType == World.BlockType.SoilBlock)
				{
					if (StaticPlayer.playerData.GetCount(new PlayerData.InventoryKey(World.BlockType.CaveWall, PlayerData.InventoryItemType.Seed)) > 0)
					{
						TriggerGotCrossBreedSeeds();
					}
				}
				else if (ik.blockType == World.BlockType.CaveWall)
				{
					if (StaticPlayer.playerData.GetCount(new PlayerData.InventoryKey(World.BlockType.SoilBlock, PlayerData.InventoryItemType.Seed)) > 0)
					{
						TriggerGotCrossBreedSeeds();
					}
				}
			}
			else if (StaticPlayer.playerData.GetCurrentFreeSlotsCount() < 1)
			{
				TriggerInventoryFullForFirstTime();
			}
		}
	}

	internal static void InventoryItemButtonClicked(PlayerData.InventoryKey ik)
	{
		switch (ik.itemType)
		{
			case PlayerData.InventoryItemType.Block:
				bool selectedBlockForFirstTime = false;
				// The range check depends on the enum order: every block type from PowerLockBlock
				// to AdvancedLockBlock inclusive counts as a lock.
				if (ik.blockType >= World.BlockType.PowerLockBlock && ik.blockType <= World.BlockType.AdvancedLockBlock)
				{
					bool success = TriggerSelectedFirstLock();
					selectedBlockForFirstTime = success;
				}
				// If the lock step was already completed, a lock block falls through to the wrench
				// or plain-block step.
				if (!selectedBlockForFirstTime)
				{
					if (ConfigData.GetToolUsableForBlock(ik.blockType) == PlayerTool.WrenchTool)
					{
						TriggerSelectedFirstWrenchItem();
					}
					else
					{
						TriggerSelectedFirstBlock();
					}
				}
				break;
			// Item types other than Block and Seed trigger nothing.
			case PlayerData.InventoryItemType.Seed:
				TriggerSelectedFirstSeed();
				break;
		}
	}


	static void GemAmountChanged(int newGemAmount)
	{
		TriggerGotFiftyGems(newGemAmount);
	}

	static void InventoryItemAmountChanged(PlayerData.InventoryKey ik, short newAmount, int difference)
	{
		// Unlike the add-or-remove callback, only an open trade suppresses this handler.
		if (InventoryControl.IsTradeOpen())
		{
			return;
		}
		// Only increases that leave a positive amount continue; for example, a difference of +3 to
		// a new amount of 5 passes, and -2 returns.
		if (difference <= 0 || newAmount <= 0)
		{
			return;
		}
		if (TriggerGotFirstInventoryItem())
		{
			return;
		}
		// Same crossbreeding pair check as the add-or-remove callback; there is no inventory-full
		// check here.
		if (ik.itemType == PlayerData.InventoryItemType.Seed)
		{
			if (ik.blockType == World.BlockType.SoilBlock)
			{
				if (StaticPlayer.playerData.GetCount(new PlayerData.InventoryKey(World.BlockType.CaveWall, PlayerData.InventoryItemType.Seed)) > 0)
				{
					TriggerGotCrossBreedSeeds();
				}
			}
			else if (ik.blockType == World.BlockType.CaveWall)
			{
				if (StaticPlayer.playerData.GetCount(new PlayerData.InventoryKey(World.BlockType.SoilBlock, PlayerData.InventoryItemType.Seed)) > 0)
				{
					TriggerGotCrossBreedSeeds();
				}
			}
		}
	}

	/// <summary>
	/// Pattern shared by the triggers below: complete the event locally, report it, then show the
	/// popup. The last argument is the image name that InstructionPopupUI loads from Textures and
	/// matches against its arrow entries.
	/// </summary>
	public static bool TriggerGotFirstInventoryItem()
	{
		if (TriggerEvent(PlayerData.InstructionEventsCompleted.GotFirstInventoryItem))
		{
			OutgoingMessages.SendInstructionStateCompleted(PlayerData.InstructionEventsCompleted.GotFirstInventoryItem);
			InstructionPopupUI.SetupAndShow(TextManager.GetText("Open Inventory"), TextManager.GetText("You have a new item! Open your inventory from the bottom of the screen and tap the item to select it."), "inventory");
			return true;
		}
		return false;
	}
	public static bool TriggerGotCrossBreedSeeds()
	{
		if (TriggerEvent(PlayerData.InstructionEventsCompleted.GotCrossBreedSeeds))
		{
			OutgoingMessages.SendInstructionStateCompleted(PlayerData.InstructionEventsCompleted.GotCrossBreedSeeds);
            InstructionPopupUI.SetupAndShow(TextManager.GetText("Crossbreeding"), TextManager.GetText("Some seeds can be planted on top of each other to get a whole new tree. Try it with Soil Block seed and Cave Wall seed."), "crossbreeding");
            return true;
		}
		return false;
	}
	public static bool TriggerInventoryFullForFirstTime()
	{
		if (TriggerEvent(PlayerData.InstructionEventsCompleted.InventoryFullForFirstTime))
		{
			OutgoingMessages.SendInstructionStateCompleted(PlayerData.InstructionEventsCompleted.InventoryFullForFirstTime);
			InstructionPopupUI.SetupAndShow(TextManager.GetText("Inventory full"), TextManager.GetText("Your inventory is full. Drop or trash items by holding them selected in the inventory."), "inventory");
			return true;
		}
		return false;
	}
	public static void TriggerGotFiftyGems(int playerGemAmount)
	{
		if (ControllerHelper.rootUI != null)
		{
			// While the achievement claim popup or achievements menu is on top, the gem step is
			// skipped; a later gem change checks again.
			if (ControllerHelper.rootUI.GetTopMostMenuItem() == typeof(AchievementClaimPopupUI) || ControllerHelper.rootUI.GetTopMostMenuItem() == typeof(AchievementsUI))
			{
				return;
			}
		}
		// Passes the player's whole gem count; the required amount is kept in the instruction
		// state.
		if (TriggerEvent(PlayerData.InstructionEventsCompleted.GotFiftyGems, PlayerData.InstructionEventAmountChanged.GemRequirement, playerGemAmount))
		{
			OutgoingMessages.SendInstructionStateCompleted(PlayerData.InstructionEventsCompleted.GotFiftyGems);
			InstructionPopupUI.SetupAndShow(TextManager.GetText("Gems and shop"), TextManager.GetText("You now have enough gems to buy something from the Shop! Tap the gem icon on the left side of the screen to open the shop."), "diamonds");
		}
	}

	public static void TriggerSelectedFirstSeed()
	{
		if (TriggerEvent(PlayerData.InstructionEventsCompleted.SelectedFirstSeed))
		{
			OutgoingMessages.SendInstructionStateCompleted(PlayerData.InstructionEventsCompleted.SelectedFirstSeed);
            InstructionPopupUI.SetupAndShow(TextManager.GetText("Seeds"), TextManager.GetText("This is a seed. Tap anywhere on the world to plant it. It will grow into a tree with items."), "seeds");
        }
	}
	public static void TriggerSelectedFirstBlock()
	{
		if (TriggerEvent(PlayerData.InstructionEventsCompleted.SelectedFirstBlock))
		{
			OutgoingMessages.SendInstructionStateCompleted(PlayerData.InstructionEventsCompleted.SelectedFirstBlock);
			InstructionPopupUI.SetupAndShow(TextManager.GetText("Blocks"), TextManager.GetText("This is a block. Tap anywhere on the world to place it. With blocks you can build anything you want!"), "blocks");
		}
	}

	public static void TriggerSelectedFirstWrenchItem()
	{
		if (TriggerEvent(PlayerData.InstructionEventsCompleted.SelectedFirstWrenchItem))
		{
			OutgoingMessages.SendInstructionStateCompleted(PlayerData.InstructionEventsCompleted.SelectedFirstWrenchItem);
			InstructionPopupUI.SetupAndShow(TextManager.GetText("Wrench item"), TextManager.GetText("This is a special block. After placing this kind of item to the world, tap your fist icon to switch to wrench. With wrench you can adjust it."), "wrench");
		}
	}

	public static bool TriggerSelectedFirstLock()
	{
		bool success = TriggerEvent(PlayerData.InstructionEventsCompleted.SelectedFirstLock);
		if (success)
		{
			OutgoingMessages.SendInstructionStateCompleted(PlayerData.InstructionEventsCompleted.SelectedFirstLock);
			InstructionPopupUI.SetupAndShow(TextManager.GetText("Locks"), TextManager.GetText("Locks are used to lock areas or a whole world so that only you can modify it. When destroyed, your Lock will return to inventory."), "locks");
		}
		return success;
	}

	public static void TriggerVisitedMainMenuEvent()
	{
		// Reads the stored visit count and adds this visit; for example, a stored 1 becomes 2
		// before the amount check.
		int visitAmount = StaticPlayer.playerData.instructionState.GetEventCurrentAmount(PlayerData.InstructionEventAmountChanged.MainMenuVisitRequirement);
		visitAmount++;
		if (TriggerEvent(PlayerData.InstructionEventsCompleted.VisitedMainMenuTwice, PlayerData.InstructionEventAmountChanged.MainMenuVisitRequirement, visitAmount))
		{
            // Players who have already changed their name get no account popup or report, although
            // TriggerEvent has already recorded the event.
            if (StaticPlayer.playerData != null)
            {
                if (StaticPlayer.playerData.nameChangeCounter > 0)
                {
                    return;
                }
            }
            OutgoingMessages.SendInstructionStateCompleted(PlayerData.InstructionEventsCompleted.VisitedMainMenuTwice);
			// SetInfo is used instead of SetupAndShow because the popup shown is the main menu's
			// own InstructionPopupUI, opened directly below.
			InstructionPopupUI.SetInfo(TextManager.GetText("Customize your account"), TextManager.GetText("Creating a unique account lets you play on multiple devices without losing your progress. It also allows you to customize your character's name."), "account");
			MainMenuLogic mainMenu = GameObject.Find("MainMenuLogic").GetComponent<MainMenuLogic>();
			InstructionPopupUI infoPopupUI = mainMenu.GetUIElementOfType<InstructionPopupUI>();
			infoPopupUI.ShowMenu(false);

            GameObject bottomBar = GameObject.Find("Canvas/ContentArea/BottomBar");

			// Find the account button from the bottom bar and use that in this instruction popup
            var button = BaseMenuUI.FindGameObject(bottomBar.transform, "ButtonAccount").GetComponent<Button>();
            // Tapping the real account button also closes the popup and the veil.
            button.onClick.AddListener(() =>
            {
                infoPopupUI.ClosePopupInMainMenu();
            });

			Vector3 buttonPos = button.transform.localPosition;
            // Without an "account" entry, the arrow stays at the button's own position. Each match
            // overwrites the last: x is mirrored, y comes from the entry, and z is 1.
            for (int i = 0; i < infoPopupUI.arrowData.Length; i++)
			{
                if (infoPopupUI.arrowData[i].spriteName == "account")
				{
                    buttonPos = new Vector3(-buttonPos.x, infoPopupUI.arrowData[i].arrowPosition.y, 1);
				}
			}
            // Dividing by 1/globalScaleFactor multiplies by the scale factor; for example, x =
            // -200 at scale 0.5 gives -100.
            infoPopupUI.ForceArrowLocalPosition(new Vector3(buttonPos.x / (1/BaseMenuUI.globalScaleFactor), buttonPos.y / (1/BaseMenuUI.globalScaleFactor)));

            mainMenu.mainMenuBottomBar.SkipBottomBarAnimation();
            // The veil is placed using the popup's sibling index, and the account button is then
            // brought in front of it.
            mainMenu.ShowBlackVeil(false, infoPopupUI.transform.GetSiblingIndex());
            mainMenu.BringElementInFrontOfBlackVeil(button.transform);
		}
	}

	public static bool TriggerVisitedMainMenuForFirstTime()
	{
		//first time in main menu -> to open an existing world or create a new one
		bool success = TriggerEvent(PlayerData.InstructionEventsCompleted.FirstTimeInMainMenu);
		if (success)
		{
			OutgoingMessages.SendInstructionStateCompleted(PlayerData.InstructionEventsCompleted.FirstTimeInMainMenu);
			// An empty image name loads no sprite.
			InstructionPopupUI.SetInfo(TextManager.GetText("Welcome to Pixel Worlds!"), TextManager.GetText("To create or enter a world just type its name to the text field!"), string.Empty);
			MainMenuLogic mainMenu = GameObject.Find("MainMenuLogic").GetComponent<MainMenuLogic>();
			InstructionPopupUI infoPopupUI = mainMenu.GetUIElementOfType<InstructionPopupUI>();
			infoPopupUI.ShowMenu(false);
			mainMenu.mainMenuBottomBar.SkipBottomBarAnimation();
			mainMenu.ShowBlackVeil(false, infoPopupUI.transform.GetSiblingIndex());
		}
		return success;
	}
}
