/*
 * Sorts the device by its physical screen diagonal (from Screen size and dpi, 264 dpi when the
 * platform reports none) into small (phones, under 7 inches), medium (under 9.5 inches) and large
 * screens, and gives main menu elements a scale that keeps them about the same physical size:
 * BaseMenuUI.dpiFactor, the fourth root of 5.82 inches over the screen's height in inches.
 */
using UnityEngine;

public static class DisplayMetricsUtil
{
	private const float smallScreenMaxInches = 7f;
	private const float mediumScreenMaxInches = 9.5f;

	private static bool isCalculated;
	private static float diagonalInches;
	private static float scale = 1f;

	public static void CalculatePhysicalScreen()
	{
		float width = Screen.width / BaseMenuUI.dpi;
		float height = Screen.height / BaseMenuUI.dpi;
		diagonalInches = Mathf.Sqrt(width * width + height * height);
		scale = BaseMenuUI.dpiFactor;
		isCalculated = true;
	}

	public static bool IsSmallScreen()
	{
		return GetDiagonalInches() < smallScreenMaxInches;
	}

	public static bool IsMediumScreen()
	{
		float inches = GetDiagonalInches();
		return inches >= smallScreenMaxInches && inches < mediumScreenMaxInches;
	}

	public static bool IsLargeScreen()
	{
		return GetDiagonalInches() >= mediumScreenMaxInches;
	}

	/// <summary>
	/// Every element kind scales alike; z stays 1.
	/// </summary>
	public static Vector3 GetScale(UIElement element)
	{
		if (!isCalculated)
		{
			CalculatePhysicalScreen();
		}
		return new Vector3(scale, scale, 1f);
	}

	private static float GetDiagonalInches()
	{
		if (!isCalculated)
		{
			CalculatePhysicalScreen();
		}
		return diagonalInches;
	}
}
