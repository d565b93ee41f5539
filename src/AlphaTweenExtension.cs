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
		return new FloatTween(new ImageAlpha(image), to, duration);
	}

	public static ITween<float> TMPalphaTo(this TMP_Text text, float to, float duration)
	{
		return PropertyTweens.floatPropertyTo(text, "alpha", to, duration);
	}

	/// <summary>
	/// Exposes the image colour's alpha as the float the tween drives. The image is the tween's
	/// target, so the babysitter drops the tween once the image is destroyed.
	/// </summary>
	public class ImageAlpha : ITweenTarget<float>
	{
		private readonly Image image;

		public ImageAlpha(Image image)
		{
			this.image = image;
		}

		public void setTweenedValue(float value)
		{
			Color color = image.color;
			color.a = value;
			image.color = color;
		}

		public float getTweenedValue()
		{
			return image.color.a;
		}

		public object getTargetObject()
		{
			return image;
		}
	}
}
