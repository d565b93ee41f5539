using System.Collections.Generic;

public class HalloweenTowerClientSpecialData : WorldClientSpecialData
{
	public HalloweenTowerClientSpecialData()
	{
	}

	public override void InitializeEventData(object rawData)
	{
		List<int> list = rawData as List<int>;
		if (list != null && list.Count > 0 && list.Count % 2 != 0)
		{
			this.towerMaxY = list[0];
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
		for (int i = 1; i + 1 < list.Count; i += 2)
		{
			this.giftBoxModuleData.Add(new BasicTypes.Vector2i(list[i], list[i + 1]));
		}
		this.finalBoxesAccessed = 0;
	}

	public sealed override void EventGiftBoxAccessed(BasicTypes.Vector2i mapPoint, CollectableData items)
	{
		for (int i = 0; i < this.giftBoxModuleData.Count || (i == 0 && mapPoint.y > this.towerMaxY); i++)
		{
			bool flag = mapPoint.y > this.towerMaxY;
			if (flag || (this.giftBoxModuleData[i].x <= mapPoint.y && mapPoint.y < this.giftBoxModuleData[i].x + this.giftBoxModuleData[i].y))
			{
				if (this.accessedBoxes == null)
				{
					this.accessedBoxes = new List<CollectableData>();
				}
				this.accessedBoxes.Add(items);
				if (flag)
				{
					this.finalBoxesAccessed++;
					World world = ControllerHelper.worldController.world;
					BasicTypes.Vector2i[] array;
					world.GetItemsOfTypeInArea<IGiftBox>(0, this.towerMaxY, world.worldSizeX, world.worldSizeY - this.towerMaxY, out array);
					if (array != null && this.finalBoxesAccessed >= array.Length)
					{
						ControllerHelper.gameplayUI.StartCoroutine(ControllerHelper.gameplayUI.ShowResultsUI(false));
					}
				}
				break;
			}
		}
	}

	public sealed override void EventPlayerDied(BasicTypes.Vector2i mapPoint)
	{
		this.playerDeathCoordinate = new BasicTypes.Vector2i?(mapPoint);
	}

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
