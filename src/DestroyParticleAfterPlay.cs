/*
 * Destroys its GameObject once the assigned particle system's main duration has elapsed; with none
 * assigned, the object stays.
 */
using UnityEngine;

public class DestroyParticleAfterPlay : MonoBehaviour {

	public ParticleSystem myParticleSystem;

	// Use this for initialization
	void Start () {
		if (myParticleSystem != null)
		{
			Destroy(gameObject, myParticleSystem.main.duration);
		}
	}
}
