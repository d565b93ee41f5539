/*
 * Shows the news panel by scaling its root between a hidden scale and full size, either at once or
 * through a ZestKit tween timed and eased by MainMenuLogic. When showing finishes, it hides the
 * back button, shows a loading indicator and starts a coroutine that downloads a BSON feed. The
 * coroutine collects the entries under "items" and passes them to MainMenuLogic.InitNews with the
 * scroll content found in Awake. Hiding finishes by clearing the menu-animating flag and
 * deactivating the contents.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Kernys.Bson;
using Prime31.ZestKit;
using System.Collections;

public class MainMenuNews : BaseMenuUI
{
	private readonly static Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;
	private readonly static string newsEndpoint = "https://news.example/news_EN.bson";

	private GameObject contents;
	private MainMenuLogic ourMainMenuLogic;
	private byte[][] newsData;
	private ITween<Vector3> mainMenuNewsUITween;
	private Transform groupNews;

	private void Awake()
	{
		// The scroll content that InitNews fills, found by its path below this object.
		this.groupNews = this.transform.Find("Contents/Scroll Group/Content");
	}

	protected override void FindOwnComponents()
	{
		this.contents = this.transform.Find("Contents").gameObject;
	}

	protected override void SetupMenu(int width, int height)
	{
		tweenState = MenuTweenState.Visible;
	}

	public void SetOurMainMenuLogic(MainMenuLogic newMainMenuLogic)
	{
		this.ourMainMenuLogic = newMainMenuLogic;
	}

	/// <summary>
	/// Shrinks the root to the hidden scale and reactivates the contents, so a following show
	/// animation grows the panel from hidden.
	/// </summary>
	public override void DoVisualRefresh()
	{
		this.transform.localScale = hiddenScale;
		this.contents.SetActive(true);
	}

	/// <summary>
	/// The instant path snaps before the one-frame yield, and the tweened path starts after it. The
	/// completion delegate gets the panel back from the tween context set in
	/// MainMenuNewsUIAnimation.
	/// </summary>
	protected override IEnumerator DoHideAnimation(bool doInstant = false)
	{
		if (doInstant)
		{
			MainMenuNewsUIAnimation(hiddenScale, MenuTweenState.Hidden, true, null);
		}

		yield return null;

		if (!doInstant)
		{
			Action<ITween<Vector3>> tweenCompletedDelegate = (tween) =>
			{
				MainMenuNews instance = (MainMenuNews)tween.context;
				instance.HideCompleted();
			};
			MainMenuNewsUIAnimation(hiddenScale, MenuTweenState.Hidden, false, tweenCompletedDelegate);
		}
	}

	protected override IEnumerator DoShowAnimation(bool doInstant = false)
	{
		if (doInstant)
		{
			MainMenuNewsUIAnimation(Vector3.one, MenuTweenState.Visible, true, null);
		}
		yield return null;
		if (!doInstant)
		{
			Action<ITween<Vector3>> tweenCompletedDelegate = (tween) =>
			{
				MainMenuNews instance = (MainMenuNews)tween.context;
				instance.ShowCompleted();
			};

			MainMenuNewsUIAnimation(Vector3.one, MenuTweenState.Visible, false, tweenCompletedDelegate);
		}
	}

	/// <summary>
	/// When forced, it sets the state, stops any running tween, snaps the scale and calls the
	/// matching completion method directly. Otherwise the state is Tweening until the tween's
	/// completion handler runs.
	/// </summary>
	private void MainMenuNewsUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
	{
		if (forced)
		{
			this.tweenState = newState;
			if (this.mainMenuNewsUITween != null)
			{
				this.mainMenuNewsUITween.stop(true);
			}
			this.transform.localScale = newLocalScale;
			if (this.tweenState == MenuTweenState.Hidden)
			{
				HideCompleted();
			}
			else if (this.tweenState == MenuTweenState.Visible)
			{
				ShowCompleted();
			}
		}
		else
		{
			//set the tween instance:
			this.tweenState = MenuTweenState.Tweening;
			this.mainMenuNewsUITween = this.transform.ZKlocalScaleTo(newLocalScale, this.ourMainMenuLogic.timeMenuTransition)
					.setEaseType(this.ourMainMenuLogic.animMenuTransition)
					.setContext(this)
					.setCompletionHandler(doAfterTween);
			this.mainMenuNewsUITween.start();
		}
	}

	private void HideCompleted()
	{
		this.tweenState = MenuTweenState.Hidden;
		this.ourMainMenuLogic.SetMenuAnimating(false);
		this.contents.SetActive(false);
	}

	private void ShowCompleted()
	{
		this.tweenState = MenuTweenState.Visible;
		this.ourMainMenuLogic.HideBackButton();
		this.ourMainMenuLogic.ShowLoading("Loading", false, string.Empty, false);
		this.StartCoroutine(this.LoadNews());
	}

	/// <summary>
	/// Nothing is passed on when the request reports an error, the payload has no "items" key, or
	/// "items" has no keys. Entry keys are ignored, and each value is cast to BSONObject in
	/// enumeration order, so an items object with three keys yields a three-element array.
	/// </summary>
	private IEnumerator LoadNews()
	{
		WWW www = new WWW(newsEndpoint);

		yield return www;

		string error = www.error;
		byte[] bytes = string.IsNullOrEmpty(error) ? www.bytes : null;
		www.Dispose();

		if (string.IsNullOrEmpty(error))
		{
			BSONObject bo = SimpleBSON.Load(bytes);
			if (bo.ContainsKey("items"))
			{
				BSONObject dynamicNews = (BSONObject)bo["items"];
				if (dynamicNews.Keys.Count > 0)
				{
					BSONObject[] news = new BSONObject[dynamicNews.Keys.Count];
					int i = 0;
					foreach (System.Collections.Generic.KeyValuePair<string, BSONValue> pair in dynamicNews)
					{
						BSONObject article = (BSONObject)pair.Value;
						news[i] = article;
						i++;
					}
					this.ourMainMenuLogic.InitNews(news, this.groupNews);
				}
			}
		}
	}
}
