using System;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

using static PlayerListsUI;

public class FriendSlot : PlayerSlot
{
    /// <summary>
    /// Convenient means of transferring the necessary data between friend slots.
    /// </summary>
    public struct FriendData
    {
        public string userID;
        public string name;
        public string worldName;
        public bool isRequest;
        public PlayerData playerData;

        public bool IsOnline()
        {
            bool online = (!worldName.Equals(string.Empty) && !worldName.Equals(NetStrings.LocationNone)) || isRequest;
            if (online && playerData != null)
            {
                online = playerData.showOnlineStatus;
            }
            return online;
        }

        public static int CompareRequestOrOnline(FriendData first, FriendData second)
        {
            if (first.IsOnline() && second.IsOnline() && first.isRequest == second.isRequest)
            {
                return string.Compare(first.name, second.name);
            }
            else if (first.isRequest || second.isRequest)
            {
                if (first.isRequest == second.isRequest)
                {
                    return string.Compare(first.name, second.name);
                }
                return first.isRequest ? -1 : 1;
            }
            else //neither is a request
            {
                if (first.IsOnline() == second.IsOnline())
                {
                    return string.Compare(first.name, second.name);
                }
                return first.IsOnline() ? -1 : 1;
            }
        }

        /// <summary>
        /// Requests are always considered more important than non-requests.
        /// </summary>
        /// <param name="lhs"></param>
        /// <param name="rhs"></param>
        /// <returns></returns>
        public static bool operator <(FriendData lhs, FriendData rhs)
        {
            if (lhs.isRequest && !rhs.isRequest)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Requests are always considered more important than non-requests.
        /// </summary>
        /// <param name="lhs"></param>
        /// <param name="rhs"></param>
        /// <returns></returns>
        public static bool operator >(FriendData lhs, FriendData rhs)
        {
            return rhs < lhs;
        }
    }

    RectTransform baseObject = null;
    Image onlineImage;
    TextMeshProUGUI nameText;
    TextMeshProUGUI worldText;
    Button declineButton = null;
    Button acceptButton = null;

    FriendData friendData;

    static PopupEvent popupEvent;

    public FriendSlot(RectTransform baseObject, FriendData data)
    {
        SetUIElement(baseObject);
        SetData(data);
    }

    /// <summary>
    /// Compares friends based on if they are on the request list or are online
    /// </summary>
    /// <param name="first"></param>
    /// <param name="second"></param>
    /// <returns></returns>
    public static int CompareRequestOrOnline(FriendSlot first, FriendSlot second)
    {
        return FriendData.CompareRequestOrOnline(first.friendData, second.friendData);
    }

    public bool PlayerIDEquals(ref string playerID)
    {
        return friendData.userID.Equals(playerID);
    }

    #region Listener-Events        
    private void PlayerClicked()
    {

        string[] menuOptions = { TextManager.GetText("Player Info"), TextManager.GetText("Warp to World"), TextManager.GetText("Remove Friend") };
        bool isValidWorld = !(friendData.worldName.Equals(NetStrings.LocationMenu)
                            || friendData.worldName.Equals(NetStrings.LocationNone)
                            || friendData.worldName.Equals(string.Empty)
                            || friendData.worldName.Equals(NetworkClient.currentWorld)
                            || friendData.playerData == null
                            || !friendData.playerData.showOnlineStatus
                            || !friendData.playerData.showLocation);
        Action warpFunc = null;
        if (isValidWorld)
        {
            warpFunc = WarpToWorld;
        }
        Action[] menuActions = { ShowUserInfo, warpFunc, RemoveFriendPrompt };
        ActionPopupUI.SetActionPopupUI(worldText.transform.position, PeakPosition.Left, nameText.text, menuOptions, menuActions);
        Type actionPopupUIType = typeof(ActionPopupUI);
        ControllerHelper.rootUI.OnOrOffMenu(actionPopupUIType);
    }

    /// <summary>
    /// Accept friend-request
    /// </summary>
    private void OnAcceptClicked()
    {
        FriendsUI.ShowNotificationIcon(false);
        FriendsUI.IgnoreNextRefresh();
        FriendsUI.visibleFriends++;
        FriendsUI.UpdateFriendAmountText();
        OutgoingMessages.ConfirmFriendRequest(friendData.userID);
        friendData.worldName = FriendsUI.GetCurrentWorldName();
        SetWorldName(true);
        FormatAsRequest(false);
    }

    /// <summary>
    /// Deny friend-request
    /// </summary>
    private void OnDeclineClicked()
    {
        FriendsUI.ShowNotificationIcon(false);
        FriendsUI.IgnoreNextRefresh();
        OutgoingMessages.CancelFriendRequest(friendData.userID);
        ClearData();
    }
    #endregion

    #region Data              
    public void SetData(string userID, string name, string worldName, bool isRequest, PlayerData pd = null)
    {
        SetData(new FriendData
        {
            userID = userID,
            name = name,
            worldName = worldName,
            isRequest = isRequest,
            playerData = pd,
        });
    }
    public void SetData(FriendData data)
    {
        friendData.name = data.name;
        friendData.userID = data.userID;
        friendData.worldName = data.worldName;
        friendData.isRequest = data.isRequest;
        friendData.playerData = data.playerData;
    }
    public void ClearData()
    {
        SetData(string.Empty, string.Empty, string.Empty, false, null);
        if (baseObject != null)
        {
            baseObject.gameObject.SetActive(false);
        }
    }
    public bool DataIsValid()
    {
        return !(friendData.userID.Equals(string.Empty) || friendData.name.Equals(string.Empty));
    }
    #endregion      

    #region Formatting        
    /// <summary>
    /// Updates the formatting of the object and ensures slot is active.
    /// </summary>
    public void RefreshUI(int siblingIndex, bool isMenuActive)
    {
        if (baseObject != null)
        {
            baseObject.SetSiblingIndex(siblingIndex);

            if (DataIsValid())
            {
                baseObject.gameObject.SetActive(true);
                nameText.text = friendData.name;
                if (friendData.isRequest)
                {
                    SetupButtons(isMenuActive);
                }
                else
                {
                    SetWorldName(isMenuActive);
                }
            }
            else
            {
                baseObject.gameObject.SetActive(false);
            }
        }
    }

    private void FormatAsRequest(bool isRequest = true, bool isMenuActive = true)
    {
        friendData.isRequest = isRequest;
        onlineImage.gameObject.SetActive(!isRequest);
        worldText.gameObject.SetActive(!isRequest);
        baseObject.GetComponent<Button>().enabled = !isRequest;
        acceptButton.gameObject.SetActive(isRequest);
        declineButton.gameObject.SetActive(isRequest);
    }

    #endregion

    #region Accessors        
    public bool IsOnline()
    {
        return friendData.IsOnline();
    }

    internal bool IsRequest()
    {
        return friendData.isRequest;
    }

    /// <summary>
    /// Provides an alternate means of comparing FriendSlots to PlayerSlots.
    /// </summary>
    /// <returns></returns>
    public override string GetPlayerID()
    {
        return friendData.userID;
    }

    public override string GetPlayerName()
    {
        return friendData.name;
    }

    #endregion

    #region Local Functions
    private void SetupButtons(bool isMenuActive)
    {
        bool isMenuRefresh = isMenuActive;
        FormatAsRequest(isMenuActive: isMenuRefresh);
    }

    private void SetWorldName(bool isMenuActive)
    {
        FormatAsRequest(false, isMenuActive);

        bool statusOnline = false;
        string location = friendData.worldName;

        if (friendData.playerData == null || location.Equals(string.Empty))
        {
            worldText.text = TextManager.GetText("(Unknown)");
            statusOnline = false;
        }
        else if (!friendData.playerData.showOnlineStatus || location.Equals(NetStrings.LocationNone))
        {
            worldText.text = TextManager.GetText("(Offline)");
            statusOnline = false;
        }
        else if (location.Equals(NetStrings.LocationMenu))
        {
            worldText.text = TextManager.GetText("(In Menus)");
            statusOnline = true;
        }
        else if (location.Equals(NetStrings.LocationShop))
        {
            worldText.text = TextManager.GetText("(In Menus)");
            statusOnline = true;
        }
        else if (!friendData.playerData.showLocation)
        {
            worldText.text = TextManager.GetText("(Unknown)");
            statusOnline = friendData.playerData.showOnlineStatus;
        }
        else
        {
            worldText.text = friendData.worldName;
            statusOnline = true;
        }

        onlineImage.sprite = ControllerHelper.uiSpriteStorage.GetOnlineToggleIcon(statusOnline);
    }

    /// <summary>
    /// Provides an emotion styled avatar head sprite in place of the player's mask.
    /// </summary>
    public override bool UpdateFaceSprite()
    {
        if (playerFace != null && friendData.playerData != null)
        {
            return ControllerHelper.playerRenderingForHeadImage.Activate(friendData.playerData, playerFace);
        }
        return false;
    }

    private void ShowUserInfo()
    {
        PlayerInfoLiteUI.SetPlayerInfoLiteUIValues(friendData.name, friendData.userID);
        ControllerHelper.rootUI.OnOrOffMenu(typeof(PlayerInfoLiteUI));
    }

    private void WarpToWorld()
    {
        if (friendData.worldName.Equals(NetStrings.LocationMenu)
                            || friendData.worldName.Equals(NetStrings.LocationNone)
                            || friendData.worldName.Equals(string.Empty)
                            || friendData.worldName.Equals(NetworkClient.currentWorld)
                            || !friendData.playerData.showOnlineStatus
                            || !friendData.playerData.showLocation)
        {
            return;
        }
        SceneLoader.CheckIfWeCanGoFromWorldToWorld(friendData.worldName, string.Empty, JoiningTheOtherPlayerFailed);
    }

    private void JoiningTheOtherPlayerFailed(WorldJoinResult worldJoinResult)
    {
        ControllerHelper.worldController.player.ResetPlayer();
        LoadingScreenController.HideLoading();
        ControllerHelper.notificationController.MakeNotification(worldJoinResult, ControllerHelper.worldController.player.currentPlayerMapPoint);
    }

    private void RemoveFriendPrompt()
    {
        PopupUI.SetPopupValue(PopupMode.TwoButtons,
                                    TextManager.GetText("Remove Friend Confirmation"),
                                    TextManager.GetText("Are you sure you want to remove " + friendData.name + " from friends?"),
                                    TextManager.GetText("Remove"),
                                    TextManager.GetText("Cancel"),
                                    RemoveFriend,
                                    () => { ControllerHelper.rootUI.OnOrOffMenu(typeof(PopupUI)); });
        ControllerHelper.rootUI.OnOrOffMenu(typeof(PopupUI));
    }

    public void RemoveFriend()
    {
        if (FriendsUI.visibleFriends > 0)
        {
            FriendsUI.visibleFriends--;
            FriendsUI.UpdateFriendAmountText();
        }

        OutgoingMessages.RemoveFriend(friendData.userID);
        OutgoingMessages.GetFriendsList();
        ClearData();
    }
    #endregion      

    #region Base Class Overrides      

    internal bool HasUIElement()
    {
        return baseObject != null;
    }

    internal void SetUIElement(RectTransform baseObject)
    {
        this.baseObject = baseObject;

        if (baseObject != null)
        {
            //listeners
            this.baseObject.GetComponent<Button>().onClick.RemoveAllListeners();
            this.baseObject.GetComponent<Button>().onClick.AddListener(PlayerClicked);

            nameText = BaseMenuUI.FindComponent<TextMeshProUGUI>(baseObject, "PlayerNameAndClan");
            worldText = BaseMenuUI.FindComponent<TextMeshProUGUI>(baseObject, "StatusContainer/WorldNameText");
            playerFace = BaseMenuUI.FindComponent<Image>(baseObject, "PlayerFace");
            onlineImage = BaseMenuUI.FindComponent<Image>(baseObject, "StatusContainer/OnlineMarker");
            acceptButton = BaseMenuUI.FindComponent<Button>(baseObject, "StatusContainer/AcceptButton");
            acceptButton.onClick.RemoveAllListeners();
            acceptButton.onClick.AddListener(OnAcceptClicked);
            declineButton = BaseMenuUI.FindComponent<Button>(baseObject, "StatusContainer/DeclineButton");
            declineButton.onClick.RemoveAllListeners();
            declineButton.onClick.AddListener(OnDeclineClicked);
        }
    }

    internal RectTransform GetUIElement()
    {
        return baseObject;
    }
    #endregion
}
