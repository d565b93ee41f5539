/*
 * Holds inspector-assigned references for a main menu popup: title, subtitles, description,
 * positive and negative buttons with their labels, and a scrolling item grid. Its only behaviour
 * is caching one RectTransform in Awake.
 */
using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class MainMenuPopupWithSliderScript : MonoBehaviour
{
    public GameObject popup;

    [Header("Labels")]
    public TextMeshProUGUI   textmeshLabelTitle;
    public TextMeshProUGUI   textmeshLabelSubTitle1;
    public TextMeshProUGUI   textmeshLabelSubTitle2;
    public TextMeshProUGUI   textmeshLabelDescription;

    [Header("Buttons")]
    public Button buttonPositive;
    public TextMeshProUGUI   textmeshLabelButtonPositive;

    public Button buttonNegative;
    public TextMeshProUGUI   textmeshLabelButtonNegative;

    [Header("Scroll view")]
    public ScrollRect scrollrectItems;
    public Transform transformItemGrid;
    public Transform transformScrollHitArea;
    private RectTransform recttransformScrollHitArea;

    /// <summary>
    /// Caches the hit area's RectTransform once. When no hit area is assigned, the cached field
    /// stays null.
    /// </summary>
    void Awake()
    {
        if (transformScrollHitArea != null)
        {
            recttransformScrollHitArea = transformScrollHitArea.GetComponent<RectTransform>();
        }
    }
}
