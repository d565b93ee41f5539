/*
 * Fills the menu background with star images taken from MainMenuPoolManager, all in a single pass
 * in Start. It requests 10 small and 10 extra-large, then 35 medium, then 20 large stars. Each
 * star is parented under this object, sized to its sprite, reset to scale 1 and placed at a random
 * anchored position inside recttransformContentArea's size. Every star except the small ones also
 * gets an endless-seeming alpha twinkle tween. When the pool returns null, that star is skipped
 * and the loop still counts the attempt, so fewer stars appear.
 */
using UnityEngine;
using Prime31.ZestKit;
using UnityEngine.UI;

public class MainMenuBackgroundStars : MonoBehaviour
{
	/// <summary>
	/// Only its sizeDelta is read, as the bounds for random star placement.
	/// </summary>
	public RectTransform recttransformContentArea;

	// Use this for initialization
	void Start ()
	{
		GameObject tempGameObject = null;

		// Each pass fetches one small and one extra-large star. Only the extra-large one twinkles.
		for (int i=0; i<10; i++)
		{
			tempGameObject = MainMenuPoolManager.GetStarSM();
			if (tempGameObject != null)
			{
				// SetParent keeps world position by default, so scale and local position are reset
				// just below.
				tempGameObject.transform.SetParent(transform);
				
				Image tempImage = tempGameObject.GetComponent<Image>();
				if (tempImage != null)
				{
					tempImage.SetNativeSize();
				}
				
				tempGameObject.transform.localScale = Vector3.one;
				tempGameObject.transform.localPosition = Vector3.zero;

				RectTransform recttransform = tempGameObject.GetComponent<RectTransform>();
				if (recttransform != null)
				{
					// Both axes are drawn from 0 up to the content size. For example, an 800 by
					// 600 area gives x in [0, 800] and y in [0, 600], measured from the star's
					// anchors.
					recttransform.anchoredPosition = new Vector2(Random.Range(0,recttransformContentArea.sizeDelta.x), Random.Range(0, recttransformContentArea.sizeDelta.y));
				}
			}

			tempGameObject = MainMenuPoolManager.GetStarXL();
			if (tempGameObject != null)
			{
				tempGameObject.transform.SetParent(transform);
				
				Image tempImage = tempGameObject.GetComponent<Image>();
				if (tempImage != null)
				{
					tempImage.SetNativeSize();
				}
				
				tempGameObject.transform.localScale = Vector3.one;
				tempGameObject.transform.localPosition = Vector3.zero;

				RectTransform recttransform = tempGameObject.GetComponent<RectTransform>();
				if (recttransform != null)
				{
					tempGameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(Random.Range(0,recttransformContentArea.sizeDelta.x), Random.Range(0, recttransformContentArea.sizeDelta.y));
				}
				
				if (tempImage != null)
				{
					// Fades to a random alpha between 0.01 and 0.8 over 1.5 to 6 seconds, then
					// ping-pongs back. Using 10000000 loops with no delay keeps it running for the
					// menu's life.
					tempImage
						.ZKalphaTo(Random.Range(0.01f, 0.8f), Random.Range(1.5f, 6f))
						.setLoops(LoopType.PingPong, 10000000, 0f)
						.start();
				}
			}
		}

		for (int i=0; i<35; i++)
		{
			tempGameObject = MainMenuPoolManager.GetStarMD();
			if (tempGameObject != null)
			{
				tempGameObject.transform.SetParent(transform);
				
				Image tempImage = tempGameObject.GetComponent<Image>();
				if (tempImage != null)
				{
					tempImage.SetNativeSize();
				}
				
				tempGameObject.transform.localScale = Vector3.one;
				tempGameObject.transform.localPosition = Vector3.zero;
				
				RectTransform recttransform = tempGameObject.GetComponent<RectTransform>();
				if (recttransform != null)
				{
					recttransform.anchoredPosition = new Vector2(Random.Range(0,recttransformContentArea.sizeDelta.x), Random.Range(0, recttransformContentArea.sizeDelta.y));
				}
				
				if (tempImage != null)
				{
					// Medium stars use a shorter minimum duration of 1 second, so some twinkle
					// faster than the other sizes.
					tempImage
						.ZKalphaTo(Random.Range(0.01f, 0.8f), Random.Range(1f, 6f))
						.setLoops(LoopType.PingPong, 10000000, 0f)
						.start();
				}
			}
		}

		for (int i=0; i<20; i++)
		{
			tempGameObject = MainMenuPoolManager.GetStarLG();
			if (tempGameObject != null)
			{
				tempGameObject.transform.SetParent(transform);
				
				Image tempImage = tempGameObject.GetComponent<Image>();
				if (tempImage != null)
				{
					tempImage.SetNativeSize();
				}
				
				tempGameObject.transform.localScale = Vector3.one;
				tempGameObject.transform.localPosition = Vector3.zero;
				
				RectTransform recttransform = tempGameObject.GetComponent<RectTransform>();
				if (recttransform != null)
				{
					recttransform.anchoredPosition = new Vector2(Random.Range(0,recttransformContentArea.sizeDelta.x), Random.Range(0, recttransformContentArea.sizeDelta.y));
				}
				
				if (tempImage != null)
				{
					tempImage
						.ZKalphaTo(Random.Range(0.01f, 0.8f), Random.Range(1.5f, 6f))
						.setLoops(LoopType.PingPong, 10000000, 0f)
						.start();
				}
			}
		}
	}
}
