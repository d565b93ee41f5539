/*
 * Spins the object about its local Z axis each frame, at rotateSpeed degrees per second, only
 * while the component is enabled.
 */
using UnityEngine;

public class RotateZ : MonoBehaviour
{
    private bool doWeRotate;
    public float rotateSpeed = -10.0f;

	void OnEnable()
	{
		doWeRotate = true;
	}

	void OnDisable()
	{
		doWeRotate = false;
	}
	
	void Update()
	{
		// Scaling by Time.deltaTime keeps the spin rate independent of frame rate.
		if(doWeRotate)
			transform.Rotate(Vector3.forward * Time.deltaTime * rotateSpeed);
	}
}
