/*
 * The main menu's content area (Canvas/ContentArea). The menu pages and the bottom bar are parented
 * under it by their Init. MainMenuLogic sizes it in Awake: the screen height less the bottom bar's,
 * raised by half the bar so that the bar fits below it. The height is kept statically for the pages
 * that lay out against it (the news items).
 */
using UnityEngine;

public class MainMenuContent : MonoBehaviour
{
	public static float height;

	public void SetHeightAndPosition(int contentHeight, int bottomBarHeight)
	{
		height = contentHeight;

		RectTransform rectTransform = GetComponent<RectTransform>();
		rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, contentHeight);
		rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, bottomBarHeight * 0.5f);
	}
}
