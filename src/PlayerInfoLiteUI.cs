/*
 * Shows a small popup about another player with three label/value rows. Call
 * SetPlayerInfoLiteUIValues before showing it, because the name, ID and veil layer it stores in
 * static fields are what DoVisualRefresh and GetBlackVeilLayer read. On refresh, the rows show a
 * loading animation, a response callback is registered on the network client and a player-info
 * query is sent. The callback stops the animation and fills the values, and closing the popup
 * detaches that callback again.
 */
using Prime31.ZestKit;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerInfoLiteUI : BaseMenuUI
{
    private static string topic = string.Empty;
    private static string playerId = string.Empty;
    private static int blackVeilLayer = 0;

    private static int screenWidth = 0;
    private static int screenHeight = 0;

    /// <summary>
    /// The number of entries must equal textCount in FindOwnComponents, since each row's title is
    /// taken from this array by index.
    /// </summary>
    private static readonly string[] titleTexts = 
    {
        "XP Level:",
        "Status:",
        "Character Age:"
    };
    private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;
    private static Vector3 visibleScale = Vector3.one;

    private ITween<Vector3> playerInfoLiteUITween;

    private TextMeshProUGUI topicText;
    private TextMeshProUGUI[] textTitles;
    private TextMeshProUGUI[] textValues;
    private TextMeshProUGUI[] textLoadingDots;
    private LoadingTextTween[] textValueEffects;
    private Image[] textBgs;

    protected override void FindOwnComponents()
    {
        topicText = this.FindComponent<TextMeshProUGUI>("HeaderText");
        int textCount = 3;
        textTitles = new TextMeshProUGUI[textCount];
        textValues = new TextMeshProUGUI[textCount];
        textLoadingDots = new TextMeshProUGUI[textCount];
        textBgs = new Image[textCount];
        textValueEffects = new LoadingTextTween[textCount];

        // The loop counts from 1 to match the object names TitleText1 to TitleText3, while the
        // arrays are indexed from 0.
        for (int i = 1; i < textCount + 1; i++)
        {
            textTitles[i - 1] = this.FindComponent<TextMeshProUGUI>("TitleText" + i);
            textTitles[i - 1].text = titleTexts[i - 1];
            textValues[i - 1] = this.FindComponent<TextMeshProUGUI>("ValueText" + i);
            textLoadingDots[i - 1] = this.FindComponent<TextMeshProUGUI>("ValueLoadingText" + i);
            textBgs[i - 1] = this.FindComponent<Image>("LineBG" + i);

            // Each row gets its own loading animation, bound to the row's separate dots label and
            // not to the value label.
            textValueEffects[i - 1] = new LoadingTextTween();
            textValueEffects[i - 1].SetTextElement(textLoadingDots[i - 1]);
        }
    }
    
    protected override void SetupMenu(int width, int height)
    {
        screenWidth = width;
        screenHeight = height;

        float iPhoneScaleFactor = height / 1536.0f;
        
        // note: do not alter scale factor depending on aspect ratio - this spacing works well for all aspect ratios
        visibleScale = new Vector3(globalScaleFactor, globalScaleFactor, 1.0f);
    }
    
    public override void DoVisualRefresh()
    {
        // Starts hidden so that the show tween scales up from nothing.
        transform.localScale = hiddenScale;

        StartLoadingTextEffect();
        // The callback is set before the query goes out, so a reply is handled by this menu.
        ControllerHelper.networkClient.playerInfoUpdate = UpdateTextsAfterServerResponse;
        OutgoingMessages.QueryPlayerInfo(playerId);

        NetworkPlayer.PlayerInfo playerInfo = NetworkPlayers.GetPlayerInfo(playerId);
        topicText.text = topic;
    }
    
    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        yield return null;
        Action<ITween<Vector3>> completionHandler = delegate (ITween<Vector3> tween)
        {
            PlayerInfoLiteUI menu = (PlayerInfoLiteUI)tween.context;
            menu.HideCompleted();
        };
        // The whole popup scales as one piece over tweenTimeForElements, with no separate groups.
        PlayerInfoLiteUIAnimation(hiddenScale, MenuTweenState.Hidden, false, completionHandler);
    }

    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;
        Action<ITween<Vector3>> completionHandler = delegate (ITween<Vector3> tween)
        {
            PlayerInfoLiteUI menu = (PlayerInfoLiteUI)tween.context;
            menu.ShowCompleted();
        };
        PlayerInfoLiteUIAnimation(visibleScale, MenuTweenState.Visible, false, completionHandler);
    }

    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }

    public override int GetBlackVeilLayer()
    {
        return blackVeilLayer;
    }

    private void PlayerInfoLiteUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
    {
        // from is optional. If not specified, scale will start at the current position.
        if (forced)
        {
            tweenState = newState;
            // before tweening, stop any existing tweens so that we don't create new ones
            // this could occur if player rapidly taps the menu button
            if (playerInfoLiteUITween != null)
            {
                playerInfoLiteUITween.stop(true);
            }
            transform.localScale = newLocalScale;
        }
        else
        {
            tweenState = MenuTweenState.Tweening;
            playerInfoLiteUITween =
                transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).
                         setContext(this).
                         setCompletionHandler(doAfterTween);
            playerInfoLiteUITween.start();
        }
    }

    private void HideCompleted()
    {
        tweenState = MenuTweenState.Hidden;
        gameObject.SetActive(false);
    }

    private void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
    }

    public static void SetPlayerInfoLiteUIValues(string playerName, string playerIdToFetch, int blackVeilLayer = 0)
    {
        topic = playerName;
        playerId = playerIdToFetch;
        // Qualified with the class name because the parameter has the same name as the static
        // field.
        PlayerInfoLiteUI.blackVeilLayer = blackVeilLayer;
    }

    private void ClosePopup()
    {
        StopLoadingTextEffect();
        // Detaches the callback so it no longer points at this popup once it is closed.
        ControllerHelper.networkClient.playerInfoUpdate = null;
        ControllerHelper.rootUI.OnOrOffMenu(typeof(PlayerInfoLiteUI));
    }

    private void StartLoadingTextEffect()
    {
        for(int i = 0; i < textValueEffects.Length; i++)
        {
            textValueEffects[i].start();
        }

        for (int i = 0; i < textValues.Length; i++)
        {
            // The value labels read "Loading" while the dots animate beside them.
            textValues[i].text = "Loading";
        }
    }

    private void StopLoadingTextEffect()
    {
        for (int i = 0; i < textValueEffects.Length; i++)
        {
            textValueEffects[i].stop(true);
        }

        for (int i = 0; i < textLoadingDots.Length; i++)
        {
            // Clears the dots so that no partial animation frame stays on screen.
            textLoadingDots[i].text = string.Empty;
        }
    }

    private void UpdateTextsAfterServerResponse(List<List<string>> newValues)
    {
        StopLoadingTextEffect();

        for (int i = 0; i < textValues.Length; i++)
        {
            // Only the first inner list is read, and it needs at least three entries; for example
            // [["a","b","c"]] fills the three rows with a, b and c in order.
            textValues[i].text = newValues[0][i];
        }
    }

    public override void HardwareBackButtonPressed()
    {
        // Unlike the options menu, there is no topmost check; going through CloseButtonClicked
        // still applies the same press guard.
        CloseButtonClicked();
    }

    public void CloseButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();
        ClosePopup();
    }
}
