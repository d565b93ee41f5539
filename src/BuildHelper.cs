/*
 * Holds static build settings (two server host names, a version constant and an analytics key) and
 * reports the running platform as a string.
 */
using UnityEngine;

public static class BuildHelper
{
	public static string developmentEndpoint = "dev.sample-host.example";
	public static string productionEndpoint = "live.sample-host.example";

	public const int versionNumber = 25;

	public static string deltaDnaKey = "YOUR_DELTADNA_KEY";

	// Gets the platform as a string.
	public static string GetOsName()
	{
		return Application.platform.ToString();
	}

	public static void SetLiveBuild()
	{
		deltaDnaKey = "YOUR_DELTADNA_KEY";
	}
}
