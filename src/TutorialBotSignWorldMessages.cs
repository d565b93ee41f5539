using UnityEngine;

public class TutorialBotSignWorldMessages {
    private class TutorialBotSignMessage {
        private GameObject obj;
        public TutorialBot tutorialBotScript = null;
        private TextBubble signBubble;
        private BasicTypes.Vector2i mapPoint;
        private static int visibleSigns = 0;

        public TutorialBotSignMessage(RectTransform parent, int index) {
            obj = GameObject.Instantiate(ControllerHelper.freeSpaceController.signBubblePrefab);
            signBubble = new TextBubble(obj.GetComponent<RectTransform>());
            obj.transform.SetParent(parent);
            obj.transform.localPosition = Vector3.zero;
            obj.SetActive(false);
            mapPoint = BasicTypes.Vector2i.GetZero();
        }

        public void Hide() {
            if (signBubble.tweenState == SimpleBubble.BubbleTweenState.Hiding || signBubble.tweenState == SimpleBubble.BubbleTweenState.Hidden) {
                return; //already hiding or hidden
            }

            if (obj.activeSelf) {
                signBubble.Hide(false, FullHide);
            }
        }
        private void FullHide() {
            visibleSigns--;
            if (visibleSigns < 0) {
                Debug.LogError("Hide/Show animation mismatch, hiding more sign messages than were shown! This is a bug.");
            }
        }

        public bool CheckVisibilityAtPoint(BasicTypes.Vector2i currentMapPoint) {
            if ((obj.gameObject.activeSelf) && (mapPoint == currentMapPoint)) {
                return true;
            } else {
                return false;
            }
        }

        public void ShowAtMapPoint(BasicTypes.Vector2i newMapPoint, string signText, bool timed = false) {
            if (signBubble.tweenState == SimpleBubble.BubbleTweenState.Hidden) {
                visibleSigns++;
                if (visibleSigns > MAX_VISIBLE_MESSAGES) {
                    Debug.LogError("Hide/Show animation mismatch, hiding more sign messages than were shown! This is a bug.");
                }
            }

            signBubble.Show(signText);
            mapPoint = newMapPoint;
            UpdateLocalPosition();

            //if its a tutorial bot, start the animation
            if (ControllerHelper.worldController.world.GetBlockType(mapPoint) == World.BlockType.TutorialBot) {
                WorldItemBase worldItemData = ControllerHelper.worldController.world.GetWorldItemData(mapPoint);
                if (worldItemData != null) {
                    TutorialBotData tutorialBotData = (TutorialBotData)worldItemData;
                    tutorialBotScript = ControllerHelper.worldController.ActivateTutorialBot(mapPoint, tutorialBotData);
                    if (TutorialBotSignWorldMessages.tutorialBotTriggerEvents != null) {
                        TutorialBotSignWorldMessages.tutorialBotTriggerEvents(tutorialBotData);
                    }
                }
            }
        }
        
        public void UpdateLocalPosition() {
            obj.transform.localPosition = FloatingUIElementUtility.GetFloatingUILocalPos(ControllerHelper.worldController.ConvertMapPointToWorldPoint(mapPoint));
        }

        public BasicTypes.Vector2i GetMapPoint() {
            return mapPoint;
        }

        public static int GetVisibleSignsTotal() {
            return visibleSigns;
        }
    }

    const int MAX_VISIBLE_MESSAGES = 9;
    private static int ringBufferIndex = 0;

    private static event TutorialBotTriggeredEvent tutorialBotTriggerEvents = null;
    public static void AddBotTriggeredListener(TutorialBotTriggeredEvent evt) {
        tutorialBotTriggerEvents += evt;
    }
    public static void RemoveBotTriggeredListener(TutorialBotTriggeredEvent evt) {
        tutorialBotTriggerEvents -= evt;
    }

    private static GameObject signMessageParent = null;
    public static GameObject GetSignMessageParent() {    //needs a lazy init so that dependencies are ready
        if (signMessageParent == null) {
            signMessageParent = new GameObject("TutorialBotSignWorldMessagesParent");
            signMessageParent.AddComponent<RectTransform>();
            //because we moved the controller as a hot fix, we need to scale its position and size accordingly
            signMessageParent.transform.localScale = new Vector3(BaseMenuUI.globalScaleFactor, BaseMenuUI.globalScaleFactor, BaseMenuUI.globalScaleFactor);
            Populate();
        }
        return signMessageParent;
    }

    //this contains a list of block types to show different messages
    private static readonly World.BlockType[] signTypes = new World.BlockType[1] {
        World.BlockType.TutorialBot
    };

    private static TutorialBotSignMessage[] messages = new TutorialBotSignMessage[MAX_VISIBLE_MESSAGES];
    //when the player walks, we check a 3x3 area of radius 1 for sign blocks on the new map coordinates, if found, we add that point to the ringbuffer and show it
    private static BasicTypes.Vector2i tempMapPoint = BasicTypes.Vector2i.GetZero();

    private static void Populate() {
        RectTransform parent = GetSignMessageParent().GetComponent<RectTransform>();
        for (int i = 0; i < MAX_VISIBLE_MESSAGES; i++) {
            messages[i] = new TutorialBotSignMessage(parent, i);
        }
    }

    private static bool BlockTypeIsSign(World.BlockType blockType) {
        for (int i = 0; i < signTypes.Length; i++) {
            if (blockType == signTypes[i]) {
                return true;
            }
        }
        return false;
    }

    internal static void QueryForSignsAtPlayerMapPoint(BasicTypes.Vector2i mapPoint) {
        QueryForSignsAtMapPointInternal(mapPoint);
    }

    private static void QueryForSignsAtMapPointInternal(BasicTypes.Vector2i mapPoint) {
        int startX = mapPoint.x - 1 < 0 ? 0 : mapPoint.x - 1;
        int endX = mapPoint.x + 1 >= ControllerHelper.worldController.world.worldSizeX ? ControllerHelper.worldController.world.worldSizeX - 1 : mapPoint.x + 1;
        int startY = mapPoint.y - 1 < 0 ? 0 : mapPoint.y - 1;
        int endY = mapPoint.y + 1 >= ControllerHelper.worldController.world.worldSizeY ? ControllerHelper.worldController.world.worldSizeY - 1 : mapPoint.y + 1;

        for (int x = startX; x <= endX; x++) {
            tempMapPoint.x = x;
            for (int y = startY; y <= endY; y++) {
                tempMapPoint.y = y;
                if (BlockTypeIsSign(ControllerHelper.worldController.world.GetBlockType(tempMapPoint))) {
                    bool messageVisibleOnScreen = false;
                    for (int i = 0; i < MAX_VISIBLE_MESSAGES; i++) {
                        TutorialBotSignMessage messageObj = messages[i];
                        if (messageObj.CheckVisibilityAtPoint(tempMapPoint)) {     //already visible, don't add to our buffer again to avoid duplicates (this situation can happen if you circle back towards the sign you just passed)
                            messageVisibleOnScreen = true;
                        }
                    }
                    if (!messageVisibleOnScreen) {
                        ISign sign = (ISign)ControllerHelper.worldController.world.worldItemsData[tempMapPoint.x][tempMapPoint.y];
                        string signText = sign.GetText();
                        if (signText == string.Empty) {
                            continue;
                        }
                        messages[ringBufferIndex].ShowAtMapPoint(tempMapPoint, signText);
                        ringBufferIndex = (ringBufferIndex + 1) % MAX_VISIBLE_MESSAGES;
                    }
                }
            }
        }


        //NOTE, CAUTION this next part is a little bit tricky, when the player is standing in pos x,y and there is a sign message being displayed from another point she was before,
        //messages need to be forcefully hidden when the player is not near them anymore. A sweep is done every time the player moves based on map point to hide all those that are farther away
        //radius has to be the same as the one from query above
        //only run the sweep when there are visible messages at all
        if (TutorialBotSignMessage.GetVisibleSignsTotal() > 0) {    
            for (int i = 0; i < MAX_VISIBLE_MESSAGES; i++) {
                if ((messages[i].GetMapPoint().x < (mapPoint.x - 1)) || (messages[i].GetMapPoint().x > (mapPoint.x + 1)) || (messages[i].GetMapPoint().y < (mapPoint.y - 1)) || (messages[i].GetMapPoint().y > (mapPoint.y + 1))) {
                    //outside box
                    messages[i].Hide();
                } else {
                    if (messages[i].tutorialBotScript != null) {
                        if (messages[i].tutorialBotScript.ShouldBodyLookAtPlayer() || messages[i].tutorialBotScript.ShouldFaceLookAtPlayer()) {
                            messages[i].tutorialBotScript.LookAtDirection(messages[i].tutorialBotScript.GetMyTransform().position.x > ControllerHelper.worldController.player.transform.position.x ? Player.Direction.Right : Player.Direction.Left);
                        }
                    }
                }
            }
        }
    }

    internal static void UpdateMessagePositions() {
        if (TutorialBotSignMessage.GetVisibleSignsTotal() > 0) {
            for (int i = 0; i < MAX_VISIBLE_MESSAGES; i++) {
                messages[i].UpdateLocalPosition();
            }
        }
    }
}
