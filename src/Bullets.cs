/*
 * The bullets of the gun a player holds, on the gun effect of the player's top arm (the muzzle).
 * SetBullet picks the bullet of the held block type from bulletsArray (its sprite and speed; other
 * types shoot defaultMoveSpeed bullets without a sprite). ShootBullet flies one bullet from the
 * muzzle to a world point in a straight line, then hides it; bullets are kept for reuse.
 * GetBulletLifeTime is how long a bullet takes from the muzzle to a world point, which the player
 * waits before the hit lands.
 */
using System.Collections.Generic;
using UnityEngine;

public class Bullets : MonoBehaviour
{
	[System.Serializable]
	public class BulletsArray
	{
		public World.BlockType blockType;
		public Sprite sprite;
		public float moveSpeed;
		public string helper = string.Empty;
	}

	public BulletsArray[] bulletsArray = new BulletsArray[0];
	public float defaultMoveSpeed = 20f;

	private Sprite currentSprite;
	private float currentMoveSpeed;

	private readonly List<Transform> bulletTransforms = new List<Transform>();
	private readonly List<Vector3> bulletTargets = new List<Vector3>();

	private void Awake()
	{
		currentMoveSpeed = defaultMoveSpeed;
	}

	public void SetBullet(World.BlockType blockType)
	{
		currentSprite = null;
		currentMoveSpeed = defaultMoveSpeed;

		for (int i = 0; i < bulletsArray.Length; i++)
		{
			if (bulletsArray[i].blockType == blockType)
			{
				currentSprite = bulletsArray[i].sprite;
				currentMoveSpeed = bulletsArray[i].moveSpeed;
				return;
			}
		}
	}

	public float GetBulletLifeTime(Vector3 targetPosition)
	{
		return Vector2.Distance(transform.position, targetPosition) / currentMoveSpeed;
	}

	public void ShootBullet(float targetPositionX, float targetPositionY)
	{
		int index = GetFreeBulletIndex();
		bulletTransforms[index].position = transform.position;
		bulletTransforms[index].GetComponent<SpriteRenderer>().sprite = currentSprite;
		bulletTransforms[index].gameObject.SetActive(true);
		bulletTargets[index] = new Vector3(targetPositionX, targetPositionY, transform.position.z);
	}

	private int GetFreeBulletIndex()
	{
		for (int i = 0; i < bulletTransforms.Count; i++)
		{
			if (!bulletTransforms[i].gameObject.activeSelf)
			{
				return i;
			}
		}

		GameObject bullet = new GameObject("Bullet");
		SpriteRenderer bulletRenderer = bullet.AddComponent<SpriteRenderer>();
		SpriteRenderer muzzleRenderer = GetComponent<SpriteRenderer>();
		if (muzzleRenderer != null)
		{
			bulletRenderer.sortingLayerName = muzzleRenderer.sortingLayerName;
			bulletRenderer.sortingOrder = muzzleRenderer.sortingOrder;
		}
		bulletTransforms.Add(bullet.transform);
		bulletTargets.Add(Vector3.zero);
		return bulletTransforms.Count - 1;
	}

	private void Update()
	{
		for (int i = 0; i < bulletTransforms.Count; i++)
		{
			if (bulletTransforms[i].gameObject.activeSelf)
			{
				bulletTransforms[i].position = Vector3.MoveTowards(bulletTransforms[i].position, bulletTargets[i], currentMoveSpeed * Time.deltaTime);
				if (bulletTransforms[i].position == bulletTargets[i])
				{
					bulletTransforms[i].gameObject.SetActive(false);
				}
			}
		}
	}

	private void OnDestroy()
	{
		for (int i = 0; i < bulletTransforms.Count; i++)
		{
			if (bulletTransforms[i] != null)
			{
				Destroy(bulletTransforms[i].gameObject);
			}
		}
	}
}
