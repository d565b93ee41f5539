/*
 * Tracks Halloween tower progress from event callbacks. It records which gift boxes were opened
 * and where the player died. When every gift box above the tower's top row has been opened, it
 * opens the results UI. InitializeEventData must run first, because it sets the tower height and
 * the row ranges that count as modules.
 */
using System.Collections.Generic;

public class HalloweenTowerClientSpecialData : WorldClientSpecialData
{
	public HalloweenTowerClientSpecialData()
	{
	}

	/// <summary>
	/// The input must hold an odd number of ints: towerMaxY followed by (startRow, height) pairs.
	/// For example, [300, 0, 100, 100, 150] gives towerMaxY 300 and modules covering rows 0–99 and
	/// 100–249. Modules are appended, so a second call adds to the existing list.
	/// </summary>
	public override void InitializeEventData(object rawData)
	{
		List<int> eventValues = rawData as List<int>;
		if (eventValues != null && eventValues.Count > 0 && eventValues.Count % 2 != 0)
		{
			this.towerMaxY = eventValues[0];
			if (this.giftBoxModuleData == null)
			{
				this.giftBoxModuleData = new List<BasicTypes.Vector2i>();
			}
		}
		else
		{
			global::UnityEngine.Debug.LogError("Faulty input: " + rawData);
			return;
		}
		for (int i = 1; i + 1 < eventValues.Count; i += 2)
		{
			this.giftBoxModuleData.Add(new BasicTypes.Vector2i(eventValues[i], eventValues[i + 1]));
		}
		this.finalBoxesAccessed = 0;
	}

	public sealed override void EventGiftBoxAccessed(BasicTypes.Vector2i mapPoint, CollectableData items)
	{
		// The extra "i == 0" term gives one pass when the module list is empty but the box lies
		// above the tower. isAboveTower is tested before the list is indexed.
		for (int i = 0; i < this.giftBoxModuleData.Count || (i == 0 && mapPoint.y > this.towerMaxY); i++)
		{
			bool isAboveTower = mapPoint.y > this.towerMaxY;
			if (isAboveTower || (this.giftBoxModuleData[i].x <= mapPoint.y && mapPoint.y < this.giftBoxModuleData[i].x + this.giftBoxModuleData[i].y))
			{
				if (this.accessedBoxes == null)
				{
					this.accessedBoxes = new List<CollectableData>();
				}
				this.accessedBoxes.Add(items);
				if (isAboveTower)
				{
					this.finalBoxesAccessed++;
					World world = ControllerHelper.worldController.world;
					BasicTypes.Vector2i[] finalGiftBoxes;
					// Counts the gift boxes in the band from towerMaxY to the world's top, across
					// the full width.
					world.GetItemsOfTypeInArea<IGiftBox>(0, this.towerMaxY, world.worldSizeX, world.worldSizeY - this.towerMaxY, out finalGiftBoxes);
					if (finalGiftBoxes != null && this.finalBoxesAccessed >= finalGiftBoxes.Length)
					{
						ControllerHelper.gameplayUI.StartCoroutine(ControllerHelper.gameplayUI.ShowResultsUI(false));
					}
				}
				// Stops after the first matching module, so each opened box is recorded only once.
				break;
			}
		}
	}

	public sealed override void EventPlayerDied(BasicTypes.Vector2i mapPoint)
	{
		this.playerDeathCoordinate = new BasicTypes.Vector2i?(mapPoint);
	}

	/// <summary>
	/// Returns 100 if no death was recorded. Otherwise the value reduces to deathY / towerMaxY *
	/// 100, truncated. For example, towerMaxY 200 and death at y 50 give 200/50 = 4, 1/4 = 0.25,
	/// and 25.
	/// </summary>
	public int GetPlayerCompletionPercentage()
	{
		if (this.playerDeathCoordinate == null)
		{
			return 100;
		}
		return (int)(1f / ((float)this.towerMaxY / (float)this.playerDeathCoordinate.Value.y) * 100f);
	}

	public CollectableData[] GetCollectedGiftBoxes()
	{
		if (this.accessedBoxes != null)
		{
			return this.accessedBoxes.ToArray();
		}
		return null;
	}

	private BasicTypes.Vector2i? playerDeathCoordinate;

	private int towerMaxY;

	private List<BasicTypes.Vector2i> giftBoxModuleData;

	private List<CollectableData> accessedBoxes;

	private int finalBoxesAccessed;
}
