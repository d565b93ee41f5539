using System;
using UnityEngine;

public static class FloatingUIElementUtility 
{
	public static readonly Vector3 defaultOffset = new Vector3(0, ConfigData.tileSizeY * 0.75f, 0);

	private static readonly float[,] floatTextFactors = new float[,] {
		{ 1.25f, 1.00f, 0.75f }, // Chat, Speak, WhileJumping, Laughter, Effort, Costume Headwear Trigger Hint
		{ 1.35f, 1.25f, 0.95f }, // Trees
		{ 1.25f, 1.00f, 0.75f }, // Speech Bubbles
		{ 1.25f, 1.00f, 0.75f }, // Buttons
		{ 1.25f, 1.00f, 0.75f },
		{ 1.25f, 1.00f, 0.75f }}; // ShowOver (same factors as Default)

	private enum ZoomLevels
	{
		// Nearest zoom level is used when the camera is nearest to the player character
		Near,
		// Normal zoom level is used when the camera is at normal zoom level
		Normal,
		// Furthest zoom level is used when the camera is farthest away from the player character
		Far
	}

	public enum FloatTextTypes
	{
		// Default float text type, for floating names and small texts
		Default, // Old Default Type

		// Trees float text type, for larger trees
		Trees,

		// Speech bubbles float text type, for floating speech bubbles
		SpeechBubbles,

		Buttons,

		// PlayerName float text type, for floating player name
		PlayerName,

		ShowOver,

		// Counter
		FloatTextTypes_Count
	}

	public delegate void ZoomLevelChanged();
	private static event ZoomLevelChanged zoomLevelChangedEvent = InvokeZoomChangeEvents;

	private static void InvokeZoomChangeEvents()
	{
		SetZoomOffsetFactor();
	}
	public static void AddZoomLevelChangedEvent(ZoomLevelChanged evt)
	{
		zoomLevelChangedEvent += evt;
	}
	public static void ClearZoomLevelChangedEvents()
	{
		Delegate[] zoomEvents = zoomLevelChangedEvent.GetInvocationList();
		for(int i=0; i<zoomEvents.Length; i++)
		{
			ZoomLevelChanged evtAction = zoomEvents[i] as ZoomLevelChanged;
			if(evtAction != InvokeZoomChangeEvents) // Always keep this event always
				zoomLevelChangedEvent -= evtAction;
		}
	}
	// Current zoom level of the camera
	private static float textZoomScale = 1.0f;
	
	// zoom level boundaries - these are required to interpolate the floating text scale accordingly
	private static float furthestZoom;
	private static float normalZoom;
	private static float nearestZoom;

	private readonly static int widthInPixels = Screen.width;
	private readonly static int heightInPixels = Screen.height;

	private readonly static int halfWidthInPixels = Screen.width / 2;
	private readonly static int halfHeightInPixels = Screen.height / 2;

	// Should be called when current zoom level of the camera is changed
	public static void SetTextZoomScale(float furthestZoom, float normalZoom, float nearestZoom, float currentZoom)
	{
		textZoomScale = currentZoom;

		FloatingUIElementUtility.furthestZoom = furthestZoom;
		FloatingUIElementUtility.normalZoom = normalZoom;
		FloatingUIElementUtility.nearestZoom = nearestZoom;

		zoomLevelChangedEvent();
	}

	//
	// return the appropriate float text scale based on the requested float text type and current zoom level of the camera. 
	//
	public static float GetTextZoomScale(FloatTextTypes type = FloatTextTypes.Default)
	{
		int range = 0;
		float zoomRange = 0.0f; 
		if(textZoomScale < normalZoom)
		{
			range = (int)ZoomLevels.Far;
			zoomRange = (normalZoom - furthestZoom);
		}
		else if(textZoomScale > normalZoom)
		{
			range = (int)ZoomLevels.Near;
			zoomRange = (normalZoom - nearestZoom);
		}
		else
		{
			range = (int)ZoomLevels.Normal;
			// return the normal size to avoid PixelPerfectness problems
			return floatTextFactors[(int)type, (int)ZoomLevels.Normal] * BaseMenuUI.globalScaleFactor * BaseMenuUI.dpiFactor;
		}

		// amount of change in the zoom from the normal zoom level
		float amountChange = normalZoom - textZoomScale;

		// target text scale that the floating text will grow / shrink based on the zoom level of the camera
		float targetScale = floatTextFactors[(int)type, range];

		// rate of change in the scale over zoom level
		float scaleSlope = (targetScale - floatTextFactors[(int)type, (int)ZoomLevels.Normal]) / zoomRange;

		// return the necessary scale for the current zoom level
		float scale =  floatTextFactors[(int)type, (int)ZoomLevels.Normal] + scaleSlope * amountChange;
		return scale * BaseMenuUI.globalScaleFactor * BaseMenuUI.dpiFactor;
	}
	// Offset of the default floating position at the current zoom level
	static float offsetWithZoom = 0;
	public static void SetZoomOffsetFactor()
	{
		Camera currentCamera = ControllerHelper.mainCamera;
		// Calculates how much should the floating elements be offseted from the provided position for new zoomed level
		offsetWithZoom = (currentCamera.WorldToScreenPoint(defaultOffset) - currentCamera.WorldToScreenPoint(Vector3.zero)).y;
	}
	// Returns absolute floating position
	public static Vector3 GetFloatingUIAbsoluteLocalPos(Vector3 realWorldPosition)
	{
		Camera currentCamera = ControllerHelper.mainCamera;
		
		// Convert world space coordinates into screen points.
		Vector3 screenPoint = currentCamera.WorldToViewportPoint(realWorldPosition);
		
		// Floating coordinates = player's screen point - offset for floating view
		return new Vector3 (screenPoint.x * widthInPixels - halfWidthInPixels, 
		                           screenPoint.y * heightInPixels - halfHeightInPixels,
		                           0) / BaseMenuUI.globalScaleFactor;
	}
	// Returns floating position
	public static Vector3 GetFloatingUILocalPos(Vector3 realWorldPosition)
	{		
		Camera currentCamera = ControllerHelper.mainCamera;

		// Convert world space coordinates into screen points.
		Vector3 screenPoint = currentCamera.WorldToViewportPoint(realWorldPosition);

		// Returns floating element position & relative position with current zoom level
		return new Vector3 (screenPoint.x * widthInPixels - halfWidthInPixels, 
		                           screenPoint.y * heightInPixels - halfHeightInPixels + offsetWithZoom,
		                           0) / BaseMenuUI.globalScaleFactor;
	}
	// Returns floating element position & relative position with current zoom level
	public static Vector3 GetFloatingUILocalPos(Vector3 realWorldPosition, Vector3 customOffset)
	{
		// Get current camera
		Camera currentCamera = ControllerHelper.mainCamera;

		// Calculates how much should the floating elements be offseted from the provided position for new zoomed level
		float offsetWithZoom = (currentCamera.WorldToScreenPoint(customOffset) - currentCamera.WorldToScreenPoint(Vector3.zero)).y;
		
		// Convert world space coordinates into screen points.
		Vector3 screenPoint = currentCamera.WorldToViewportPoint(realWorldPosition);
		
		// Floating coordinates = player's screen point - offset for floating view
		return new Vector3 (screenPoint.x * widthInPixels - halfWidthInPixels, 
		                           screenPoint.y * heightInPixels - halfHeightInPixels + offsetWithZoom,
		                           0) / BaseMenuUI.globalScaleFactor;
	}
}
