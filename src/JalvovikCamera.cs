/*
 * Moves a camera toward a target transform each physics step with exponential smoothing, clamps it
 * inside the world edges, and passes each move on to a parallax background. Zoom is a whole-number
 * pixel multiplier on a child PixelPerfectCamera. Start derives five preset multipliers from the
 * screen width, and the zoom methods step between those presets or, with useFreeZoom, change the
 * multiplier by one. The previous camera and target positions kept in FixedUpdate feed the next
 * smoothing step, so both are refreshed after every move. Parallax is held back until the camera
 * first comes within half a unit of its target or a vertical offset is set.
 */
using UnityEngine;
using System.Collections;

public class JalvovikCamera : MonoBehaviour
{
	private Transform myTransform;
	/// <summary>
	/// Found among the children in Awake; every zoom, size and pixel-position change goes through
	/// it.
	/// </summary>
	private PixelPerfectCamera pixelPerfectCamera;

	public float widthOrthographicSize = 32;

	public float smoothDampTime = 0.2f;
	public float smoothDampTimeOffset = 0.2f;

	/// <summary>
	/// Added to the target position when smoothing. Only its y is changed here, by
	/// SetCameraOffsetY, and ForceUpdatePosition applies half of it.
	/// </summary>
	public Vector3 wantedOffset = Vector3.zero;
	public bool isZooming = false;

	public Transform targetTransform;

	/// <summary>
	/// Initial values only; Start overwrites all five from the block counts below through
	/// GetWantedZoomLevel.
	/// </summary>
	private int extraNearZoom = 15;
	private int nearZoom = 10;
	private int normalZoom = 3;
	private int farZoom = 2;
	private int extraFarZoom = 1;

	/// <summary>
	/// How many 32-unit blocks should fit across the screen width at each preset; fewer blocks give
	/// a larger multiplier.
	/// </summary>
	private int extraNearZoomBlockCount = 7;
	private int nearZoomBlockCount = 8;
	private int normalZoomBlockCount = 11;
	private int farZoomBlockCount = 16;
	private int extraFarZoomBlockCount = 32;
	private int blockSize = 32;
	private float yOffsetLerp = 0;
	private const float minYOffsetInventoryControl = 2.3f;
	private const float maxYOffsetInventoryControl = -2.3f;
	private const float minYOffsetLerpValue = 0.25f;

	private CameraZoomLevel cameraZoomLevel = CameraZoomLevel.Normal;

	private Vector3 wantedPosition;
	/// <summary>
	/// Positions from the previous physics step; SuperSmoothLerp needs both to know where the
	/// camera and the target started.
	/// </summary>
	private Vector3 myOldPosition;
	private Vector3 targetOldPosition;

	/// <summary>
	/// Stays false until the camera reaches its target or an offset is set, so the background does
	/// not scroll while the camera first slides in from its start point.
	/// </summary>
	private bool shoulUpdateParallax = false;

	/// <summary>
	/// Decay rate k of SuperSmoothLerp; larger values make the camera catch up faster.
	/// </summary>
	public float lerpRate = 20f;

	public bool useFreeZoom = false;

	private void Awake()
	{
		myTransform = transform;
		pixelPerfectCamera = myTransform.GetComponentInChildren<PixelPerfectCamera>();
	}
	
	private void Start()
	{
		// Seeds the previous position so the first smoothing step starts from where the camera
		// stands.
		myOldPosition = myTransform.position;

		//Uitrekenen
		extraFarZoom = GetWantedZoomLevel(extraFarZoomBlockCount);
		farZoom = GetWantedZoomLevel(farZoomBlockCount);
		normalZoom = GetWantedZoomLevel(normalZoomBlockCount);
		nearZoom = GetWantedZoomLevel(nearZoomBlockCount);
		extraNearZoom = GetWantedZoomLevel(extraNearZoomBlockCount);

		//Extra
		if (LevelEditor.useLevelEditor) {
			// The level editor opens one preset further out than play.
			cameraZoomLevel = CameraZoomLevel.Far;
			pixelPerfectCamera.cameraZoom = farZoom;
		} else {
			cameraZoomLevel = CameraZoomLevel.Normal;
			pixelPerfectCamera.cameraZoom = normalZoom;	
		}
		// Recalculates the view size from the multiplier just set.
		pixelPerfectCamera.CalculatePixelPerfectSize();

		//For background
		myTransform.Find("CameraBackground").GetComponent<PixelPerfectCamera>().cameraZoom = farZoom;
		// The background camera uses the far multiplier, and none of the zoom methods here change
		// it.
		myTransform.Find("CameraBackground").GetComponent<PixelPerfectCamera>().CalculatePixelPerfectSize();
	}

	private IEnumerator WaitToDisableCameraBackgroundPixelPerfectScript(float seconds)
	{
		// Waits one physics step before turning the background's pixel-perfect script off.
		yield return new WaitForFixedUpdate();
		myTransform.Find("CameraBackground").GetComponent<PixelPerfectCamera>().enabled = false;
	}

	/// <summary>
	/// Finds the integer multiplier whose screen width in blocks, Screen.width / (32 * zoom), is
	/// closest to blockCount, trying 1, 2, 3 and so on and stopping once the distance grows.
	/// Example at 1024 px wide with 11 blocks: zoom 1 gives 32 (off by 21), 2 gives 16 (off by 5),
	/// 3 gives 10.67 (off by 0.33), 4 gives 8 (off by 3), so 3 is returned. An equal distance keeps
	/// searching, so ties favour the larger multiplier.
	/// </summary>
	private int GetWantedZoomLevel(int blockCount)
	{
		int currentZoomLevel = 1;

		float divideResult = 0;
		float absResult = 0;
		float closestValue = 0;

		divideResult = (float) Screen.width / (blockSize * currentZoomLevel);
		absResult = Mathf.Abs(blockCount - divideResult);
		closestValue = absResult;
		currentZoomLevel++;
		
		while (true) {
			divideResult = (float) Screen.width / (blockSize * currentZoomLevel);
			absResult = Mathf.Abs(blockCount - divideResult);
			if (closestValue < absResult) {
				return currentZoomLevel - 1;	
			} else {
				closestValue = absResult;
				currentZoomLevel++;
			}
		}
	}

	public int GetPixelPerfectZoomLevel()
	{
		return pixelPerfectCamera.cameraZoom;
	}

	public CameraZoomLevel GetZoomLevel()
	{
		return cameraZoomLevel;
	}
	
	private void Update()
	{
		
	}
	
	/// <summary>
	/// Runs in the physics step, where Time.deltaTime equals the fixed step, so each smoothing step
	/// uses a constant t.
	/// </summary>
	private void FixedUpdate()
	{
		UpdateCameraPosition();

		//Update background if it should, but only if the camera is ment to move
		if (shoulUpdateParallax) {
			// The background moves by exactly the camera's displacement this step, and only when
			// the camera actually moved.
			if (!Mathf.Approximately(myOldPosition.x, myTransform.position.x) || !Mathf.Approximately(myOldPosition.y, myTransform.position.y)) {
				ControllerHelper.backgroundController.MoveParallax(myTransform.position - myOldPosition);
			}
		}
		// Stored after the move so the next step smooths from the new position.
		myOldPosition = myTransform.position;

		//Also update the target of the parallax background
		if (targetTransform != null) {
			// Recorded after this step's smoothing, so the next call sees how far the target moved
			// between steps.
			targetOldPosition = targetTransform.position;

			//And wait till the target is close enough to the camera, then start the parallax background
			if (!shoulUpdateParallax) {
				IsTargetNearEnouhgToStartParallaxUpdate();
			}
		}
	}
	
	private void UpdateCameraPosition()
	{
		if (targetTransform != null) {
			// Smooths from last step's camera and target positions toward the current target plus
			// offset.
			SuperSmoothLerp(myOldPosition, targetOldPosition, targetTransform.position + wantedOffset, Time.deltaTime, lerpRate);
			// Clamps before assigning, so the camera is never placed outside the world edges.
			CheckCameraBounds();

			//Move the camera to the new position
			myTransform.position = wantedPosition;
		}
	}

	/// <summary>
	/// Snaps the camera straight to the target plus half the offset, skipping smoothing. It then
	/// refreshes the stored previous positions, so the next FixedUpdate smooths from the snapped
	/// point instead of pulling back.
	/// </summary>
	public void ForceUpdatePosition()
	{
		if (targetTransform != null) {
			wantedPosition = targetTransform.position + (wantedOffset * 0.5f);
			CheckCameraBounds();
			
			//Move the camera to the new position
			myTransform.position = wantedPosition;
		}

		//Update parallax
		if (shoulUpdateParallax) {
			if (!Mathf.Approximately(myOldPosition.x, myTransform.position.x) || !Mathf.Approximately(myOldPosition.y, myTransform.position.y)) {
				ControllerHelper.backgroundController.MoveParallax(myTransform.position - myOldPosition);
			}
		}
		myOldPosition = myTransform.position;
		
		//Also update the target of the parallax background
		if (targetTransform != null) {
			targetOldPosition = targetTransform.position;
		}

		// Realigns the camera to the pixel grid after the instant move.
		pixelPerfectCamera.CalculatePixelPerfectPosition();
	}
	
	/// <summary>
	/// Closed-form exponential follow of a target taken to move in a straight line from y0 to yt
	/// over time t: yt - (yt - y0)/(kt) + (x0 - y0 + (yt - y0)/(kt)) * e^(-kt). Example with k 20,
	/// t 0.02, x0 = y0 = 0 and yt = 1: kt is 0.4, the first line gives 2.5, the second 1 - 2.5 +
	/// 2.5 * 0.670 ≈ 0.176. The result goes into wantedPosition; k and t must be non-zero because
	/// both divide.
	/// </summary>
	private void SuperSmoothLerp(Vector3 x0, Vector3 y0, Vector3 yt, float t, float k) 
	{
		wantedPosition = x0 - y0 + (yt - y0) / (k * t);
		wantedPosition = yt - (yt - y0) / (k * t) + wantedPosition * Mathf.Exp(-k * t) ;
	}

	/// <summary>
	/// Zoom again to the next level 
	/// </summary>
	public void ZoomIn()
	{
		if (pixelPerfectCamera != null) {
			if (useFreeZoom) {
				//Zoom for free and not in certain "amounts"
				pixelPerfectCamera.cameraZoom ++;
				// Free zoom caps the multiplier at 20.
				if (pixelPerfectCamera.cameraZoom > 20) {
					pixelPerfectCamera.cameraZoom = 20;
				}
			} else {
				// ExtraNear has no case, so zooming in from it keeps the level as it is.
				switch(cameraZoomLevel) {
				case CameraZoomLevel.ExtraFar:
					cameraZoomLevel = CameraZoomLevel.Far;
					pixelPerfectCamera.cameraZoom = farZoom;
					break;
				case CameraZoomLevel.Far:
					cameraZoomLevel = CameraZoomLevel.Normal;
					pixelPerfectCamera.cameraZoom = normalZoom;
					break;
				case CameraZoomLevel.Normal:
					cameraZoomLevel = CameraZoomLevel.Near;
					pixelPerfectCamera.cameraZoom = nearZoom;
					break;
				case CameraZoomLevel.Near:
					cameraZoomLevel = CameraZoomLevel.ExtraNear;
					pixelPerfectCamera.cameraZoom = extraNearZoom;
					break;
				}
			}
			// The size recalculation and the player's HandleZoom run even when the level did not
			// change.
			pixelPerfectCamera.CalculatePixelPerfectSize();
			ControllerHelper.worldController.player.HandleZoom();
		}
	}

	/// <summary>
	/// Zoom out to the next level
	/// </summary>
	public void ZoomOut()
	{
		if (pixelPerfectCamera != null) {
			if (useFreeZoom) {
				//Zoom for free and not in certain "amounts"
				pixelPerfectCamera.cameraZoom --;
				// The floor of 1 keeps the multiplier from reaching zero, which the divisions by
				// cameraZoom in CheckCameraBounds and SetCameraOffsetY depend on.
				if (pixelPerfectCamera.cameraZoom < 1) {
					pixelPerfectCamera.cameraZoom = 1;
				}
			} else {
				// ExtraFar has no case, so zooming out from it keeps the level as it is.
				switch(cameraZoomLevel) {
				case CameraZoomLevel.ExtraNear:
					cameraZoomLevel = CameraZoomLevel.Near;
					pixelPerfectCamera.cameraZoom = nearZoom;
					break;
				case CameraZoomLevel.Near:
					cameraZoomLevel = CameraZoomLevel.Normal;
					pixelPerfectCamera.cameraZoom = normalZoom;
					break;
				case CameraZoomLevel.Normal:
					cameraZoomLevel = CameraZoomLevel.Far;
					pixelPerfectCamera.cameraZoom = farZoom;
					break;
				case CameraZoomLevel.Far:
					cameraZoomLevel = CameraZoomLevel.ExtraFar;
					pixelPerfectCamera.cameraZoom = extraFarZoom;
					break;
				}
			}
			
			pixelPerfectCamera.CalculatePixelPerfectSize();
			ControllerHelper.worldController.player.HandleZoom();
		}
	}

	/// <summary>
	/// Changes the zoom level to the next level
	/// </summary>
	public void ChangeZoomLevel()
	{
		if (pixelPerfectCamera != null) {
			// Cycles Normal, Far, ExtraFar, then back to Near. ExtraNear is handled like Near and
			// goes to Normal.
			switch(cameraZoomLevel) {
			case CameraZoomLevel.Near:
			case CameraZoomLevel.ExtraNear:
				cameraZoomLevel = CameraZoomLevel.Normal;
				pixelPerfectCamera.cameraZoom = normalZoom;
				break;
			case CameraZoomLevel.Normal:
				cameraZoomLevel = CameraZoomLevel.Far;
				pixelPerfectCamera.cameraZoom = farZoom;
				break;
			case CameraZoomLevel.Far:
				cameraZoomLevel = CameraZoomLevel.ExtraFar;
				pixelPerfectCamera.cameraZoom = extraFarZoom;
				break;
			case CameraZoomLevel.ExtraFar:
				cameraZoomLevel = CameraZoomLevel.Near;
				pixelPerfectCamera.cameraZoom = nearZoom;
				break;
			}

			// The new level is stored on the player data and sent out before the view is rebuilt.
			StaticPlayer.playerData.cameraZoomLevel = cameraZoomLevel;
			OutgoingMessages.SendChangeCameraZoomLevelMessage(cameraZoomLevel);

			pixelPerfectCamera.CalculatePixelPerfectSize();
			ControllerHelper.worldController.player.HandleZoom();

			// When an InventoryControl exists under the root UI, it readjusts the camera offset
			// for the new zoom.
			if (ControllerHelper.rootUI != null && ControllerHelper.rootUI.gameObject.GetComponentInChildren<InventoryControl>() != null) {
				ControllerHelper.rootUI.gameObject.GetComponentInChildren<InventoryControl>().UpdateCameraOffsetAfterZoom();
			}

			// Snaps at once, because the limits in CheckCameraBounds depend on the zoom just
			// changed.
			ForceUpdatePosition();

			FloatingUIElementUtility.SetTextZoomScale(extraFarZoom, normalZoom, nearZoom, pixelPerfectCamera.cameraZoom);
		}


	}

	/// <summary>
	/// Sets a level directly, without the storing, message and snap that ChangeZoomLevel does;
	/// ExtraNear is mapped to Near.
	/// </summary>
	public void SetZoomLevelTo(CameraZoomLevel cameraZoomLevel)
	{
		if (pixelPerfectCamera != null) {
			switch(cameraZoomLevel) {
			case CameraZoomLevel.Near:
			case CameraZoomLevel.ExtraNear:
				this.cameraZoomLevel = CameraZoomLevel.Near;
				pixelPerfectCamera.cameraZoom = nearZoom;
				break;
			case CameraZoomLevel.Normal:
				this.cameraZoomLevel = CameraZoomLevel.Normal;
				pixelPerfectCamera.cameraZoom = normalZoom;
				break;
			case CameraZoomLevel.Far:
				this.cameraZoomLevel = CameraZoomLevel.Far;
				pixelPerfectCamera.cameraZoom = farZoom;
				break;
			case CameraZoomLevel.ExtraFar:
				this.cameraZoomLevel = CameraZoomLevel.ExtraFar;
				pixelPerfectCamera.cameraZoom = extraFarZoom;
				break;
			}

			pixelPerfectCamera.CalculatePixelPerfectSize();
			ControllerHelper.worldController.player.HandleZoom();
			
			FloatingUIElementUtility.SetTextZoomScale(extraFarZoom, normalZoom, nearZoom, pixelPerfectCamera.cameraZoom);
		}
	}

	/// <summary>
	/// Sets the vertical offset by lerping between min and max, each scaled by 3 / zoom and by
	/// screen height relative to 768, with t raised to at least 0.25. Example at 768 px high and
	/// zoom 3 with lerpValue 0.1: t becomes 0.25 and the offset is 2.3 - 4.6 * 0.25 = 1.15. A
	/// lerpValue of exactly 0 leaves the offset unchanged.
	/// </summary>
	public void SetCameraOffsetY(float lerpValue, float min = 2.3f, float max = -2.3f)
	{
		//Don't do any update when there is no need to.
		if (lerpValue == 0) {
			return;
		}

		yOffsetLerp = lerpValue;
		yOffsetLerp = Mathf.Max(minYOffsetLerpValue, yOffsetLerp);

		float deltaScreenHeight = (float) Screen.height / (float) 768;
		wantedOffset.y = Mathf.Lerp(min * (3f / pixelPerfectCamera.cameraZoom) * deltaScreenHeight, max * (3f / pixelPerfectCamera.cameraZoom) * deltaScreenHeight, yOffsetLerp);


		//When the offset is changed, always update the parrallax, unless it tells otherwise
		shoulUpdateParallax = true;
	}

	/// <summary>
	/// Turns parallax on once the camera is within 0.5 units of the target on both axes; nothing
	/// here turns it back off.
	/// </summary>
	private void IsTargetNearEnouhgToStartParallaxUpdate()
	{
		float distanceX = Mathf.Abs(myTransform.position.x - targetTransform.position.x);
		float distanceY = Mathf.Abs(myTransform.position.y - targetTransform.position.y);

		if (distanceX <= 0.5f && distanceY <= 0.5f) {
			shoulUpdateParallax = true;
		}
	}

	/// <summary>
	/// Keeps half the visible area inside the world. The half extent is half the screen in pixels
	/// divided by the zoom, times the world size of one pixel. It is measured from zero at the low
	/// edge and from worldSize * tileSize at the high edge, less small fixed margins. Example: at
	/// 1024 px wide and zoom 4, the left limit is 128 * worldPixelSize - 0.15.
	/// </summary>
	private void CheckCameraBounds()
	{
		//Check if the camera is not past the boundaries

		//This is for the left over area that is not used as part of the area
		if (wantedPosition.x < (((Screen.width / 2f) / pixelPerfectCamera.cameraZoom) * PixelPerfect.worldPixelSize - (0.15f))) {
			wantedPosition.x = ((Screen.width / 2f) / pixelPerfectCamera.cameraZoom) * PixelPerfect.worldPixelSize - 0.15f;
		} else if (wantedPosition.x > (ControllerHelper.worldController.world.worldSizeX * ConfigData.tileSizeX - ((Screen.width / 2f) / pixelPerfectCamera.cameraZoom) * PixelPerfect.worldPixelSize - (0.17f))) {
			wantedPosition.x = ControllerHelper.worldController.world.worldSizeX * ConfigData.tileSizeX - ((Screen.width / 2f) / pixelPerfectCamera.cameraZoom) * PixelPerfect.worldPixelSize - 0.17f;
		}

		if (wantedPosition.y < ((Screen.height / 2) / pixelPerfectCamera.cameraZoom) * PixelPerfect.worldPixelSize - (0.305f)) {//we need 9 pixels bottom
			wantedPosition.y = ((Screen.height / 2) / pixelPerfectCamera.cameraZoom) * PixelPerfect.worldPixelSize - 0.305f;
		} else if (wantedPosition.y > (ControllerHelper.worldController.world.worldSizeY * ConfigData.tileSizeY - ((Screen.height / 2) / pixelPerfectCamera.cameraZoom) * PixelPerfect.worldPixelSize - (0.32f))) {
			wantedPosition.y = ControllerHelper.worldController.world.worldSizeY * ConfigData.tileSizeY - ((Screen.height / 2) / pixelPerfectCamera.cameraZoom) * PixelPerfect.worldPixelSize - 0.32f;
		}
	}

	private float levelEditorPanSpeed = 0;
	public float levelEditorPanSpeedExtraFar = 0.1f;
	public float levelEditorPanSpeedFar = 0.1f;
	public float levelEditorPanSpeedNormal = 0.1f;
	public float levelEditorPanSpeedNear = 0.1f;
	public float levelEditorPanSpeedExtraNear = 0.1f;

	private int levelEditorLastTouchCount = 0;
	private Vector2 levelEditorTouchLastPosition = Vector2.zero;
	private Vector2 levelEditorTouchDeltaPosition = Vector2.zero;
	[HideInInspector, System.NonSerialized] public bool isMovingLevelEditorCamera = false;

	/// <summary>
	/// Makes the camera follow the player instead of the editor target.
	/// </summary>
	public void ActivatePlayerInLevelEditor()
	{
		targetTransform = ControllerHelper.worldController.player.transform;
	}

	/// <summary>
	/// Moves the editor target to the player's position before following it, so the camera does not
	/// jump when control returns; outside the level editor nothing happens.
	/// </summary>
	public void DeactivatePlayerInLevelEditor()
	{
		if (LevelEditor.useLevelEditor) {
			GameObject target = GameObject.Find("LevelEditorCameraTarget");
			target.transform.position = ControllerHelper.worldController.player.transform.position; 
			ControllerHelper.jalvovikCamera.targetTransform = target.transform;
		}
	}
}
