/*
 * Spins the object about its local forward axis at 75 degrees per second.
 */
using UnityEngine;

public class BonusWorldRotateGlow : MonoBehaviour {
	void Update () {
		this.transform.Rotate(Vector3.forward * Time.deltaTime * 75);
	}
}
