/*
 * The game's rewarded ads through Unity Ads. ShowRewardedAd returns false when no ad is ready: the
 * free item pack's caller (BuyItempackUI) reports that itself, for the other ad types the manager
 * shows the out-of-ads popup (DeltaDNAHelper.ShowAdErrorMessage). An ad that fails or is skipped
 * shows that popup too. A watched ad hands out its reward: the extra items of an opened clothes pack
 * are asked from the server for OpenItemPackUI, and the event's extra item is animated by
 * WorldRandomEventRewardClaimUI; the free item pack itself comes with the server's answer.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAdsManager
{
	public enum AdType
	{
		FREE_ITEMPACK,
		CLOTHES_EXTRAPACK,
		EVENT_EXTRA_ITEM
	}

	private const string rewardedPlacementId = "rewardedVideo";

	private static UnityAdsManager instance;

	public static UnityAdsManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new UnityAdsManager();
			}
			return instance;
		}
	}

	public bool ShowRewardedAd(AdType adType)
	{
		if (!Advertisement.IsReady(rewardedPlacementId))
		{
			Debug.Log("UnityAdsManager: no ad ready for " + adType);
			if (adType != AdType.FREE_ITEMPACK)
			{
				DeltaDNAHelper.Instance.ShowAdErrorMessage();
			}
			return false;
		}

		ShowOptions options = new ShowOptions();
		options.resultCallback = result => HandleShowResult(adType, result);
		Advertisement.Show(rewardedPlacementId, options);
		return true;
	}

	private void HandleShowResult(AdType adType, ShowResult result)
	{
		if (adType == AdType.FREE_ITEMPACK)
		{
			BuyItempackUI buyItempackUI = Object.FindObjectOfType<BuyItempackUI>();
			if (buyItempackUI != null)
			{
				buyItempackUI.FinishedWatchingAd();
			}
		}

		if (result != ShowResult.Finished)
		{
			DeltaDNAHelper.Instance.ShowAdErrorMessage();
			return;
		}

		switch (adType)
		{
			case AdType.CLOTHES_EXTRAPACK:
				OpenItemPackUI openItemPackUI = Object.FindObjectOfType<OpenItemPackUI>();
				LoadingScreenController.ShowLoading("Loading");
				ControllerHelper.networkClient.actionGiveExtraItemsComplete = openItemPackUI.HandleExtraItemsFromAd;
				OutgoingMessages.GiveItemPackExtraItems();
				break;
			case AdType.EVENT_EXTRA_ITEM:
				WorldRandomEventRewardClaimUI.DefaultAdWatchedCallback();
				break;
		}
	}
}
