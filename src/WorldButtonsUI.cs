/*
 * Places a grid of floating buttons over nearby tiles, each matching the free-space controller's
 * uiButtonsGameObjects cell at the same x and y. Start builds the grid and must run before the
 * other methods, which index its arrays. ForceUpdate decides from that controller which cells show
 * a button, stores each shown cell's world position and sets its icon and label from the tile's
 * block type. Update keeps active buttons following those stored positions every frame. A click is
 * mapped back to its cell, turned into a map point and handed to Process, which leaves the world
 * through the entrance portal or goes through a door.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;

//A World Button is shown when player can interact with an object. That is wrench, exit a door or explore a door etc etc
public class WorldButtonsUI : MonoBehaviour
{
    public GameObject buttonPrefab;
    public Sprite exitImage;
    public Sprite wrenchImage;
    public Sprite tradeImage;
    public Sprite lockImage;

    /// <summary>
    /// Grid width and height, both 2 * ConfigData.defaultRange + 1; a range of 2 gives 5 by 5, 25
    /// buttons.
    /// </summary>
    int xAmount;
    int yAmount;

    public GameObject[,] buttons;
    SimpleBubble[,] bubbleScripts;
    /// <summary>
    /// World positions saved by ForceUpdate and reused by Update; a cell that was never shown keeps
    /// (0, 0).
    /// </summary>
    Vector2[,] buttonWorldPositions;
    TextMeshProUGUI[,] buttonMessages;

    Vector3 posIn3d;

    /// <summary>
    /// Set per cell in ForceUpdate while the tutorial runs, to hide buttons over entrance portals.
    /// </summary>
    bool tutorialDoNotShowThisButton = false;

    /// <summary>
    /// Time of the last accepted click, used by WorldButtonClicked to drop a second click arriving
    /// within 0.1 seconds.
    /// </summary>
    float lastWorldButtonClickedTime;

    // Use this for initialization
    void Start()
    {
        xAmount = ConfigData.defaultRange * 2 + 1;
        yAmount = ConfigData.defaultRange * 2 + 1;

        buttons = new GameObject[xAmount, yAmount];
        bubbleScripts = new SimpleBubble[xAmount, yAmount];
        buttonWorldPositions = new Vector2[xAmount, yAmount];
        buttonMessages = new TextMeshProUGUI[xAmount, yAmount];

        //Maybe it is better to parent this to whatever object uses this and then pass the wanted reference canvas somehow
        GameObject parentObject = GameObject.Find("Canvas/WorldUIButtons");

        // Without the canvas holder the buttons are parented under this object instead, and only
        // then does this instance register itself in ControllerHelper.worldButtonsUI.
        if (parentObject == null)
        {
            parentObject = gameObject;
            ControllerHelper.worldButtonsUI = this;
        }

        int buttoninIndex = 0;

        for (int x = 0; x < xAmount; x++)
        {
            for (int y = 0; y < yAmount; y++)
            {
                buttons[x,y] = Instantiate(buttonPrefab) as GameObject;
                buttons[x,y].transform.SetParent(parentObject.transform);
                // Copies of the loop counters, because a C# for loop shares one variable across
                // iterations and a lambda capturing x or y directly would see their final values
                // when clicked, indexing past the grid.
                int myX = x;
                int myY = y;
                buttons[x,y].GetComponentInChildren<Button>().onClick.AddListener(() => { WorldButtonClicked(buttons[myX,myY]);});
                // Each button gets a bubble that shows and hides it, and it starts hidden right
                // after creation.
                bubbleScripts[x,y] = new SimpleBubble(buttons[x,y].GetComponent<RectTransform>(), 0.1f);
                buttonMessages[x,y] = BaseMenuUI.FindComponent<TextMeshProUGUI>(buttons[x,y].transform, "MessageBG/MessageText");
                bubbleScripts[x,y].Hide(true);
                buttoninIndex++;
            }
        }

        // Scales this object by the shared UI factor, the same on all three axes.
        transform.localScale = new Vector3(BaseMenuUI.globalScaleFactor, BaseMenuUI.globalScaleFactor, BaseMenuUI.globalScaleFactor);

        // During the tutorial with the network client active, every child of the parent object,
        // the new buttons and anything already under it, is handed to the tutorial animations as a
        // RectTransform.
        if (StaticPlayer.playerData.GetTutorialState()!= PlayerData.TutorialState.TutorialCompleted && ControllerHelper.networkClient.isActiveAndEnabled)
        {
            TutorialHelperAnimationsLogic tutorialScript = GameObject.Find("TutorialHelperAnimations").GetComponent<TutorialHelperAnimationsLogic>();
            RectTransform[] rTransforms = new RectTransform[parentObject.transform.childCount];

            for (int i = 0; i < parentObject.transform.childCount; i++)
            {
                rTransforms[i] = parentObject.transform.GetChild(i).GetComponent<RectTransform>();
            }

            tutorialScript.SetWorldUIButtons(rTransforms);
        }
    }

    //Update is called once per frame
    void Update()
    {
        //Always update buttons position because of camera shake etc
        for (int x = 0; x < xAmount; x++)
        {
            for (int y = 0; y < yAmount; y++)
            {
                //Not sure if this still does something
                if(buttons[x,y].gameObject.activeSelf)
                {
                    // Uses the position ForceUpdate last stored, so a button keeps tracking that
                    // spot until ForceUpdate runs again.
                    buttons[x,y].transform.localPosition = FloatingUIElementUtility.GetFloatingUILocalPos(buttonWorldPositions[x, y]);
                }
            }
        }
    }

    /// <summary>
    /// Rechecks every cell. A button is shown only if the tutorial rule allows it, the free-space
    /// buttons layer and the matching cell object are active and the player is enabled; otherwise
    /// an active button is hidden through its bubble.
    /// </summary>
    public void ForceUpdate()
    {
        for (int x = 0; x < xAmount; x++)
        {
            for (int y = 0; y < yAmount; y++)
            {
                // Reset per cell so a portal found in an earlier cell does not hide this one.
                tutorialDoNotShowThisButton = false;
                if(StaticPlayer.playerData.GetTutorialState() != PlayerData.TutorialState.TutorialCompleted && ControllerHelper.networkClient.isActiveAndEnabled)
                {
                    BasicTypes.Vector2i tempMapPos = ControllerHelper.worldController.ConvertWorldPointToMapPoint(ControllerHelper.freeSpaceController.uiButtonsGameObjects[x,y].transform.position);
                    if(ControllerHelper.worldController.world.GetBlockType(tempMapPos) == World.BlockType.EntrancePortal)
                    {
                        tutorialDoNotShowThisButton = true;
                    }
                    else
                    {
                        tutorialDoNotShowThisButton = false;
                    }

                }

                if (!tutorialDoNotShowThisButton && ControllerHelper.freeSpaceController.uiButtonsLayer.activeSelf && ControllerHelper.freeSpaceController.uiButtonsGameObjects[x, y].activeSelf && ControllerHelper.worldController.player.isActiveAndEnabled)
                {
                    // Stored so Update can keep repositioning the button, then applied at once for
                    // this frame.
                    buttonWorldPositions[x,y] = ControllerHelper.freeSpaceController.uiButtonsGameObjects[x,y].transform.position;

                    buttons[x,y].transform.localPosition = FloatingUIElementUtility.GetFloatingUILocalPos(buttonWorldPositions[x, y]);

                    BasicTypes.Vector2i tempMapPos = ControllerHelper.worldController.ConvertWorldPointToMapPoint(ControllerHelper.freeSpaceController.uiButtonsGameObjects[x,y].transform.position);

                    SetButtonImageAndTextBasedOnBlockType(buttons[x,y], ControllerHelper.worldController.world.GetBlockType(tempMapPos), buttonMessages[x,y], tempMapPos);

                    // Show runs only for a hidden button, so one already visible is just moved and
                    // relabelled.
                    if ( ! buttons[x,y].gameObject.activeSelf){
                        bubbleScripts[x, y].Show();
                    }
                }
                else if( buttons[x,y].gameObject.activeSelf)
                {
                    bubbleScripts[x, y].Hide();
                }

            }
        }
    }

    /// <summary>
    /// Only entrance portals and portals set an icon and text; other block types leave the icon as
    /// it was and an empty message, which hides the text's parent background. The icon is resized
    /// to its sprite's native size either way.
    /// </summary>
    private void SetButtonImageAndTextBasedOnBlockType(GameObject gameObject, World.BlockType blockType, TextMeshProUGUI text, BasicTypes.Vector2i mapPoint)
    {
        Image iconImage = BaseMenuUI.FindComponent<Image>(gameObject.transform, "Bubble/Icon");
        string messageContent = string.Empty;

        switch (blockType)
        {
            //Entrance
            case World.BlockType.EntrancePortal:
                messageContent = "Exit World";
                iconImage.sprite = exitImage;
                break;
            
            //Any door to a world
            case World.BlockType.Portal:
                // A portal's label is the name of the item stored at its map cell, read through
                // IPortal.
                messageContent = ((IPortal)ControllerHelper.worldController.world.worldItemsData[mapPoint.x][mapPoint.y]).GetName();
                iconImage.sprite = exitImage;
                break;
            default:
                break;
        }

        if (messageContent.Equals(string.Empty)){
            text.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            text.text = messageContent;
            text.transform.parent.gameObject.SetActive(true);
        }
            

        iconImage.SetNativeSize();
    }

    /// <summary>
    /// Finds which grid cell owns the clicked button by a full scan, then processes the map point
    /// under the matching free-space object and hides the bubble; a button with no matching
    /// non-null free-space object is ignored.
    /// </summary>
    public void WorldButtonClicked(GameObject buttonGo)
    {
        //Because ui object is moved between canvases button can register twice when clicked
        //Using editor to check button registration count worked. weird
        if(Time.time < (lastWorldButtonClickedTime+0.1f))
        {
            return;
        }

        // Updated only for accepted clicks: after a click at 5.00 seconds, one at 5.05 is dropped
        // while one at 5.15 counts.
        lastWorldButtonClickedTime = Time.time;

        for (int x = 0; x< xAmount;x++)
        {
            
            for (int y = 0; y < yAmount; y++)
            {


                if(buttons[x,y] != null && buttons[x,y].gameObject == buttonGo && ControllerHelper.freeSpaceController.uiButtonsGameObjects[x,y] != null)
                {
                    ControllerHelper.audioManager.PlayButtonClick();
                    Process(ControllerHelper.worldController.ConvertWorldPointToMapPoint(ControllerHelper.freeSpaceController.uiButtonsGameObjects[x,y].transform.position));

                    bubbleScripts[x,y].Hide();
                    return;
                }
            
            }
            
        }
        
    }


    /// <summary>
    /// Portals and entrance portals can be used by anyone; any other block type needs modify
    /// rights, or a NoRights notification is shown and nothing else happens. Past that check, block
    /// types other than the two portal kinds do nothing.
    /// </summary>
    void Process(BasicTypes.Vector2i mapPoint)
    {
        bool checkOwnership = true;

        if (ControllerHelper.worldController.world.GetBlockType(mapPoint) == World.BlockType.Portal
           || ControllerHelper.worldController.world.GetBlockType(mapPoint) == World.BlockType.EntrancePortal)
        {
            checkOwnership = false;
        }

        if (checkOwnership && ! ControllerHelper.worldController.world.DoesPlayerHaveRightToModifyItemData(mapPoint, StaticPlayer.playerData))
        {
            ControllerHelper.notificationController.MakeNotification(NotificationController.NotificationType.NoRights, mapPoint);
            return;
        }

        
        switch (ControllerHelper.worldController.world.GetBlockType(mapPoint))
        {
            case World.BlockType.EntrancePortal:

                if (ControllerHelper.audioManager != null)
                {
                    ControllerHelper.audioManager.FadeOutMusic();
                }

                // Puts the player half a tile below the portal's point before the teleport effect
                // starts from there.
                ControllerHelper.worldController.player.transform.position = ControllerHelper.worldController.ConvertMapPointToWorldPoint(mapPoint) - 
                                                                             new Vector3(0, ConfigData.tileSizeY * 0.5f, 0);
                ControllerHelper.teleportController.ActivateOut(ControllerHelper.worldController.player.gameObject, 
                                                                ControllerHelper.worldController.world.GetBlockType(mapPoint), false);

                ControllerHelper.worldController.ActivateEntrancePortalAnimation(mapPoint);

                DeltaDNAHelper.Instance.lastUIAction = World.BlockType.EntrancePortal.ToString();
                
                // The scene change is delayed two seconds, leaving the music fade, teleport and
                // portal animation running until then.
                GoToMainMenu(2f);
                break;

            //Any door basically
            case World.BlockType.Portal:

                // Checks run in order, permission to use the portal first and then
                // ValidatePortalEntry, each with its own notification; only when both pass does
                // the player go through.
                if ( ! ControllerHelper.worldController.world.DoesPlayerHaveRightToGoPortal(StaticPlayer.playerData, mapPoint)){
                    ControllerHelper.notificationController.MakeNotification(NotificationController.NotificationType.NoRights, mapPoint);
                }
                else if ( ! ControllerHelper.worldController.world.ValidatePortalEntry(mapPoint)){
                    ControllerHelper.notificationController.MakeNotification(NotificationController.NotificationType.ValidateError, mapPoint);
                }
                else{
                    ControllerHelper.worldController.player.GoFromPortal(mapPoint);
                    DeltaDNAHelper.Instance.lastUIAction = World.BlockType.Portal.ToString();
                }
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Runs on this component, so the delayed scene change is lost if this object's GameObject is
    /// deactivated or destroyed before the wait ends.
    /// </summary>
    public void GoToMainMenu(float seconds)
    {
        StartCoroutine(WaitToGoMainMenu(seconds));
    }

    IEnumerator WaitToGoMainMenu(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        SceneLoader.GoFromWorldToMainMenu();
    }

}
