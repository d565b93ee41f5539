/*
 * Runs the popup for one placed evolver world item. The static SetFAMEvolveratorUIValues records
 * the item's map point and data and asks the network client to lock it for editing. SetupMenu then
 * builds a horizontal strip of familiar slots, and the body below shows one of three things: the
 * evolution paths of the selected familiar, the progress of a running evolution, or a notice that
 * no familiars exist. The selection is kept in selectedFamiliar, and UpdateBaseMenus reads it
 * together with evolveratorData to decide which body group is active. Update polls the remaining
 * time every frame to drive both progress bars. Network callbacks reload the item data from the
 * world and rebuild the list and the body.
 */
using static World;
using System;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// SetupMenu, DoVisualRefresh and Update all read the static evolveratorData, so
/// SetFAMEvolveratorUIValues has to run before the menu is set up. SetupMenu and DoVisualRefresh
/// dereference it without a null check.
/// </summary>
public class FAMEvolveratorUI: BaseMenuUI{
	
	/// <summary>
	/// Cloned whenever the scroll content has fewer children than slots are needed. Code reading
	/// the clone expects a TopLevelSlotWithProgress component on its root.
	/// </summary>
	public GameObject topLevelSlotPrefab;
	//TMPRo stuff
	private TextMeshProUGUI headerLabel;
	/// <summary>
	/// popupBG, bodyBG and scrollBG are resized at runtime by ResizeWindowBasedOnSlotSize, so the
	/// prefab sizes are only starting values.
	/// </summary>
	private RectTransform popupBG, bodyBG, scrollBG; 
	/// <summary>
	/// Its children are the familiar slots, and the slot index equals the list index. Its padding
	/// and spacing feed both the slot-count estimate and the window height.
	/// </summary>
	private HorizontalLayoutGroup topScrollContent;
	/// <summary>
	/// Reparented under whichever slot is selected, so it moves with that slot while the strip
	/// scrolls.
	/// </summary>
	private RectTransform selectionBorder;

	/// <summary>
	/// familiarMainImage is the target the familiar renderer draws into. It is tinted black while
	/// the selected familiar is the one being evolved.
	/// </summary>
	private Image familiarMainImage, mainImagePlusIcon, spotLightAnimated;
	/// <summary>
	/// Index 0 is the top arrow and index 1 the bottom arrow. Each pairs with infoSlotContainers at
	/// the same index, which are moved to the arrow's height.
	/// </summary>
	private Image[] arrows;
	/// <summary>
	/// Each label shows the evolve duration of the path its arrow points to.
	/// </summary>
	private TextMeshProUGUI[] arrowLabels;
	private TextMeshProUGUI  levelRequiredLabel, evolutionTitleLabel;

	/// <summary>
	/// notCraftingGroup is the empty-state panel. Each path that finds no valid selection switches
	/// it on and turns craftingGroup off.
	/// </summary>
	private RectTransform productionArea, notCraftingGroup, craftingGroup;
	/// <summary>
	/// This label is a sibling of CraftingGroup rather than a child, so hiding craftingGroup does
	/// not hide it. Every empty-state path therefore switches it off separately.
	/// </summary>
	private TextMeshProUGUI additionalInfoLabel;

	private RectTransform infoGroup;
	/// <summary>
	/// Two entries, one per evolution path, with the same indices as arrows and arrowLabels.
	/// </summary>
	private InfoSlotContainer[] infoSlotContainers; 
	/// <summary>
	/// A value type: its FindOwnComponents has to be called on the array element itself. Calling it
	/// on a copy would drop the component references it assigns.
	/// </summary>
	private struct InfoSlotContainer{
		public Image container, slot, slotItem, slotItemShadow;
		public Button slotButton, purchaseButton;
		public TextMeshProUGUI purchaseButtonLabel, costTitleLabel, unavailableLabel;

		/// <summary>
		/// Looks up each part by a path relative to the container. "Slot" is queried twice, once
		/// for its Button and once for its Image, so both components must sit on that one object.
		/// </summary>
		public void FindOwnComponents(Image container){
			this.container = container;
			slotButton = BaseMenuUI.FindComponent<Button>(container.transform, "Slot");

			slot             	 = BaseMenuUI.FindComponent<Image>(container.transform, "Slot");
			slotItem             = BaseMenuUI.FindComponent<Image>(container.transform, "Slot/ItemSprite");
			slotItemShadow      = BaseMenuUI.FindComponent<Image>(container.transform, "Slot/ItemShadow");
			purchaseButton      	 = BaseMenuUI.FindComponent<Button>(container.transform,"PurchaseButton");
			purchaseButtonLabel = BaseMenuUI.FindComponent<TextMeshProUGUI>(container.transform, "PurchaseButton/PurchaseButtonLabel");
			costTitleLabel = BaseMenuUI.FindComponent<TextMeshProUGUI>(container.transform, "EvolveCostLabel");

			unavailableLabel = BaseMenuUI.FindComponent<TextMeshProUGUI>(container.transform, "EvolutionNotAvailableLabel");
		}
	}
	/// <summary>
	/// Only one of progressGroup and infoGroup is active at a time; UpdateBaseMenus sets both from
	/// the same flag.
	/// </summary>
	private RectTransform progressGroup;
	private Button progressMainButton;
	private TextMeshProUGUI progressMainButtonLabel;
	private Image progressMainButtonGemIcon;
	private Progressbar mainProgress;
	/// <summary>
	/// The active state of this image also serves Update as a marker that the end-of-evolution
	/// refresh has not yet run.
	/// </summary>
	private Image progressBarAnimation;
	/// <summary>
	/// ShowAndUpdateProgressGroup switches these labels with HasEvolvingFinished:
	/// productionCompleteLabel is shown when evolving has finished, and the other labels are shown
	/// while it runs.
	/// </summary>
	private TextMeshProUGUI productionInProgressLabel, timeLeftTitleLabel, timeLeftLabel, finishNowLabel, productionCompleteLabel;

	/// <summary>
	/// The scale the window starts from before the show tween grows it, and the scale the hide
	/// tween shrinks it back to.
	/// </summary>
	private static readonly Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;
	/// <summary>
	/// Static, so it is shared by every instance. SetupMenu overwrites it with the global UI scale;
	/// for example, a factor of 1.5 gives (1.5, 1.5, 1).
	/// </summary>
	private static Vector3 visibleScale = Vector3.one;

	//topLevelSlot sizes
	private Vector3 slotScale = Vector3.zero;

	//logic stuff
	private static BasicTypes.Vector2i currentMapPoint = BasicTypes.Vector2i.GetZero();
	/// <summary>
	/// Set by SetFAMEvolveratorUIValues and cleared to null by ClearData. The network callbacks
	/// reload it from the world at currentMapPoint, so a changed item is re-read instead of reusing
	/// the old reference.
	/// </summary>
	private static IFAMEvolverator evolveratorData;
	/// <summary>
	/// A cached copy of the block type currently evolving, or BlockType.None. It is refreshed from
	/// evolveratorData at most entry points before it is used.
	/// </summary>
	private World.BlockType familiarBeingEvolved;
	/// <summary>
	/// Stays null when no world controller exists. Every use checks it first, so the menu works
	/// without an animated familiar.
	/// </summary>
	private FamiliarRenderingForUI familiarRendererForUI = null;

	/// <summary>
	/// itemScale is computed together with slotScale by CalculateScales and reused for every slot
	/// and info container.
	/// </summary>
	private Vector3 itemScale = Vector3.zero;
	/// <summary>
	/// Struct copies of this hold the same two references, so assigning it from a slot's data
	/// replaces the selection without sharing state with that slot.
	/// </summary>
	private EvolveratorSelectedFamiliarInfo selectedFamiliar;
	/// <summary>
	/// Pairs a familiar's static definition with the player's specific inventory instance. The
	/// selection counts as valid only when both are set.
	/// </summary>
	private struct EvolveratorSelectedFamiliarInfo{

		private Familiars.FamiliarData familiarBasicData;
		private InventoryIFamiliar familiarUniqueData;

		internal void SetValues(Familiars.FamiliarData basic, InventoryIFamiliar unique){
			familiarBasicData = basic; familiarUniqueData = unique;
		}
		internal void ClearData(){
			familiarBasicData = null; familiarUniqueData = null;
		}

		internal bool IsValid() {return familiarBasicData != null && familiarUniqueData != null;}
		/// <summary>
		/// Dereferences both fields unchecked. It is true only at the configured maximum level and
		/// when the definition allows evolving.
		/// </summary>
		internal bool IsReadyToEvolve() {
			return familiarUniqueData.GetLevel() == ConfigData.familiarMaxLevel && familiarBasicData.CanBeEvolved();
		}
		internal Familiars.FamiliarData GetBasicData() {return familiarBasicData;}
		internal InventoryIFamiliar GetUniqueData() {return familiarUniqueData;}

	}

	/// <summary>
	/// Resolved once per instance through TextManager when the object is constructed, not on every
	/// refresh.
	/// </summary>
	private readonly string headerText = TextManager.GetText("Evolverator");
	private readonly string notCraftingTitle = TextManager.GetText("You don't have any Familiars");
	/// <summary>
	/// {0} receives the display name of the selected familiar's block type in
	/// UpdateInfoSlotContainers, when two paths exist.
	/// </summary>
	private readonly string chooseEvolutionPathText = TextManager.GetText("Choose how you want to Evolve this {0}");

	/// <summary>
	/// The unscaled height of a slot, set in SetupTopFamiliarList. ResizeWindowBasedOnSlotSize
	/// grows the body by half of it.
	/// </summary>
	private float slotHeight;
	/// <summary>
	/// The default slot size in pixels for the current screen height, capped at slotSizes[2].
	/// Integer division by 32 turns it into a sprite size multiplier, so 96 gives 3 and 80 gives 2.
	/// </summary>
	private int blockSizeWithThisResolution;

	//animation stuff
	private Prime31.ZestKit.ITween<Vector3> scaleUITween;

	static System.Action alk, all;

	/// <summary>
	/// Every path is relative to this object's transform. Renaming or moving a node in the
	/// hierarchy breaks the matching lookup.
	/// </summary>
	protected override void FindOwnComponents()
	{
		//FindComponent parses the Transform of this UI, PopupBG/etc. is the path to the object

		headerLabel =               FindComponent<TextMeshProUGUI>(transform,"PopupBG/HeaderText");

		//popupbg = holder for the window, bodybg = overall body holder below the headers
		popupBG = 								FindComponent<RectTransform>(transform,"PopupBG");
		// The parent of bodyBG is the main group, which ResizeWindowBasedOnSlotSize resizes so
		// that the popup can grow with it.
		bodyBG = 								FindComponent<RectTransform>(transform, "PopupBG/MainGroup/BodyBG");

		//top level slots, horizontal list
		scrollBG = 							FindComponent<RectTransform>(transform,
			"PopupBG/MainGroup/ScrollBG");

		// The slot row inside the scroll view's content.
		topScrollContent =					FindComponent<HorizontalLayoutGroup>(transform, 
			"PopupBG/MainGroup/ScrollBG/Viewport/Content");

		// It starts under the Viewport, but TopFamiliarListSlotClicked moves it under a slot.
		selectionBorder =					FindComponent<RectTransform>(transform, 
			"PopupBG/MainGroup/ScrollBG/Viewport/SelectionBorder");

		//main body of this ui, 4 groups
		// ProductionArea
		// 		  |__ InfoGroup 
		//		  |__ CraftingGroup 
		//					|__ ProgressGroup
		// 		  |__ NotCraftingGroup 

		productionArea = 				FindComponent<RectTransform>(transform, 
			"PopupBG/MainGroup/BodyBG/ProductionArea");
		
		//this is the topmost label of the body
		evolutionTitleLabel =	FindComponent<TextMeshProUGUI>(transform, 
			"PopupBG/MainGroup/BodyBG/EvolutionTitleBG/EvolutionTitleLabel"); 

		// The empty-state group, shown when there is no valid selection.
		notCraftingGroup =                FindComponent<RectTransform>(transform, 
			"PopupBG/MainGroup/BodyBG/ProductionArea/NotCraftingGroup");

		// The familiar renderer is pointed at this image in SetupMenu.
		familiarMainImage =          			FindComponent<Image>(transform, 
			"PopupBG/MainGroup/BodyBG/ProductionArea/CraftingGroup/FamiliarMainImageBG/FamiliarMainImage");
		// Shown only when the selected familiar is ready to evolve.
		mainImagePlusIcon = 			FindComponent<Image>(transform,
			"PopupBG/MainGroup/BodyBG/ProductionArea/CraftingGroup/FamiliarMainImageBG/PlusIcon");
		// Shown only while the progress group is open.
		spotLightAnimated = 			FindComponent<Image>(transform, 
			"PopupBG/MainGroup/BodyBG/ProductionArea/CraftingGroup/FamiliarMainImageBG/SpotLightAnimated");
		// SetupInfoSlotContainers uses the world y of each arrow to place the container with the
		// same index.
		arrows = new Image[]{
			FindComponent<Image>(transform,
				"PopupBG/MainGroup/BodyBG/ProductionArea/CraftingGroup/FamiliarMainImageBG/TopArrow"),
			FindComponent<Image>(transform,
				"PopupBG/MainGroup/BodyBG/ProductionArea/CraftingGroup/FamiliarMainImageBG/BottomArrow")
		};
		arrowLabels = new TextMeshProUGUI[]{
			FindComponent<TextMeshProUGUI>(transform,
				"PopupBG/MainGroup/BodyBG/ProductionArea/CraftingGroup/FamiliarMainImageBG/TopArrow/ArrowLabel"),
			FindComponent<TextMeshProUGUI>(transform,
				"PopupBG/MainGroup/BodyBG/ProductionArea/CraftingGroup/FamiliarMainImageBG/BottomArrow/ArrowLabel")
		};
		// Shown when the familiar can evolve but is below the maximum level.
		levelRequiredLabel =        FindComponent<TextMeshProUGUI>(transform, 
			"PopupBG/MainGroup/BodyBG/ProductionArea/CraftingGroup/FamiliarMainImageBG/LevelRequiredLabel");

		//this is the full crafting group
		craftingGroup =                   FindComponent<RectTransform>(transform, 
			"PopupBG/MainGroup/BodyBG/ProductionArea/CraftingGroup");

		// Its height grows by half a slot in ResizeWindowBasedOnSlotSize.
		progressGroup =              			 FindComponent<RectTransform>(transform,
			"PopupBG/MainGroup/BodyBG/ProductionArea/CraftingGroup/ProgressGroup");
		// Holds the prompt to choose a path when a familiar has two evolution options.
		additionalInfoLabel =	 FindComponent<TextMeshProUGUI>(transform,
			"PopupBG/MainGroup/BodyBG/ProductionArea/AdditionalInfoLabel");

		// While evolving, this button buys a time skip; once evolving has finished, it collects
		// the familiar.
		progressMainButton = 		FindComponent<Button>(transform,
			"PopupBG/MainGroup/BodyBG/ProductionArea/CraftingGroup/ProgressGroup/ProgressMainButton");
		progressMainButtonLabel = 	FindComponent<TextMeshProUGUI>(transform,
			"PopupBG/MainGroup/BodyBG/ProductionArea/CraftingGroup/ProgressGroup/ProgressMainButton/ProgressMainButtonLabel");
		progressMainButtonGemIcon = FindComponent<Image>(transform,
			"PopupBG/MainGroup/BodyBG/ProductionArea/CraftingGroup/ProgressGroup/ProgressMainButton/GemIcon");
		
		// Filled from 0 to 1 by Update, using the remaining ticks against the total evolve time.
		mainProgress =           FindComponent<Progressbar>(transform,
			"PopupBG/MainGroup/BodyBG/ProductionArea/CraftingGroup/ProgressGroup/Progress");


		// The animated overlay on the progress bar, switched off once the time reaches zero.
		progressBarAnimation =   FindComponent<Image>(transform,
			"PopupBG/MainGroup/BodyBG/ProductionArea/CraftingGroup/ProgressGroup/Progress/ProgressBar/ProgressBarAnimation");
		
		productionInProgressLabel = FindComponent<TextMeshProUGUI>(transform, 
			"PopupBG/MainGroup/BodyBG/ProductionArea/CraftingGroup/ProgressGroup/ProductionInProgressLabel");
		timeLeftTitleLabel = FindComponent<TextMeshProUGUI>(transform,
			"PopupBG/MainGroup/BodyBG/ProductionArea/CraftingGroup/ProgressGroup/TimeLeftTitleLabel");
		timeLeftLabel = FindComponent<TextMeshProUGUI>(transform,
			"PopupBG/MainGroup/BodyBG/ProductionArea/CraftingGroup/ProgressGroup/TimeLeftLabel");
		finishNowLabel = FindComponent<TextMeshProUGUI>(transform,
			"PopupBG/MainGroup/BodyBG/ProductionArea/CraftingGroup/ProgressGroup/FinishNowLabel");
		productionCompleteLabel =           FindComponent<TextMeshProUGUI>(transform, 
			"PopupBG/MainGroup/BodyBG/ProductionArea/CraftingGroup/ProgressGroup/ProductionCompleteLabel");

		//load up the containers
		infoGroup = 			FindComponent<RectTransform>(transform,
			"PopupBG/MainGroup/BodyBG/ProductionArea/CraftingGroup/InfoGroup");
		// The hierarchy names are 1-based, so index 0 reads InfoSlotContainer1 and index 1 reads
		// InfoSlotContainer2.
		infoSlotContainers = new InfoSlotContainer[2];
		for(int i = 0; i < infoSlotContainers.Length; i++){
			infoSlotContainers[i] = new InfoSlotContainer();
			// Called directly on the array element so that the struct's assignments persist in the
			// array.
			infoSlotContainers[i].FindOwnComponents(FindComponent<Image>(transform,
				"PopupBG/MainGroup/BodyBG/ProductionArea/CraftingGroup/InfoGroup/" + 
				"InfoSlotContainer" + (i + 1) //we have naming +1
			));
		}

	}
	/// <summary>
	/// Sets the scale, creates the familiar renderer, sizes the image, builds the slot list and the
	/// info containers, and then selects the first or evolving familiar, or shows the empty state.
	/// </summary>
	protected override void SetupMenu(int width, int height){

		float UIScale = BaseMenuUI.globalScaleFactor;
		visibleScale = new Vector3(UIScale, UIScale, 1f);

		//parse the blocktype / the familiar data listing
		familiarBeingEvolved = evolveratorData.GetBlockTypeOfFamiliarBeingEvolved();
		
		//setup and use a render of the familiar for the ui-image of the familiar
		if(ControllerHelper.worldController != null){
			// Creates the renderer with a fixed familiar type. PlayFamiliarAnimationForUI later
			// reinitialises its animations for the type that is actually selected.
			familiarRendererForUI = ControllerHelper.worldController.CreateFamiliarRenderingForUI(
				FamiliarType.Gremlin1A,
				new Vector3(-1000,-1000, 0) //default position using Vector3
			);
			if(familiarRendererForUI != null){
				familiarRendererForUI.image = familiarMainImage;
				familiarRendererForUI.Activate();
			}
		}

		// Cancels the UI scale applied by the parents; for example, UIScale 2 gives a local scale
		// of 0.5.
		familiarMainImage.rectTransform.localScale = Vector3.one / UIScale;

		// Below half the maximum the scale is doubled once; above the maximum it is halved until
		// it fits. With a maximum of 1, UIScale 4 gives 0.25, which doubles to 0.5. UIScale 0.25
		// gives 4, which halves to 2 and then to 1.
		if (familiarMainImage.rectTransform.localScale.x < BaseMenuUI.maxFamiliarAnimatedImageScale / 2f){
			familiarMainImage.rectTransform.localScale *= 2;
		} else {
			while (familiarMainImage.rectTransform.localScale.x > BaseMenuUI.maxFamiliarAnimatedImageScale){
				familiarMainImage.rectTransform.localScale /= 2;
			}
		}

		//things are setup correctly, fill the list
		TopLevelSlotWithProgress activeSlot;
		EvolveratorSelectedFamiliarInfo active;
		// Returns the slot and data to select: the first entry by default, or the evolving
		// familiar when no earlier selection is valid.
		SetupTopFamiliarList(out activeSlot, out active);
		SetupInfoSlotContainers();

		// This runs after SetupTopFamiliarList, so that method still sees the selection from the
		// previous opening when it picks a default.
		selectedFamiliar.ClearData(); //clear old selection 
		if(activeSlot != null){
			// The forced call sets the selection and the border without a click sound or a press
			// check. It does not refresh the body; DoVisualRefresh calls UpdateBaseMenus for that.
			TopFamiliarListSlotClicked(activeSlot, active, true);
			
		} else { //fallback option, show and indicate to player they do not have any familiars in storage
			// The empty state: no slot to frame, no crafting panel, and the no-familiars title.
			selectionBorder.gameObject.SetActive(false);
			craftingGroup.gameObject.SetActive(false);
			notCraftingGroup.gameObject.SetActive(true);

			additionalInfoLabel.gameObject.SetActive(false);

			evolutionTitleLabel.text = notCraftingTitle;
		}

	}

	/// <summary>
	/// Collects the displayable familiars and reuses or clones one slot object per entry. It
	/// computes the slot scales from the first slot, fills enough slots to span the scroll width,
	/// and then resizes the window to the slot height.
	/// </summary>
	private void SetupTopFamiliarList(
		out TopLevelSlotWithProgress selectedSlot, 
		out EvolveratorSelectedFamiliarInfo selectedFAM)
	{
		// Defaults to no slot and an invalid selection, which SetupMenu treats as the empty state.
		selectedSlot = null;
		selectedFAM = new EvolveratorSelectedFamiliarInfo();
		selectedFAM.ClearData();

		// Parallel lists: index i in both always refers to the same entry, so every add below
		// appends to both.
		var blockTypes = new System.Collections.Generic.List<PlayerData.InventoryKey>();
		var inventoryItems = new System.Collections.Generic.List<InventoryIFamiliar>();
		
		//the familiar currently being evolved goes first
		if (familiarBeingEvolved != BlockType.None && evolveratorData.GetInventoryData() != null){ 
			// The familiar inside the evolver is listed first under the FamiliarInProgress item
			// type, so it always lands in slot 0.
			blockTypes.Add(new PlayerData.InventoryKey(familiarBeingEvolved, PlayerData.InventoryItemType.FamiliarInProgress));
			inventoryItems.Add(evolveratorData.GetInventoryData() as InventoryIFamiliar);
		}

		//then all familiars of the player inventory, ordered by item type
		PlayerData.InventoryKey[] list = StaticPlayer.playerData.GetInventoryAsOrderedByInventoryItemType();
		// Keeps only familiar block types stored with the Familiar item type. Entries whose data
		// is not an InventoryIFamiliar are dropped from both lists, keeping them the same length.
		for (int i = 0; i < list.Length; ++i){

			if (ConfigData.IsBlockFamiliar(list[i].blockType) && 
				list[i].itemType == PlayerData.InventoryItemType.Familiar)
			{
				InventoryItemBase itemBase = StaticPlayer.playerData.GetInventoryData(list[i]);
				if (itemBase != null && itemBase is InventoryIFamiliar){
					blockTypes.Add(list[i]);
					inventoryItems.Add(itemBase as InventoryIFamiliar);
				}
			}
		}

		familiarBeingEvolved = evolveratorData.GetBlockTypeOfFamiliarBeingEvolved();
		TopLevelSlotWithProgress lastSlot = null;
		// -1 means the visible slot count has not been measured yet, which keeps the loop
		// condition true for the first pass.
		int maxToShow = -1;

		// Runs to the larger of the entry count and maxToShow. For example, 3 familiars with room
		// for 6 produce six slots, the last three empty; 8 familiars produce eight slots.
		for (int i = 0; i < blockTypes.Count || (i < maxToShow || maxToShow == -1); ++i){
			//slots past the item list are drawn empty
			bool itemDoNotExist = i >= blockTypes.Count;

			TopLevelSlotWithProgress slot = null;
			// Slot objects are reused by index across openings, and a new one is cloned only when
			// the row is short.
			if (topScrollContent.transform.childCount > i){
				slot = topScrollContent.transform.GetChild(i).GetComponent<TopLevelSlotWithProgress>();
			} else {
				slot = Instantiate(topLevelSlotPrefab).GetComponent<TopLevelSlotWithProgress>();
				slot.transform.SetParent(topScrollContent.transform);
			}

			// Runs while slotScale is still zero. The first slot then supplies the scale
			// calculation, the visible-count estimate and the default selection.
			if (slotScale == Vector3.zero){

				blockSizeWithThisResolution = BaseMenuUI.GetDefaultSizeOfSlotInPixels(Screen.height);

				// Caps the size at the largest entry of slotSizes, so very tall screens do not
				// enlarge the slots further.
				if (blockSizeWithThisResolution > BaseMenuUI.slotSizes[2])
					blockSizeWithThisResolution = BaseMenuUI.slotSizes[2];
				
				// Writes both slotScale and itemScale, which every later slot and info container
				// reuses.
				slot.CalculateScales(
					topScrollContent.transform, visibleScale,
					out slotScale, out itemScale, blockSizeWithThisResolution
				);

				lastSlot = slot;
				selectedSlot = slot;
				
				if (maxToShow == -1){
					// Treats slots as square, using the unscaled height as the width. With a
					// 600-wide scroll, a 100-high slot at scale 1.5 and spacing 10, each slot
					// takes 160, and 600/160 = 3.75 rounds up to 4 slots.
					float scrollWorldWidth = scrollBG.sizeDelta.x;
					float slotWorldWidth = 
						slot.GetUnscaledHeight() * slotScale.x + 
						topScrollContent.spacing;
					
					maxToShow = Mathf.CeilToInt(scrollWorldWidth / slotWorldWidth);
				}

				//if the selected Familiar is not valid, use the first item as selection
				if(!itemDoNotExist && !selectedFamiliar.IsValid())
					selectedFAM.SetValues(
						Familiars.GetFamiliarData(blockTypes[i].blockType), 
						inventoryItems[i]
					);
			}

			//update the content of the current slot
			if (!itemDoNotExist){

				// A fresh struct per slot, and slot is declared inside the loop body, so each
				// click delegate captures its own slot and data.
				EvolveratorSelectedFamiliarInfo data = new EvolveratorSelectedFamiliarInfo();
				data.SetValues(Familiars.GetFamiliarData(blockTypes[i].blockType), inventoryItems[i]);
				// The last argument flags familiars that are ready to evolve, so the slot can mark
				// them.
				slot.UpdateItem(slotScale, itemScale, blockTypes[i], inventoryItems[i] as InventoryItemBase, true, data.IsReadyToEvolve());

				//only one 'onClick' listener per slot
				slot.GetComponentInChildren<Button>().onClick.RemoveAllListeners();
				slot.GetComponentInChildren<Button>().onClick.AddListener(
					delegate() {TopFamiliarListSlotClicked(slot, data, data.IsReadyToEvolve());});

				//select the familiar being evolved
				if (familiarBeingEvolved != BlockType.None){
					PlayerData.InventoryKey current = blockTypes[i];
					if (current.blockType == familiarBeingEvolved && !selectedFamiliar.IsValid()){
						selectedSlot = slot;
						selectedFAM = data;
					}
				}
			}
			else slot.UpdateItem(slotScale, itemScale, PlayerData.InventoryKey.GetNoneBlockKey(), null, true, false);	
		}

		// lastSlot is set only when the scales were computed in this call, and only then is the
		// window resized.
		if (lastSlot != null){
			slotHeight = lastSlot.GetUnscaledHeight();

			ResizeWindowBasedOnSlotSize(slotHeight);
		}


	}

	/// <summary>
	/// Lays out both info containers with a placeholder block sprite. It sizes and positions them
	/// against the arrows, and pushes the second one down if the two overlap.
	/// </summary>
	private void SetupInfoSlotContainers()
	{


		// The same pixel-to-multiplier rule as in UpdateInfoSlotContainers; for example, a 64
		// pixel slot gives 2.
		int blockSizeMultiplier = blockSizeWithThisResolution / 32;
		for (int i = 0; i < infoSlotContainers.Length; i++){
			
			var itemImage = infoSlotContainers[i].slotItem;
			Image itemShadow = infoSlotContainers[i].slotItemShadow;
			var bg = infoSlotContainers[i].slot;

			// The item image is a child of the scaled slot, so dividing gives the combined scale.
			// An itemScale of 1.2 under a slotScale of 1.5 becomes 0.8 locally.
			itemImage.transform.localScale = new Vector3(itemScale.x / slotScale.x, itemScale.y / slotScale.y, 1);

			// A placeholder key. UpdateInfoSlotContainers replaces the sprite and tooltip with the
			// real evolution targets.
			PlayerData.InventoryKey ik = new PlayerData.InventoryKey(BlockType.SoilBlock, PlayerData.InventoryItemType.Block);

			itemImage.sprite = ControllerHelper.genericStorage.GetSpriteForUI(ik, BlockDirection.None);
			Functions.SetImageHSL(ik.itemType, ik.blockType, itemImage);
			// The native sprite size times the multiplier; for example, a 16 pixel sprite with a
			// multiplier of 3 becomes 48.
			itemImage.SetNativeSize();


			itemImage.rectTransform.sizeDelta *= blockSizeMultiplier;

			bg.transform.localScale = this.slotScale;

			//determine the background based on the block usage type
			bg.sprite = ControllerHelper.uiSpriteStorage.GetInventoryButtonSpriteBasedOnBlockUsageType(ik);

			// When shadows are on, the shadow copies the item's sprite, scale and size so that it
			// sits exactly behind it; otherwise it is hidden.
			if (ConfigData.useShadows){
				itemShadow.gameObject.SetActive(true);

				itemShadow.transform.localScale = itemImage.transform.localScale;
				itemShadow.sprite = itemImage.sprite;
				itemShadow.SetNativeSize();

				itemShadow.rectTransform.sizeDelta = itemImage.rectTransform.sizeDelta;
			} else itemShadow.gameObject.SetActive(false);

			var button = infoSlotContainers[i].slotButton;
			button.onClick.RemoveAllListeners();
			// The tooltip is anchored at the item's x and the slot's y and shows the block
			// complexity. The closure captures the per-iteration itemImage, bg and ik.
			button.onClick.AddListener(
				delegate{ShowOverUI.Show(
					new Vector2(itemImage.rectTransform.position.x, bg.rectTransform.position.y), 
					ik, 
					"Cmpl: " + ConfigData.GetBlockComplexity(ik.blockType), 
					string.Empty);});


			// Grows the container to the scaled slot height plus 8 units, and never shrinks it. A
			// 64-high slot at scale 1.5 needs 104.
			if(infoSlotContainers[i].container.rectTransform.sizeDelta.y < 
				(bg.rectTransform.sizeDelta.y * bg.rectTransform.localScale.y) + 8){
				
				infoSlotContainers[i].container.rectTransform.sizeDelta = new Vector2(
					infoSlotContainers[i].container.rectTransform.sizeDelta.x,
					(bg.rectTransform.sizeDelta.y * bg.rectTransform.localScale.y) + 8
				);
			}
			// Moves the container to the arrow's world y and keeps its own x.
			infoSlotContainers[i].container.rectTransform.position = new Vector2(
				infoSlotContainers[i].container.rectTransform.position.x,
				arrows[i].rectTransform.position.y
			);

			// The distance between the two container centres minus the second one's height. A
			// negative value means they overlap, and the second container moves down by that
			// amount plus 8. A distance of 90 with a height of 104 gives -14, so it moves down by
			// 22.
			if (i == 1){
				float awfulHeight = infoSlotContainers[i].container.rectTransform.sizeDelta.y;
				float defaultDistance = infoSlotContainers[0].container.rectTransform.position.y - 
										infoSlotContainers[1].container.rectTransform.position.y;
				float miscalculation = defaultDistance - awfulHeight;

				if (miscalculation < 0){
					infoSlotContainers[i].container.rectTransform.position += 
						new Vector3(0, miscalculation - 8, 0);
				}
			}
		}
	}

	/// <summary>
	/// Reads the field this.slotHeight, which SetupTopFamiliarList sets to the same value just
	/// before calling this method. The body heights are increased from their current sizes, so
	/// every call grows them again.
	/// </summary>
	private void ResizeWindowBasedOnSlotSize (float slotHeight)
	{
		RectTransform mainBG = this.bodyBG.parent.GetComponent<RectTransform>();
		// Vertical padding counted four times; top and bottom paddings of 5 give 40.
		float padding = (topScrollContent.padding.top + topScrollContent.padding.bottom) * 4;
		scrollBG.sizeDelta = new Vector2(scrollBG.sizeDelta.x, this.slotHeight + padding);
		// productionArea, progressGroup and bodyBG each gain half a slot height, making room for
		// the larger slots.
		productionArea.sizeDelta = new Vector2(productionArea.sizeDelta.x, productionArea.sizeDelta.y + this.slotHeight / 2);
		progressGroup.sizeDelta = new Vector2(progressGroup.sizeDelta.x, progressGroup.sizeDelta.y + this.slotHeight / 2);

		bodyBG.sizeDelta = new Vector2(bodyBG.sizeDelta.x, bodyBG.sizeDelta.y + this.slotHeight / 2);
		
		//resizing the mainBG so that popupbg can resize
		float newSize = scrollBG.sizeDelta.y + bodyBG.sizeDelta.y;
		// The part of the popup outside the main group, such as the header. It is measured before
		// mainBG changes so that it can be added back.
		float overheadUI = this.popupBG.sizeDelta.y - mainBG.sizeDelta.y;
		mainBG.sizeDelta = new Vector2(mainBG.sizeDelta.x, newSize);

		//here we put the overhead padding back as well
		popupBG.sizeDelta = new Vector2(popupBG.sizeDelta.x, newSize + overheadUI);

		//keep the button visible
		RectTransform confirmButton = FindComponent<RectTransform>(this.transform, "PopupBG/PositiveButton");
		// If the button's bottom edge, using the visible scale, falls below -Screen.height/2, the
		// button is moved to anchored y 0 so it stays on screen.
		if (confirmButton.position.y - confirmButton.sizeDelta.y / 2 * visibleScale.y < -Screen.height / 2){
			confirmButton.anchoredPosition = new Vector2(confirmButton.anchoredPosition.x, 0);
		}

	}

	/// <summary>
	/// Runs every frame while an evolver is set and something is evolving. It formats the remaining
	/// time, moves the slot progress and the body progress, and once time is up it runs a final
	/// refresh.
	/// </summary>
	void Update(){

		if (evolveratorData != null){

			World.BlockType type = evolveratorData.GetBlockTypeOfFamiliarBeingEvolved();
			if(type != BlockType.None){
				InventoryIFamiliar iter = evolveratorData.GetInventoryData() as InventoryIFamiliar;
				if (iter != null) {

					// True when the player's FamiliarInProgress entry for the evolving type equals
					// the selected familiar instance; in that case the body progress is left
					// untouched.
					bool alteredButtonState = false;
					InventoryItemBase invdata = StaticPlayer.playerData.GetInventoryData(
						new PlayerData.InventoryKey(evolveratorData.GetBlockTypeOfFamiliarBeingEvolved(), 
						PlayerData.InventoryItemType.FamiliarInProgress));

					InventoryIFamiliar iterd = invdata as InventoryIFamiliar;
					if (iterd != null) 
						alteredButtonState = iterd.Equals(selectedFamiliar.GetUniqueData());

					Familiars.FamiliarData data = Familiars.GetFamiliarData(type);
					long timeLeft = evolveratorData.GetTimeLeftInTicks();
					if (timeLeft > 0)
					{
						// The remaining time is in ticks of 100 ns, the TimeSpan unit.
						TimeSpan time = new TimeSpan(timeLeft);
						timeLeftLabel.text = TextManager.ParseTimespan(time, 2, true, true, true, true);

						// Progress is 1 minus remaining over total. With 10 hours in total and 2.5
						// left it is 0.75. A total of zero leaves it at 1.
						double totalDurationInTicks = new TimeSpan(data.GetTotalEvolveTimeInHours(), 0, 0).Ticks;
						float progress = 1f; 
						if (totalDurationInTicks != 0){
							progress -= (float)(timeLeft / totalDurationInTicks);
						}
						UpdateTopLevelProgressBar(progress);

						// The body bar and the skip price change only while the progress group is
						// shown for the evolving type.
						if(progressGroup.gameObject.activeSelf && 
							selectedFamiliar.GetBasicData().GetFamiliarBlockType() == type && data != null && !alteredButtonState){
								mainProgress.SetProgress(progress);
								progressMainButtonLabel.text = 
									TextManager.SeparateThousandsWithSpaces(Familiars.GetPriceForTimeReduction(timeLeft));
						}
					}
					else if (mainProgress.currentValue != 1 || progressBarAnimation.gameObject.activeSelf){
						progressBarAnimation.gameObject.SetActive(false);

						if (progressGroup.gameObject.activeSelf){
							mainProgress.SetProgress(1f);
						}
						UpdateTopLevelProgressBar(1f);
						// UpdateBaseMenus then calls ShowAndUpdateProgressGroup, which turns the
						// button into Collect once HasEvolvingFinished is true.
						UpdateBaseMenus(); //should leave us in a state where the evolve button is enabled
					}
				}
			}
		}
	}

	/// <summary>
	/// Activates the window at the hidden scale so the show tween grows it from there, then
	/// re-reads the evolving type before updating the list and the body.
	/// </summary>
	public override void DoVisualRefresh()
	{
		base.gameObject.SetActive(true);
		this.transform.localScale = hiddenScale;

		headerLabel.text = headerText;

		familiarBeingEvolved = evolveratorData.GetBlockTypeOfFamiliarBeingEvolved();

		if (familiarRendererForUI != null)
			familiarRendererForUI.Activate();
		// The list goes first because it selects a familiar through TopFamiliarListSlotClicked.
		// UpdateBaseMenus then draws the body for that selection.
		UpdateTopFamiliarList();
		UpdateBaseMenus();
	}

	public override bool DoesMenuNeedBlackVeil()
	{
		return true;
	}

	/// <summary>
	/// Waits one frame, then shrinks to hiddenScale. HideCompleted runs from the tween's completion
	/// handler.
	/// </summary>
	protected override IEnumerator DoHideAnimation (bool doInstant = false)
	{
		yield return null;

		// setContext stores this menu on the tween, and the handler casts it back to reach the
		// instance.
		System.Action<Prime31.ZestKit.ITween<Vector3>> doAfterTween = (tween) => {
			FAMEvolveratorUI target = (FAMEvolveratorUI)tween.context;
			target.HideCompleted();
		};
		DefaultUIAnimation(hiddenScale, MenuTweenState.Hidden, false, doAfterTween);
	}

	protected override IEnumerator DoShowAnimation (bool doInstant = false)
	{
		yield return null;
		System.Action<Prime31.ZestKit.ITween<Vector3>> doAfterTween = (tween) => {
			FAMEvolveratorUI target = (FAMEvolveratorUI)tween.context;
			target.ShowCompleted();
		};
		DefaultUIAnimation(visibleScale, MenuTweenState.Visible, false, doAfterTween);
	}

	/// <summary>
	/// The forced path stops any running tween, sets the scale at once and does not call
	/// doAfterTween. The normal path marks the state as Tweening and relies on the handler to set
	/// the final state.
	/// </summary>
	private void DefaultUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, System.Action<Prime31.ZestKit.ITween<Vector3>> doAfterTween)
	{
		if (forced){

			tweenState = newState;
			if (scaleUITween != null && scaleUITween.isRunning())
				scaleUITween.stop(true, true);

			transform.localScale = newLocalScale;
		}
		else {
			tweenState = MenuTweenState.Tweening;
			scaleUITween = 
				transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).
					setContext(this).
					setCompletionHandler(doAfterTween);
			scaleUITween.start();
		}
	}
	/// <summary>
	/// Stops the familiar renderer and deactivates the window once the hide tween ends.
	/// </summary>
	private void HideCompleted()
	{
		if (familiarRendererForUI != null)
			familiarRendererForUI.Deactivate();

		tweenState = MenuTweenState.Hidden;
		gameObject.SetActive(false);
	}
	private void ShowCompleted()
	{
		tweenState = MenuTweenState.Visible;
	}

	/// <summary>
	/// fetch the data of the evolverator and its position
	/// and add the lock callback to the networkclient
	/// </summary>
	public static void SetFAMEvolveratorUIValues(BasicTypes.Vector2i mapPoint, WorldItemBase wib, System.Action<bool> lockRequestResultAction = null){
		currentMapPoint = mapPoint;

		evolveratorData = (IFAMEvolverator)wib;

		ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.OpenWrenchMenu, BlockType.FAMEvolverator);
		if (ControllerHelper.networkClient != null){
			// Replaces the network client's single lock callback, which ClearData resets to null
			// on close. The caller's optional action receives the same result.
			ControllerHelper.networkClient.actionManagedToLockWorldItemForEditing = 
				delegate(bool res){
					ItemLockResult(res);
					if (lockRequestResultAction != null)
						lockRequestResultAction(res);
				};

			// The lock result arrives later through the callback set above.
			OutgoingMessages.TryToSecureWorldItemForEditing(currentMapPoint);
		} else {
			// Without a network client, the lock is reported as failed straight away.
			ItemLockResult(false);
			if (lockRequestResultAction != null)
				lockRequestResultAction(false);
		}

	}

	private static void ItemLockResult (bool canUse){}

	/// <summary>
	/// Chooses the body. A valid selection shows either the progress group (when it is the evolving
	/// familiar) or the evolution paths; no selection shows the empty state.
	/// </summary>
	private void UpdateBaseMenus()
	{
		if (selectedFamiliar.IsValid()){

			notCraftingGroup.gameObject.SetActive(false);
			craftingGroup.gameObject.SetActive(true);

			bool progressGroupOpen = false;

			// The progress group opens only when something is evolving, the selected familiar has
			// the evolving type, and the player's in-progress entry does not equal the selected
			// instance.
			if (evolveratorData.GetBlockTypeOfFamiliarBeingEvolved() != BlockType.None){

				InventoryIFamiliar iter = evolveratorData.GetInventoryData() as InventoryIFamiliar;
				if (iter != null){

					bool alteredButtonState = false;
					InventoryItemBase invdata = StaticPlayer.playerData.GetInventoryData(
						new PlayerData.InventoryKey(evolveratorData.GetBlockTypeOfFamiliarBeingEvolved(), 
						PlayerData.InventoryItemType.FamiliarInProgress));

					InventoryIFamiliar iterd = invdata as InventoryIFamiliar;
					if (iterd != null) 
						alteredButtonState = iterd.Equals(selectedFamiliar.GetUniqueData());

					if (!alteredButtonState &&
						selectedFamiliar.GetBasicData().GetFamiliarBlockType() == evolveratorData.GetBlockTypeOfFamiliarBeingEvolved())
							progressGroupOpen = true;

				}
			}

			//set this state to both the FamiliarmainImage, progressGroup, and infogroup
			UpdateFamiliarMainImage(progressGroupOpen);
			// The two groups are mutually exclusive, driven by one flag.
			progressGroup.gameObject.SetActive(progressGroupOpen);
			infoGroup.gameObject.SetActive(!progressGroupOpen);


			if (!progressGroupOpen){
				// Fills the info containers from the selected familiar's list of evolution target
				// keys.
				UpdateInfoSlotContainers(
					selectedFamiliar.GetBasicData().GetEvolvesIntoAsInventoryKeys()
				);
			} else {
				//here we display and/or update the production counter
				ShowAndUpdateProgressGroup();

			}
		} else {
			//otherwise there is no valid selection
			selectionBorder.gameObject.SetActive(false);
			// The same empty state that SetupMenu and UpdateTopFamiliarList use.
			craftingGroup.gameObject.SetActive(false);
			notCraftingGroup.gameObject.SetActive(true);

			additionalInfoLabel.gameObject.SetActive(false);

			evolutionTitleLabel.text = notCraftingTitle;
		}
	}

	/// <summary>
	/// Rebuilds the same ordered entry list as SetupTopFamiliarList but only walks the existing
	/// children. It refreshes their contents, darkens the evolving slot and re-selects a slot with
	/// a forced click.
	/// </summary>
	private void UpdateTopFamiliarList()
	{
		//this just updates the data without altering hierarchies

		var blockTypes = new System.Collections.Generic.List<PlayerData.InventoryKey>();
		var inventoryItems = new System.Collections.Generic.List<InventoryIFamiliar>();
		
		//the familiar currently being evolved goes first
		if (familiarBeingEvolved != BlockType.None && evolveratorData.GetInventoryData() != null){ 
			blockTypes.Add(new PlayerData.InventoryKey(familiarBeingEvolved, PlayerData.InventoryItemType.FamiliarInProgress));
			inventoryItems.Add(evolveratorData.GetInventoryData() as InventoryIFamiliar);
		}

		//then all familiars of the player inventory, ordered by item type
		PlayerData.InventoryKey[] list = StaticPlayer.playerData.GetInventoryAsOrderedByInventoryItemType();
		for (int i = 0; i < list.Length; ++i){

			if (ConfigData.IsBlockFamiliar(list[i].blockType) && 
				list[i].itemType == PlayerData.InventoryItemType.Familiar)
			{
				InventoryItemBase itemBase = StaticPlayer.playerData.GetInventoryData(list[i]);
				if (itemBase != null && itemBase is InventoryIFamiliar){
					blockTypes.Add(list[i]);
					inventoryItems.Add(itemBase as InventoryIFamiliar);
				}
			}
		}

		//update the values
		familiarBeingEvolved = evolveratorData.GetBlockTypeOfFamiliarBeingEvolved();

		// Scrolling is re-enabled here and turned off again below if any slot is an empty
		// placeholder, meaning that all entries fit.
		scrollBG.GetComponent<ScrollRect>().enabled = true;


		// Starts with no active slot and an invalid selection. If no entry turns up, they stay
		// that way and produce the empty state.
		TopLevelSlotWithProgress active = null;

		EvolveratorSelectedFamiliarInfo activeData = new EvolveratorSelectedFamiliarInfo();
		activeData.ClearData();

		bool hasFinished = false;

		for (int i = 0; i < topScrollContent.transform.childCount; ++i){

			bool itemDoNotExist = i >= blockTypes.Count;

			TopLevelSlotWithProgress slot = null;
	
			if (topScrollContent.transform.childCount > i){
				slot = topScrollContent.transform.GetChild(i).GetComponent<TopLevelSlotWithProgress>();
			} else {
				slot = Instantiate(topLevelSlotPrefab).GetComponent<TopLevelSlotWithProgress>();
				slot.transform.SetParent(topScrollContent.transform);
			}

			if (!itemDoNotExist){
					
				EvolveratorSelectedFamiliarInfo data = new EvolveratorSelectedFamiliarInfo();
				data.SetValues(Familiars.GetFamiliarData(blockTypes[i].blockType), inventoryItems[i]);
				slot.UpdateItem(
					slotScale, itemScale, blockTypes[i], inventoryItems[i] as InventoryItemBase, 
					true, data.IsReadyToEvolve()
				);
				//the familiar being evolved is shown darkened
				if (familiarBeingEvolved == blockTypes[i].blockType && evolveratorData.GetInventoryData().Equals(inventoryItems[i]))
					slot.item.color = new Color(0, 0, 0);
				else slot.item.color = new Color(1, 1, 1);

				//only one 'onClick' listener per slot
				slot.GetComponentInChildren<Button>().onClick.RemoveAllListeners();
				// forced is false, so a tap plays a sound, passes the press check and refreshes
				// the body.
				slot.GetComponentInChildren<Button>().onClick.AddListener(
					delegate() {TopFamiliarListSlotClicked(slot, data, false);});
				
				//checks
				if (!hasFinished){

					if (active == null){
						active = slot;
						activeData = data;
					} else if (familiarBeingEvolved != BlockType.None){
						if (blockTypes[i].blockType == familiarBeingEvolved && 
							selectedFamiliar.GetBasicData().GetFamiliarBlockType() == BlockType.None){
								active = slot;
								activeData = data;
						}

					} else if (selectedFamiliar.IsValid()){
						if (selectedFamiliar.GetBasicData().GetFamiliarBlockType() == blockTypes[i].blockType){
							active = slot;
							activeData = data;
							hasFinished = true;
						}
					}
				}
			} else {
				
				// Any placeholder slot disables scrolling.
				scrollBG.GetComponent<ScrollRect>().enabled = false;

				slot.UpdateItem(slotScale, itemScale, PlayerData.InventoryKey.GetNoneBlockKey(), null, true, false);
			}

		}

		// Always called, even when active is null. The invalid data then clears the selection
		// without touching the slot.
		TopFamiliarListSlotClicked(active, activeData, true);

		//in the case that there are 0 familiars in the inventory, we want to deactivate the selection and show some info
		if (active == null){
			selectionBorder.gameObject.SetActive(false);
			craftingGroup.gameObject.SetActive(false);
			notCraftingGroup.gameObject.SetActive(true);

			additionalInfoLabel.gameObject.SetActive(false);
			
			evolutionTitleLabel.text = notCraftingTitle;
		}
	}

	/// <summary>
	/// Index 0 is the top path and index 1 the bottom one. No targets gives a single "not
	/// available" container; one target is moved into the top container; two targets show both
	/// containers and a prompt.
	/// </summary>
	private void UpdateInfoSlotContainers(PlayerData.InventoryKey[] keysForEvolutionStages)
	{
		//in the case that this FAM has reached the end of its evolution stages
		//we just display that no evolution is available
		if (keysForEvolutionStages == null || 
			(keysForEvolutionStages[0].blockType == BlockType.None && 
				(keysForEvolutionStages.Length < 2 || keysForEvolutionStages[1].blockType == BlockType.None)))
		{
				// The dead-end display: container 0 shows only the unavailable label, the top
				// arrow has no label, and the bottom container and arrow are hidden.
				infoSlotContainers[0].container.gameObject.SetActive(true);
				infoSlotContainers[0].slot.gameObject.SetActive(false);
				infoSlotContainers[0].purchaseButton.gameObject.SetActive(false);
				infoSlotContainers[0].costTitleLabel.gameObject.SetActive(false);

				infoSlotContainers[0].unavailableLabel.gameObject.SetActive(true);

				infoSlotContainers[1].container.gameObject.SetActive(false);

				arrows[0].gameObject.SetActive(true);
				arrowLabels[0].gameObject.SetActive(false);

				arrows[1].gameObject.SetActive(false);
		}
		else {

			//if only the second stage is set, move it to the first place
			if (keysForEvolutionStages[0].blockType == BlockType.None){
				keysForEvolutionStages[0] = keysForEvolutionStages[1];
				keysForEvolutionStages[1] = PlayerData.InventoryKey.GetNoneBlockKey();
			
			} else {
				//two evolution paths available
				if (keysForEvolutionStages[0].blockType != BlockType.None && 
					keysForEvolutionStages[1].blockType != BlockType.None){
					
					additionalInfoLabel.gameObject.SetActive(true);
					additionalInfoLabel.text = string.Format(chooseEvolutionPathText, TextManager.GetBlockTypeName(selectedFamiliar.GetBasicData().GetFamiliarBlockType()));				

				}
			}

			// Converts the slot pixel size into a whole-number sprite multiplier, as in
			// SetupInfoSlotContainers.
			int blockSizeMultiplier = blockSizeWithThisResolution / 32;
			for (int i = 0; i < infoSlotContainers.Length; i++){


				// Only entries with the Familiar item type fill a container. Other entries hide
				// their container and arrow, and the path prompt too.
				if (i < keysForEvolutionStages.Length && keysForEvolutionStages[i].itemType == PlayerData.InventoryItemType.Familiar){
					
					arrows[i].gameObject.SetActive(true);
					arrowLabels[i].gameObject.SetActive(true);

					infoSlotContainers[i].container.gameObject.SetActive(true);
					infoSlotContainers[i].slot.gameObject.SetActive(true);
					infoSlotContainers[i].purchaseButton.gameObject.SetActive(true);
					infoSlotContainers[i].costTitleLabel.gameObject.SetActive(true);
					infoSlotContainers[i].unavailableLabel.gameObject.SetActive(false);

					var itemImage = infoSlotContainers[i].slotItem;
					Image itemShadow = infoSlotContainers[i].slotItemShadow;
					var bg = infoSlotContainers[i].slot;

					// The same scale and native-size steps as in SetupInfoSlotContainers, now with
					// the real target sprite.
					itemImage.transform.localScale = new Vector3(itemScale.x / slotScale.x, itemScale.y / slotScale.y, 1);

					PlayerData.InventoryKey ik = keysForEvolutionStages[i];

					itemImage.sprite = ControllerHelper.genericStorage.GetSpriteForUI(ik, BlockDirection.None);
					Functions.SetImageHSL(ik.itemType, ik.blockType, itemImage);
					itemImage.SetNativeSize();


					itemImage.rectTransform.sizeDelta *= blockSizeMultiplier;

					bg.transform.localScale = this.slotScale;

					//determine the background based on the block usage type
					bg.sprite = ControllerHelper.uiSpriteStorage.GetInventoryButtonSpriteBasedOnBlockUsageType(ik);

					// Only the sprite and size are copied here. Whether the shadow is shown was
					// settled in SetupInfoSlotContainers.
					if (ConfigData.useShadows){
						itemShadow.sprite = itemImage.sprite;
						itemShadow.SetNativeSize();

						itemShadow.rectTransform.sizeDelta = itemImage.rectTransform.sizeDelta;
					}

					var button = infoSlotContainers[i].slotButton;
					button.onClick.RemoveAllListeners();

					button.onClick.AddListener(
						delegate{ShowOverUI.Show(
							new Vector2(itemImage.rectTransform.position.x, bg.rectTransform.position.y), 
							ik, 
							"Cmpl: " + ConfigData.GetBlockComplexity(ik.blockType), 
							string.Empty);});


						
					Familiars.FamiliarData famData = Familiars.GetFamiliarData(keysForEvolutionStages[i].blockType);
					// The button shows the target's evolve price and the arrow label shows its
					// total evolve time. famData is declared per iteration, so each button keeps
					// its own target.
					infoSlotContainers[i].purchaseButtonLabel.text = TextManager.SeparateThousandsWithSpaces(famData.GetEvolvePrice());
					arrowLabels[i].text = TextManager.ParseTimespan(TimeSpan.FromHours(famData.GetTotalEvolveTimeInHours()), 2, true, true, true, true);

					infoSlotContainers[i].purchaseButton.onClick.RemoveAllListeners();
					// selectedFamiliar is a field read through this when the button is pressed, so
					// the handler uses the selection at click time.
					infoSlotContainers[i].purchaseButton.onClick.AddListener(
						delegate{EvolveButtonClicked(selectedFamiliar, famData);}
					);
				}  else {
					infoSlotContainers[i].container.gameObject.SetActive(false);
					arrows[i].gameObject.SetActive(false);
					additionalInfoLabel.gameObject.SetActive(false);
				}

			}
		}

	}

	/// <summary>
	/// Switches the progress panel between running and finished. The time labels, animation and gem
	/// icon show only while running, and the button turns green with "Collect" once finished.
	/// </summary>
	private void ShowAndUpdateProgressGroup()
	{
		//show if we are finished with production
		bool visiblity = evolveratorData.HasEvolvingFinished();
		productionCompleteLabel.gameObject.SetActive(			visiblity);

		//hide if we are finished with production
		productionInProgressLabel.gameObject.SetActive(			!visiblity);
		progressBarAnimation.gameObject.SetActive(		!visiblity);
		timeLeftTitleLabel.gameObject.SetActive(			!visiblity);
		timeLeftLabel.gameObject.SetActive(				!visiblity);
		finishNowLabel.gameObject.SetActive(			!visiblity);
		
		// The level notice, the path prompt and both arrows belong to the choice view and stay
		// hidden while progress is shown.
		levelRequiredLabel.gameObject.SetActive(		false);
		additionalInfoLabel.gameObject.SetActive(		false);

		for (int i = 0; i < arrows.Length; i++){
			arrows[i].gameObject.SetActive(false);
		}

		if (!visiblity){ //product still in production
			progressMainButtonGemIcon.gameObject.SetActive(true);
			
			// While running, the label keeps the skip price that Update writes each frame.
			progressMainButton.image.sprite = ControllerHelper.uiSpriteStorage.GetGenericButtonSprite(UISpriteStorage.ButtonSprites.BlueButton);
		} else { //product ready for collecting
			progressMainButton.image.sprite = ControllerHelper.uiSpriteStorage.GetGenericButtonSprite(UISpriteStorage.ButtonSprites.GreenButton);
			progressMainButtonGemIcon.gameObject.SetActive(false);
			
			progressMainButtonLabel.text = TextManager.GetText("Collect");
		}
	}
	/// <summary>
	/// Draws the selected familiar in black with a spotlight while its evolution runs. It sets the
	/// title, enables or dims the purchase buttons by readiness, and plays the idle animation for
	/// the familiar's type.
	/// </summary>
	private void UpdateFamiliarMainImage(bool progressGroupOpen)
	{
		if (progressGroupOpen)
			familiarMainImage.color = new Color(0, 0, 0);
		else familiarMainImage.color = new Color(1, 1, 1);
		spotLightAnimated.gameObject.SetActive((progressGroupOpen));

		//update familiarMainImage and everything attached there
		if (selectedFamiliar.IsValid()){
			familiarMainImage.enabled = true;

			PlayerData.InventoryKey type = 
				new PlayerData.InventoryKey(selectedFamiliar.GetBasicData().GetFamiliarBlockType(), PlayerData.InventoryItemType.FamiliarInProgress);
			evolutionTitleLabel.text = TextManager.GetBlockTypeName(type.blockType) + " Evolution";

			for (int i = 0; i < infoSlotContainers.Length; i++){
				// The purchase buttons are interactive only when the selected familiar is ready;
				// otherwise they use the inactive sprite.
				infoSlotContainers[i].purchaseButton.enabled = selectedFamiliar.IsReadyToEvolve();
				infoSlotContainers[i].purchaseButton.image.sprite = 
					selectedFamiliar.IsReadyToEvolve() ?
					ControllerHelper.uiSpriteStorage.GetGenericButtonSprite(UISpriteStorage.ButtonSprites.GreenButton) :
					ControllerHelper.uiSpriteStorage.GetGenericButtonSprite(UISpriteStorage.ButtonSprites.InactiveButtonFloat);
			}

			// Given CanBeEvolved, only one of these two shows: the level notice below the maximum
			// level, the plus icon at it. Both stay hidden when the familiar cannot evolve.
			levelRequiredLabel.gameObject.SetActive(!selectedFamiliar.IsReadyToEvolve() && selectedFamiliar.GetBasicData().CanBeEvolved());
			mainImagePlusIcon.gameObject.SetActive(selectedFamiliar.IsReadyToEvolve() && selectedFamiliar.GetBasicData().CanBeEvolved());

			this.PlayFamiliarAnimationForUI(
				ConfigData.GetFamiliarTypeFromBlockType(selectedFamiliar.GetBasicData().GetFamiliarBlockType()), 
				FamiliarAnimationNames.Idle
			);

		} else {
			familiarMainImage.enabled = false;

			levelRequiredLabel.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Reinitialises the renderer's animation set for the given type before playing, so one
	/// renderer serves every familiar type.
	/// </summary>
	private void PlayFamiliarAnimationForUI(FamiliarType familiarType, FamiliarAnimationNames familiarAnimation)
	{
		if (familiarRendererForUI != null && familiarRendererForUI.GetFamiliarScript() != null)
		{
			familiarRendererForUI.GetFamiliarScript().InitAnimationsArray(familiarType, string.Empty, false);
			familiarRendererForUI.GetFamiliarScript().Play(
				familiarAnimation, 0.0f,0.0f,0.0f,0
			);
		}
	}

	//display the progress of the job
	private void UpdateTopLevelProgressBar(float progress = 0f)
	{
		// Only the slot with the evolving type and the same inventory instance shows progress and
		// turns black. Every other slot is reset to white with its progress hidden.
		for (int i = 0; i < topScrollContent.transform.childCount; i++){
			TopLevelSlotWithProgress slot = topScrollContent.transform.GetChild(i).GetComponent<TopLevelSlotWithProgress>();
			if (slot.GetItemType().blockType == evolveratorData.GetBlockTypeOfFamiliarBeingEvolved()){
				if (slot.GetItemBase().Equals(evolveratorData.GetInventoryData())){
					slot.item.color = new Color(0,0,0);
				
					slot.SetProgress( progress );
				}
				else {
					slot.item.color = new Color(1,1,1);
					slot.HideProgress();
				}
			}
			else {
				slot.item.color = new Color(1,1,1);
				slot.HideProgress();
			}
		}
	}
	/// <summary>
	/// called when the player has collected the evolved familiar
	/// </summary>
	/// <param name="collectedFamiliar"></param>
	public void FamiliarCollected(PlayerData.InventoryKey collectedFamiliar)
	{
		// Reloads the item from the world so that the emptied evolver state is read, and clears
		// the cached evolving type before rebuilding.
		evolveratorData = ControllerHelper.worldController.world.GetWorldItemData(currentMapPoint) as IFAMEvolverator;
		familiarBeingEvolved = BlockType.None;

		UpdateTopFamiliarList();
		// Hides progress on every slot, since nothing is evolving after collection.
		for (int i = 0; i < topScrollContent.transform.childCount; i++){
			TopLevelSlotWithProgress slot = topScrollContent.transform.GetChild(i).GetComponent<TopLevelSlotWithProgress>();
			slot.HideProgress();
		}
		UpdateBaseMenus();

		if (familiarRendererForUI != null)
			familiarRendererForUI.Deactivate();

		// The familiar image stays hidden while the claim popup is open. Its positive button shows
		// the image again and restarts the renderer.
		familiarMainImage.gameObject.SetActive(false);


		GenericClaimPopupUI.SetPopupValue(collectedFamiliar, positiveButtonAction: delegate{

			if (familiarRendererForUI != null){
				familiarMainImage.gameObject.SetActive(true);
				familiarRendererForUI.Activate();
			}
		}, blackVeilLayer: 1);
		ControllerHelper.rootUI.OnOrOffMenu(typeof(GenericClaimPopupUI));
	}

	/// <summary>
	/// Spends gems to skip the remaining time. The price comes from the remaining ticks, and the
	/// skip is requested from the server. Without enough gems, it opens a buy-more popup that can
	/// lead to the shop.
	/// </summary>
	private void FinishEvolutionWithGems(bool calledFromPopup)
	{
		Familiars.FamiliarData data = Familiars.GetFamiliarData(evolveratorData.GetBlockTypeOfFamiliarBeingEvolved());

		int price = Familiars.GetPriceForTimeReduction(evolveratorData.GetTimeLeftInTicks());	
		bool hasEnoughGems = StaticPlayer.playerData.DoesPlayerHaveEnoughFor(price);
		if (hasEnoughGems){

			LoadingScreenController.ShowLoading(TextManager.GetText("Purchasing"));
			OutgoingMessages.SendSkipWaitingTimeMessage(currentMapPoint, evolveratorData as WorldItemBase, 
				new PlayerData.InventoryKey(data.GetFamiliarBlockType(), PlayerData.InventoryItemType.FamiliarInProgress));
			// When this came from the production popup, that popup is closed, because it is the
			// top-most menu.
			if (calledFromPopup)
				ControllerHelper.rootUI.OnOrOffMenu(ControllerHelper.rootUI.GetTopMostMenuItem());
			

		} else {
			PopupBuyMoreGems.SetupInformation(
				"Not Enough Gems!", 
				"You don't have enough Gems for immediate Evolution.", 
				string.Empty, 
				"Get more!", 
				() => {
					ControllerHelper.audioManager.PlayButtonClick();
					ControllerHelper.rootUI.OnOrOffMenu(typeof(PopupBuyMoreGems));

					ControllerHelper.rootUI.SwapToMenu(typeof(FAMEvolveratorUI), typeof(MainMenuShop));
					MainMenuShop shopUI = ControllerHelper.rootUI.GetMenufromCache(typeof(MainMenuShop)) as MainMenuShop;
					if (shopUI){
						MainMenuShopLogic shopMenuLogic = shopUI.GetComponent<MainMenuShopLogic>();
						shopMenuLogic.LoadCategory(1);
					}
				}
			);

			// From a popup, the top-most menu is swapped for the gem popup; otherwise the gem
			// popup opens on top of this menu.
			if (calledFromPopup)
				ControllerHelper.rootUI.SwapToMenu(ControllerHelper.rootUI.GetTopMostMenuItem(), typeof(PopupBuyMoreGems));
			else ControllerHelper.rootUI.		OnOrOffMenu(typeof(PopupBuyMoreGems));

		}
	}

	//callback that is called from networkClient when the evolution has started
	public void EvolutionStarted(){

		// Reloads the item and selects the familiar now inside the evolver. The list pass then
		// re-selects slot 0, which holds that same familiar because it is listed first.
		evolveratorData = ControllerHelper.worldController.world.GetWorldItemData(currentMapPoint) as IFAMEvolverator;
		PlayerData.InventoryKey inventoryKeyForUI = new PlayerData.InventoryKey(
			evolveratorData.GetBlockTypeOfFamiliarBeingEvolved(),
			PlayerData.InventoryItemType.FamiliarInProgress
		);

		familiarBeingEvolved = inventoryKeyForUI.blockType;
		selectedFamiliar.SetValues(Familiars.GetFamiliarData(familiarBeingEvolved), 
			evolveratorData.GetInventoryData() as InventoryIFamiliar);
		UpdateBaseMenus();
		UpdateTopFamiliarList();	
	}

	//waiting time skipped with gems
	//same deal as EvolutionStarted() 
	public void BuyTimeSkipComplete(PlayerData.InventoryKey ik){
		// Reloads the item after the skip and refreshes the body and the list, so the finished
		// state and the Collect button appear.
		evolveratorData = ControllerHelper.worldController.world.GetWorldItemData(currentMapPoint) as IFAMEvolverator;
		familiarBeingEvolved = ik.blockType;

		UpdateBaseMenus();
		UpdateTopFamiliarList();
	}

	/// <summary>
	/// Runs on close. It hides the tooltip, detaches the lock callback, releases the world item and
	/// resets the static position and data.
	/// </summary>
	private void ClearData(){
		
		ShowOverUI.Hide();
		if (ControllerHelper.networkClient != null){
			ControllerHelper.networkClient.actionManagedToLockWorldItemForEditing = null;
			OutgoingMessages.ReleaseWorldItem();
		}
		currentMapPoint = BasicTypes.Vector2i.GetZero();
		evolveratorData = null;
	}


	/// <summary>
	/// A forced call only adopts the selection and the frame. A user click also passes the press
	/// check, plays a sound, frames the slot and redraws the body.
	/// </summary>
	private void TopFamiliarListSlotClicked(TopLevelSlotWithProgress slot, 
		EvolveratorSelectedFamiliarInfo selectedFAM, bool forced = false)
	{
		ShowOverUI.Hide();

		//stop displaying the selected slot frame 
		if (!selectedFAM.IsValid() || !selectedFamiliar.IsValid())
			selectionBorder.gameObject.SetActive(false);


		if (forced){

			selectedFamiliar = selectedFAM;
			if (selectedFamiliar.IsValid()){
				selectionBorder.gameObject.SetActive(true);
				// Parented to the slot at slot scale with anchored position zero, so the frame
				// sits at the slot's anchor and scrolls with it.
				selectionBorder.SetParent(slot.transform);

				selectionBorder.localScale = this.slotScale;
				selectionBorder.anchoredPosition = Vector2.zero;
			}
		} else {
			// Returns without any change when the base class's press check declines.
			if (!ShouldWeHandleButtonPress())
				return;
			
			ControllerHelper.audioManager.PlayButtonClick();
			selectionBorder.gameObject.SetActive(true);
			selectionBorder.SetParent(slot.transform);

			selectionBorder.localScale = this.slotScale;
			selectionBorder.anchoredPosition = Vector2.zero;


			selectedFamiliar = selectedFAM;
			UpdateBaseMenus();	
		}
	}


	/// <summary>
	/// While the selected familiar is still evolving, this offers a gem skip. Once it has finished,
	/// it tries to collect it into the inventory.
	/// </summary>
	public void ProgressMainButtonClicked()
	{
		ShowOverUI.Hide();
		if (!ShouldWeHandleButtonPress())
			return;

		ControllerHelper.audioManager.PlayButtonClick();
		PlayerData.InventoryKey invKey = new PlayerData.InventoryKey(
			selectedFamiliar.GetBasicData().GetFamiliarBlockType(),
			PlayerData.InventoryItemType.FamiliarInProgress);

		//evolution still running: offer to finish it with gems
		if (!evolveratorData.HasEvolvingFinished() && familiarBeingEvolved == invKey.blockType) {

			BluePopupUI.SetPopupValue(PopupMode.OkAndCancel,
				TextManager.GetText("Confirm Purchase"),
				TextManager.GetText("Are you sure you want to evolve <#bcf910>") + TextManager.GetBlockTypeName(familiarBeingEvolved) +
				TextManager.GetText("</color> immediately for ") + TextManager.SeparateThousandsWithSpaces(Familiars.GetPriceForTimeReduction(evolveratorData.GetTimeLeftInTicks())) +
				" Gems?", 
				TextManager.GetText("Buy"),
				TextManager.GetText("Close"), () => {
					FinishEvolutionWithGems(false);
				});
    		ControllerHelper.rootUI.OnOrOffMenu(typeof(BluePopupUI));

		} else if (familiarBeingEvolved == invKey.blockType){
			//evolution finished: try to collect the familiar
			PickUpResult result = StaticPlayer.playerData.CanPlayerPick(invKey, 1);
			if (result == PickUpResult.All){
				OutgoingMessages.SendCollectFamiliarFromEvolveratorMessage(currentMapPoint, evolveratorData as WorldItemBase, invKey);
				LoadingScreenController.ShowLoading(TextManager.GetText("Collecting"));
			} else if (result == PickUpResult.NoSpace){

				BluePopupUI.SetPopupValue(PopupMode.JustAction,
					TextManager.GetText("Inventory is Full"),
					TextManager.GetText("Your inventory is full, please make room for one item and try again!"), 
					TextManager.GetText("Close"),
					"Cancel"
					
				);
				ControllerHelper.rootUI.OnOrOffMenu(typeof(BluePopupUI));

			} else {
				ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.StackFull, progressMainButtonLabel.transform);
			}
			
		}
	}

	//familiar evolution started from the chosen stage
	private void EvolveButtonClicked(EvolveratorSelectedFamiliarInfo oldFAM, Familiars.FamiliarData newFAM)
	{
		ShowOverUI.Hide();
		if (!ShouldWeHandleButtonPress())
			return;

		ControllerHelper.audioManager.PlayButtonClick();


		if (familiarBeingEvolved == BlockType.None) {

			// The gem check happens before the confirmation. The start message, carrying the old
			// familiar's key and instance and the target key, is sent only when the player
			// confirms.
			int price = newFAM.GetEvolvePrice();
			if (StaticPlayer.playerData.DoesPlayerHaveEnoughFor(price)) {	
				BluePopupUI.SetPopupValue(PopupMode.OkAndCancel, 
					TextManager.GetText("Confirm Production"), 
					TextManager.GetText("Are you sure you want to spend " + TextManager.SeparateThousandsWithSpaces(price) +
										" Gems and start Evolving <#bcf910>" + TextManager.GetBlockTypeName(newFAM.GetFamiliarBlockType()) + "</color>?"),
					TextManager.GetText("Evolve"),
					TextManager.GetText("Cancel"), () => {	

						PlayerData.InventoryKey oldFAMinvKey = new PlayerData.InventoryKey(
							oldFAM.GetBasicData().GetFamiliarBlockType(), PlayerData.InventoryItemType.FamiliarInProgress);
						PlayerData.InventoryKey newFAMinvKey = new PlayerData.InventoryKey(
							newFAM.GetFamiliarBlockType(), PlayerData.InventoryItemType.FamiliarInProgress);

						OutgoingMessages.SendStartFamiliarEvolveMessage(currentMapPoint, evolveratorData as WorldItemBase, 
							oldFAMinvKey, oldFAM.GetUniqueData() as InventoryItemBase, newFAMinvKey);

						LoadingScreenController.ShowLoading(TextManager.GetText("Producing"));
					});
				ControllerHelper.rootUI.OnOrOffMenu(typeof(BluePopupUI));

			} else {
				PopupBuyMoreGems.SetupInformation(
					"Not Enough Gems!", 
					"You don't have enough Gems to Evolve <#bcf910>" + TextManager.GetBlockTypeName(newFAM.GetFamiliarBlockType()) + TextManager.GetText("</color>") + ".", 
					string.Empty, "Get more!", 
					delegate{ 
						ControllerHelper.audioManager.PlayButtonClick();
						ControllerHelper.rootUI.OnOrOffMenu(typeof(PopupBuyMoreGems));

						ControllerHelper.rootUI.SwapToMenu(typeof(FAMEvolveratorUI), typeof(MainMenuShop));
						MainMenuShop shopUI = ControllerHelper.rootUI.GetMenufromCache(typeof(MainMenuShop)) as MainMenuShop;
						if (shopUI){
							MainMenuShopLogic shopMenuLogic = shopUI.GetComponent<MainMenuShopLogic>();
							shopMenuLogic.LoadCategory(1);
						}
					}
				);
				ControllerHelper.rootUI.OnOrOffMenu(typeof(PopupBuyMoreGems));
			}


		} 
		//another evolution is still running
		else if (!evolveratorData.HasEvolvingFinished()) {
			ProductionRunningUI.SetProductionRunningValues(
				TextManager.GetText("Already Evolving"), 
				TextManager.GetText("Only one Evolution can run at a time."), 
				TextManager.GetText("Finish the previous Evolution with Gems?"), 
				evolveratorData as WorldItemBase,
				() => {
					FinishEvolutionWithGems(true);
				}, 
				null, 1
			);
			
			ControllerHelper.rootUI.OnOrOffMenu(typeof(ProductionRunningUI));
		//the previous evolution has to be collected first
		} else {
			BluePopupUI.SetPopupValue(PopupMode.JustAction, TextManager.GetText("Collect First!"), 
				TextManager.GetText("Only one Familiar can be evolved at a time, collect your <#bcf910>") + TextManager.GetBlockTypeName(familiarBeingEvolved) + TextManager.GetText("</color> to continue!"), 
				TextManager.GetText("Close"), "Cancel"
			);

			ControllerHelper.rootUI.OnOrOffMenu(typeof(BluePopupUI));
		}
	}

	/// <summary>
	/// Swaps to the shop and opens the Familiars category, but only if that category exists and its
	/// node is found.
	/// </summary>
	public void ShopButtonClicked()
	{
		ControllerHelper.audioManager.PlayButtonClick();
        ControllerHelper.rootUI.SwapToMenu(typeof(FAMEvolveratorUI), typeof(MainMenuShop));

        //swap to the shop and open the familiars category
        MainMenuShop shopUI = ControllerHelper.rootUI.GetMenufromCache(typeof(MainMenuShop)) as MainMenuShop;
        if (shopUI && ItemPacks.GetCategoryIDs().Contains("Familiars")){
            MainMenuShopLogic shopMenuLogic = shopUI.GetComponent<MainMenuShopLogic>();
            ShopNode famCat = shopMenuLogic.FindShopCategoryNodeByCategoryName("Familiars");

            if (famCat != null)
                shopMenuLogic.LoadCategory(famCat.GetId());

        }
	}

	/// <summary>
	/// The hardware back button behaves exactly like the close button.
	/// </summary>
	public override void HardwareBackButtonPressed(){
		PositiveButtonPressed();
	}

	/// <summary>
	/// Clears the data and releases the lock before the menu is toggled off, and only if the press
	/// check passes.
	/// </summary>
	public void PositiveButtonPressed(){
		
		if (ShouldWeHandleButtonPress()){
			ControllerHelper.audioManager.PlayButtonClick();
			ClearData();
			ControllerHelper.rootUI.OnOrOffMenu(typeof(FAMEvolveratorUI));
		}
	}
}
