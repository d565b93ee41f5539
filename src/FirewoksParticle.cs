/*
 * Plays a firework effect one or more times with launch, explosion and crackle sounds, then
 * destroys itself. MyStart must be called first: it caches the transform, particle system and
 * audio source, and stores the block type passed to every sound. Play either spawns
 * particleSystemPrefab as a child or plays the object's own ParticleSystem. It hooks sounds to
 * FireworksParticleLifetimeEvents birth and death events, then reschedules itself through
 * WaitToPlayAgain until loopAmount plays are done. Update keeps an optional local AudioSource's
 * volume scaled by distance to the local player.
 */
using UnityEngine;
using System.Collections;

public class FirewoksParticle : MonoBehaviour {

	private Transform myTransform;
	private GameObject myGameObject;

	public GameObject particleSystemPrefab;
	public int loopAmount;
	public float nextTimeDelay;
	public float randomToNextTime;
	public bool shoulPlayLaunchAudioFromStart;
	public Vector3 launchOffset;
	public bool useLocalAudio;

	public Vector3 launchAudioOffset;
	public Vector3 explosionAudioOffset;
	public Vector3 crackleAudioOffset;

	/// <summary>
	/// Counts replays already started; it is incremented only in WaitToPlayAgain, just before Play
	/// runs again.
	/// </summary>
	private int loopCounter;
	/// <summary>
	/// Taken from the duration of whichever particle system the last Play used, so the final
	/// destruction waits for that burst. It stays 0, giving immediate destruction, if no system was
	/// found.
	/// </summary>
	private float destroyDelay;

	private ParticleSystem myParticleSystem;
	private World.BlockType blockType;
    AudioSource myAudioSource;

	public void MyStart(World.BlockType blockType)
	{
		myTransform = transform;
		myGameObject = gameObject;

		// Without a prefab the object itself is moved by launchOffset once. With a prefab the
		// offset is added to each spawn position instead.
		if (particleSystemPrefab == null)
		{
			myTransform.position += launchOffset;
		}

		this.blockType = blockType;

		myParticleSystem = myGameObject.GetComponent<ParticleSystem>();

        myAudioSource = myGameObject.GetComponent<AudioSource>();

		Play();

		// Plays the launch sound immediately, independent of any particle-birth hook set up in
		// Play.
		if (shoulPlayLaunchAudioFromStart)
		{
			PlayLaunchAudio();
		}
	}

    void Update()
    {
        if (useLocalAudio && myAudioSource != null)
        {
            UpdateAudioVolume();
        }
    }

    void UpdateAudioVolume()
    {
        // Volume = manager fireworks launch volume × global SFX volume × distance factor.
        // Recomputed every frame because the firework and player move.
        myAudioSource.volume = ControllerHelper.audioManager.fireworksLaunchVolume * ConfigData.sfxVolume * Functions.GetFake3DVolumeFactorByDistance(Functions.GetDistanceFromLocalPlayer(myTransform));
    }

	void Play()
	{
		if (particleSystemPrefab != null)
		{
			// Parented to this object so the spawned copy is destroyed along with it.
			GameObject newFireworks = Instantiate(particleSystemPrefab, myTransform.position + launchOffset, particleSystemPrefab.transform.rotation);
			newFireworks.transform.SetParent(myTransform);

			if (newFireworks.GetComponent<FireworksParticleLifetimeEvents>() != null)
			{
				newFireworks.GetComponent<FireworksParticleLifetimeEvents>().particleDied += PlayExplosionAudio;
			}

			// Crackle is tied to particles being born under the nested Explosion1/Explosion2
			// child. It is skipped when that path or component is absent.
			if (newFireworks.transform.Find("Explosion1/Explosion2") != null && newFireworks.transform.Find("Explosion1/Explosion2").GetComponentInChildren<FireworksParticleLifetimeEvents>() != null)
			{
				newFireworks.transform.Find("Explosion1/Explosion2").GetComponentInChildren<FireworksParticleLifetimeEvents>().particleWasBorn += PlayCrackleAudio;
			}

			PlayLaunchAudio();

			if (particleSystemPrefab.GetComponent<ParticleSystem>() != null)
			{
				destroyDelay = particleSystemPrefab.GetComponent<ParticleSystem>().main.duration;
			}
		}
		else if (myParticleSystem != null)
		{
			myParticleSystem.Play();

			if (myTransform.GetComponent<FireworksParticleLifetimeEvents>() != null)
			{
				// In this branch the launch sound waits for a particle birth rather than playing
				// at once.
				myTransform.GetComponent<FireworksParticleLifetimeEvents>().particleWasBorn -= PlayLaunchAudio;
				myTransform.GetComponent<FireworksParticleLifetimeEvents>().particleWasBorn += PlayLaunchAudio;
			}

			if (myTransform.GetComponent<FireworksParticleLifetimeEvents>() != null)
			{
				myTransform.GetComponent<FireworksParticleLifetimeEvents>().particleDied -= PlayExplosionAudio;
				myTransform.GetComponent<FireworksParticleLifetimeEvents>().particleDied += PlayExplosionAudio;
			}

			if (myTransform.Find("Explosion1/Explosion2") != null && myTransform.Find("Explosion1/Explosion2").GetComponentInChildren<FireworksParticleLifetimeEvents>() != null)
			{
				myTransform.Find("Explosion1/Explosion2").GetComponentInChildren<FireworksParticleLifetimeEvents>().particleWasBorn -= PlayCrackleAudio;
				myTransform.Find("Explosion1/Explosion2").GetComponentInChildren<FireworksParticleLifetimeEvents>().particleWasBorn += PlayCrackleAudio;
			}

			destroyDelay = myParticleSystem.main.duration;
		}

		if (useLocalAudio && myAudioSource != null)
		{
			myAudioSource.Play();
            UpdateAudioVolume();
		}

		// Example: with loopAmount 3, plays with loopCounter 0 and 1 schedule another play, and
		// the play with loopCounter 2 destroys. That is three plays in total. A loopAmount of 0 or
		// 1 gives a single play.
		if (loopAmount > 1)
		{
			if (loopCounter < loopAmount-1)
			{
				// Random.Range on floats spreads the delay evenly. For example, 2 ± 0.5 gives a
				// wait between 1.5 and 2.5 seconds.
				StartCoroutine(WaitToPlayAgain(nextTimeDelay + Random.Range(-randomToNextTime, randomToNextTime)));
			}
			else
			{
				Destroy();
			}
		}
		else
		{
			Destroy();
		}
	}

	IEnumerator WaitToPlayAgain(float seconds)
    {
        yield return new WaitForSeconds (seconds);
		loopCounter++;
		Play();
    }

	/// <summary>
	/// This parameterless method hides nothing of Object.Destroy. The call inside resolves to
	/// Unity's two-argument overload. It does nothing if MyStart never ran.
	/// </summary>
	void Destroy()
	{
		if (myGameObject != null)
		{
			Destroy(myGameObject, destroyDelay);
		}
	}

    #region Audio

	/// <summary>
	/// Distance is measured from the local player to this object's position plus the sound's
	/// offset. All three sounds are silently skipped when no audio manager exists.
	/// </summary>
	public void PlayLaunchAudio()
	{
        if (ControllerHelper.audioManager != null)
        {
            ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.FireworksLaunch, blockType, Functions.GetDistanceFromLocalPlayer(myTransform.position + launchAudioOffset));
        }
	}

	public void PlayExplosionAudio()
	{
        if (ControllerHelper.audioManager != null)
        {
            ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.FireworksExplosion, blockType, Functions.GetDistanceFromLocalPlayer(myTransform.position + explosionAudioOffset));
        }
	}

	public void PlayCrackleAudio()
	{
        if (ControllerHelper.audioManager != null)
        {
            ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.FireworksCrackle, blockType, Functions.GetDistanceFromLocalPlayer(myTransform.position + crackleAudioOffset));
        }
	}

    #endregion
}
