/*
 * Shows progress by setting an image's fill amount and sizing its width to that fraction of the
 * width it had at Start. Update reapplies currentValue whenever it no longer matches the fill
 * amount.
 */
using UnityEngine;
using UnityEngine.UI;

public class Progressbar : MonoBehaviour
{
	public Image barImage;

	[Range(0.0f, 1.0f)]
	public float currentValue;

	private float maxWidth;
	private Vector2 progressVector;

	public void Start()
	{
		progressVector = barImage.rectTransform.sizeDelta;
		maxWidth = barImage.rectTransform.sizeDelta.x;
		barImage.rectTransform.sizeDelta = progressVector;
		barImage.fillAmount = 0;
		SetProgress(currentValue);
	}

	public void SetProgress(float _value)
	{
		currentValue = barImage.fillAmount = _value;
		// With a starting width of 200, a value of 0.25 gives a width of 50.
		progressVector.x = maxWidth * barImage.fillAmount;
		barImage.rectTransform.sizeDelta = progressVector;
	}

	private void Update()
	{
		if (currentValue != barImage.fillAmount)
			SetProgress(currentValue);
	}

	/// <summary>
	/// Returns the bar's fillAmount (the actual progress bar) or progress.
	/// </summary>
	/// <returns>The current value.</returns>
	public float GetCurrentValue()
	{
		return barImage.fillAmount;
	}
}
