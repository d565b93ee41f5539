/*
 * Shows a tooltip above an inventory slot, with an item name and a short second line. The tooltip
 * is sized to its text, kept inside the screen horizontally, and hidden again after three seconds.
 * SetupItemInfoShowOver must run first: it finds the child parts, measures the offset, and
 * registers this instance as the one the static Show draws on. Show and Hide are static entry
 * points, and Update counts down the shared tooltipTimer.
 */
using UnityEngine;
using TMPro;

public class ShowOverUI : BaseMenuUI
{
    private Transform showOverParent;
    private Vector3 inventoryShowOverOffset = Vector3.zero;
    private RectTransform bg;
    private TextMeshProUGUI inventoryShowOverBigText;
    private TextMeshProUGUI inventoryShowOverSmallText;
    private Vector3 bigTextOrigAnchorPosition = Vector3.zero;

    /// <summary>
    /// Prefix for the default small line, followed by the block complexity from ConfigData.
    /// </summary>
    public const string tooltipSmallText = "Cmpl: ";

    /// <summary>
    /// Bounds for the tooltip's scale after scaleFactor is multiplied by the DPI factor.
    /// </summary>
    const float minScale = 1.0f;
    const float maxScale = 2.0f;

    const float tooltipTime = 3f;
    /// <summary>
    /// Static and shared. A value above zero means the tooltip is counting down, and zero means no
    /// countdown.
    /// </summary>
    public static float tooltipTimer = 0f;

    float scaleFactor;
    int bgHeightInPixels;

    // The tooltip set up last, which the static Show uses
    static ShowOverUI lastSetUp;

    private void FindComponents()
    {
        showOverParent = base.transform;
        bg = BaseMenuUI.FindComponent<RectTransform>(showOverParent, "BgX");
        inventoryShowOverBigText = BaseMenuUI.FindComponent<TextMeshProUGUI>(showOverParent, "BigText");
        inventoryShowOverSmallText = BaseMenuUI.FindComponent<TextMeshProUGUI>(showOverParent, "SmallText");
        bigTextOrigAnchorPosition = inventoryShowOverBigText.rectTransform.anchoredPosition;
    }

    public void SetupItemInfoShowOver(int slotSizeInPixels, float scale)
    {
        FindComponents();
        Vector2 sizes = BaseMenuUI.GetSizeInPixels(bg);
        // Lifts the tooltip by half its background height plus half the slot, so its bottom edge
        // meets the top of the slot. A 40 pixel background over a 60 pixel slot gives 50.
        inventoryShowOverOffset = new Vector3(0, (sizes.y + slotSizeInPixels) / 2f, 0);
        bgHeightInPixels = BaseMenuUI.GetHeightInPixels(bg);

        scaleFactor = scale;
        tooltipTimer = 0f;
        lastSetUp = this;
    }

    /// <summary>
    /// Shows the tooltip of the item at pos. With no small text it gives the item's complexity; a big text replaces the item's name.
    /// </summary>
    public static void Show(Vector3 pos, PlayerData.InventoryKey ik, string smallText = null, string bigText = "")
    {
        if (lastSetUp != null)
        {
            if (smallText == null)
            {
                // Only a null small text gets the default. An empty string is kept as is, and it
                // centers the big text.
                smallText = tooltipSmallText + ConfigData.GetBlockComplexity(ik.blockType);
            }
            lastSetUp.ShowItemInfoShowOver(pos, ik, smallText, bigText);
        }
    }

    public void ShowItemInfoShowOver(Vector3 pos, PlayerData.InventoryKey ik, string smallText, string bigText = "")
    {
        string itemName;
        if (!string.IsNullOrEmpty(bigText))
        {
            itemName = bigText;
        }
        else if (ik.itemType == PlayerData.InventoryItemType.Seed)
        {
            itemName = TextManager.GetBlockTypeName(ik.blockType) + " " + TextManager.GetText("Seed");
        }
        else
        {
            itemName = TextManager.GetBlockTypeName(ik.blockType);
        }
        transform.SetAsLastSibling();
        showOverParent.gameObject.SetActive(true);
        showOverParent.position = pos;
        showOverParent.localPosition += inventoryShowOverOffset;
        BaseMenuUI.LocalPositionToRounded(showOverParent);

        // With no small line, the big text moves to the center. When a small line returns and the
        // big text is still centered, its original anchor is restored.
        if (smallText == string.Empty)
        {
            inventoryShowOverBigText.rectTransform.anchoredPosition = Vector3.zero;
        }
        else if (inventoryShowOverBigText.rectTransform.anchoredPosition == Vector2.zero)
        {
            inventoryShowOverBigText.rectTransform.anchoredPosition = bigTextOrigAnchorPosition;
        }
        inventoryShowOverBigText.text = itemName;
        inventoryShowOverSmallText.text = smallText;

        var bigValues = inventoryShowOverBigText.GetPreferredValues(itemName);
        var smallValues = inventoryShowOverSmallText.GetPreferredValues(smallText);
        // The background fits the wider of the two texts plus 20 pixels. The 0 keeps the width
        // from going negative.
        int widthInPixels = Mathf.Max(new int[] { (int)bigValues.x, 0, (int)smallValues.x });
        BaseMenuUI.SetScaleAndSize(bg, widthInPixels + 20, bgHeightInPixels, scaleFactor);

        transform.localScale = Vector2.one * Mathf.Clamp(scaleFactor * BaseMenuUI.dpiFactorRaw, minScale, maxScale);

        // Half the background width, using integer division, times the scale gives the distance
        // from center to edge. Example: 100 + 20 = 120, half is 60, and scale 1.5 gives 90; at x
        // 1000 on a 1050 wide screen the right edge is 1090, so the tooltip moves 40 left. The
        // left edge is checked only when the right edge fits.
        float rightSideX = showOverParent.position.x + ((widthInPixels + 20) / 2) * transform.localScale.x;
        float overflowWidth = rightSideX - Screen.width;
        if (overflowWidth > 0)
        {
            showOverParent.position -= new Vector3(overflowWidth, 0, 0);
        }
        else
        {
            var leftSideX = showOverParent.position.x - ((widthInPixels + 20) / 2) * transform.localScale.x;
            if (leftSideX < 0)
            {
                showOverParent.position += new Vector3(-leftSideX, 0, 0);
            }
        }

        // Update hides the tooltip when this reaches zero.
        tooltipTimer = tooltipTime;
    }

    override public void SetPlayerMenuStatusIcon(bool iconOn)
    {
    }

    public bool IsVisible()
    {
        return showOverParent.gameObject.activeSelf;
    }

    public void HideItemInfoShowOver()
    {
        tooltipTimer = 0f;
        showOverParent.gameObject.SetActive(false);
    }

    public void InventoryScrollMoving()
    {
        HideItemInfoShowOver();
    }

    /// <summary>
    /// Looks the tooltip up through the root UI instead of lastSetUp, and does nothing if none is
    /// found.
    /// </summary>
    public static void Hide()
    {
        ShowOverUI showOverUI = ControllerHelper.rootUI.GetUIElementOfType<ShowOverUI>();
        if (showOverUI != null)
        {
            showOverUI.HideItemInfoShowOver();
        }
    }

    void Update()
    {
        if (tooltipTimer > 0f)
        {
            tooltipTimer -= Time.deltaTime;
            if (tooltipTimer <= 0f)
            {
                HideItemInfoShowOver();
            }
        }
    }
}
