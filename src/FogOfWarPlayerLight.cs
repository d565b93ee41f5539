/*
 * Keeps this object on the local player, raised by 0.16 on Y and with Z held at 1. The player is
 * looked up once in Start, so the light stays put if no player exists at that moment.
 */
using UnityEngine;

public class FogOfWarPlayerLight : MonoBehaviour
{
	private void Awake()
	{
		this.myTransform = base.transform;
	}

	private void Start()
	{
		if (ControllerHelper.worldController.player != null)
		{
			this.followTransform = ControllerHelper.worldController.player.GetTransform();
		}
	}

	private void Update()
	{
		if (this.followTransform != null)
		{
			this.wantedPosition = this.followTransform.position;
			this.wantedPosition += this.offset;
			this.wantedPosition.z = 1f;
			this.myTransform.position = this.wantedPosition;
		}
	}

	private Transform myTransform;

	private Transform followTransform;

	private Vector3 wantedPosition;

	private Vector3 offset = new Vector3(0f, 0.16f, 0f);
}
