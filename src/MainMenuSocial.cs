/*
 * Shows and hides the social media panel by tweening its root scale between the hidden scale and
 * one, and fills its links from a JSON document downloaded once the panel has finished showing.
 * DoShowAnimation and DoHideAnimation either snap at once or start a ZestKit scale tween whose
 * completion handler reaches ShowCompleted or HideCompleted through the tween's context.
 * ShowCompleted pops the buttons in, pair by pair, with staggered delays, and starts
 * LoadSocialMediadata, which replaces socialMediaData and then loads the video thumbnail into
 * imageVideoThumbnail. SetOurMainMenuLogic must run before any animated transition or completion,
 * since tween timing, easing and SetMenuAnimating come from that MainMenuLogic.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;
using System.Collections;

public class MainMenuSocial : BaseMenuUI
{
	private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;

	private GameObject contents;

	private ITween<Vector3> mainMenuSocialUITween;

	private MainMenuLogic ourMainMenuLogic;

	/// <summary>
	/// Fields are filled by name from the downloaded JSON; until a download succeeds, the click
	/// handlers read the initial values of the instance created for socialMediaData.
	/// </summary>
	[System.Serializable]
	public class SocialMediaData
	{
        /// <summary>
        /// Left empty, LoadImageFromUrl skips the download, so imageVideoThumbnail keeps its
        /// current texture.
        /// </summary>
        public string videoThumbnail = string.Empty;
        public string videoLink = string.Empty;

        public string youtubeLink = "https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID";
        public string twitchLink = "https://www.twitch.tv/examplegame";
        public string mobcrushLink = "https://www.mobcrush.com/ExampleGame";
        public string instagramLink = "https://www.instagram.com/examplegame/";
        public string facebookLink = "https://www.facebook.com/examplegame";
        public string twitterLink = "https://twitter.com/examplegame";
        public string forumsLink = "http://forum.examplegame.example";        
        public string wikiLink = "http://wiki.examplegame.example/wiki/Example_Game_Wiki";
    }

    public RawImage imageVideoThumbnail;

	string urlSocialMediaData = "https://s3.amazonaws.com/examplegamenews/socialmediadata.json";

	/// <summary>
	/// Read by ShowCompleted together with youtubeThumbnail; LoadImageFromUrl clears it at its end,
	/// whether or not the download worked.
	/// </summary>
	bool loadingThumbnail = false;
    /// <summary>
    /// Stays null until a download returns a texture; a failed download leaves the previous texture
    /// in place.
    /// </summary>
    Texture2D youtubeThumbnail;
    Vector3 buttonVisibleScale = Vector3.one;
    
    string youtubeVideoId = "qFQ2EeNhCvs";
    /// <summary>
    /// Empty until LoadSocialMediadata succeeds, and VideoPlayButtonClicked opens it as it stands.
    /// </summary>
    string youtubeVideoLink = string.Empty;

    SocialMediaData socialMediaData = new SocialMediaData();
    
    /// <summary>
    /// ShowCompleted reads this list as consecutive pairs, (0,1), (2,3) and so on, and animates a
    /// pair only when both entries are non-null.
    /// </summary>
    public List<GameObject> buttons;

	[Header("Animations")]
	public EaseType animCurveButtonAppear;
	public float timeButtonAppearPreDelay = 0.0f;
	public float timeButtonAppearDuration;
	/// <summary>
	/// Gap between pairs: pair k, which starts at index 2k, waits timeButtonAppearPreDelay + k *
	/// timeButtonAppearSpacing.
	/// </summary>
	public float timeButtonAppearSpacing;

	void Awake()
	{
		
	}

	protected override void FindOwnComponents()
	{
		// Transform.Find returns null when no child is named "Contents", so reading .gameObject
		// then throws.
		contents = transform.Find("Contents").gameObject;
	}

	protected override void SetupMenu(int width, int height)
	{
		tweenState = MenuTweenState.Visible;
	}

	public void SetOurMainMenuLogic(MainMenuLogic newMainMenuLogic)
	{
		ourMainMenuLogic = newMainMenuLogic;
	}

	/// <summary>
	/// Puts the panel and every button at the hidden scale, so the show tween and the button
	/// pop-ins both grow from hidden. It also reactivates contents, which HideCompleted turned off.
	/// </summary>
	public override void DoVisualRefresh()
	{
		transform.localScale = hiddenScale;

		if (buttons != null)
		{
			for (int i = 0; i < buttons.Count; i++)
			{
				buttons[i].transform.localScale = hiddenScale;
			}
		}

		contents.transform.localScale = DisplayMetricsUtil.GetScale(UIElement.SocialContents);
		contents.SetActive(true);
	}

	/// <summary>
	/// The instant path runs before the coroutine's first yield, and the tween path only after it.
	/// </summary>
	protected override IEnumerator DoHideAnimation(bool doInstant = false)
	{
		if (doInstant)
		{
			MainMenuSocialUIAnimation(hiddenScale, MenuTweenState.Hidden, true, null);
		}

		yield return null;

		if (!doInstant)
		{
			// The menu comes from tween.context, which MainMenuSocialUIAnimation sets to this with
			// setContext.
			Action<ITween<Vector3>> action = (tween) => {
				MainMenuSocial mainMenuSocial = (MainMenuSocial)tween.context;
				mainMenuSocial.HideCompleted();
			};

			MainMenuSocialUIAnimation(hiddenScale, MenuTweenState.Hidden, false, action);
		}
	}

	protected override IEnumerator DoShowAnimation(bool doInstant = false)
	{
		if (doInstant)
		{
			MainMenuSocialUIAnimation(Vector3.one, MenuTweenState.Visible, true, null);
		}

		yield return null;

		if (!doInstant)
		{
			Action<ITween<Vector3>> action = (tween) => {
				MainMenuSocial mainMenuSocial = (MainMenuSocial)tween.context;
				mainMenuSocial.ShowCompleted();
			};

			MainMenuSocialUIAnimation(Vector3.one, MenuTweenState.Visible, false, action);
		}
	}

	/// <summary>
	/// With forced set, the state, scale and completion apply at once and doAfterTween is ignored.
	/// Otherwise the state stays Tweening until the tween's completion handler runs.
	/// </summary>
	private void MainMenuSocialUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
	{
		if (forced)
		{
			tweenState = newState;

			if (mainMenuSocialUITween != null)
			{
				mainMenuSocialUITween.stop(true);
			}

			transform.localScale = newLocalScale;

			// tweenState has just been set to newState, so this branches on the requested state;
			// any other state only snaps the scale.
			if (tweenState == MenuTweenState.Hidden)
			{
				HideCompleted();
			}
			else if (tweenState == MenuTweenState.Visible)
			{
				ShowCompleted();
			}
		}
		else
		{
			tweenState = MenuTweenState.Tweening;

			mainMenuSocialUITween = transform.ZKlocalScaleTo(newLocalScale, ourMainMenuLogic.timeMenuTransition)
				.setEaseType(ourMainMenuLogic.animMenuTransition)
				.setContext(this)
				.setCompletionHandler(doAfterTween);
			
			mainMenuSocialUITween.start();
		}
	}

	private void HideCompleted()
	{
		tweenState = MenuTweenState.Hidden;
		
		ourMainMenuLogic.SetMenuAnimating(false);
		contents.SetActive(false);
	}

	private void ShowCompleted()
	{
        StartCoroutine(LoadSocialMediadata());

        tweenState = MenuTweenState.Visible;

		if (loadingThumbnail == false && youtubeThumbnail == null)
		{
            StartCoroutine(LoadSocialMediadata());
        }

        if (buttons != null)
        {
            for (int i = 0; i < buttons.Count; i += 2)
            {
                if (buttons[i] != null && buttons[i + 1] != null)
                {
                    // With a pre-delay of 0.1 and spacing of 0.2, pairs at i = 0, 2 and 4 wait
                    // 0.1, 0.3 and 0.5 s; at i = 0 the formula would give the same 0.1.
                    float delayTime = (i == 0) ? timeButtonAppearPreDelay : (timeButtonAppearPreDelay + ((i / 2) * timeButtonAppearSpacing));

                    buttons[i].transform.ZKlocalScaleTo(buttonVisibleScale, timeButtonAppearDuration)
                        .setDelay(delayTime)
                        .setEaseType(animCurveButtonAppear)
                        .setRecycleTween(true)
                        .start();

                    buttons[i + 1].transform.ZKlocalScaleTo(buttonVisibleScale, timeButtonAppearDuration)
                        .setDelay(delayTime)
                        .setEaseType(animCurveButtonAppear)
						.setRecycleTween(true)
						.start();
                }
            }
        }

        // The menu stops counting as animating at once; it does not wait for the button pop-ins.
        ourMainMenuLogic.SetMenuAnimating(false);
	}

	/// <summary>
	/// loadingThumbnail is set before the download starts, so ShowCompleted sees a load in
	/// progress.
	/// </summary>
	void LoadYoutubeThumbnail(string youtubeVideoId) 
	{
		if (youtubeVideoId != string.Empty)
		{
			string url = "https://img.youtube.com/vi/" + youtubeVideoId + "/1.jpg";
            loadingThumbnail = true;
            StartCoroutine(LoadImageFromUrl(url));
        }
	}
    
	/// <summary>
	/// The thumbnail changes only when the request has no error and yields a texture.
	/// </summary>
	IEnumerator LoadImageFromUrl(string url) 
	{
        if (url != string.Empty)
        {
            WWW www = new WWW(url);

            yield return www;

            Texture2D downloaded = string.IsNullOrEmpty(www.error) ? www.texture : null;
            if (downloaded != null)
            {
                youtubeThumbnail = downloaded;
                imageVideoThumbnail.texture = youtubeThumbnail;
            }

            www.Dispose();
        }
        
		// Cleared on every path, including an empty url, so ShowCompleted can start another load
		// later.
		loadingThumbnail = false;
	}

	public void YoutubeButtonClicked()
	{
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();

        // The achievement message goes out only while the achievement is not yet completed; the
        // link opens either way.
        if (!StaticPlayer.playerData.achievementState.HasCompletedAchievement(PlayerData.Achievement.Youtube))
        {
            OutgoingMessages.SendClientTriggerAchievement(PlayerData.Achievement.Youtube, 1);
        }

        Application.OpenURL(socialMediaData.youtubeLink);
	}

    /// <summary>
    /// Like MobcrushButtonClicked, this plays no click sound before opening the link.
    /// </summary>
    public void TwitchButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        Application.OpenURL(socialMediaData.twitchLink);
	}

	public void MobcrushButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        Application.OpenURL(socialMediaData.mobcrushLink);
    }

    public void InstagramButtonClicked()
	{
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();

        if (!StaticPlayer.playerData.achievementState.HasCompletedAchievement(PlayerData.Achievement.Instagram))
        {
            OutgoingMessages.SendClientTriggerAchievement(PlayerData.Achievement.Instagram, 1);
        }

        Application.OpenURL(socialMediaData.instagramLink);
	}

	public void FacebookButtonClicked()
	{
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();

        Application.OpenURL(socialMediaData.facebookLink);
    }

    public void TwitterButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();

        Application.OpenURL(socialMediaData.twitterLink);
    }

    public void ForumsButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();

        Application.OpenURL(socialMediaData.forumsLink);
    }

    public void WikiButtonClicked()
	{
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();

        Application.OpenURL(socialMediaData.wikiLink);
    }

    public void VideoPlayButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();

        Application.OpenURL(youtubeVideoLink);
    }

    /// <summary>
    /// On success it replaces the whole socialMediaData, disposes the request, and then runs
    /// LoadImageFromUrl as a nested coroutine for the thumbnail. On error it keeps the previous
    /// data and loads no thumbnail.
    /// </summary>
    IEnumerator LoadSocialMediadata()
    {
        Debug.Log("Loading social media data");

        WWW www = new WWW(urlSocialMediaData);

        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            byte[] wwwData = www.bytes;
            // The response body is decoded as UTF-8 text before it is parsed.
            socialMediaData = JsonUtility.FromJson<SocialMediaData>(System.Text.Encoding.UTF8.GetString(wwwData));
            
            Debug.Log(socialMediaData.videoThumbnail);
            Debug.Log(socialMediaData.videoLink);
            
            youtubeVideoLink = socialMediaData.videoLink;
            www.Dispose();
            yield return LoadImageFromUrl(socialMediaData.videoThumbnail);
        }
        else
        {
            www.Dispose();
        }
    }
}
