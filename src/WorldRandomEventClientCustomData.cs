/*
 * Tracks client-side progress in a tower event. The subclass is set up from a flat int list that
 * holds the tower's top Y followed by (start Y, height) pairs for gift-box bands. It records a
 * gift-box opening when the box lies inside a band or above the top. Openings above the top are
 * counted, and once that count reaches the number of gift boxes above the top, the results UI
 * coroutine starts. InitializeEventData must run before EventGiftBoxAccessed, which reads the band
 * list.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using BasicTypes;
using UnityEngine;
using Object = UnityEngine.Object;

public abstract class WorldRandomEventClientCustomData
{
    public abstract void InitializeEventData(object rawData);
    public virtual void EventPlayerDied(Vector2i mapPoint) {}
    public virtual void EventGiftBoxAccessed(Vector2i mapPoint, CollectableData items) {}
}

public class HalloweenTowerClientCustomData : WorldRandomEventClientCustomData
{
    private Vector2i? playerDeathCoordinate;
    private int towerMaxY;
    private List<Vector2i> giftBoxModuleData;
    private List<CollectableData> accessedBoxes;
    private int finalBoxesAccessed;

    public override void InitializeEventData(object rawData)
    {
        List<int> rawDatas = rawData as List<int>;
        // An odd count means one top Y plus whole pairs; for example, [50, 10, 5] gives a top of
        // 50 and one band covering y 10 to 14.
        if (rawDatas != null && rawDatas.Count > 0 && rawDatas.Count % 2 != 0)
        {
            towerMaxY = rawDatas[0];
            // The list is created only when it is null, so a second call adds to the bands already
            // stored.
            if (giftBoxModuleData == null)
                giftBoxModuleData = new List<Vector2i>();
        }
        else
        {
            Debug.LogError("Faulty input: " + rawData);
            return;
        }

        for (int i = 1; i < rawDatas.Count; i += 2)
            if (i + 1 < rawDatas.Count)
                giftBoxModuleData.Add(new Vector2i(rawDatas[i],rawDatas[i + 1]));

        finalBoxesAccessed = 0;
    }

    public sealed override void EventGiftBoxAccessed(Vector2i mapPoint, CollectableData items)
    {
        // The extra condition runs the loop once at i = 0 for points above the top, even when no
        // bands exist.
        for (int i = 0; i < giftBoxModuleData.Count || (i == 0 && mapPoint.y > towerMaxY); i++)
        {
            bool onlyConsiderSecondPart = mapPoint.y > towerMaxY;
            // The band test is half-open: the start is included and start + height is excluded.
            if (!(onlyConsiderSecondPart || (giftBoxModuleData[i].x <= mapPoint.y && mapPoint.y < (giftBoxModuleData[i].x + giftBoxModuleData[i].y))))
                continue;

            if (accessedBoxes == null)
                accessedBoxes = new List<CollectableData>();

            accessedBoxes.Add(items);

            if (onlyConsiderSecondPart)
            {
                finalBoxesAccessed++;
                World world = ControllerHelper.worldController.world;
                // Searches the full world width from towerMaxY to the world's top edge.
                world.GetItemsOfTypeInArea<IGiftBox>(0, towerMaxY, world.worldSizeX, (world.worldSizeY - towerMaxY), out Vector2i[] finalBoxes);
                if (finalBoxes != null && finalBoxesAccessed >= finalBoxes.Length)
                    ControllerHelper.gameplayUI.StartCoroutine(ControllerHelper.gameplayUI.ShowResultsUI());
            }
            // Stops after the first match, so overlapping bands record an opening only once.
            break;
        }
    }

    public sealed override void EventPlayerDied(Vector2i mapPoint)
    {
        playerDeathCoordinate = mapPoint;
    }

    public int GetPlayerCompletionPercentage()
    {
        if (!playerDeathCoordinate.HasValue)
            return 100;

        // Works out to deathY / towerMaxY; a death at y 30 with a top of 60 gives 50.
        float percentage = 1f / ((float)towerMaxY / (float)playerDeathCoordinate.Value.y);
        return (int)(percentage * 100f);
    }

    public CollectableData[] GetCollectedGiftBoxes()
    {
        // Returns null rather than an empty array when nothing has been recorded.
        if (accessedBoxes != null)
            return accessedBoxes.ToArray();
        
        return null;
    }
}
