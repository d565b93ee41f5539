/*
 * Shows a header bar with the player's name, gem count and used/total inventory slots, slides it
 * in and out, and briefly enlarges parts of it for emphasis. While enabled, the bar registers
 * SetInfo as a gem-change listener on StaticPlayer.playerData so the texts follow the data, and it
 * removes that listener in OnDisable. The bar rests at anchored y 115, where DoHideAnimation
 * returns it, while DoShowAnimation slides it to the origin.
 */
using System.Collections;
using System.Text;
using Prime31.ZestKit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AccountInfoLabel : BaseMenuUI
{
    public Color vipColor;
    public Color origColor;
    public TextMeshProUGUI accountInfoText;
    public TextMeshProUGUI diamondsCountText;
    public TextMeshProUGUI inventoryCountInfoText;

    private const string accountName = "";
    private const string accountInfoTemplate = "<#FFFFFF>Account:</color> - <#FFFFFF>| Inventory capacity:</color> -/- <#FFFFFF>| ";

    /// <summary>
    /// Holds the last instance to run Awake; a later one replaces it.
    /// </summary>
    private static AccountInfoLabel m_Instance = null;
    public static AccountInfoLabel Instance
    {
        get { return m_Instance; }
    }

    private void Awake()
    {
        m_Instance = this;
    }

    /// <summary>
    /// Waits for the end of the first frame before parking the bar at y 115, the same spot
    /// DoHideAnimation tweens back to.
    /// </summary>
    IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();
        GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 115, 0);
    }

    void OnEnable()
    {
        SetInfo();
        if (StaticPlayer.playerData != null)
        {
            StaticPlayer.playerData.AddListenerForGemAmountChanged(SetInfo);
        }

        if (StaticPlayer.playerData != null)
        {
            SetAsVIP(StaticPlayer.playerData.IsPlayerCurrentlyVIP());
        }
    }

    protected override void SetupMenu(int width, int height)
    {
        if (ControllerHelper.rootUI != null)
        {
            transform.localScale = Vector3.one * globalScaleFactorForMenus;
        }
    }

    void OnDisable()
    {
        if (StaticPlayer.playerData != null)
        {
            StaticPlayer.playerData.RemoveListenerFromGemAmountChanged(SetInfo);
        }
    }


    /// <summary>
    /// The argument is ignored and the gem count is read from playerData, so the method works both
    /// as a listener and as a plain refresh. Used slots are total minus free: with 30 slots and 12
    /// free, the inventory text shows 18/30 before the separator.
    /// </summary>
    public void SetInfo(int gemsAmount = 0)
    {
        if (StaticPlayer.playerData != null)
        {
            StringBuilder accountInfoString = new StringBuilder();
            accountInfoString.Append(StaticPlayer.theRealPlayername);
            StringBuilder inventoryCountInfoString = new StringBuilder();
            inventoryCountInfoString.Append("Inventory: </color>");
            inventoryCountInfoString.Append(StaticPlayer.playerData.GetCurrentSlotsCount() - StaticPlayer.playerData.GetCurrentFreeSlotsCount());
            inventoryCountInfoString.Append("/");
            inventoryCountInfoString.Append(StaticPlayer.playerData.GetCurrentSlotsCount());
            inventoryCountInfoString.Append(" <#FFFFFF> | ");

            diamondsCountText.text = StaticPlayer.playerData.gems.ToString();
            accountInfoText.text = accountInfoString.ToString();
            inventoryCountInfoText.text = inventoryCountInfoString.ToString();
        }
    }

    public void DoShowAnimation()
    {
        StartCoroutine(WaitForFrameAndShow());
    }

    private IEnumerator WaitForFrameAndShow()
    {
        // Moving to last sibling draws the bar above its siblings before it slides down to the
        // origin over 0.3 seconds.
        yield return new WaitForEndOfFrame();
        RectTransform rectTransform = GetComponent<RectTransform>();
        rectTransform.SetAsLastSibling();
        ITween<Vector2> tween = ZestKitExtensions.ZKanchoredPositionTo(rectTransform, new Vector2(0, 0), 0.3f).setEaseType(EaseType.Linear).setRecycleTween(true);
        tween.start();
    }

    private void StartHide(ITween<Vector2> tween)
    {
        StartCoroutine(WaitAndTestHide());
    }

    public void HighlightAccount()
    {
        // The one-loop ping-pong grows the name to 1.5 times in 0.1 seconds and then plays back
        // toward its starting scale; HighLightGems does the same at 1.2 over 0.3 seconds.
        ITween<Vector3> tween = ZestKitExtensions.ZKlocalScaleTo(accountInfoText.rectTransform, Vector3.one * 1.5f, 0.1f).setLoops(LoopType.PingPong, 1, 0f);
        tween.start();
    }

    public void HighLightGems()
    {
        ITween<Vector3> tween = ZestKitExtensions.ZKlocalScaleTo(diamondsCountText.rectTransform, Vector3.one * 1.2f, 0.3f).setLoops(LoopType.PingPong, 1, 0f);
        tween.start();
    }

    public void SetAsVIP(bool b)
    {
        if (b)
        {
            accountInfoText.color = vipColor;
        }
        else
        {
            accountInfoText.color = origColor;
        }
    }

    private IEnumerator WaitAndTestHide()
    {
        yield return new WaitForSeconds(2);
        DoHideAnimation();
    }

    public void DoHideAnimation(float delay = 0)
    {
        RectTransform rectTransform = GetComponent<RectTransform>();
        // The optional delay postpones the slide back up to y 115; WaitAndTestHide calls this two
        // seconds after StartHide.
        ITween<Vector2> tween = ZestKitExtensions.ZKanchoredPositionTo(rectTransform, new Vector2(0, 115), 0.3f).setEaseType(EaseType.Linear).setDelay(delay);
        tween.start();
    }
}
