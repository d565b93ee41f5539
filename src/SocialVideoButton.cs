/*
 * Turns a video ID into a button that opens the video's watch page, shows either a recommended or
 * a normal style, can bounce a notification marker, and fetches the video's thumbnail.
 * SetYoutubeVideoLink stores the ID and raises a flag. OnEnable starts LoadThumbnail, which
 * downloads only while that flag is set and then clears it. As a result, a thumbnail loads once
 * for each link that is set before the button is enabled. The notification tween restarts itself
 * on loop completion until HideNotification or OpenLink stops it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;

public class SocialVideoButton : MonoBehaviour {

    public Sprite recommendedBG;
    public Sprite normalBG;

    public Image recommendedBadge;
    public Image notification;

    public RawImage thumbNail;
    Texture2D texture;

    string url = string.Empty;
    string videoID = string.Empty;
    string pictureID;

    public Color loadingBGColor = Color.white;

    ITween<Vector2> newsUpdateNotificationTween;

    bool loadThumbnail;

    public void SetYoutubeVideoLink(string url, string title, string desc, bool isRecommended = false, bool notifyME = false)
    {
        // The url parameter holds only the video ID; it builds both the watch link here and the
        // thumbnail address in LoadThumbnail.
        this.url = "https://www.youtube.com/watch?v=" + url;
        videoID = url;
        if (isRecommended)
        {
            GetComponent<Image>().sprite = recommendedBG;
            recommendedBadge.gameObject.SetActive(true);
        }
        else
        {
            GetComponent<Image>().sprite = normalBG;
            recommendedBadge.gameObject.SetActive(false);
        }

        if (notifyME)
            ShowNotification();
        else
            notification.gameObject.SetActive(false);

        loadThumbnail = true;
    }

    public void HideNotification()
    {
        notification.gameObject.SetActive(false);
        if (newsUpdateNotificationTween != null)
        {
            newsUpdateNotificationTween.stop(false, false);
            newsUpdateNotificationTween = null;
        }
    }

    public void ShowNotification()
    {
        notification.gameObject.SetActive(true);
        // After a 2 second delay the marker moves from y 33.3 up to 49 in 0.1 seconds and
        // ping-pongs back. On loop completion DoOverNotification calls this method again, which
        // repeats the cycle.
        newsUpdateNotificationTween = notification.rectTransform.ZKanchoredPositionTo(new Vector2(32.4f, 49), 0.1f);
        newsUpdateNotificationTween.setFrom(new Vector2(32.4f, 33.3f));
        newsUpdateNotificationTween.setDelay(2f);
        newsUpdateNotificationTween.setEaseType(EaseType.QuadOut);
        newsUpdateNotificationTween.setLoops(LoopType.PingPong, 1, 0f);
        newsUpdateNotificationTween.setLoopCompletionHandler(DoOverNotification);
        newsUpdateNotificationTween.setRecycleTween(true);
        newsUpdateNotificationTween.start();
    }

    void DoOverNotification(ITween<Vector2> tween)
    {
        ShowNotification();
    }

    private void OnEnable()
    {
        StartCoroutine(LoadThumbnail(pictureID));
    }

    public void OpenLink()
    {
        HideNotification();
        Application.OpenURL(url);
    }

    IEnumerator LoadThumbnail(string picID)
    {
        if (loadThumbnail == true)
        {
            thumbNail.texture = null;
            thumbNail.color = loadingBGColor;

            while (string.IsNullOrEmpty(videoID) && string.IsNullOrEmpty(pictureID))
            {
                yield return null;
            }
            texture = new Texture2D(4, 4, TextureFormat.RGB24, false);
            string imageUrl = "https://i.ytimg.com/vi/" + videoID + "/hqdefault.jpg";
            Debug.Log("Loading youtube thumbnail " + imageUrl);
            WWW www = new WWW(imageUrl);
            yield return www;

            while (www.isDone == false)
            {
                yield return null;
            }
            Texture2D downloaded = string.IsNullOrEmpty(www.error) ? www.texture : null;
            if (downloaded != null)
            {
                Destroy(downloaded);
                www.LoadImageIntoTexture(texture);
                thumbNail.texture = texture;
                thumbNail.color = Color.white;
            }
            // On a failed download the RawImage keeps no texture and stays in the loading colour.
            www.Dispose();
        }
        loadThumbnail = false;
    }
}
