/*
 * A float tween of an Image's or a text's alpha (ZestKit's own Image tweens work on the whole colour). The tween
 * is returned unstarted, like ZestKit's ZK*To calls.
 */
using Prime31.ZestKit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class AlphaTweenExtension
{
	public static ITween<float> ImageAlphaTo(this Image image, float to, float duration)
	{
		return PropertyTweens.floatPropertyTo(new ImageAlpha(image), "alpha", to, duration);
	}

	public static ITween<float> TMPalphaTo(this TMP_Text text, float to, float duration)
	{
		return PropertyTweens.floatPropertyTo(text, "alpha", to, duration);
	}

	/// <summary>
	/// Exposes the image colour's alpha as the float property the tween drives.
	/// </summary>
	public class ImageAlpha
	{
		private readonly Image image;

		public ImageAlpha(Image image)
		{
			this.image = image;
		}

		public float alpha
		{
			get { return image.color.a; }
			set
			{
				Color color = image.color;
				color.a = value;
				image.color = color;
			}
		}
	}
}
