/*
 * Plays a 2D burst from a fixed pool of sprite objects whose transforms, renderers, rigidbodies
 * and colliders sit at matching indices in public arrays. Emit hides the pool, then detaches,
 * scatters, scales, pushes and tints each emitted particle and picks its lifetime. Update advances
 * a timer and hides and reparents each particle whose lifetime has passed. Once the longest
 * lifetime is exceeded it re-emits, disables the emitter or destroys it.
 */
using UnityEngine;
using System;

public class JalvovikParticleSystem2D : MonoBehaviour
{
	private Transform myTransform;
	private GameObject myGameObject;

	public bool looping;
	public bool doNotDestroy;
	public bool playOnAwake;
	
	public GameObject[] spriteGameObjects;
	public Transform[] spriteTransforms;
	public SpriteRenderer[] sprites;
	public Rigidbody2D[] rigidbody2Ds;
	public Collider2D[] colliders;
	private float[] lifetimes;
	
	public Vector2 direction = Vector2.up;
	public float angle = 90f;
	public float distanceXFromCenterMax = 1f;
	public float distanceYFromCenterMax = 1f;
	/// <summary>
	/// Set in Start to the pool size and in Emit to the requested count; it bounds the per-particle
	/// loops, so every array must have at least this many entries.
	/// </summary>
	private int particleCount = 5;
	public float speedMin = 1f;
	public float speedMax = 1f;
	private Vector3 tempSize;
	public float sizeMin = 1f;
	public float sizeMax = 1f;
	public float lifetimeMin = 1f;
	public float lifetimeMax = 1f;
	public Color color = Color.white;
	/// <summary>
	/// Three values sent to the _Hue, _Sat and _Bright shader properties; all zero until SetHSL
	/// replaces the array.
	/// </summary>
	private int[] hsl = new int[1 * 3];
	private bool useHSLColor = true;

	private bool isActive = false;
	private float timeCounter = 0f;
	private float duration = 0f;
	
	void Awake()
	{
		myTransform = this.transform;
		myGameObject = this.gameObject;
	}
	
	void Start()
	{
		particleCount = spriteGameObjects.Length;
		lifetimes = new float[spriteTransforms.Length];

		if (playOnAwake == true)
		{
			Emit(useHSLColor);
		}
		else
		{
			// Starts hidden; Emit reactivates the object only when doNotDestroy is set.
			myGameObject.SetActive(false);
		}
	}
	
	public void Emit(bool useHSLColor)
	{
		Emit(particleCount, useHSLColor);
	}
	
	public void Emit(int emitterCount, bool useHSLColor)
	{
		this.useHSLColor = useHSLColor;

		if (doNotDestroy == true)
		{
			myGameObject.SetActive(true);
		}
		
		particleCount = emitterCount;
		duration = 0;

		for (int i = 0; i < spriteGameObjects.Length; i++)
		{
			if (spriteGameObjects[i].activeSelf == true)
			{
				spriteGameObjects[i].SetActive(false);
			}
		}
		
		for (int i = 0; i < particleCount; i++)
		{
			spriteTransforms[i].SetParent(null);
			spriteGameObjects[i].SetActive(true);
			spriteTransforms[i].position = myTransform.position + new Vector3(UnityEngine.Random.Range(-distanceXFromCenterMax, distanceXFromCenterMax),
			                                                                  UnityEngine.Random.Range(-distanceYFromCenterMax, distanceYFromCenterMax), 0f);
			tempSize = Vector3.one;
			tempSize.x = UnityEngine.Random.Range(sizeMin, sizeMax);
			tempSize.y = tempSize.x;
			spriteTransforms[i].localScale = tempSize;
			// Rotates direction about z by a random angle in [-angle, angle] and scales it by a
			// random speed; with up and 90, any direction in the upper half results.
			rigidbody2Ds[i].AddRelativeForce((Quaternion.AngleAxis(UnityEngine.Random.Range(-1f * angle, angle), Vector3.forward) * direction) * UnityEngine.Random.Range(speedMin, speedMax));
			lifetimes[i] = UnityEngine.Random.Range(lifetimeMin, lifetimeMax);
			// duration ends as the longest lifetime; for example, 0.5, 1.2 and 0.8 give 1.2.
			if (duration < lifetimes[i])
			{
				duration = lifetimes[i];
			}

			if (useHSLColor == true)
			{
				MaterialPropertyBlock materialPropBlock = new MaterialPropertyBlock();
				sprites[i].GetPropertyBlock(materialPropBlock);
				materialPropBlock.SetFloat("_Hue", hsl[0]);
				materialPropBlock.SetFloat("_Sat", hsl[1]);
				materialPropBlock.SetFloat("_Bright", hsl[2]);
				sprites[i].SetPropertyBlock(materialPropBlock);
			}
			else
			{
				sprites[i].color = color;
			}
		}
		
		timeCounter = 0f;
		isActive = true;
	}

	public void IgnoreCollision(GameObject ignoreCollisionGameObject)
	{
		if (ignoreCollisionGameObject != null)
		{
			for (int i = 0; i < spriteGameObjects.Length; i++)
			{
				if (spriteGameObjects[i].activeSelf == true)
				{
					if (colliders[i] != null)
					{
						Physics2D.IgnoreCollision(ignoreCollisionGameObject.GetComponent<Collider2D>(), colliders[i]);
					}
				}
			}
		}
	}

	public void SetColor(Color newColor)
	{
		color = newColor;

		for (int i = 0; i < particleCount; i++)
		{
			sprites[i].color = newColor;
		}
	}

	public void SetHSL(int[] hsl)
	{
		this.hsl = hsl;
		for (int i = 0; i < particleCount; i++)
		{
			MaterialPropertyBlock materialPropBlock = new MaterialPropertyBlock();
			sprites[i].GetPropertyBlock(materialPropBlock);
			materialPropBlock.SetFloat("_Hue", hsl[0]);
			materialPropBlock.SetFloat("_Sat", hsl[1]);
			materialPropBlock.SetFloat("_Bright", hsl[2]);
			sprites[i].SetPropertyBlock(materialPropBlock);
		}
	}

	void Update()
	{
		if (isActive == true)
		{
			timeCounter += Time.deltaTime;
			for (int i = 0; i < particleCount; i++)
			{
				if (timeCounter >= lifetimes[i])
				{
					spriteGameObjects[i].SetActive(false);
					// Returns the particle under the emitter so it moves, hides and is destroyed
					// along with it.
					spriteTransforms[i].SetParent(myTransform);
				}
			}
			
			if (timeCounter > duration)
			{
				if (looping == true)
				{
					Emit(useHSLColor);
				}
				else if (doNotDestroy == true)
				{
					isActive = false;
					myGameObject.SetActive(false);
				}
				else
				{
					// The lifetime loop above ran first this frame and no lifetime exceeds
					// duration, so every emitted particle is already reparented and goes with the
					// emitter.
					Destroy(myGameObject);
				}
			}
		}
	}
}
