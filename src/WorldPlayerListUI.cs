/*
 * Fills the Players tab of a player-list popup with everyone in the current world, the local
 * player included. RefreshWorldPlayersData gathers ids, names and player data, and marks the lock
 * owner and players with lock access. It then reconciles the static slot list with this data and
 * sorts it. RefreshWorldPlayersListUI binds each slot to a child row of the container, reusing
 * existing rows and instantiating the prefab for extra ones. The slot list is static, so it
 * outlives instances until ClearValues empties it. WorldPlayerSlot holds one player's data and
 * row, chooses the status label and opens the action popup on click.
 */
using System;
using Prime31.ZestKit;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class WorldPlayerListUI : PlayerListsUI.PlayerListsTab
{
    private PlayerListsUI parentUI;

    /// <summary>
    /// Static and shared by every instance. After sorting, its index order is the row order and the
    /// index that UpdateFaceAtIndex uses.
    /// </summary>
    private static List<WorldPlayerSlot> playerList = new List<WorldPlayerSlot>();

    private GameObject playerSlotPrefab;

    private RectTransform thisTab;
    private RectTransform friendsTab;
    private RectTransform playersContainer;

    private Image tabButton;
    private TextMeshProUGUI playersText;

    private static bool showNotificationIcon = false;

    public override void Refresh()
    {
        RefreshWorldPlayersData();
    }

    public void Init(PlayerListsUI parentUI)
    {
        this.parentUI = parentUI;

        thisTab = parentUI.transform.FindComponent<RectTransform>("PopupBG/PlayersTab");
        friendsTab = parentUI.transform.FindComponent<RectTransform>("PopupBG/FriendsTab");
        playersContainer = parentUI.transform.FindComponent<RectTransform>("PopupBG/PlayersTab/Viewport/Content");
        tabButton = parentUI.transform.FindComponent<Image>("PopupBG/PlayersTabHeaderBG");
        playersText = parentUI.transform.FindComponent<TextMeshProUGUI>("PopupBG/PlayersTabHeaderBG/PlayersTitle");
        playerSlotPrefab = parentUI.playerSlotPrefab;
        
        // active is inherited; the tab stays inactive until Activate.
        active = false;
    }

    public void RefreshWorldPlayersData()
    {
        List<PlayerIdName> playerIdNames = NetworkPlayers.GetPlayerIdAndNameOfOtherPlayers();
        // The local player is appended after the others, so the data list built below always has
        // at least one entry.
        playerIdNames.Add(new PlayerIdName(StaticPlayer.playerData.playerId, StaticPlayer.theRealPlayername));

        // Stays null when the world has no lock helper; then nobody is marked owner or given
        // rights.
        string worldLockingPlayer = null;

        if (ControllerHelper.worldController.world.GetLockWorldHelper() != null)
        {
            worldLockingPlayer = ControllerHelper.worldController.world.GetLockWorldHelper().GetPlayerWhoOwnsLockId();
        }

        List<WorldPlayerSlot.WorldPlayerData> data = new List<WorldPlayerSlot.WorldPlayerData>();

        int numOfOtherPlayers = 0;

        for (int i = 0; i < playerIdNames.Count; i++)
        {
            WorldPlayerSlot.WorldPlayerData playerData = new WorldPlayerSlot.WorldPlayerData();
            playerData.name = playerIdNames[i].playerName;
            playerData.userID = playerIdNames[i].playerId;
            playerData.isOwner = false;
            playerData.hasRights = false;

            // The local player's data comes from StaticPlayer, others' from NetworkPlayers. The
            // null check below covers players with no data.
            if (playerData.userID == StaticPlayer.playerData.playerId)
            {
                playerData.playerData = StaticPlayer.playerData;
            }
            else
            {
                playerData.playerData = NetworkPlayers.GetNetworkPlayerData(playerData.userID);
            }

            if (playerData.playerData != null)
            { 
                // Makes sure that the data has the player Id in case it wasn't set.
                playerData.playerData.playerId = playerData.userID;
            }

            if (worldLockingPlayer != null)
            {
                // The lock owner gets both flags; for everyone else DoesPlayerHaveAccessToLock
                // decides whether they have rights.
                if (playerData.userID == worldLockingPlayer)
                {
                    playerData.isOwner = true;
                    playerData.hasRights = true;
                }
                else if (ControllerHelper.worldController.world.GetLockWorldHelper().DoesPlayerHaveAccessToLock(playerData.userID))
                {
                    playerData.hasRights = true;
                }
            }

            data.Add(playerData);
            numOfOtherPlayers++;
        }


        // If the slot's data is invalid or the player is no longer in the world, remove the slot
        for (int i = playerList.Count; i != 0; i--)
        {
            // The loop walks backwards so RemoveAt never shifts entries not yet visited. Contains
            // uses the struct's field-by-field equality, so a slot survives only if id, name, both
            // flags and playerData all match a fresh entry. For example, a player who just gained
            // rights has their old slot removed. ClearData hides the removed slot's row, but the
            // row stays in the container for reuse.
            if (playerList[i - 1].DataIsValid() == false || data.Contains(playerList[i - 1].GetData()) == false)
            {
                playerList[i - 1].ClearData();
                playerList.RemoveAt(i - 1);
            }
        }

        // Surviving slots are overwritten in order, so slot i takes data[i] whichever player it
        // held before. Extra entries get new slots that have no row yet.
        for (int i = 0; i < data.Count; i++)
        {
            if (i < playerList.Count)
            {
                playerList[i].SetData(data[i]);
            }
            else
            {
                playerList.Add(new WorldPlayerSlot(null, data[i]));
            }
        }

        // The sort puts the owner first, then players with rights, then admins, moderators and
        // influencers, then the rest by name.
        playerList.Sort(WorldPlayerSlot.CompareOwnerAndRightsStatuses);

        RefreshWorldPlayersListUI();
        parentUI.StartFaceUpdate(this);
    }

    /// <summary>
    /// Binds slot i to container child i. Rows past the list's end are hidden, and slots past the
    /// last child get a new row from the prefab. Example: with 3 children and 5 slots, children 0–2
    /// are rebound and 2 rows are created. With 5 children and 3 slots, children 3 and 4 are
    /// hidden.
    /// </summary>
    public void RefreshWorldPlayersListUI()
    {
        int i = 0;

        // With an empty list the clearing loop below has nothing to visit, so no row is bound or
        // hidden.
        if (playerList.Count > 0)
        {
            for (; i < playersContainer.childCount; i++)
            {
                if (i < playerList.Count)
                {
                    if (playerList[i].DataIsValid() == true)
                    {
                        playerList[i].SetUIElement(playersContainer.GetChild(i).GetComponent<RectTransform>());
                        playerList[i].RefreshUI(i);
                    }
                }
                else
                {
                    playersContainer.GetChild(i).gameObject.SetActive(false);
                }
            }

            for (; i < playerList.Count; i++)
            {
                if (playerList[i].DataIsValid() == true)
                {
                    RectTransform element = UnityEngine.Object.Instantiate(playerSlotPrefab).GetComponent<RectTransform>();

                    // SetParent keeps world scale by default, so localScale is reset to one
                    // afterwards. RefreshUI then moves the appended row to sibling index i.
                    element.SetParent(playersContainer);
                    element.localScale = Vector3.one;
                    playerList[i].SetUIElement(element);
                    playerList[i].RefreshUI(i);
                }
            }
        }
        else
        {
            for (int j = 0; j < playerList.Count; j++)
            {
                playerList[j].ClearData();
            }
        }

        FixSlotBackgroundColors();
    }
    
    /// <summary>
    /// Alternates light and dark backgrounds, starting light, over valid slots that have a row, so
    /// invalid slots leave no gap in the stripes. A valid slot without a row goes to RefreshUI
    /// instead, which does nothing while its row is null.
    /// </summary>
    private void FixSlotBackgroundColors()
    {
        bool useDarkBG = false;

        for (int i = 0; i < playerList.Count; i++)
        {
            if (playerList[i].DataIsValid() == true)
            {
                if (playerList[i].HasUIElement() == true)
                {
                    if (useDarkBG == true)
                    {
                        playerList[i].GetUIElement().GetComponent<Image>().sprite = parentUI.slotBgDark;
                    }
                    else
                    {
                        playerList[i].GetUIElement().GetComponent<Image>().sprite = parentUI.slotBgLight;
                    }

                    useDarkBG = !useDarkBG;
                }
                else
                {
                    playerList[i].RefreshUI(i);
                }
            }
        }
    }

    public static void ClearValues()
    {
        playerList.Clear();
    }

    public override void Activate()
    {
        // Keeps the header after the tab in sibling order so it draws on top. Example: tab at 5
        // and header at 3; removing the header shifts the tab to 4, and reinserting the header at
        // 5 places it right after the tab.
        if (thisTab.GetSiblingIndex() > tabButton.transform.GetSiblingIndex())
        {
            tabButton.transform.SetSiblingIndex(thisTab.GetSiblingIndex());
        }

        active = true;
        tabButton.sprite = parentUI.tabBgLight;
        playersText.color = textEnabledColor;
    }

    public override void Deactivate()
    {
        // Puts the header just before the friends tab in sibling order, so the friends tab draws
        // over it. The index is clamped at 0.
        int thisIndex = friendsTab.GetSiblingIndex() - 1;
        tabButton.transform.SetSiblingIndex(thisIndex < 0 ? 0 : thisIndex);

        active = false;
        tabButton.sprite = parentUI.tabBgDark;
        playersText.color = textDisabledColor;
    }

    /// <summary>
    /// Returns false for an index outside the list; otherwise the slot's own face-update result.
    /// </summary>
    public override bool UpdateFaceAtIndex(int index)
    {
        if (playerList != null && index >= 0 && index < playerList.Count)
        {
            return playerList[index].UpdateFaceSprite();
        }

        return false;
    }

    public override int GetNumberOfSlots()
    {
        return playerList.Count;
    }
}

/// <summary>
/// One row of the list, holding the player's data, the row's text fields and the click handler.
/// </summary>
public class WorldPlayerSlot : PlayerListsUI.PlayerSlot
{
    public struct WorldPlayerData
    {
        public string userID;
        public string name;
        public bool isOwner;
        public bool hasRights;
        public PlayerData playerData;

        /// <summary>
        /// Owners come first, and two owners compare equal without checking names. Players with
        /// rights come next. Among players without rights who both have playerData, admin beats
        /// moderator, which beats influencer. Otherwise, names decide through culture-sensitive
        /// string.Compare. Example: a player with rights and no admin status sorts before an admin
        /// without rights, returning -1.
        /// </summary>
        public static int CompareOwnerAndRightsStatuses(WorldPlayerData lhs, WorldPlayerData rhs)
        {
            if (lhs.isOwner && rhs.isOwner)
                return 0;
            else if (lhs.isOwner)
                return -1;
            else if (rhs.isOwner)
                return 1;

            if (lhs.hasRights == true && rhs.hasRights == false)
                return -1;
            else if (lhs.hasRights == false && rhs.hasRights == true)
                return 1;

            // Since not a special case, check AdminStatus
            if (lhs.hasRights == false && lhs.playerData != null && rhs.playerData != null)
            {
                // For a left hand side unit to have a higher prio than right hand side they must be an admin and rhs must not
                if (lhs.playerData.playerAdminStatus == PlayerData.AdminStatus.AdminStatus_Admin && rhs.playerData.playerAdminStatus != PlayerData.AdminStatus.AdminStatus_Admin)
                    return -1;
                else if (rhs.playerData.playerAdminStatus == PlayerData.AdminStatus.AdminStatus_Admin && lhs.playerData.playerAdminStatus != PlayerData.AdminStatus.AdminStatus_Admin)
                    return 1;
                else if (lhs.playerData.playerAdminStatus == PlayerData.AdminStatus.AdminStatus_Moderator && rhs.playerData.playerAdminStatus != PlayerData.AdminStatus.AdminStatus_Moderator)
                    return -1;
                else if (rhs.playerData.playerAdminStatus == PlayerData.AdminStatus.AdminStatus_Moderator && lhs.playerData.playerAdminStatus != PlayerData.AdminStatus.AdminStatus_Moderator)
                    return 1;
                else if (lhs.playerData.playerAdminStatus == PlayerData.AdminStatus.AdminStatus_Influencer && rhs.playerData.playerAdminStatus != PlayerData.AdminStatus.AdminStatus_Influencer)
                    return -1;
                else if (rhs.playerData.playerAdminStatus == PlayerData.AdminStatus.AdminStatus_Influencer && lhs.playerData.playerAdminStatus != PlayerData.AdminStatus.AdminStatus_Influencer)
                    return 1;
                // else, continue
            }
            return string.Compare(lhs.name, rhs.name); // Should sort that names beginning with 'A' comes before 'C'
        }
    }
    
    private RectTransform baseObject;
    private TextMeshProUGUI nameText;
    private TextMeshProUGUI rightsText;
    private WorldPlayerData userData;

    public WorldPlayerSlot(RectTransform baseObject, WorldPlayerData data)
    {
        SetUIElement(baseObject);
        SetData(data);
    }

    public static int CompareOwnerAndRightsStatuses(WorldPlayerSlot first, WorldPlayerSlot second)
    {
        return WorldPlayerData.CompareOwnerAndRightsStatuses(first.userData, second.userData);
    }

    public bool PlayerIDEquals(ref string playerID)
    {
        return userData.userID.Equals(playerID);
    }
    
    /// <summary>
    /// Does nothing on the local player's own row. It first fills ActionPopupItemsForPlayers'
    /// static fields with the target and the local player's position. The option strings and
    /// actions then depend on the local player's authority over the world lock and on whether the
    /// target is a friend. The popup is anchored at the rights text.
    /// </summary>
    private void PlayerClicked()
    {
        if (userData.userID != StaticPlayer.playerData.playerId)
        {
            ActionPopupItemsForPlayers.playerID = userData.userID;
            ActionPopupItemsForPlayers.playerName = NetworkPlayers.GetNameWithId(userData.userID);
            ActionPopupItemsForPlayers.playerOwnId = StaticPlayer.playerData.playerId;
            ActionPopupItemsForPlayers.playersPosX = ControllerHelper.worldController.player.transform.position.x;
            ActionPopupItemsForPlayers.playersPosY = ControllerHelper.worldController.player.transform.position.y;
            
            PlayerAuthorityLevel authorityLevel = PlayerAuthorityLevelHelper.GetAuthorityLevelForNormalPlayer(StaticPlayer.playerData.playerId, ControllerHelper.worldController.world.GetLockWorldHelper());

            string[] actionStrings = ActionPopupItemsForPlayers.GetStringsForPlayerListActionPopup(authorityLevel, FriendsUI.IsFriend(userData.userID));
            System.Action[] actions = ActionPopupItemsForPlayers.GetActionsForPlayerListActionPopup(authorityLevel, FriendsUI.IsFriend(userData.userID));

            ActionPopupUI.SetActionPopupUI(rightsText.transform.position, PeakPosition.Left, nameText.text, actionStrings, actions);
            ControllerHelper.rootUI.OnOrOffMenu(typeof(ActionPopupUI));
        }
    }

    public void SetData(string userID, string name, bool hasRights = false, bool isOwner = false, PlayerData pd = null)
    {
        // Every field of the local struct is assigned before it is passed by value, as C# requires
        // for a struct declared without initialisation.
        WorldPlayerData data;

        data.name = name;
        data.userID = userID;
        data.hasRights = hasRights;
        data.isOwner = isOwner;
        data.playerData = pd;

        SetData(data);
    }

    public void SetData(WorldPlayerData data)
    {
        userData.name = data.name;
        userData.userID = data.userID;
        userData.hasRights = data.hasRights;
        userData.isOwner = data.isOwner;
        userData.playerData = data.playerData;
    }

    public WorldPlayerData GetData()
    {
        return userData;
    }

    public void ClearData()
    {
        // An empty id and name make DataIsValid false, and playerData falls back to its default of
        // null.
        SetData(string.Empty, string.Empty, false, false);

        if (baseObject != null)
        {
            baseObject.gameObject.SetActive(false);
        }
    }

    public bool DataIsValid()
    {
        // Both id and name must be non-empty for a slot to be bound, striped or shown.
        if (userData.userID.Equals(string.Empty) == false && userData.name.Equals(string.Empty) == false)
            return true;

        return false;
    }

    /// <summary>
    /// Does nothing without a row. The sibling index makes row order follow list order. The status
    /// label takes the first match of owner, rights, admin, moderator, influencer; with none, the
    /// label is hidden.
    /// </summary>
    public void RefreshUI(int siblingIndex)
    {
        if (baseObject != null)
        {
            baseObject.SetSiblingIndex(siblingIndex);

            if (DataIsValid() == false)
            {
                baseObject.gameObject.SetActive(false);
                return;
            }
            
            baseObject.gameObject.SetActive(true);

            nameText.text = userData.name;

            if (userData.isOwner == true)
            {
                rightsText.gameObject.SetActive(true);
                rightsText.text = TextManager.GetText("(Owner)");
            }
            else if (userData.hasRights == true)
            {
                rightsText.gameObject.SetActive(true);
                rightsText.text = TextManager.GetText("(Has rights)");
            }
            else if (userData.playerData != null && userData.playerData.playerAdminStatus == PlayerData.AdminStatus.AdminStatus_Admin)
            {
                rightsText.gameObject.SetActive(true);
                rightsText.text = TextManager.GetText("(Admin)");
            }
            else if (userData.playerData != null && userData.playerData.playerAdminStatus == PlayerData.AdminStatus.AdminStatus_Moderator)
            {
                rightsText.gameObject.SetActive(true);
                rightsText.text = TextManager.GetText("(Mod)");
            }
            else if (userData.playerData != null && userData.playerData.playerAdminStatus == PlayerData.AdminStatus.AdminStatus_Influencer)
            {
                rightsText.gameObject.SetActive(true);
                rightsText.text = TextManager.GetText("(Influencer)");
            }
            else
            {
                rightsText.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// playerFace is inherited and set in SetUIElement; the result is false without a row or
    /// without player data.
    /// </summary>
    public override bool UpdateFaceSprite()
    {
        if (playerFace != null)
        {
            if (userData.playerData != null)
            {
                return ControllerHelper.playerRenderingForHeadImage.Activate(userData.playerData, playerFace);
            }
        }

        return false;
    }

    public override string GetPlayerID()
    {
        return userData.userID;
    }

    public override string GetPlayerName()
    {
        return userData.name;
    }

    private void ShowUserInfo()
    {
        PlayerInfoLiteUI.SetPlayerInfoLiteUIValues(userData.name, userData.userID);
        ControllerHelper.rootUI.OnOrOffMenu(typeof(PlayerInfoLiteUI));
    }

    /// <summary>
    /// visibleFriends is not lowered below zero. After the remove request is sent, the friends list
    /// is requested again and the slot is cleared.
    /// </summary>
    public void RemoveFriend()
    {
        if (FriendsUI.visibleFriends > 0)
        {
            FriendsUI.visibleFriends -= 1;
        }

        OutgoingMessages.RemoveFriend(userData.userID);
        OutgoingMessages.GetFriendsList();
        ClearData();
    }

    internal bool HasUIElement()
    {
        return baseObject != null;
    }

    /// <summary>
    /// Listeners are removed before the new one is added, so a reused row does not also fire a
    /// previous slot's handler. Passing null keeps the earlier text and face references.
    /// </summary>
    internal void SetUIElement(RectTransform baseObject)
    {
        this.baseObject = baseObject;

        if (baseObject != null)
        {
            this.baseObject.GetComponent<Button>().onClick.RemoveAllListeners();
            this.baseObject.GetComponent<Button>().onClick.AddListener(PlayerClicked);
            nameText = baseObject.transform.FindComponent<TextMeshProUGUI>("PlayerNameAndClan");
            rightsText = baseObject.transform.FindComponent<TextMeshProUGUI>("StatusContainer/RightsText");
            playerFace = baseObject.transform.FindComponent<Image>("PlayerFace");
        }
    }

    internal RectTransform GetUIElement()
    {
        return baseObject;
    }
}
