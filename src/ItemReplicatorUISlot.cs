using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ItemReplicatorUISlot : MonoBehaviour {
	//Prefab
	public GameObject materialRequirementPrefab; 
	public Color disabledItemNameColor;
	public Color enabledItemNameColor;

	//Our stuff
	private Image itemSlot;
	private Image item;
	private Image availableIcon;
	private TextMeshProUGUI itemNameLabel;
	private RectTransform requirementGroup;
	private MaterialRequirementUI[] shardRequirements;
	private TextMeshProUGUI statusLabel;
	private Button createButton;
	
	//Does this object do anything currently?
	private Blueprints.Blueprint blueprint;
	private int originalSiblingIndex = 0; //We will always re-order menus properly when opened. Just need it to be initialized, not negative.

	private void FindOwnComponents() {
		itemSlot = BaseMenuUI.FindComponent<Image>(transform, "ItemSlot");
		item = BaseMenuUI.FindComponent<Image>(itemSlot.transform, "Item");
		availableIcon = BaseMenuUI.FindComponent<Image>(itemSlot.transform, "AvailableIcon");
		itemNameLabel = BaseMenuUI.FindComponent<TextMeshProUGUI>(transform, "ItemNameLabel");
		requirementGroup = BaseMenuUI.FindComponent<RectTransform>(transform, "RequirementGroup");
		statusLabel =  BaseMenuUI.FindComponent<TextMeshProUGUI>(transform, "StatusLabel");
		createButton = BaseMenuUI.FindComponent<Button>(transform, "CreateButton");
	}

	//This needs to be a function and not on Awake(), because of when Awake() happens and the Load function.
	public void Setup(Blueprints.Blueprint blueprint, int originalSiblingIndex) {
		this.blueprint = blueprint;
		this.originalSiblingIndex = originalSiblingIndex;

		if(this.gameObject != null) {
			if(blueprint != null){
				FindOwnComponents();
				List<Blueprints.ShardTuple> shards = this.blueprint.GetRequiredShards();
				shardRequirements = new MaterialRequirementUI[shards.Count];
				for(int i=0; i<shardRequirements.Length; i++){
					shardRequirements[i] = GameObject.Instantiate(materialRequirementPrefab, requirementGroup).GetComponent<MaterialRequirementUI>();
					shardRequirements[i].Setup(new PlayerData.InventoryKey(shards[i].blockType, ConfigData.GetBlockTypeInventoryItemType(shards[i].blockType)), shards[i].requiredAmount);
				}
				UpdateInfo();
			}
		}
	}
	
	public void UpdateInfo()  {
		itemNameLabel.text = TextManager.GetBlockTypeName(blueprint.GetResultItem());

		//Update shard tiles
		if(shardRequirements != null) {
			for(int i=0; i<shardRequirements.Length; i++)
				shardRequirements[i].UpdateProgress();
		}

		//Check if we have the Blueprint; regardless, show the matching icon
		if(HasBlueprint()){
			availableIcon.sprite = ControllerHelper.uiSpriteStorage.GetMiscSprite(UISpriteStorage.MiscSprites.Available);
			availableIcon.SetNativeSize();

			//Check if we have all the shards to create
			if(HasAllShards()) {	
				//Make the name enabled color
				itemNameLabel.color = enabledItemNameColor;

				//Disable the hint, and enable the button
				statusLabel.gameObject.SetActive(false);
				createButton.gameObject.SetActive(true);
				item.sprite = ControllerHelper.genericStorage.GetSpriteForUI(new PlayerData.InventoryKey(blueprint.GetResultItem(), ConfigData.GetBlockTypeInventoryItemType(blueprint.GetResultItem())));
				item.SetNativeSize();
				return;
			}
			//Otherwise, we have the blueprint, but we don't have the shards
		}
		//We don't have the blueprint...
		else {
			availableIcon.sprite = ControllerHelper.uiSpriteStorage.GetMiscSprite(UISpriteStorage.MiscSprites.Unavailable);
			availableIcon.SetNativeSize();
		}

		//We don't have all the shards/the blueprint, so show the blueprint and set disabled setting stuff
		item.sprite = ControllerHelper.genericStorage.GetSpriteForUI(new PlayerData.InventoryKey(blueprint.GetBlueprintItem(), ConfigData.GetBlockTypeInventoryItemType(blueprint.GetBlueprintItem())));
		item.SetNativeSize();
		itemNameLabel.color = disabledItemNameColor;
		createButton.gameObject.SetActive(false);
		statusLabel.gameObject.SetActive(true);
	}
	
	public void SetBGAlpha(float alpha) {
		Color tempColor = GetComponent<Image>().color;
		tempColor.a = alpha;
		GetComponent<Image>().color = tempColor;
	}
	
	public void ResetSiblingIndex() {
		if(transform.GetSiblingIndex() != originalSiblingIndex)
			transform.SetSiblingIndex(originalSiblingIndex);
	}
	
	//=============================
	// Functions for Sorting in CLASSIC mode
	//=============================
	public bool HasBlueprint() {
		PlayerData.InventoryKey bpKey = new PlayerData.InventoryKey(blueprint.GetBlueprintItem(), ConfigData.GetBlockTypeInventoryItemType(blueprint.GetBlueprintItem()));
		if(StaticPlayer.playerData.GetCount(bpKey) > 0)
			return true;
		return false;
	}

	public bool HasAllShards() {
		if(shardRequirements == null)
			return true;

		for(int i=0; i<shardRequirements.Length; i++) {
			if(!shardRequirements[i].RequirementMet())
				return false;
		}
		return true;
	}

	public float GetShardCollectionPercentage() {
		if(shardRequirements == null || shardRequirements.Length < 1)
			return 1;

		float percentageCompleted = 0;
		for(int i=0; i<shardRequirements.Length; i++){
			percentageCompleted += shardRequirements[i].GetPercentageCollected();
		}
		return percentageCompleted / shardRequirements.Length;
	}

	public static int CompareCompletionStage(ItemReplicatorUISlot first, ItemReplicatorUISlot second) {
		//If first has blueprint
		if(first.HasBlueprint()) {
			//Now we test if both have blueprint; this factors into the check "completion"
			if(second.HasBlueprint()) {
				if(first.GetShardCollectionPercentage() > second.GetShardCollectionPercentage()) {
					return -1;
				}
				else if(first.GetShardCollectionPercentage() < second.GetShardCollectionPercentage()) {
					return 1;
				}
				else {
					return 0;
				}
			}
			else
				return -1;
		}
		//We know first does not have the blueprint, now check second
		else {
			if(second.HasBlueprint())
				return 1;
		}

		//By this point, neither has the blueprint, so now only the percentage of completion even factors into our sorts
		//If first has completion priority
		if(first.GetShardCollectionPercentage() > second.GetShardCollectionPercentage()) {
			return -1;
		}
		//If second has completion priority
		else if(first.GetShardCollectionPercentage() < second.GetShardCollectionPercentage()) {
			return 1;
		}
		return 0;
	}
	
	//=============================
	// Button actions
	//=============================
	public void SlotPressed() {
		PlayerData.InventoryKey resultKey = new PlayerData.InventoryKey(blueprint.GetResultItem(), ConfigData.GetBlockTypeInventoryItemType(blueprint.GetResultItem()));
		ShowOverUI.Show(this.item.transform.position, resultKey, "Cmpl: " + ConfigData.GetBlockComplexity(resultKey.blockType));
	}
	
	public void CreateButtonPressed() {
		ShowOverUI.Hide();
		ControllerHelper.audioManager.PlayButtonClick();

		//Check if you have room first
		bool hasEnoughSpace = StaticPlayer.playerData.GetCurrentFreeSlotsCount() > 0;
		if(!hasEnoughSpace) {
			for(int i=0; i < shardRequirements.Length; i++) {
				if(StaticPlayer.playerData.GetCount(shardRequirements[i].GetIK()) == shardRequirements[i].GetRequirementAmount()) {
					hasEnoughSpace = true;
					break;
				}
			}
		}

		if(!hasEnoughSpace) {
			ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PurchaseFail, 0f, -1);
			BluePopupUI.SetPopupValue(PopupMode.JustAction, TextManager.GetText("Inventory is Full"), TextManager.GetText("Your inventory is full, please make room for one item and try again!"), "Ok", "Cancel", null, null);	
		}
		else {
			BluePopupUI.SetPopupValue(PopupMode.OkAndCancelAndClose, TextManager.GetText("Confirm Crafting"), TextManager.GetText("Are you sure you want to create " + TextManager.GetBlockTypeName(blueprint.GetResultItem())) + "? The required Blueprint and Shards will be consumed.",
				TextManager.GetText("Create"), TextManager.GetText("Cancel"), new PopupEvent(ConfirmCreate), null);
		}
		ControllerHelper.rootUI.OnOrOffMenu(typeof(BluePopupUI));
	}

	private void ConfirmCreate() {
		LoadingScreenController.ShowLoading(TextManager.GetText("Crafting"), false);
		ControllerHelper.networkClient.actionBlueprintItemCrafted = ConvertMaterialsToResultItem;
		OutgoingMessages.CraftBlueprint(new PlayerData.InventoryKey(blueprint.GetBlueprintItem(), ConfigData.GetBlockTypeInventoryItemType(blueprint.GetBlueprintItem())));
	}

	//Receives the vital data from server
	public void ConvertMaterialsToResultItem(Kernys.Bson.BSONObject result)  {
		LoadingScreenController.HideLoading();
		if(result.ContainsKey(NetStrings.Success) && result[NetStrings.Success].boolValue == true && result.ContainsKey("Blueprint")) {
			PlayerData.InventoryKey bpKey = PlayerData.InventoryKey.IntToInventoryKey(result["Blueprint"].int32Value);
			if(bpKey != null) {
				Blueprints.Blueprint craft = Blueprints.GetBlueprint(bpKey.blockType);
				List<Blueprints.ShardTuple> shards = craft.GetRequiredShards();
				//Remove the blueprint item, and every shard...
				StaticPlayer.playerData.RemoveItemFromInventory(bpKey);
				for(int i=0; i<shards.Count; i++) {
					World.BlockType currentShardType = shards[i].blockType;
					short shardAmount = (short)shards[i].requiredAmount;
					StaticPlayer.playerData.RemoveItemsFromInventory(new PlayerData.InventoryKey(currentShardType, ConfigData.GetBlockTypeInventoryItemType(currentShardType)), shardAmount);
				}
				//We can refresh the UI while the panel is gone...
				World.BlockType resultItem = craft.GetResultItem();
				ClaimReplicatorItemUI.SetValues(craft);
				ControllerHelper.rootUI.OnOrOffMenu(typeof(ClaimReplicatorItemUI));

				InventoryItemBase newData = InventoryDataFactory.SpawnDataClassForEnum(resultItem);
				//Because we can handle an InventoryItemData result which doesn't need this BSONObject, we can allow for a null value...
				if(result.ContainsKey(NetStrings.InventoryDataKey)) {
					Kernys.Bson.BSONObject bObj = result [NetStrings.InventoryDataKey] as Kernys.Bson.BSONObject;
					newData.SetViaBSON(bObj);
				}
				else if(InventoryDataFactory.DoesEnumNeedDataClass(resultItem)) {
					Debug.LogError("Missing data class: Result needs inventory item data class.");
				}
				//Because we always claim our result, we can just auto-add this item to inventory; we don't need to recalculate any UI.
				StaticPlayer.playerData.AddItemToInventory(new PlayerData.InventoryKey(resultItem, ConfigData.GetBlockTypeInventoryItemType(resultItem)), newData);

				//Finally, we reset the actionBlueprintItemCrafted
				ControllerHelper.networkClient.actionBlueprintItemCrafted = null;
			}
		}
	}
}
