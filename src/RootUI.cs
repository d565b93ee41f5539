using System;
using System.Collections;
using System.Collections.Generic;
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.UI;

public class RootUI : MonoBehaviour
{
    public enum BlackVeilTweenState
    {
        Unknown,
        Hidden,
        Hiding,
        Showing,
        Visible
    }

    private static Transform parentForMenus = null;
    private static int uiWidth = 0;
    private static int uiHeight = 0; //global through script

    static readonly string[] keepForInventory = {"Button", "Selected", "SpriteShadow", "Sprite", "UsageSymbol", "AmountText", "NewItem"};
    static readonly string[] keepForStorage = {"Button", "SpriteShadow", "Sprite", "AmountText", "TapToAddText"};

	public GameObject blackVeilPrefab;
    /// <summary>BlackVeilTweenStates of the 2 layers in our blackVeilGraphics. index 0 = normal blackVeil, index1 = for special / overlapping custom uis</summary>
    public BlackVeilTweenState[] blackVeilTweenStates { get; private set; }
	public GameObject[] uiPrefabs;
	public GameObject[] belts;
	public GameObject[] mainSlots;
	public GameObject[] itemSlots;
	public GameObject worldUIButtonsPrefab;
    public GameObject debugButtonsPrefab;
    public GameObject levelEditorButtonsPrefab;
    public GameObject worldItemTextParentPrefab;
    public GameObject tapAndHoldPrefab;
    public GameObject botPopup;
    public GameObject accountInfoLabel;
    private BotPopupUI ourBotPopup;
    private Dictionary<Type, BaseMenuUI> ourCachedMenus = new Dictionary<Type, BaseMenuUI>();
    private List<Type> orderOfMenus = new List<Type>(10);

    private TapAndHoldGesture tapAndHoldGesture;
    private readonly Type startUi = typeof(GameplayUI); //this menu will be opened at beginning, set to null if you dont want to

    /// <summary>our black veil image list. index 0 = normal blackVeil, index1 = for special / overlapping custom uis</summary>
    private Image[] blackVeilGraphics;
    /// <summary>Number of black veil layers we got. 0 &lt;= index &lt; blackVeilLayerCount. index 0 = normal blackVeil, index 1 = for special / overlapping custom UIs</summary>
    private const int blackVeilLayerCount = 2;
    private float blackVeilMaxAlpha = 1f;
    private readonly float blackVeilMinAlpha;
    private ITween<float>[] blackVeilUITweens;
    
    /// <summary>Initialized when everything is done loading and creating.</summary>
    public void Init()
    {
        uiWidth = Screen.width;
        uiHeight = Screen.height;
        parentForMenus = this.transform;
        
        tapAndHoldGesture = SpawnTapAndHold(tapAndHoldPrefab);

        blackVeilGraphics = new Image[blackVeilLayerCount];
        blackVeilUITweens = new ITween<float>[blackVeilLayerCount];
        blackVeilTweenStates = new BlackVeilTweenState[blackVeilLayerCount];
        for(int i = 0; i < blackVeilLayerCount; i++) {
            GameObject temporaryBlackVeil = SpawnAndBlackVeil(blackVeilPrefab);
            blackVeilGraphics[i] = temporaryBlackVeil.GetComponent<Image>();

            if(i == 0) {
                blackVeilMaxAlpha = blackVeilGraphics[0].color.a;
            }

            RectTransform rt = blackVeilGraphics[i].GetComponent<RectTransform>();
            rt.offsetMax = rt.offsetMin = Vector2.zero; //full strech

            HideBlackVeil(true, i);
        }

        SpawnAndAdjustWorldUIButtons();
        SpawnAndAdjustSignWorldMessages();
        bool isInWorld = StaticPlayer.playerData.tutorialState == PlayerData.TutorialState.TutorialWorld;
        if(isInWorld) {
            SpawnAndAdjustTutorialBotSignWorldMessages();
        }
        SpawnAndAdjustWorldItemTextParent();

        //account info label
        if(accountInfoLabel != null) {
            accountInfoLabel = Instantiate(accountInfoLabel, transform);
            AccountInfoLabel scWindowScript = accountInfoLabel.GetComponent<AccountInfoLabel>();
            scWindowScript.Init(transform, 0, 0);
        }

        //level editor UI
        if(LevelEditor.useLevelEditor) {
            SpawnAndAdjustLevelEditorButtons();
        }

        OnOrOffMenu(startUi);       
        OnUICreation();
    }

    private void OnUICreation() {
        //init zestKit
        ZestKit.enableBabysitter = true; //this will stop tweens if we are changing scenes.

        //updates the vip multiplier in all playernames
        StaticPlayer.playerData.AddListenerForVIPAmountChanged(ControllerHelper.playerNamesManager.SetVIPColorInName);

        //gets friend list
        FriendsUI.RequestFriendList();

        //If connected to the internet, check for stuff
        if(InstructionEventListener.GetInstance() != null) {
            InstructionEventListener.EnteredWorld();
        }

        StartCoroutine(ChatUI.ConnectToChat());
    }

    void OnDestroy() {
        //empties the vip multiplier in all playernames
        StaticPlayer.playerData.RemoveListenerFromVIPAmountChanged(ControllerHelper.playerNamesManager.SetVIPColorInName);

        //clear playerListsUI streamed values
        PlayerListsUI.ClearValues();
    }

    #region Update
    void Update() {
        if(Input.GetKeyDown(KeyCode.Escape)) {
            SendHardwareBackButtonToMenu(GetTopMostMenuItem());
        }
    }
    #endregion

    #region Getters
    public static Transform GetParentForMenus() {
        return parentForMenus;
    }

    public TapAndHoldGesture GetTapAndHoldObject() {
        return tapAndHoldGesture;
    }

    ///<summary>
    ///Returns the BaseMenuUI element if it is already cached
    ///</summary>
    ///<exception cref="InvalidCastException">The given type param T was not castable to BaseMenuUI. Should NEVER happen.</exception>
    ///<returns>The requested menu object in the scene, null if it is not cached.</returns>
    public T GetUIElementOfType<T>() where T : BaseMenuUI
	{
        if(ourCachedMenus.ContainsKey(typeof(T))) {
            return ((T)ourCachedMenus[typeof(T)]);
        } else {
            return null;
        }
    }
    #endregion

    #region Functions
    public void RemoveElement(Type m) {
        if(ourCachedMenus.ContainsKey(m)) {
            GameObject removingGo = ourCachedMenus[m].gameObject;

            ourCachedMenus.Remove(m);
            orderOfMenus.Remove(m);

            Destroy(removingGo);
        }
    }

    /// <summary> Activates or Deactivates menu. </summary>
    /// <param name="menuToOnOrOff">Menu to activate or deactivate</param>
    public void OnOrOffMenu(Type menuToOnOrOff) {
        if(!ourCachedMenus.ContainsKey(menuToOnOrOff)) {
            GenerateMenu(menuToOnOrOff);
        }

        if(ourCachedMenus[menuToOnOrOff].GetTweenState() == MenuTweenState.Tweening) {
            Debug.Log("Tween skipped, too many animations at once.");
            return;
        }

        //checking if it's open
        if(ourCachedMenus[menuToOnOrOff].GetTweenState() == MenuTweenState.Visible) {
            ourCachedMenus[menuToOnOrOff].HideMenu();
            RemoveMenuFromOrder(menuToOnOrOff);
            Type menuTypeOnTopAfterRemoving = GetTopMostMenuItem();

            bool isBlackVeilShowingOnTopOfTopmostMenu = false;
            if(menuTypeOnTopAfterRemoving != null)
                isBlackVeilShowingOnTopOfTopmostMenu = ourCachedMenus[GetTopMostMenuItem()].DoesMenuNeedBlackVeil();

            if(isBlackVeilShowingOnTopOfTopmostMenu && blackVeilTweenStates[ourCachedMenus[GetTopMostMenuItem()].GetBlackVeilLayer()] != BlackVeilTweenState.Showing) {//topmost menu neer black veil
                //place blackVeil below topmostmenu
                ShowBlackVeil(true, ourCachedMenus[GetTopMostMenuItem()].transform.GetSiblingIndex(), ourCachedMenus[GetTopMostMenuItem()].GetBlackVeilLayer());
            }

            //disable black veil if menu needs it
            if(ourCachedMenus[menuToOnOrOff].DoesMenuNeedBlackVeil()) {
                if(!isBlackVeilShowingOnTopOfTopmostMenu || (ourCachedMenus[menuToOnOrOff].GetBlackVeilLayer() != ourCachedMenus[GetTopMostMenuItem()].GetBlackVeilLayer())) {//no menu underneath or different blackveil layers
                    if(blackVeilTweenStates[ourCachedMenus[menuToOnOrOff].GetBlackVeilLayer()] != BlackVeilTweenState.Hiding) {//not already hiding
                        HideBlackVeil(false, ourCachedMenus[menuToOnOrOff].GetBlackVeilLayer());
                    }
                }
            }
            //disable player icon if menu needs it
            ourCachedMenus[menuToOnOrOff].SetPlayerMenuStatusIcon(false);
        } else if(ourCachedMenus[menuToOnOrOff].GetTweenState() == MenuTweenState.Hidden) {
            ourCachedMenus[menuToOnOrOff].ShowMenu();
            ourCachedMenus[menuToOnOrOff].transform.SetAsLastSibling();
            MakeMenuTopMostInOrder(menuToOnOrOff);

            //enable black veil if menu needs it
            if(ourCachedMenus[menuToOnOrOff].DoesMenuNeedBlackVeil()) {
                ShowBlackVeil(false, ourCachedMenus[menuToOnOrOff].transform.GetSiblingIndex(), ourCachedMenus[menuToOnOrOff].GetBlackVeilLayer());
            }
            //enable player icon if menu needs it
            ourCachedMenus[menuToOnOrOff].SetPlayerMenuStatusIcon(true);
        }
    }

    public BaseMenuUI GetMenufromCache(Type menuType) {
        if(ourCachedMenus.ContainsKey(menuType))
            return ourCachedMenus[menuType];
        else
            return null;
    }

    /// <summary> Hide and show new menu, use this for menu to menu transition. </summary>
    /// <param name="menuToHide">The menu to hide.</param>
    /// <param name="menuToShow">The menu to show.</param>
    public void SwapToMenu(Type menuToHide, Type menuToShow, bool forceKeepBlackVeil = false)
    {
		if(!ourCachedMenus.ContainsKey(menuToShow)) {
            GenerateMenu(menuToShow);
		}

        if(ourCachedMenus[menuToHide].GetTweenState() == MenuTweenState.Tweening || ourCachedMenus[menuToShow].GetTweenState() == MenuTweenState.Tweening) {
            Debug.Log("Tween skipped, too many animations at once.");
            return;
        }

        ourCachedMenus[menuToHide].HideMenu();
        RemoveMenuFromOrder(menuToHide);

        ourCachedMenus[menuToShow].ShowMenu();
        ourCachedMenus[menuToShow].transform.SetAsLastSibling();
        MakeMenuTopMostInOrder(menuToShow);
        //enable player icon if menu needs it
        ourCachedMenus[menuToShow].SetPlayerMenuStatusIcon(true);

        //enable black veil under menu if it needs it
        if(ourCachedMenus[menuToShow].DoesMenuNeedBlackVeil() || (forceKeepBlackVeil && blackVeilTweenStates[ourCachedMenus[menuToShow].GetBlackVeilLayer()] != BlackVeilTweenState.Showing)) {
            ShowBlackVeil(false, ourCachedMenus[menuToShow].transform.GetSiblingIndex(), ourCachedMenus[menuToShow].GetBlackVeilLayer());
        } else if(blackVeilTweenStates[ourCachedMenus[menuToShow].GetBlackVeilLayer()] != BlackVeilTweenState.Hiding) { //disable the blackveil if its not assigned to the menu
            HideBlackVeil(false, ourCachedMenus[menuToShow].GetBlackVeilLayer());
        }
	}

    /// <summary>
    /// Returns if the wanted menu is currently playing an animation
    /// </summary>
    /// <param name="checkThis">Thing we want to check if it is animating</param>
    public bool IsMenuAnimating(Type checkThis) {
        if(!ourCachedMenus.ContainsKey(checkThis)) {
            return false;
        }

        return ourCachedMenus[checkThis].GetTweenState() == MenuTweenState.Tweening;
    }

    /// <summary>
    /// Shows a bot popup over a tile
    /// </summary>
    /// <param name="localScale">Popups scaling - Same for all bots at the moment</param>
    /// <param name="localPos">Position for the popup</param>
    /// <param name="textToShow">Bot popup dialogue text</param>
    public void ShowBotPopup(Vector3 localScale, Vector3 localPos, string textToShow) {
        if(ourBotPopup == null) {
            GameObject temp = SpawnBotPopup();
            ourBotPopup = temp.GetComponent<BotPopupUI>();
        }

        ourBotPopup.Show(localScale, localPos, textToShow);
        ourBotPopup.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Hides the current shown bot popup
    /// </summary>
    public void HideBotPopup() {
        if(ourBotPopup != null) {
            ourBotPopup.Hide();
        }
    }

    /// <summary> Generates and initializes wanted menu. </summary>
    /// <param name="menuToGenerate">Type of the menu</param>
    private void GenerateMenu(Type menuToGenerate)
    {
        //generate
        GameObject cachedGameObject = SpawnOurMenu(menuToGenerate);
        ourCachedMenus[menuToGenerate] = cachedGameObject.GetComponent<BaseMenuUI>();
        ourCachedMenus[menuToGenerate].Init(parentForMenus, uiWidth, uiHeight);
    }

    #region SpawnFunctions
    private void SendHardwareBackButtonToMenu(Type menuToSend) {
        if(menuToSend != null) {
            if(ourCachedMenus.ContainsKey(menuToSend)) {
                ourCachedMenus[menuToSend].HardwareBackButtonPressed();
            }
        }
    }

    private void SpawnAndAdjustWorldUIButtons() {
        GameObject prefab = Instantiate(worldUIButtonsPrefab);

        //Scaling and Placing
        prefab.transform.SetParent(parentForMenus);
        prefab.transform.localPosition = Vector3.zero;
    }

    private void SpawnAndAdjustSignWorldMessages() {
        GameObject prefab = SignWorldMessages.GetSignMessageParent();

        //Scaling and Placing
        prefab.transform.SetParent(parentForMenus);
        prefab.transform.localPosition = Vector3.zero;
    }

    private void SpawnAndAdjustTutorialBotSignWorldMessages() {
        GameObject prefab = TutorialBotSignWorldMessages.GetSignMessageParent();

        //Scaling and Placing
        prefab.transform.SetParent(parentForMenus);
        prefab.transform.localPosition = Vector3.zero;
    }

    private void SpawnAndAdjustWorldItemTextParent() {
        GameObject prefab = Instantiate(worldItemTextParentPrefab);

        prefab.transform.SetParent(parentForMenus);
        prefab.transform.localPosition = Vector3.zero;

        ControllerHelper.showWorldItemTextUI = prefab.GetComponent<ShowWorldItemTextUI>();
    }

    private void SpawnAndAdjustLevelEditorButtons()
    {
        GameObject prefab = Instantiate(levelEditorButtonsPrefab, Vector3.zero, Quaternion.identity);
        prefab.transform.SetParent(parentForMenus);
        prefab.transform.localPosition = Vector3.zero;
    }

    private TapAndHoldGesture SpawnTapAndHold(GameObject prefab) {
        GameObject temporary = Instantiate(prefab, Vector3.zero, Quaternion.identity);
        temporary.transform.SetParent(parentForMenus);
        temporary.transform.localPosition = Vector3.zero;

        TapAndHoldGesture scriptContainer = temporary.GetComponent<TapAndHoldGesture>();
        scriptContainer.Init();
        
        return scriptContainer;
    }

    private GameObject SpawnAndBlackVeil(GameObject veilPrefab) {
        GameObject temporary = Instantiate(veilPrefab, Vector3.zero, Quaternion.identity);
        temporary.transform.SetParent(parentForMenus);
        temporary.transform.localPosition = Vector3.zero;

        return temporary;
    }

    private GameObject SpawnOurMenu(Type menuToSpawn) {
        //Find visible on-screen parent gameobject for the canvas
        GameObject prefab = Array.Find(uiPrefabs, element => element.name.ToLower() == (menuToSpawn.ToString().ToLower()));
        if(prefab == null) {//Check if found
            Debug.LogError("Prefab " + menuToSpawn.ToString().ToLower() + " NOT found!");
            return null;
        }

        //Scaling and Placing prefab
        GameObject temporary = Instantiate(prefab, Vector3.zero, Quaternion.identity);
        temporary.transform.SetParent(parentForMenus);
        temporary.transform.localPosition = Vector3.zero;

        return temporary;
    }

    private GameObject SpawnBotPopup() {
        GameObject prefab = Instantiate(botPopup, Vector3.zero, Quaternion.identity);
        prefab.transform.SetParent(parentForMenus);
        prefab.transform.localPosition = Vector3.zero;

        return prefab;
    }
    #endregion

    #region MenuStack
    /// <summary> Sets the given menu to the top of groupMenus </summary>
    /// <param name="menuForTheTop">The menu that needs to be on the top.</param>
    private void MakeMenuTopMostInOrder(Type menuForTheTop) {
        if(ourCachedMenus[menuForTheTop].IsPartOfMenuStack()) {
            orderOfMenus.Remove(menuForTheTop);
            orderOfMenus.Add(menuForTheTop);
        }
    }

    /// <summary> Removes the given menu from groupMenus </summary>
    /// <param name="menuForRemoval">The menu scheduled for removal</param>
    private void RemoveMenuFromOrder(Type menuForRemoval) {
        if(ourCachedMenus[menuForRemoval].IsPartOfMenuStack())
            orderOfMenus.Remove(menuForRemoval);
    }

    ///<summary>Returns true if the given menu is already open and part of our orderOfMenus-stack, false when not</summary>
    public bool DoesOrderOfMenusContain(Type checkThis) {
        return orderOfMenus.Contains(checkThis);
    }

    ///<summary>Returns the topmost visible menu item of orderOfMenus</summary>
    public Type GetTopMostMenuItem() {
        if(orderOfMenus.Count < 1)//Menu error no menus open
            return null;

        return orderOfMenus[orderOfMenus.Count - 1];
    }

    ///<summary>Returns the next to be opened menu in our order if there are >= 2 menus open, null otherwise</summary>
    public Type NextMenuInOrder() {
        if(orderOfMenus.Count <= 1)
            return null;

        return orderOfMenus[orderOfMenus.Count-2]; //-2 since Count is one higher than index
    }
    #endregion

    #region BlackVeil
    /// <summary> ShowBlackVeil layer by setting blackVeil sibling index to given parameter and showing veil.</summary>
    /// <param name="instantShow">If the blackVeil is supposed to fade to it's max alpha instantly</param>
    /// <param name="siblingIndex">The index of the rootUI element the blackVeil is parented to</param>
    public void ShowBlackVeil(bool instantShow, int siblingIndex, int blackVeilLayer = 0)
    {
        blackVeilTweenStates[blackVeilLayer] = BlackVeilTweenState.Showing;

        blackVeilGraphics[blackVeilLayer].transform.SetSiblingIndex(siblingIndex - 1); //move black veil to bottom of list of wanted siblings
        //show veil
        GameplayUI gameplayUI = GetUIElementOfType<GameplayUI>();
        if(gameplayUI != null && blackVeilLayer == 0) {
            gameplayUI.FadeMainUIButtons(0);
            gameplayUI.MoveUIDrawers(false);
        }
        blackVeilGraphics[blackVeilLayer].gameObject.SetActive(true);
        if(blackVeilUITweens[blackVeilLayer] != null && blackVeilUITweens[blackVeilLayer].isRunning()) {
            Debug.Log("BlackVeil tween stopped by force! Setting new alpha/state directly.");
            blackVeilUITweens[blackVeilLayer].stop(true);
            StartCoroutine(ForceBlackVeilToValueWhenReady(blackVeilMaxAlpha, blackVeilLayer));
        } else {
            BlackVeilAnimation(blackVeilMaxAlpha, instantShow, tween => blackVeilTweenStates[blackVeilLayer] = BlackVeilTweenState.Visible, blackVeilLayer);
        }
    }

    /// <summary> Hides the blackVeil </summary>
    /// <param name="instantHide">If the blackVeil is supposed to fade out instantly</param>
    public void HideBlackVeil(bool instantHide, int blackVeilLayer = 0)
    {
        blackVeilTweenStates[blackVeilLayer] = BlackVeilTweenState.Hiding;
        Action<ITween<float>> doAfterTween = (tween) => { var t = (RootUI)tween.context; t.DisableBlackVeilGameObject(blackVeilLayer); };
        BlackVeilAnimation(blackVeilMinAlpha, instantHide, doAfterTween, blackVeilLayer);
        if(instantHide) {
            Color color = blackVeilGraphics[blackVeilLayer].color;
            color.a = 0;
            blackVeilGraphics[blackVeilLayer].color = color;
            DisableBlackVeilGameObject(blackVeilLayer);
        }

        Type topMostMenu = GetTopMostMenuItem(); //blackveil doesnt belong to menus but some menus need it
        if(topMostMenu != null && blackVeilLayer == 0) {//top most item is null when the last normal UI had a blackveil and got backed out.
            GameplayUI temporaryMenu = ourCachedMenus[typeof(GameplayUI)] as GameplayUI;
            if(temporaryMenu != null) {//somehow, trying directly to access the GameplayUI by casting it didnt work sometimes, using a temporary fixed that?!
                temporaryMenu.FadeMainUIButtons(1);
                temporaryMenu.MoveUIDrawers(true);
            }
        }
    }

    private IEnumerator ForceBlackVeilToValueWhenReady(float newAlpha, int blackVeilLayer = 0) {
        while(blackVeilTweenStates[blackVeilLayer] == BlackVeilTweenState.Hiding || blackVeilTweenStates[blackVeilLayer] == BlackVeilTweenState.Showing) {
            yield return new WaitForEndOfFrame();
        }
        if(newAlpha != 0) { //inactive blackVeil cant call setAlpha to active. so this instead allows us to call any setAlpha without worrying.
            blackVeilTweenStates[blackVeilLayer] = BlackVeilTweenState.Visible;
            blackVeilGraphics[blackVeilLayer].gameObject.SetActive(true);
        }
        blackVeilGraphics[blackVeilLayer].color = new Color(blackVeilGraphics[blackVeilLayer].color.r, blackVeilGraphics[blackVeilLayer].color.g, blackVeilGraphics[blackVeilLayer].color.b, newAlpha);
    }

    private void DisableBlackVeilGameObject(int blackVeilLayer = 0) {
        blackVeilTweenStates[blackVeilLayer] = BlackVeilTweenState.Hidden;
        blackVeilGraphics[blackVeilLayer].gameObject.SetActive(false);
    }

    
    /// <summary>Tween the black veil alpha from its current value.</summary>
    /// <param name="newValue">The new alpha the black veil will tween to.</param>
    /// <param name="forced">If the setting alpha will happen with no matter the incoming tween.</param>
    /// <param name="doAfterTween">Action that will happen in the tween's completion handler</param>
    private void BlackVeilAnimation(float newAlpha, bool forced, Action<ITween<float>> doAfterTween, int blackVeilLayer = 0)
    {
        if(forced) {
            if(blackVeilUITweens[blackVeilLayer] != null) {
                blackVeilUITweens[blackVeilLayer].stop(true);
            }
            ITween<float> instantTween = blackVeilGraphics[blackVeilLayer].ImageAlphaTo(newAlpha, 0.3f);
            instantTween.setContext(this);
            Color instantColor = blackVeilGraphics[blackVeilLayer].color;
            instantColor.a = newAlpha;
            blackVeilGraphics[blackVeilLayer].color = instantColor;
            if(doAfterTween != null)
                doAfterTween(instantTween);
        } else {
            blackVeilUITweens[blackVeilLayer] = blackVeilGraphics[blackVeilLayer].ImageAlphaTo(newAlpha, 0.3f);
            if(doAfterTween != null)
                blackVeilUITweens[blackVeilLayer].setContext(this).setCompletionHandler(doAfterTween);
            blackVeilUITweens[blackVeilLayer].start();
        }
    }
    #endregion
    #endregion;

    #region Dictionary buster
    #region Belt
    ///<summary>Returns the correct sized belt prefab in our list of initialized prefabs</summary>
    ///<param name="slotSizeInPixels">Pixel height for the belt</param>
    public GameObject GetBeltPrefab(int slotSizeInPixels)
    {
        //clamping it to a useable value
        int idealIndex = Mathf.Clamp((slotSizeInPixels / 32) - 2, 0, belts.Length - 1);

        return belts[idealIndex];
    }
    #endregion

    #region Slot
    ///<summary>Returns the correct sized main slot prefab in our list of initialized prefabs</summary>
    ///<param name="slotSizeInPixels">Pixel height for the slot</param>
    public GameObject GetMainSlotPrefab(int slotSizeInPixels)
    {
        //clamping it to a useable value
        int idealIndex = Mathf.Clamp((slotSizeInPixels / 32) - 2, 0, mainSlots.Length - 1);
        
        return mainSlots[idealIndex];
    }

    ///<summary>Returns the correct sized item slot prefab in our list of initialized prefabs</summary>
    ///<param name="slotSizeInPixels">Pixel height for the slot</param>
    public GameObject GetItemSlotPrefab(int slotSizeInPixels)
    {
        //clamping it to a useable value
        int idealIndex = Mathf.Clamp((slotSizeInPixels / 32) - 2, 0, itemSlots.Length - 1);
        
        return itemSlots[idealIndex];
    }

    ///<summary>Destroys all children of the given item slot prefab that are not supposed to be there for our wanted slot type</summary>
    ///<param name="slotToModify">item slot prefab that should be modified</param>
    ///<param name="wantedType">Type that the slot will be modified to. pretty obvious huh?</param>
    public static void ModifyItemSlot(GameObject slotToModify, SlotType wantedType) {
        string[] wantedList = null;
        switch(wantedType) {
            case SlotType.Inventory:
                wantedList = keepForInventory;
                break;
            case SlotType.Storage:
                wantedList = keepForStorage;
                break;
        }

        int childCount = slotToModify.transform.childCount;
        for(int i = 0; i < childCount; i++) {
            if(!Array.Exists(wantedList, element => element == slotToModify.transform.GetChild(i).name)) { //Not a wanted element in our wantedlist, remove it!
                Destroy(slotToModify.transform.GetChild(i).gameObject);
            }
        }
    }
    #endregion
    #endregion;
}
