/*
 * Scrolls three background images left at a fixed speed and wraps each one round to form an
 * endless strip. Update moves all three each frame. LateUpdate then checks each image and moves
 * any that has gone a full width past the left edge to just right of whichever image is currently
 * furthest right. Start must run first, since the wrap threshold and gap come from
 * backgroundImage1's width, and the same width is used for all three images.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuBackgroundClouds : MonoBehaviour
{
	public GameObject backgroundImage1;
	private RectTransform recttransformBackgroundImage1;
	/// <summary>
	/// Cached scale of backgroundImage1, taken once in Start.
	/// </summary>
	private Vector3 imageScale;
	private Vector3 rightmostPosition;
	/// <summary>
	/// Width of backgroundImage1 after its local scale is applied. It serves both as the wrap
	/// threshold and as the step to the next slot, so all three images are treated as this width.
	/// </summary>
	private float imageScaledWidth;

	public GameObject backgroundImage2;
	public GameObject backgroundImage3;

	/// <summary>
	/// Movement in local units per second, scaled by Time.deltaTime in Update.
	/// </summary>
	private float speed = 50f;

	// Use this for initialization
	public void Start ()
	{
		if (backgroundImage1 != null)
		{
			recttransformBackgroundImage1 = backgroundImage1.GetComponent<RectTransform>();
			imageScale = backgroundImage1.transform.localScale;
			// For example, a sizeDelta.x of 1000 at scale 1 gives 1000, so an image wraps once its
			// local x reaches -1000.
			imageScaledWidth = recttransformBackgroundImage1.sizeDelta.x * imageScale.x;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		float v = Time.deltaTime;

		backgroundImage1.transform.Translate(Vector3.left * v * speed);
		backgroundImage2.transform.Translate(Vector3.left * v * speed);
		backgroundImage3.transform.Translate(Vector3.left * v * speed);
	}

	void LateUpdate ()
	{
		// LateUpdate runs after every Update in the frame, so the wrap sees this frame's final
		// positions. The rightmost image is looked up again before each move, so one that has just
		// wrapped counts for the next check. For example, with images at -1000.5, -0.5 and 999.5
		// and a width of 1000, the first moves to 999.5 + 1000 = 1999.5.
		if (backgroundImage1.transform.localPosition.x <= -imageScaledWidth)
		{
			rightmostPosition = GetRightmostImagePosition();
			// Assigning a Vector2 to localPosition sets z to 0.
			backgroundImage1.transform.localPosition = new Vector2(rightmostPosition.x + imageScaledWidth, backgroundImage1.transform.localPosition.y);
		}
		if (backgroundImage2.transform.localPosition.x <= -imageScaledWidth)
		{
			rightmostPosition = GetRightmostImagePosition();
			backgroundImage2.transform.localPosition = new Vector2(rightmostPosition.x + imageScaledWidth, backgroundImage2.transform.localPosition.y);
		}
		if (backgroundImage3.transform.localPosition.x <= -imageScaledWidth)
		{
			rightmostPosition = GetRightmostImagePosition();
			backgroundImage3.transform.localPosition = new Vector2(rightmostPosition.x + imageScaledWidth, backgroundImage3.transform.localPosition.y);
		}
	}

	/// <summary>
	/// Returns the whole local position of the image with the largest local x. On a tie, the
	/// earlier image is kept.
	/// </summary>
	Vector3 GetRightmostImagePosition()
	{
		Vector3 tempRightmostPosition = backgroundImage1.transform.localPosition;
		if (backgroundImage2.transform.localPosition.x > tempRightmostPosition.x)
		{
			tempRightmostPosition = backgroundImage2.transform.localPosition;
		}
		if (backgroundImage3.transform.localPosition.x > tempRightmostPosition.x)
		{
			tempRightmostPosition = backgroundImage3.transform.localPosition;
		}
		return tempRightmostPosition;
	}
}
