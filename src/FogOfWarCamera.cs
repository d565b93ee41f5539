/*
 * Moves this camera every frame to a followed transform's position plus a fixed offset, with z
 * pinned at -1, and copies a source camera's orthographic size. If no source is found at Start,
 * Update does nothing.
 */
using UnityEngine;

public class FogOfWarCamera : MonoBehaviour {

	private Transform myTransform;

	private Transform followTransform;
	private Camera followCamera, myCamera;

	private Vector3 wantedPosition;
	private Vector3 offset;

	private void Awake () {
		myTransform = transform;
	}

	private void Start () {
		if (ControllerHelper.jalvovikCamera != null) {
			followTransform = ControllerHelper.jalvovikCamera.transform;
			followCamera = ControllerHelper.mainCamera;
		} 

		myCamera = myTransform.GetComponent<Camera>();
		// The offset is the parent position negated with x zeroed, e.g. a parent at (3, 2, 5)
		// gives (0, -2, -5).
		offset = myTransform.parent.position;
		offset.x = 0;
		offset *= -1f;
	}

	private void Update () {
		if (followCamera != null) {
			wantedPosition = followTransform.position;
			wantedPosition += offset;
			wantedPosition.z = -1f;

			myTransform.position = wantedPosition;
			myCamera.orthographicSize = followCamera.orthographicSize;
		}
	}
}
