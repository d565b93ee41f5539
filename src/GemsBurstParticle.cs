/*
 * Reusable gem burst effect. Init lazily caches components, moves the object, restarts its
 * particle system, plays the burst sound and deactivates the object after one system duration.
 * Each call cancels any pending deactivation so a reused object isn't hidden mid-burst.
 */
using UnityEngine;
using System.Collections;

public class GemsBurstParticle : MonoBehaviour {

	Transform myTransform;
	GameObject myGameObject;

	ParticleSystem myParticleSystem;
	Coroutine myCoroutine;

	bool isStarted;

	void MyStart()
	{
		myTransform = transform;
		myGameObject = gameObject;

		myParticleSystem = gameObject.GetComponent<ParticleSystem>();

		isStarted = true;
	}

	public void Init(Vector3 position)
	{
		if (!isStarted)
		{
			MyStart();
		}

		myGameObject.SetActive(true);

		myTransform.position = position;

		// Stopping first makes a burst that is still running restart from the beginning.
		myParticleSystem.Stop();
		myParticleSystem.Play();

		if (myCoroutine != null)
		{
			StopCoroutine(myCoroutine);
		}

		myCoroutine = StartCoroutine(WaitToDeactivate(myParticleSystem.main.duration));

        ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.AIEnemyGemBurst, Functions.GetDistanceFromLocalPlayer(myTransform.position));
	}

	IEnumerator WaitToDeactivate(float seconds)
    {
        yield return new WaitForSeconds (seconds);
		myGameObject.SetActive(false);
    }
}
