/*
 * Lists every blueprint in a scrollable popup, one slot per blueprint. SetupMenu shrinks the
 * popup's height to the screen scale and builds the slots once under the scroll view's vertical
 * layout. Each DoVisualRefresh scrolls back to the top, asks every slot to update its info and
 * re-stripes the slot backgrounds by display position. A ShowOverUI tooltip reference is fetched
 * when components are found, and the tooltip is hidden whenever the popup closes.
 */
using System.Collections;
using System.Collections.Generic;
using Prime31.ZestKit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemReplicatorUI : BaseMenuUI
{
	// Custom Variables Below

	private RectTransform popupBG;
	private RectTransform headerBG;
	private RectTransform scrollView;
	private Button closeButton;

	private ShowOverUI showoverControl;

	// The rest of the variables below are used in  FindOwnComponents. Unless noted otherwise.
	private TextMeshProUGUI topicText;
	private ItemReplicatorUISlot[] blueprintSlots;
	private ITween<Vector3> itemReplicatorUITween;
	/// <summary>
	/// The prefab needs an ItemReplicatorUISlot component, because each instance is fetched through
	/// it.
	/// </summary>
	public GameObject slotPrefab;

    // Static
	private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;
    private static Vector3 visibleScale = Vector3.one;


	// Custom methods below

	protected override void FindOwnComponents()
	{
		popupBG = FindComponent<RectTransform>("PopupBG");
		headerBG = FindComponent<RectTransform>("HeaderBG");
		scrollView = FindComponent<RectTransform>("BodyBG");
		closeButton = FindComponent<Button>("BackButton");

		topicText = FindComponent<TextMeshProUGUI>("HeaderText");

		// OnOrOffMenu is called once before and once after the lookup; the reference obtained is
		// what ClearToolTip uses.
		ControllerHelper.rootUI.OnOrOffMenu(typeof(ShowOverUI));
		showoverControl = ControllerHelper.rootUI.GetUIElementOfType<ShowOverUI>();
		ControllerHelper.rootUI.OnOrOffMenu(typeof(ShowOverUI));
	}

	protected override void SetupMenu(int width, int height)
	{
        var currentScaleFactor = globalScaleFactor;
		visibleScale = Vector3.one * currentScaleFactor; // Won't contain any zeroes now.
        topicText.text = TextManager.GetText("Replicator");

		// The factor is the global scale plus 0.1, clamped to between 0.6 and 1. For example, 0.4
		// gives 0.6, 0.7 gives 0.8 and 1.2 gives 1.
		AdjustHeight(Mathf.Clamp(globalScaleFactor + 0.1f, 0.6f, 1f));

		var allBlueprints = Blueprints.GetAllBlueprints();
		List<Blueprints.Blueprint> tempList = new List<Blueprints.Blueprint>();
		// The collection's values are copied into a list so that slots can be created by index.
		foreach (var kv in allBlueprints)
		{
			tempList.Add(kv.Value);
		}

		blueprintSlots = new ItemReplicatorUISlot[tempList.Count];
		for (int i = 0; i < blueprintSlots.Length; ++i)
		{
			// Each slot is added under the scroll view's vertical layout and given its blueprint
			// and its index.
			blueprintSlots[i] = Instantiate(slotPrefab, scrollView.GetComponentInChildren<VerticalLayoutGroup>().transform).GetComponent<ItemReplicatorUISlot>();
			blueprintSlots[i].Setup(tempList[i], i);
		}
		UpdateSlots();
	}

	public override void DoVisualRefresh()
	{
		gameObject.SetActive(true);
		transform.localScale = hiddenScale;
		// Resets the scroll content to its anchored origin, so each opening starts at the top of
		// the list.
		scrollView.GetComponentInChildren<ScrollRect>().content.anchoredPosition = Vector3.zero;

		transform.localScale = hiddenScale;
		UpdateSlots();
		// Runs after the slot update so that the striping follows the slots' current sibling
		// order.
		SetSlotBGAlphas();
	}

	protected override IEnumerator DoHideAnimation(bool doInstant = false)
	{
		yield return null; // Calling HideOld must do things in next frame (to get Debug-menu to hide if it happens to be open).

		System.Action<ITween<Vector3>> hideComplete = (ITween<Vector3> tween) =>
		{
			var menu = (ItemReplicatorUI)tween.context;
			menu.HideCompleted();
		};

		ItemReplicatorUIAnimation(hiddenScale, MenuTweenState.Hidden, false, hideComplete);
	}

	protected override IEnumerator DoShowAnimation(bool doInstant = false)
	{
		yield return null; // Calling HideOld must do things in next frame (to get Debug-menu to hide if it happens to be open).

		System.Action<ITween<Vector3>> showComplete = (ITween<Vector3> tween) =>
		{
			var menu = (ItemReplicatorUI)tween.context;
			menu.ShowCompleted();
		};

		ItemReplicatorUIAnimation(visibleScale, MenuTweenState.Visible, false, showComplete);
	}

	public override bool DoesMenuNeedBlackVeil()
	{
		return true;
	}

	public override void SetPlayerMenuStatusIcon(bool iconOn)
	{
		// While a trade is open, a request to turn the icon off is ignored.
		if (!iconOn && InventoryControl.IsTradeOpen())
		{
			return; // We'll not shut down showing the icon when trade is opened.
		}
		base.SetPlayerMenuStatusIcon(iconOn);
	}

	private void ItemReplicatorUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, System.Action<ITween<Vector3>> doAfterTween)
	{
		if (forced)
		{
			tweenState = newState;
			if (itemReplicatorUITween != null)
			{
				itemReplicatorUITween.stop(true, false);
			}

			transform.localScale = newLocalScale;
		}
		else
		{
			tweenState = MenuTweenState.Tweening;

			itemReplicatorUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).
				setContext(this).
				setCompletionHandler(doAfterTween);

			itemReplicatorUITween.start();
		}
	}

	private void HideCompleted()
	{
		tweenState = MenuTweenState.Hidden;
		gameObject.SetActive(false);
		if (ControllerHelper.worldButtonsUI != null)
		{
			ControllerHelper.worldButtonsUI.ForceUpdate();
		}
	}

	private void ShowCompleted()
	{
		tweenState = MenuTweenState.Visible;
	}

	public void ClearToolTip()
	{
		if (showoverControl != null)
		{
			showoverControl.HideItemInfoShowOver();
		}
	}

	private void UpdateSlots()
	{
		for (int i = 0; i < blueprintSlots.Length; ++i)
		{
			blueprintSlots[i].UpdateInfo();
		}
	}

	private void SetSlotBGAlphas()
	{
		for (int i = 0; i < blueprintSlots.Length; ++i)
		{
			// Slots at even sibling positions are fully opaque and odd ones are at half alpha,
			// giving alternating stripes in display order.
			blueprintSlots[i].SetBGAlpha(
					(blueprintSlots[i].transform.GetSiblingIndex() % 2 == 0) ? 1f : 0.5f);
		}
	}

	private void SortSlots()
	{
        // set them all back to their original spots
		for (int j = 0; j < blueprintSlots.Length; ++j)
		{
			blueprintSlots[j].ResetSiblingIndex();
		}

        // sort them into a list
		List<ItemReplicatorUISlot> tempList = new List<ItemReplicatorUISlot>();
		for (int i = 0; i < blueprintSlots.Length; ++i)
		{
			tempList.Add(blueprintSlots[i]);
		}

        tempList.Sort(ItemReplicatorUISlot.CompareCompletionStage);

        // Slots are placed from last to first, each at its index in the sorted list. For example,
        // with A, B, C sorted to B, C, A, C moves to 1 (A, C, B), B to 0 (B, A, C) and A to 2 (B,
        // C, A).
        for (int j = blueprintSlots.Length; j != 0; --j)
        {
            for (int i = 0; i < tempList.Count; ++i)
            {
                if (tempList[i] == blueprintSlots[j - 1])
                {
                    blueprintSlots[j-1].transform.SetSiblingIndex(i);
                    break;
                }
            }
        }
	}

	private void ClosePopup()
	{
		ClearToolTip();
		ControllerHelper.rootUI.OnOrOffMenu(typeof(ItemReplicatorUI));
	}

	private void AdjustHeight(float scaleMultiplier)
	{
		// Every height and y position is multiplied by the current value, so each call compounds;
		// x values are left unchanged.
		popupBG.sizeDelta = new Vector2(popupBG.sizeDelta.x, popupBG.sizeDelta.y * scaleMultiplier);

		headerBG.localPosition = new Vector3(headerBG.localPosition.x, headerBG.localPosition.y * scaleMultiplier, headerBG.localPosition.z);

		scrollView.sizeDelta = new Vector2(scrollView.sizeDelta.x, scrollView.sizeDelta.y * scaleMultiplier);

		closeButton.transform.localPosition = new Vector3(closeButton.transform.localPosition.x, closeButton.transform.localPosition.y * scaleMultiplier, closeButton.transform.localPosition.z);

		topicText.transform.localPosition = new Vector3(topicText.transform.localPosition.x, topicText.transform.localPosition.y * scaleMultiplier, topicText.transform.localPosition.z);
	}

	public override void HardwareBackButtonPressed()
	{
		NegativeButtonClicked();
	}

	public void NegativeButtonClicked()
	{
		if (!ShouldWeHandleButtonPress())
		{
			return;
		}

		ControllerHelper.audioManager.PlayButtonClick();
		ClosePopup();
		// After ClosePopup clears the tooltip through the stored reference, the static
		// ShowOverUI.Hide is also called.
		ShowOverUI.Hide();
	}
}
