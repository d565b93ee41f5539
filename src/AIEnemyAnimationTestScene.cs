/*
 * Edit-mode harness for previewing enemy animations: it spawns one enemy from a prefab, freezes it
 * on a chosen animation frame, and removes enemies again. Both ControllerHelper and ConfigData are
 * initialised before the animator is driven, because the game's normal startup does not run here.
 * InstantiateNewAiEnemy must be called before PlayAnimation, since PlayAnimation only acts once
 * aiEnemyAnimator is set. All destruction uses DestroyImmediate, because Unity does not allow
 * deferred Destroy outside play mode.
 */
using System;
using UnityEngine;

/// <summary>
/// ExecuteInEditMode makes Awake run in the editor, so ControllerHelper is ready before any
/// inspector-driven call.
/// </summary>
[ExecuteInEditMode]
public class AIEnemyAnimationTestScene : MonoBehaviour
{
	private void Awake()
	{
		ControllerHelper.Init();
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// Poses the current enemy on one frame and caches the frame count that the animator returns,
	/// for GetCurrentAnimationFrameCount.
	/// </summary>
	public void PlayAnimation(AIEnemyAnimationAnimationNames animation, int frameNumber)
	{
		// The static flag limits ConfigData.Init to once per loaded domain, however many times the
		// animation is changed.
		if (!AIEnemyAnimationTestScene.isConfigDataInited)
		{
			ConfigData.Init();
			AIEnemyAnimationTestScene.isConfigDataInited = true;
		}
		ControllerHelper.Init();
		if (this.aiEnemyAnimator != null)
		{
			// The spawn offset of (0, 0.16, 0) is passed again here, so the posed enemy stays
			// where InstantiateNewAiEnemy placed it.
			this.currentAnimationFrameCount = this.aiEnemyAnimator.GoToFrameAndStayThere(animation, frameNumber, new Vector3(0f, 0.16f, 0f), false);
		}
	}

	public int GetCurrentAnimationFrameCount()
	{
		return this.currentAnimationFrameCount;
	}

	/// <summary>
	/// Replaces the current enemy with a fresh one of aiEnemyType, loaded by its enum name from the
	/// Resources path. Nothing is spawned if the prefab is missing.
	/// </summary>
	public void InstantiateNewAiEnemy()
	{
		this.DestroyCurrentAIEnemy();
		GameObject prefab = Resources.Load("Prefabs/AIEnemies/" + this.aiEnemyType.ToString()) as GameObject;
		if (prefab != null)
		{
			GameObject spawnedEnemy = UnityEngine.Object.Instantiate<GameObject>(prefab, new Vector3(0f, 0.16f, 0f), prefab.transform.rotation);
			if (spawnedEnemy != null)
			{
				this.aiEnemyGameObject = spawnedEnemy;
				this.aiEnemyAnimator = this.aiEnemyGameObject.GetComponent<AIEnemyAnimator>();
				// These setup calls run in this order, so the AI base is set before the enemy is
				// activated and its sprite renderers are coloured.
				this.aiEnemyGameObject.GetComponent<AIEnemyMonoBehaviourBase>().AwakeHelper();
				this.aiEnemyGameObject.GetComponent<AIEnemyMonoBehaviourBase>().SetAIBase(AIDataFactory.SpawnAIBase(this.aiEnemyType));
				this.aiEnemyGameObject.GetComponent<AIEnemyMonoBehaviourBase>().ActivateAIEnemy();
				this.aiEnemyGameObject.GetComponent<AIEnemyMonoBehaviourBase>().InitSpriteRenderers();
				this.aiEnemyGameObject.GetComponent<AIEnemyMonoBehaviourBase>().SetColorToNormal();
			}
		}
	}

	public void DestroyCurrentAIEnemy()
	{
		if (this.aiEnemyGameObject != null)
		{
			UnityEngine.Object.DestroyImmediate(this.aiEnemyGameObject);
		}
	}

	/// <summary>
	/// Also clears enemies left over from earlier spawns by finding every object tagged "AIEnemy",
	/// not only the tracked one.
	/// </summary>
	public void DestroyALlAIEnemies()
	{
		this.DestroyCurrentAIEnemy();
		GameObject[] aiEnemies = GameObject.FindGameObjectsWithTag("AIEnemy");
		if (aiEnemies != null)
		{
			int i = 0;
			while (i < aiEnemies.Length)
			{
				if (aiEnemies[i] != null)
				{
					UnityEngine.Object.DestroyImmediate(aiEnemies[i]);
				}
				i++;
			}
		}
	}

	/// <summary>
	/// NonSerialized keeps the spawned instance from being saved with the scene.
	/// </summary>
	[NonSerialized]
	[HideInInspector]
	public GameObject aiEnemyGameObject;

	public AIEnemyAnimator aiEnemyAnimator;

	public AIEnemyType aiEnemyType;

	public AIEnemyAnimationAnimationNames aiEnemyAnimation = AIEnemyAnimationAnimationNames.Idle;

	private AIEnemyAnimationAnimationNames currentAnimation;

	[NonSerialized]
	[HideInInspector]
	public int frameNumber;

	private int currentAnimationFrameCount;

	private int currentFrameNumber;

	private static bool isConfigDataInited = false;
}
