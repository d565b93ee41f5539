using System.Collections;
using System.Collections.Generic;
using Prime31.ZestKit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// Shows a form where you can set up rights for for a lock.
/// </summary>
public class LockRightsUI : BaseMenuUI {

  /// <summary>
  /// The positive button changing the current state to confirm.
  /// </summary>
  private Button positiveButton;
  /// <summary>
  /// The negative button changing the current state to cancel.
  /// </summary>
  private Button negativeButton;
  /// <summary>
  /// The backround of the popup window
  /// </summary>
  private RectTransform popupBG;
  /// <summary>
  /// The background of the header of the popup
  /// </summary>
  private Transform headerBG;
  /// <summary>
  /// The background of the body of the popup
  /// </summary>
  private RectTransform bodyBG;
  /// <summary>
  /// The icon of the wrench
  /// </summary>
  private Transform wrenchIcon;
  /// <summary>
  /// The scroll view. Where the players are.
/// </summary>
  private RectTransform scrollView;
  /// <summary>
  /// The topic text element
  /// </summary>
  private TextMeshProUGUI topicText;
  /// <summary>
  /// The positive button text element
  /// </summary>
  private TextMeshProUGUI positiveText;
  /// <summary>
  /// The negative button text element
  /// </summary>
  private TextMeshProUGUI negativeText;
  /// <summary>
  /// The template item to copy for a new line in the list.
  /// </summary>
  private GameObject cloneableScrollElement;
  ///<summary>
  /// SO holding the sprites for this UI
  ///</summary>
  private UISpriteStorage uiSpriteStorage;
    /// <summary>
    /// Zoom out and fade in tween for the lock rights UI.
    /// </summary>
    private ITween<Vector3> itemLockRightsUITween;
  /// <summary>
  /// The map point of the lock.
  /// </summary>
  private static BasicTypes.Vector2i currentMapPoint;
  /// <summary>
  /// The menu that created this popup.
  /// </summary>
  private static BaseMenuUI callerMenu;
  /// <summary>
  /// The basic scale factor used to display overview UI elements on devices.
  /// </summary>
  private float basicScaleFactor;
  /// <summary>
  /// The topic text for the lock.
  /// </summary>
  private static string topic = string.Empty;
  /// <summary>
  /// The positive button text.
  /// </summary>
  private static string positive = string.Empty;
  /// <summary>
  /// The negative button text.
  /// </summary>
  private static string negative = string.Empty;
  /// <summary>
  /// The width of the screen the last time this popup was updated at.
  /// </summary>
  private static int screenWidth = 0;
  /// <summary>
  /// The height of the screen the last time this popup was updated at.
  /// </summary>
  private static int screenHeight = 0;
  /// <summary>
  /// The scale of the popup when it is hidden.
  /// </summary>
  private static readonly Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;
  /// <summary>
  /// The scale of the popup when it is it's original visible size.
  /// </summary>
  private static Vector3 visibleScale = Vector3.one;
  /// <summary>
  /// The variable which indicates the time passed since the last update if the screen still needs an update or not.
  /// </summary>
  private static float updateTimer = 0f;
  /// <summary>
  /// The lock at the given position
  /// </summary>
  private static ILockSmall currentLockSmall = null;
  /// <summary>
  /// The lock at the given position for world use
  /// </summary>
  private static ILockWorld currentLockWorld = null;
  /// <summary>
  /// Stored action for the callbacks from the buttons that want to do something in other parts of the code
  /// </summary>
  private static System.Action positiveAction = null;
  /// <summary>
  /// Stores the data or: if a player has rights to the lock.
  /// </summary>
  private static Dictionary<string, bool> rightsDictionary = new Dictionary<string, bool>();
  /// <summary>
  /// Stores the lock type.
  /// </summary>
  private static World.BlockType currentLockType = World.BlockType.None;

  /// <summary>
  /// Stores the defualt method to show the lock rights UI
  /// </summary>
  private System.Action showCompletedCoroutineAction;

  /// <summary>
  /// True while the faces are beeing updated else false
  /// </summary>
  private bool updatingFaces = false;
  /// <summary>
  /// True while the offline players faces are beeing updated else false
  /// </summary>
  private bool updatingOfflineFaces = false;
  /// <summary>
  /// The running face update coroutine, if any.
  /// </summary>
  private Coroutine faceUpdateCoroutine = null;
  /// <summary>
  /// The running offline face update coroutine, if any.
  /// </summary>
  private Coroutine offlineFaceUpdateCoroutine = null;

  /// <summary>
  /// List containing data about the players who had rights on menu open 
  /// </summary>
  private List<TempRights> playersWithRights;

  /// <summary>
  /// List of player ids who had rights on menu open. Needed to reset the rights.
  /// </summary>
  private List<string> playersWhoHadRightsOnMenuOpen;

  /// <summary>
  /// The name of the element, needed to chec if dealing with such an item later.
  /// </summary>
  private static readonly string elementName = "Element";

  /// <summary>
  /// Used when updating the player icons. Contains info about one player that is not currently in the world.
  /// </summary>
  private struct OfflinePlayerData {
    /// <summary>
    /// The players id in the combined id and name format.
    /// </summary>
    public string offlineID;
    /// <summary>
    /// Other data about the offline player.
    /// </summary>
    public PlayerData offlineData;
  }

  /// <summary>
  /// Stores the temporary data of a player who had rights
  /// </summary>
  private struct TempRights {
    /// <summary>
    /// id and name of the player in combined format
    /// </summary>
        public string playerIdAndName;
    /// <summary>
    /// True if the player has the rights to the lock.
    /// </summary>
        public bool hasRights;
    }

  /// <summary>
  /// Stores the datas of the players who are currently not in the world.
  /// </summary>
    private OfflinePlayerData[] offlineDatas;



  /// <summary>
  /// Updates the timer to check it the list needs another update and handles to close the window at the death of the player owning the window.
  /// </summary>
  void Update() {
    if (!updatingFaces) {
      updateTimer -= Time.deltaTime;
    }
    if (updateTimer < 0f) {
      updateTimer = BaseMenuUI.listUpdateInterval;
      if (tweenState == MenuTweenState.Visible) {
        PopulateScrollList();
      }
    }
    if (ShouldCloseMenuByPlayerValues(currentMapPoint)) {
      if (currentLockSmall != null) {
        currentLockSmall.SetPlayersWhoHaveAccessToLock(playersWhoHadRightsOnMenuOpen);
      } else if (currentLockWorld != null) {
        currentLockWorld.SetPlayersWhoHaveAccessToLock(playersWhoHadRightsOnMenuOpen);
      }
      CloseByNegative();
    }
  }

  /// <summary>
  /// Updates the faces every n frames to spread the load over some time.
  /// </summary>
  /// <returns>The time to wait.</returns>
  private IEnumerator UpdateFaces() {
    if (updatingFaces) {
      yield break;
    }
    updatingFaces = true;

    Transform scrollElementsParent = cloneableScrollElement.transform.parent;

    List<PlayerIdName> playerIdNameList = new List<PlayerIdName>();
    playerIdNameList.Add(new PlayerIdName(StaticPlayer.playerData.playerId, StaticPlayer.theRealPlayername));
    playerIdNameList.AddRange(NetworkPlayers.GetPlayerIdAndNameOfOtherPlayers());

    for (int i = 1; i < scrollElementsParent.childCount; i++) {
      Transform tempChild = scrollElementsParent.GetChild(i);
      if (tempChild == null) {
        continue;
      }
      bool owner = false;
      Transform ownerText = tempChild.Find("Owner");
      if(ownerText != null && ownerText.gameObject.activeSelf) {
          owner = true;
      }
      if (tempChild.name.StartsWith(LockRightsUI.elementName) || owner) {
        string pId = string.Empty;
        if (!owner) { 
          string[] splitString = tempChild.GetComponentInChildren<Button>(true).name.Split(' ');
          if (splitString.Length != 2) {
            continue;
          }
          string[] combined = splitString[1].Split(';');
          if (combined.Length != 2) {
            continue;
          }
          pId = combined[0];
        } else {
          pId = StaticPlayer.playerData.playerId;
        }
        for (int j = 0, index = i % playerIdNameList.Count; j < playerIdNameList.Count; j++, index = (index + 1) % playerIdNameList.Count) {
          if (playerIdNameList[index].playerId.Equals(pId)) {
            PlayerData playerData = pId.Equals(StaticPlayer.playerData.playerId) ? StaticPlayer.playerData : NetworkPlayers.GetNetworkPlayerData(pId);
            if (playerData != null) {
                Image playerFace = tempChild.Find("PlayerFace").GetComponent<Image>();
                if (playerFace.sprite == null) {
                    playerFace.color = Color.white;
                }
                ControllerHelper.playerRenderingForHeadImage.Activate(playerData, playerFace);
              break;
            }
          }
        }
      }
      if (ConfigData.playerListFacesUpdatedPerFrame < 1f) {
        int framesToWait = (int)(1f / ConfigData.playerListFacesUpdatedPerFrame);
        for (int i2 = 0; i2 < framesToWait; i2++) {
          yield return null;
        }
      } else {
        if (i % ConfigData.playerListFacesUpdatedPerFrame == 0f) {
          yield return null;
        }
      }
    }

    updatingFaces = false;
  }

  /// <summary>
  /// Updates the face icons for the players who are not currently in the world.
  /// </summary>
  /// <returns>Some waiting time.</returns>
  private IEnumerator UpdateOfflineFaces() {
    if (updatingOfflineFaces) {
      yield break;
    }
    if (offlineDatas == null || offlineDatas.Length < 1) {
      updatingOfflineFaces = false;
      yield break;
    }
    updatingOfflineFaces = true;

    Transform scrollElementsParent = cloneableScrollElement.transform.parent;

    for (int i = 1; i < scrollElementsParent.childCount; i++) {
      Transform tempChild = scrollElementsParent.GetChild(i);
      if (tempChild == null) {
        continue;
      }
      if (tempChild.name.StartsWith(LockRightsUI.elementName)) {
        string[] splitString = tempChild.GetComponentInChildren<Button>(true).name.Split(' ');
        if (splitString.Length != 2) {
          continue;
        }
        string[] combined = splitString[1].Split(';');
        if (combined.Length != 2) {
          continue;
        }
        string pId = combined[0];
        for (int j = 0, index = i % offlineDatas.Length; j < offlineDatas.Length; j++, index = (index + 1) % offlineDatas.Length) {
            var pRFHI = ControllerHelper.playerRenderingForHeadImage;
            if (offlineDatas[index].offlineID.Equals(pId) && offlineDatas[index].offlineData != null) {
            Image playerFace = tempChild.Find("PlayerFace").GetComponent<Image>();
            if (playerFace.sprite == null) {
                playerFace.color = Color.white;
            }
            pRFHI.Activate(offlineDatas[index].offlineData, playerFace);
            break;
          }
        }
      }
      if (ConfigData.playerListFacesUpdatedPerFrame < 1f) {
        int framesToWait = (int)(1f / ConfigData.playerListFacesUpdatedPerFrame);
        for (int i2 = 0; i2 < framesToWait; i2++) {
          yield return null;
        }
      } else {
        if (i % ConfigData.playerListFacesUpdatedPerFrame == 0f) {
          yield return null;
        }
      }
    }
    updatingOfflineFaces = false;
  }

  /// <summary>
  /// Starts the face update, requesting the data of players with rights who are not in the world.
  /// </summary>
  public void StartFaceUpdate() {
    if(playersWithRights != null) {
      List<string> playerIDs = new List<string>();
      for(int i = 0; i < playersWithRights.Count; i++) {
        string playerId = playersWithRights[i].playerIdAndName.Split(';')[0];
        if (!NetworkPlayers.IsPlayerInWorld(playerId)) {
          playerIDs.Add(playerId);
        }
      }
      if(playerIDs.Count > 0) {
        ControllerHelper.networkClient.actionGetOfflineLockPlayerDatas = StartOfflineFaceUpdate;
        OutgoingMessages.GetLockRightsPlayerDatas(playerIDs);
      }
    }
    if (gameObject.activeSelf) {
      if (!updatingFaces) faceUpdateCoroutine = StartCoroutine(UpdateFaces());
    } else {
      if (showCompletedCoroutineAction == null) {
        showCompletedCoroutineAction = () => {
          if (!updatingFaces) faceUpdateCoroutine = StartCoroutine(UpdateFaces());
        };
      }
    }
  }

  /// <summary>
  /// Marks the start of the offline face updating.
  /// </summary>
  /// <param name="playerIDs">The id of the player in the combined id and name format to look for.</param>
  /// <param name="playerDatas">The other player data.</param>
  private void StartOfflineFaceUpdate(string[] playerIDs, PlayerData[] playerDatas) {
    if (playerDatas == null || playerIDs == null || playerDatas.Length != playerIDs.Length) {
      return;
    }
    offlineDatas = new OfflinePlayerData[playerIDs.Length];
    for (int i = 0; i < playerIDs.Length; i++) {
      offlineDatas[i].offlineID = playerIDs[i];
      offlineDatas[i].offlineData = playerDatas[i];
      offlineDatas[i].offlineData.playerId = playerIDs[i];
    }
    if (gameObject.activeSelf) {
      if (!updatingOfflineFaces) offlineFaceUpdateCoroutine = StartCoroutine(UpdateOfflineFaces());
    } else {
      if (showCompletedCoroutineAction == null) {
        showCompletedCoroutineAction = () => {
          if (!updatingOfflineFaces) offlineFaceUpdateCoroutine = StartCoroutine(UpdateOfflineFaces());
        };
      }
    }
  }

  /// <summary>
  /// Searches for all the menu specific components this menu has and sets the needed fields.
  /// </summary>
  protected override void FindOwnComponents() {
    positiveButton = FindComponent<Button>("PositiveButton");
    negativeButton = FindComponent<Button>("NegativeButton");
    topicText = FindComponent<TextMeshProUGUI>("HeaderText");
    positiveText = FindComponent<TextMeshProUGUI>("PositiveText");
    negativeText = FindComponent<TextMeshProUGUI>("NegativeText");
    cloneableScrollElement = FindGameObject("BodyBG/Viewport/Content/CloneableElement");
    popupBG = FindComponent<RectTransform>("PopupBG");
    headerBG = FindComponent<Transform>("HeaderBG");
    bodyBG = FindComponent<RectTransform>("BodyBG");
    wrenchIcon = FindComponent<Transform>("WrenchIcon");
    scrollView = FindComponent<RectTransform>("BodyBG");
    uiSpriteStorage = ControllerHelper.uiSpriteStorage;
  }

  /// <summary>
  /// Called when the popup will be shown. Gives the needed data to the instantiated popup.
  /// </summary>
  /// <param name="width">The current resolution width.</param>
  /// <param name="height">The current resolution height.</param>
  protected override void SetupMenu(int width, int height) {
    screenWidth = width;
    screenHeight = height;

    basicScaleFactor = BaseMenuUI.globalScaleFactor;
    visibleScale = new Vector3(basicScaleFactor, basicScaleFactor, 1f);

    AdjustHeight(Mathf.Clamp(basicScaleFactor + 0.1f, 0.6f, 1f));

    topic = TextManager.GetText("Rights to {0}");
    positive = TextManager.GetText("Accept");
    negative = TextManager.GetText("Cancel");

    updatingFaces = false;
    updatingOfflineFaces = false;
    showCompletedCoroutineAction = null;
  }

  /// <summary>
  /// Does a complete update of all the visual elements of the menu in one frame.
  /// </summary>
  public override void DoVisualRefresh() {
    if (updatingFaces) {
      if (faceUpdateCoroutine != null) StopCoroutine(faceUpdateCoroutine);
      updatingFaces = false;
    }
    if (updatingOfflineFaces) {
      if (offlineFaceUpdateCoroutine != null) StopCoroutine(offlineFaceUpdateCoroutine);
      updatingOfflineFaces = false;
    }
    this.transform.localScale = hiddenScale;

    topicText.text = string.Format(topic, TextManager.GetBlockTypeName(currentLockType));
    positiveText.text = positive;
    negativeText.text = negative;

    playersWithRights = null; //set the rights to zero so it is not blocking anything anymore;
    if (currentLockSmall != null) {
      playersWhoHadRightsOnMenuOpen = currentLockSmall.GetPlayersWhoHaveAccessToLock();
    } else if (currentLockWorld != null) {
      playersWhoHadRightsOnMenuOpen = currentLockWorld.GetPlayersWhoHaveAccessToLock();
    }

    PopulateScrollList();

    updateTimer = BaseMenuUI.listUpdateInterval;
  }

  /// <summary>
  /// Adds a black veil behind this menu.
  /// </summary>
  /// <returns>Boolean indicating the need for a veil.</returns>
  public override bool DoesMenuNeedBlackVeil() {
    return true;
  }

  /// <summary>
  /// Gets the layer of the black veil for this menu.
  /// </summary>
  /// <returns>The layer of the veil.</returns>
  public override int GetBlackVeilLayer() {
    return 1;
  }

  /// <summary>
  /// Sets the icon of the player menu to the state given by the parameter. Not used in this menu.
  /// </summary>
  /// <param name="iconOn">If set to <c>true</c> the icon will be set to the on state otherwise off will be displayed.</param>
  public override void SetPlayerMenuStatusIcon(bool iconOn) {
    return;
  }

  /// <summary>
  /// Creates the hide animation for the menu.
  /// </summary>
  /// <param name="doInstant">True if everything should be set in one frame instead of starting the tween.</param>
  /// <returns>Boolean for the start of the coroutine.</returns>
  protected override IEnumerator DoHideAnimation(bool doInstant = false) {
    //wait till next frame to ensure all "awake" and "start" methods have been called
    yield return null;

    System.Action<ITween<Vector3>> doAfterTween = (tween) => {
      LockRightsUI lruScript = (LockRightsUI)tween.context;
      lruScript.HideCompleted();
    };

    this.LockRightsUIAnimation(hiddenScale, MenuTweenState.Hidden, false, doAfterTween);
  }

  /// <summary>
  /// Creates the show animation for the menu.
  /// </summary>
  /// <param name="doInstant">True if everything should be set in one frame instead of starting the tween.</param>
  /// <returns>Boolean for the start of the coroutine.</returns>
  protected override IEnumerator DoShowAnimation(bool doInstant = false) {
    //wait till next frame to ensure all "awake" and "start" methods have been called
    yield return null;

    System.Action<ITween<Vector3>> doAfterTween = (tween) => {
      LockRightsUI lruScript = (LockRightsUI)tween.context;
      lruScript.ShowCompleted();
    };

    this.LockRightsUIAnimation(visibleScale, MenuTweenState.Visible, doInstant, doAfterTween);
  }

  /// <summary>
  /// Sets up the tween for zooming out/in and fading in for the lock rights UI.
  /// </summary>
  /// <param name="newLocalScale">The endposition of the tween.</param>
  /// <param name="newState">The state of the UI after the tween.</param>
  /// <param name="forced">True if there is no tween to be created.</param>
  /// <param name="doAfterTween">Method to be run after the animation is finished.</param>
  private void LockRightsUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, System.Action<ITween<Vector3>> doAfterTween) {
    if (forced) {
      tweenState = newState;
      if (itemLockRightsUITween != null) {
        itemLockRightsUITween.stop(true);
      }
      transform.localScale = newLocalScale;
    } else {
      tweenState = MenuTweenState.Tweening;
      itemLockRightsUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
      itemLockRightsUITween.start();
    }
  }

  /// <summary>
  /// Marks the hiding of the menu as complete.
  /// </summary>
  private void HideCompleted() {
    tweenState = MenuTweenState.Hidden;
    gameObject.SetActive(false);
  }

  /// <summary>
  /// Marks the showing of the menu as complete.
  /// </summary>
  private void ShowCompleted() {
    tweenState = MenuTweenState.Visible;
    if(showCompletedCoroutineAction != null) {
      showCompletedCoroutineAction();
      showCompletedCoroutineAction = null;
    }
  }

  /// <summary>
  /// Initial method  used to parse the needed data into the menu.
  /// </summary>
  /// <param name="smallLock">The lock which is accessed or changed from here.</param>
  /// <param name="lockType">The type of lock whihc currently has it's rights changed.</param>
  /// <param name="mapPoint">The map position of the lock.</param>
  /// <param name="doAfterPositive">Method to be run after accepted the changes.</param>
  /// <param name="caller">The caller of the lock rights menu.</param>
    public static void SetLockRightsUIValues(ILockSmall smallLock, World.BlockType lockType, BasicTypes.Vector2i mapPoint, System.Action doAfterPositive, BaseMenuUI caller) {
        callerMenu = caller;
        currentMapPoint = mapPoint;
    currentLockSmall = smallLock;
        currentLockWorld = null;
    positiveAction = doAfterPositive;
        currentLockType = lockType;
    }

  /// <summary>
  /// Initial method  used to parse the needed data into the menu.
  /// </summary>
  /// <param name="worldLock">The world lock which is changed.</param>
  /// <param name="mapPoint">The map position of the lock.</param>
  /// <param name="doAfterPositive">Method to be run after accepted the changes.</param>
  /// <param name="caller">The caller of the lock rights menu.</param>
  public static void SetLockRightsUIValues(ILockWorld worldLock, BasicTypes.Vector2i mapPoint, System.Action doAfterPositive, BaseMenuUI caller) {
    callerMenu = caller;
    currentMapPoint = mapPoint;
    currentLockWorld = worldLock;
    currentLockSmall = null;
    positiveAction = doAfterPositive;
    currentLockType = World.BlockType.LockWorld;
  }

  /// <summary>
  /// Closes the popup actually.
  /// </summary>
  private void ClosePopup() {
    if (updatingFaces) {
      if (faceUpdateCoroutine != null) StopCoroutine(faceUpdateCoroutine);
      updatingFaces = false;
    }
    if (updatingOfflineFaces) {
      if (offlineFaceUpdateCoroutine != null) StopCoroutine(offlineFaceUpdateCoroutine);
      updatingOfflineFaces = false;
    }
      ControllerHelper.rootUI.OnOrOffMenu(typeof(LockRightsUI));
      ClearScrollList();
      if (callerMenu != null && ControllerHelper.rootUI.blackVeilTweenStates[GetBlackVeilLayer()] != RootUI.BlackVeilTweenState.Showing) {
          ControllerHelper.rootUI.ShowBlackVeil(true, callerMenu.transform.GetSiblingIndex());
      }
    callerMenu = null;
  }

  /// <summary>
  /// Configures the passed text display with data about the given player.
  /// </summary>
  /// <param name="elementParent">The template object for a player element.</param>
  /// <param name="playerIdAndName">The player id and name of the element in the combined format.</param>
  /// <param name="isPresent">True if the player is in the same world as the local player.</param>
  /// <param name="isOwner">True if the player is the owner.</param>
  /// <param name="hasRights">True if the player has the rights to the currently set lock.</param>
  /// <param name="childIndex">The index of the UI element calling this.</param>
  private void UpdateScrollElementData(Transform elementParent, string playerIdAndName, bool isPresent, bool isOwner, bool hasRights, int childIndex) {
      GameObject button = elementParent.GetComponentInChildren<Button>(true).gameObject;
    if (isOwner) {
      button.SetActive(false);
      elementParent.Find("TextRights").gameObject.SetActive(false);
      elementParent.Find("CheckBoxBG").gameObject.SetActive(false);
      elementParent.Find("CheckBox").gameObject.SetActive(false);

      PlayerAuthorityLevel authLevel = PlayerAuthorityLevelHelper.GetAuthorityLevelForNormalPlayer(StaticPlayer.playerData.playerId, ControllerHelper.worldController.world.GetLockWorldHelper());
      if(StaticPlayer.playerData.playerAdminStatus == PlayerData.AdminStatus.AdminStatus_Admin && authLevel != PlayerAuthorityLevel.WorldOwner) {
        elementParent.Find("Owner").GetComponent<TextMeshProUGUI>().text = "(admin)";
      }
    } else {
      SwapRightsButtonToOnOrOff(button, hasRights);
      button.name = "ButtonRights " + playerIdAndName;
      elementParent.Find("Owner").gameObject.SetActive(false);
    }

    string[] idAndName = PlayerIdNameHelper.SplitCombined(playerIdAndName);
    elementParent.Find("Name").GetComponent<TextMeshProUGUI>().text = idAndName[1];
    string locationText = TextManager.GetText("in this world");
    if (!isPresent) {
      locationText = TextManager.GetText("not present");
    }
    elementParent.Find("Location").GetComponent<TextMeshProUGUI>().text = locationText;

    // Set background color to the one for the right index
    if (uiSpriteStorage != null) {
        elementParent.Find("BG").GetComponent<Image>().sprite = uiSpriteStorage.GetScrollElementsBG(childIndex % 2 != 0);
    }

    elementParent.name = LockRightsUI.elementName;
  }

  /// <summary>
  /// Populates the scroll list with data about the players.
  /// </summary>
  private void PopulateScrollList() {
    if (cloneableScrollElement != null) {
      cloneableScrollElement.SetActive(true);
      Transform parent = cloneableScrollElement.transform.parent;
      int currentIndex = 1;
      GameObject newElement = null;
      if (cloneableScrollElement.transform.parent.childCount < 2) {
        newElement = GameObject.Instantiate<GameObject>(cloneableScrollElement);
        newElement.transform.SetParent(parent);
        newElement.transform.localScale = cloneableScrollElement.transform.localScale;
      } else {
        newElement = cloneableScrollElement.transform.parent.GetChild(currentIndex).gameObject;
        newElement.SetActive(true);
      }

      UpdateScrollElementData(newElement.transform, PlayerIdNameHelper.CombineIdAndName(string.Empty, StaticPlayer.playerName), true, true, true, currentIndex);

      currentIndex++;


      if (playersWithRights == null) {
        List<string> idAndNamesOfPlayers = currentLockSmall != null ? currentLockSmall.GetPlayersWhoHaveAccessToLock() : currentLockWorld.GetPlayersWhoHaveAccessToLock();
        playersWithRights = new List<TempRights>(idAndNamesOfPlayers.Count);
        for(int i = 0; i < idAndNamesOfPlayers.Count; i++) {
          TempRights newTempRight = new TempRights();
          newTempRight.playerIdAndName = idAndNamesOfPlayers[i];
          newTempRight.hasRights = true;
          playersWithRights.Add(newTempRight);
        }
      }

      HashSet<string> playerIDsOfPlayersWithRights = new HashSet<string>();

      if (playersWithRights != null && playersWithRights.Count > 0) {
        for (int i = 0; i < playersWithRights.Count; i++) {
          if (!rightsDictionary.ContainsKey(playersWithRights[i].playerIdAndName)) {
            rightsDictionary.Add(playersWithRights[i].playerIdAndName, true);
          }
          GameObject newElement2 = null;
          if (parent.childCount - 1 < currentIndex) {
            newElement2 = GameObject.Instantiate<GameObject>(cloneableScrollElement);
            newElement2.transform.SetParent(parent);
            newElement2.transform.localScale = cloneableScrollElement.transform.localScale;
          } else {
            newElement2 = parent.GetChild(currentIndex).gameObject;
            newElement2.gameObject.SetActive(true);
          }
          string pId = PlayerIdNameHelper.GetPlayerIdFromCombined(playersWithRights[i].playerIdAndName);
          if (!playerIDsOfPlayersWithRights.Contains(pId)) {
            playerIDsOfPlayersWithRights.Add(pId);
          }
          bool isPlayerPresent = NetworkPlayers.IsPlayerInWorld(pId);
          UpdateScrollElementData(newElement2.transform, playersWithRights[i].playerIdAndName, isPlayerPresent, false, playersWithRights[i].hasRights, currentIndex);
          currentIndex++;
        }
      }

      List<PlayerIdName> idAndNameOfNonLockPlayers = NetworkPlayers.GetPlayerIdAndNameOfOtherPlayers(playerIDsOfPlayersWithRights);

      idAndNameOfNonLockPlayers.Sort((PlayerIdName x, PlayerIdName y) => { return x.playerName.CompareTo(y.playerName); });

      if (parent.childCount - 1 > playersWithRights.Count + idAndNameOfNonLockPlayers.Count + 1) {
        for (int i = playersWithRights.Count + idAndNameOfNonLockPlayers.Count + 1; i < parent.childCount - 1; i++) {
          parent.GetChild(i + 1).gameObject.SetActive(false);
        }
      }

      for (int i = 0; i < idAndNameOfNonLockPlayers.Count; i++) {
        string tempString = PlayerIdNameHelper.CombineIdAndName(idAndNameOfNonLockPlayers[i].playerId, idAndNameOfNonLockPlayers[i].playerName);
        bool tempRights = false;
        if (!rightsDictionary.ContainsKey(tempString)) {
          rightsDictionary.Add(tempString, false);
        } else {
          tempRights = rightsDictionary[tempString];
        }
        GameObject newElement3 = null;
        if (parent.childCount - 1 < currentIndex) {
          newElement3 = GameObject.Instantiate<GameObject>(cloneableScrollElement);
          newElement3.transform.SetParent(parent);
          newElement3.transform.localScale = cloneableScrollElement.transform.localScale;
        } else {
          newElement3 = parent.GetChild(currentIndex).gameObject;
          newElement3.gameObject.SetActive(true);
        }
        UpdateScrollElementData(newElement3.transform, tempString, true, false, tempRights, currentIndex);
        currentIndex++;
      }
      cloneableScrollElement.SetActive(false);
    }
    StartFaceUpdate();
  }

  /// <summary>
  /// Empties the scroll list.
  /// </summary>
  private void ClearScrollList() {
    Transform parent = cloneableScrollElement.transform.parent;
    for (int i = parent.childCount, i2 = 0; i2 < i; i2++) {
      Transform child = parent.GetChild(i2);
      if (child.name.StartsWith(LockRightsUI.elementName)) {
        Destroy(child.gameObject);
      }
    }
  }

  /// <summary>
  /// Gets the players who have rights from the dictionary.
  /// </summary>
  /// <returns>A list of the combined ids and names of the players who have rights.</returns>
  private List<string> GetRightsDictionaryAsStringList() {
    List<string> result = new List<string>();
    foreach(KeyValuePair<string, bool> pair in rightsDictionary) {
      if (pair.Value) {
        result.Add(pair.Key);
      }
    }
    return result;
  }

  /// <summary>
  /// Adjusts the height of the menu.
  /// </summary>
  /// <param name="scaleMultiplier">Scale factor to be applied to the original y size.</param>
  private void AdjustHeight(float scaleMultiplier) {
    popupBG.sizeDelta = new Vector2(popupBG.sizeDelta.x, popupBG.sizeDelta.y * scaleMultiplier);
    headerBG.localPosition = new Vector3(headerBG.localPosition.x, headerBG.localPosition.y * scaleMultiplier, headerBG.localPosition.z);
    wrenchIcon.localPosition = new Vector3(wrenchIcon.localPosition.x, wrenchIcon.localPosition.y * scaleMultiplier, wrenchIcon.localPosition.z);
    float adjustmentFactor = 1f - ((1f - scaleMultiplier) * 0.1f);
    scrollView.sizeDelta = new Vector2(scrollView.sizeDelta.x, scrollView.sizeDelta.y * (scaleMultiplier * adjustmentFactor));
    positiveButton.transform.localPosition = new Vector3(positiveButton.transform.localPosition.x, positiveButton.transform.localPosition.y * scaleMultiplier, positiveButton.transform.localPosition.z);
    negativeButton.transform.localPosition = new Vector3(negativeButton.transform.localPosition.x, negativeButton.transform.localPosition.y * scaleMultiplier, negativeButton.transform.localPosition.z);
    topicText.transform.localPosition = new Vector3(topicText.transform.localPosition.x, topicText.transform.localPosition.y * scaleMultiplier, topicText.transform.localPosition.z);
    positiveText.transform.localPosition = new Vector3(positiveText.transform.localPosition.x, positiveText.transform.localPosition.y * scaleMultiplier, positiveText.transform.localPosition.z);
    negativeText.transform.localPosition = new Vector3(negativeText.transform.localPosition.x, negativeText.transform.localPosition.y * scaleMultiplier, negativeText.transform.localPosition.z);
  }

  /// <summary>
  /// Used to check if admin is allowed to set rights on a lock
  /// </summary>
  /// <returns><c>true</c> if a admin other than the owner of the Lock wants to set rights on the lock, otherwise, <c>false</c>.</returns>
  private bool ShouldPreventAdmin() {
    if (currentLockSmall != null) {
      if (StaticPlayer.playerData.IsPlayerCurrentlyAdmin() && !currentLockSmall.GetPlayerWhoOwnsLockId().Equals(StaticPlayer.playerData.playerId)) {
        return true;
      }
    } else if (currentLockWorld != null) {
      if (StaticPlayer.playerData.IsPlayerCurrentlyAdmin() && !currentLockWorld.GetPlayerWhoOwnsLockId().Equals(StaticPlayer.playerData.playerId)) {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Called when the positive button in the lock rights popup is clicked.
  /// </summary>
  public void PositiveButtonClicked() {
    if (!ShouldWeHandleButtonPress()) {
      return;
    }
    ControllerHelper.audioManager.PlayButtonClick();
    if (ShouldPreventAdmin()) {
      ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.NoRights, this.transform);
      return;
    }
    ClosePopup();
    List<string> rightsDictionaryStringList = GetRightsDictionaryAsStringList();

    if (currentLockSmall != null) {
      currentLockSmall.SetPlayersWhoHaveAccessToLock(rightsDictionaryStringList);
      OutgoingMessages.SendWorldItemUpdateMessage(currentMapPoint, (WorldItemBase)currentLockSmall, PlayerTool.WrenchTool);
    } else if (currentLockWorld != null) {
      currentLockWorld.SetPlayersWhoHaveAccessToLock(rightsDictionaryStringList);
      OutgoingMessages.SendWorldItemUpdateMessage(currentMapPoint, (WorldItemBase)currentLockWorld, PlayerTool.WrenchTool);
    }
    positiveAction();
    ClearStaticDataAfterButtonPress();
  }

  /// <summary>
  /// Called when the negative button in the lock rights popup is clicked.
  /// </summary>
  public void NegativeButtonClicked() {
    if (!ShouldWeHandleButtonPress()) {
      return;
    }
    if (currentLockSmall != null) {
      currentLockSmall.SetPlayersWhoHaveAccessToLock(playersWhoHadRightsOnMenuOpen);
    } else if (currentLockWorld != null) {
      currentLockWorld.SetPlayersWhoHaveAccessToLock(playersWhoHadRightsOnMenuOpen);
    }

    ControllerHelper.audioManager.PlayButtonClick();
    CloseByNegative();
  }

  /// <summary>
  /// Closes the lock rights menu by clicking on the negative buttom.
  /// </summary>
  private void CloseByNegative() {
    ClosePopup();
    ClearStaticDataAfterButtonPress();
  }


  /// <summary>
  /// Clears all of the static data.
  /// </summary>
  private void ClearStaticDataAfterButtonPress() {
    ControllerHelper.networkClient.actionGetOfflineLockPlayerDatas = null;
    offlineDatas = null;
    currentLockSmall = null;
    currentLockWorld = null;
    rightsDictionary.Clear();
  }

  /// <summary>
  /// Helper method to update all elements based on a single row touch or click in the list.
  /// </summary>
  /// <param name="button">The button which was clicked.</param>
  public void RightsButtonClicked(GameObject button) {
    if (!ShouldWeHandleButtonPress()) {
      return;
    }
    ControllerHelper.audioManager.PlayButtonClick();
    if (ShouldPreventAdmin()) {
      ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.NoRights, this.transform);
      return;
    }
    string[] splitString = button.name.Split(' ');
    bool tempBoolean = rightsDictionary[splitString[1]];
    if (!tempBoolean) {
      if(currentLockSmall != null) {
        if(currentLockSmall.GetPlayersWhoHaveAccessToLock() != null && currentLockSmall.GetPlayersWhoHaveAccessToLock().Count >= ConfigData.lockRightsMaxPlayerAmount) {
          ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.LockRightsAmountLimitReached, this.transform);
          return;
        }
      } else if(currentLockWorld != null && currentLockWorld.GetPlayersWhoHaveAccessToLock() != null && currentLockWorld.GetPlayersWhoHaveAccessToLock().Count >= ConfigData.lockRightsMaxPlayerAmount) {
        ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.LockRightsAmountLimitReached, this.transform);
        return;
      }
    }
    for (int i = 0; i < playersWithRights.Count; i++) {
      if(playersWithRights[i].playerIdAndName == splitString[1]) {
        TempRights temp = playersWithRights[i];
        temp.hasRights = !tempBoolean;
        playersWithRights[i] = temp;
        break;
      }
    }
    rightsDictionary[splitString[1]] = !tempBoolean;
    SwapRightsButtonToOnOrOff(button, !tempBoolean);

    if (currentLockSmall != null) {
      currentLockSmall.SetPlayersWhoHaveAccessToLock(GetRightsDictionaryAsStringList());
    } else if (currentLockWorld != null) {
      currentLockWorld.SetPlayersWhoHaveAccessToLock(GetRightsDictionaryAsStringList());
    }
    updateTimer = BaseMenuUI.listUpdateInterval;
  }

  /// <summary>
  /// Instead of instantiating new objects or components just swap sprite and text on the actual.
  /// </summary>
  /// <param name="button">The button to swap.</param>
  /// <param name="isOn">True if it should be swapped to an on state otherwise false to an off state.</param>
  private void SwapRightsButtonToOnOrOff(GameObject button, bool isOn) {
    if (uiSpriteStorage != null) {
      button.transform.parent.Find("CheckBox").GetComponent<Image>().sprite = uiSpriteStorage.GetToggleIcon(isOn);
    }
    string text = TextManager.GetText("rights");
    if (!isOn) {
      text = TextManager.GetText("no rights");
    }
    button.transform.parent.Find("TextRights").GetComponent<TextMeshProUGUI>().text = text;
  }

  /// <summary>
  /// Triggers other actions based on the current state if the hardware back button is pressed.
  /// </summary>
  public override void HardwareBackButtonPressed() {
    this.NegativeButtonClicked();
  }
}
