/*
 * Tells FirewoksParticle when the particles of the ParticleSystem on this object are born and when
 * they die, for its launch, explosion and crackle sounds: particleWasBorn when the system starts
 * playing, particleDied when it stops.
 */
using System;
using UnityEngine;

public class FireworksParticleLifetimeEvents : MonoBehaviour
{
	public event Action particleWasBorn;
	public event Action particleDied;

	private ParticleSystem myParticleSystem;
	private bool wasPlaying;

	private void Awake()
	{
		myParticleSystem = GetComponent<ParticleSystem>();
	}

	private void LateUpdate()
	{
		bool isPlaying = myParticleSystem.isPlaying;

		if (isPlaying && !wasPlaying && particleWasBorn != null)
		{
			particleWasBorn();
		}
		else if (!isPlaying && wasPlaying && particleDied != null)
		{
			particleDied();
		}

		wasPlaying = isPlaying;
	}
}
