/*
 * Spawns visual effects: tree-leaf and trade effects come from two fixed-size pools reused in
 * round-robin order, while prize, achievement, replicator, blueprint and background effects are
 * fresh prefab instances. MyStart allocates both pools, and each pooled method calls it first when
 * Start has not yet run, so they work before Start. A pool slot gets a new instance only while it
 * is empty; later calls reuse that instance.
 */
using UnityEngine;

public class ParticleManager : MonoBehaviour
{
	bool isStarted = false;

	public GameObject changeBackgroundParticlePrefab;
	public GameObject diceFlashParticlePrefab;
	public GameObject collectItemEffectPrefab;
	public GameObject levelUpStarsPrefab;
	
	private Transform[] treeLeafsTransfroms;
	public GameObject treeLeafsPrefab;
	private Vector3 treeLeafsLocalPosition = new Vector3(-0.13f, -0.1f, 0f);
	/// <summary>
	/// Next pool slot to give a tree that has no leaf effect yet; it wraps from 19 back to 0.
	/// </summary>
	private int treeLeafsAnimationIndex = 0;
	/// <summary>
	/// Slot used by the current call, plus a flag for whether the call took a fresh slot and must
	/// advance the index above.
	/// </summary>
	private int treeLeafsAnimationCurrentIndex = 0;
	private int treeLeafsAnimationMaxCount = 20;
	private bool increaseTreeLeafsAnimationIndex = false;
	
	public GameObject tradeVisualizationPrefab;
	private TradeVisualization[] tradeVisualizations;
	/// <summary>
	/// Starts at -1 so the first trade visualization uses slot 0.
	/// </summary>
	private int tradeVisualizationsCurrentIndex = -1;
	private int tradeVisualizationsMaxCount = 10;

	public GameObject claimPrize1;
	public GameObject claimPrize2;
	public GameObject achiementStar;
	public GameObject replicatorClaim;
	public GameObject blueprintTransform;

	void Start()
	{
		if (!isStarted)
		{
			MyStart();
		}
	}

	void MyStart()
	{
		treeLeafsTransfroms = new Transform[treeLeafsAnimationMaxCount];
		tradeVisualizations = new TradeVisualization[tradeVisualizationsMaxCount];
		isStarted = true;
	}

	public void DoTreeLeafsAnimation(Transform parentTransform, int currentStep)
	{
		if (!isStarted)
		{
			MyStart();
		}

		// A tree already holding a leaf effect reuses that effect's slot through its stored
		// arrayIndex, so repeated calls on one tree take no new slot.
		if (parentTransform.Find(ConfigData.treeLeafsEffectName) != null)
		{
			treeLeafsAnimationCurrentIndex = parentTransform.Find(ConfigData.treeLeafsEffectName).GetComponent<TreeLeafsAnimation>().arrayIndex;
			increaseTreeLeafsAnimationIndex = false;
		}
		else
		{
			treeLeafsAnimationCurrentIndex = treeLeafsAnimationIndex;
			increaseTreeLeafsAnimationIndex = true;
		}

		if (treeLeafsTransfroms[treeLeafsAnimationCurrentIndex] == null)
		{
			GameObject treeLeafsGameObject = (GameObject)GameObject.Instantiate(ControllerHelper.particleManager.treeLeafsPrefab,
			                                                                    Vector3.zero,
			                                                                    ControllerHelper.particleManager.treeLeafsPrefab.transform.rotation);
			// The name lets the Find check above recognise this effect on a later call.
			treeLeafsGameObject.name = ConfigData.treeLeafsEffectName;
			treeLeafsTransfroms[treeLeafsAnimationCurrentIndex] = treeLeafsGameObject.transform;
		}

		// Reparenting moves a reused instance off its previous tree: after 20 distinct trees the
		// index wraps and slot 0's effect jumps to the 21st tree.
		treeLeafsTransfroms[treeLeafsAnimationCurrentIndex].SetParent(parentTransform);
		treeLeafsTransfroms[treeLeafsAnimationCurrentIndex].localPosition = treeLeafsLocalPosition;
		treeLeafsTransfroms[treeLeafsAnimationCurrentIndex].GetComponent<TreeLeafsAnimation>().Activate(currentStep, treeLeafsAnimationCurrentIndex);

		if (increaseTreeLeafsAnimationIndex == true)
		{
			treeLeafsAnimationIndex++;
			if (treeLeafsAnimationIndex >= treeLeafsAnimationMaxCount)
			{
				treeLeafsAnimationIndex = 0;
			}
		}
	}

	public void DoTradeVisualization(string player1ID, string player2ID,
	                                 PlayerData.InventoryKey[] player1Items, PlayerData.InventoryKey[] player2Items)
	{
		if (!isStarted)
		{
			MyStart();
		}

		// Advances before use and wraps at 10, so calls use slots 0 to 9 and the 11th call
		// reactivates slot 0's visualization.
		tradeVisualizationsCurrentIndex++;
		if (tradeVisualizationsCurrentIndex >= tradeVisualizationsMaxCount)
		{
			tradeVisualizationsCurrentIndex = 0;
		}
		
		if (tradeVisualizations[tradeVisualizationsCurrentIndex] == null)
		{
			GameObject tradeVisualizationGameObject = (GameObject)Instantiate(tradeVisualizationPrefab, Vector3.zero, Quaternion.identity);
			tradeVisualizations[tradeVisualizationsCurrentIndex] = tradeVisualizationGameObject.GetComponent<TradeVisualization>();
			// Each visualization keeps its slot number, set once at creation.
			tradeVisualizations[tradeVisualizationsCurrentIndex].myIndex = tradeVisualizationsCurrentIndex;
		}

		tradeVisualizations[tradeVisualizationsCurrentIndex].ActivateTradeVisualization(player1ID, player2ID,
		                                                                                player1Items, player2Items);
	}

	public GameObject DoClaimPrize1Effect(Transform target, Vector3 offset)
	{
		// Instantiate with a parent attaches the effect to target, so offset is relative to it;
		// the caller gets the instance and the manager keeps no reference.
		var currentClaimPrize1 = (GameObject)Instantiate(claimPrize1 , target);
		currentClaimPrize1.transform.localPosition = offset;
		ParticleSystem myPs = currentClaimPrize1.GetComponent<ParticleSystem>();
		return currentClaimPrize1;
	}

	public GameObject DoClaimPrize2Effect(Transform target, Vector3 offset)
	{
		var currentClaimPrize2 = (GameObject)Instantiate(claimPrize2 , target);
		currentClaimPrize2.transform.localPosition = offset;
		ParticleSystem myPs = currentClaimPrize2.GetComponent<ParticleSystem>();
		return currentClaimPrize2;
	}

	public GameObject DoAchievementStarEffect(Transform target, Vector3 offset)
	{
		var currentAchiementStar = (GameObject)Instantiate(achiementStar , target);
		currentAchiementStar.transform.localPosition = offset;
		ParticleSystem myPs = currentAchiementStar.GetComponent<ParticleSystem>();
		return currentAchiementStar;
	}

	public GameObject DoReplicatorClaimEffect(Transform target, Vector3 offset)
	{
		var currentReplicatorClaim = (GameObject)Instantiate(replicatorClaim , target);
		currentReplicatorClaim.transform.localPosition = offset;
		return currentReplicatorClaim;
	}

	public GameObject DoBlueprintTransformEffect(Transform target, Vector3 offset)
	{
		var currentBlueprintTransform = (GameObject)Instantiate(blueprintTransform , target);
		currentBlueprintTransform.transform.localPosition = offset;
		return currentBlueprintTransform;
	}

	public void DoChangeBackgroundEffect(Transform playerTransfrom)
	{
		if (playerTransfrom != null)
		{
			// Spawned unparented at a world position 0.16 above the player, with the prefab's own
			// rotation, using the prefab held by ControllerHelper.particleManager.
			Instantiate(ControllerHelper.particleManager.changeBackgroundParticlePrefab,
			            playerTransfrom.position + new Vector3(0f, 0.16f, 0f),
			            ControllerHelper.particleManager.changeBackgroundParticlePrefab.transform.rotation);
		}
	}
}
