/*
 * Keeps sprites loaded from Resources in one static dictionary keyed by path, so repeated requests
 * for the same path reuse the object. The per-event methods map an event type to fixed path sets
 * and return null for any other type. Both the array and single loaders share that cache.
 * UnloadCustomAssets unloads every cached sprite and drops the dictionary, which the next load
 * rebuilds lazily. The result sprite comes from block sprites in genericStorage instead of the
 * cache, so unloading leaves it alone.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

public static class WorldRandomEventSpriteLoader
{
	/// <summary>
	/// Null until the first load and null again after UnloadCustomAssets.
	/// </summary>
	private static Dictionary<string, Sprite> loadedSprites = null;
	
	#region Claim Popup Sprites
	
	#region St. Patrick's
	
	/// <summary>
	/// Header frames for Claim popups; the end frames below are used for GenericInfo popups.
	/// </summary>
	private static readonly string[] stPatricksStartSprites = {
		"Textures/WorldRandomEvent/StPatricks/eventLaunch_stPatrciks_frame1",
		"Textures/WorldRandomEvent/StPatricks/eventLaunch_stPatrciks_frame2",
		"Textures/WorldRandomEvent/StPatricks/eventLaunch_stPatrciks_frame3",
		"Textures/WorldRandomEvent/StPatricks/eventLaunch_stPatrciks_frame4",
	};
	
	private static readonly string[] stPatricksEndSprites = {
		"Textures/WorldRandomEvent/StPatricks/eventFailed_stPatrciks_frame1",
		"Textures/WorldRandomEvent/StPatricks/eventFailed_stPatrciks_frame2",
		"Textures/WorldRandomEvent/StPatricks/eventFailed_stPatrciks_frame3",
		"Textures/WorldRandomEvent/StPatricks/eventFailed_stPatrciks_frame4",
	};
		
	private static readonly string stPatricksAdRewardSprite = "Textures/WorldRandomEvent/StPatricks/stPatrick_EventPrize_AdBonus1_clover";
	private static readonly string stPatricksEventRewardSprite = "Textures/WorldRandomEvent/StPatricks/stPatrick_EventPrize_clover";
	private static readonly string stPatricksMainMenuButtonSprite = "Textures/WorldRandomEvent/StPatricks/Menu_specialEvent_StPatricks";

	#endregion

	#region Summer
	
	private static readonly string[] summerStartSprites = {
		"Textures/WorldRandomEvent/Summer/eventLaunch_Summer_frame01",
		"Textures/WorldRandomEvent/Summer/eventLaunch_Summer_frame02",
		"Textures/WorldRandomEvent/Summer/eventLaunch_Summer_frame03",
		"Textures/WorldRandomEvent/Summer/eventLaunch_Summer_frame04"
	};
	
	private static readonly string[] summerEndSprites = {
		"Textures/WorldRandomEvent/Summer/eventFailed_Summer_frame01",
		"Textures/WorldRandomEvent/Summer/eventFailed_Summer_frame02",
		"Textures/WorldRandomEvent/Summer/eventFailed_Summer_frame03",
		"Textures/WorldRandomEvent/Summer/eventFailed_Summer_frame04",
	};
		
	private static readonly string summerAdRewardSprite = "Textures/WorldRandomEvent/Summer/Summer_EventPrize_AdBonus1_clover";
	private static readonly string summerEventRewardSprite = "Textures/WorldRandomEvent/Summer/Summer_EventPrize_clover";
	private static readonly string summerMainMenuButtonSprite = "Textures/WorldRandomEvent/Summer/Menu_specialEvent_Summer";

	#endregion
	
	/// <summary>
	/// Returns null for a null path array; otherwise the result matches the input order. A path
	/// that loads as null is still cached, so it is not tried again until the next unload.
	/// </summary>
	public static Sprite[] LoadSprites(string[] spritePaths)
	{
		if (loadedSprites == null)
		{
			loadedSprites = new Dictionary<string, Sprite>();
		}
		Sprite[] loadedSpritesArray = null;
		if (spritePaths != null)
		{
			loadedSpritesArray = new Sprite[spritePaths.Length];
			for (int i = 0; i < spritePaths.Length; i++)
			{
				// A cache hit reuses the sprite without a new Resources.Load, so four paths
				// requested twice load only four sprites.
				if (!loadedSprites.ContainsKey(spritePaths[i]))
				{
					loadedSpritesArray[i] = Resources.Load<Sprite>(spritePaths[i]);
					loadedSprites[spritePaths[i]] = loadedSpritesArray[i];
				}
				else
				{
					loadedSpritesArray[i] = loadedSprites[spritePaths[i]];
				}
			}
		}
		return loadedSpritesArray;
	}
	
	/// <summary>
	/// Single-path form of LoadSprites with the same caching; a null path returns null without
	/// touching the cache.
	/// </summary>
	public static Sprite LoadSprite(string spritePath)
	{
		if (loadedSprites == null)
		{
			loadedSprites = new Dictionary<string, Sprite>();
		}
		Sprite loadedSpriteObj = null;
		if (spritePath != null)
		{
			if (!loadedSprites.ContainsKey(spritePath))
			{
				loadedSpriteObj = Resources.Load<Sprite>(spritePath);
				loadedSprites[spritePath] = loadedSpriteObj;
			}
			else
			{
				loadedSpriteObj = loadedSprites[spritePath];
			}
		}
		return loadedSpriteObj;
	}

	public static Sprite[] LoadEventStartSprites(WorldRandomEventType type)
	{
		if (type == WorldRandomEventType.StPatricks)
		{
			return LoadSprites(stPatricksStartSprites);
		}
		if (type == WorldRandomEventType.Summer)
		{
			return LoadSprites(summerStartSprites);
		}
		return null;
	}
	
	public static Sprite[] LoadEventEndSprites(WorldRandomEventType type)
	{
		if (type == WorldRandomEventType.StPatricks)
		{
			return LoadSprites(stPatricksEndSprites);
		}
		if (type == WorldRandomEventType.Summer)
		{
			return LoadSprites(summerEndSprites);
		}
		return null;
	}
	
	/// <summary>
	/// Null entries are skipped. After this call the cache is gone, so the next load of any path
	/// reads it from Resources again.
	/// </summary>
	public static void UnloadCustomAssets()
	{
		if (loadedSprites != null)
		{
			foreach (var loadedSpritePathAndObj in loadedSprites)
			{
				if (loadedSpritePathAndObj.Value != null)
				{
					Resources.UnloadAsset(loadedSpritePathAndObj.Value);
				}
			}

			loadedSprites.Clear();
		}

		loadedSprites = null;
	}
	
	#endregion
	
	#region Reward Popup Sprites

	public static Sprite LoadEventAdRewardSprite(WorldRandomEventType eventType)
	{
		if (eventType == WorldRandomEventType.StPatricks)
		{
			return LoadSprite(stPatricksAdRewardSprite);
		}
		if (eventType == WorldRandomEventType.Summer)
		{
			return LoadSprite(summerAdRewardSprite);
		}
		return null;
	}

	/// <summary>
	/// Claim popups get the start frames and any other popup type gets the end frames.
	/// </summary>
	public static Sprite[] LoadEventRewardHeaderSprites(WorldRandomEventType eventType, WorldRandomEventRewardClaimUI.ClaimPopupType type = WorldRandomEventRewardClaimUI.ClaimPopupType.Claim)
	{
		if (eventType == WorldRandomEventType.StPatricks)
		{
			if (type == WorldRandomEventRewardClaimUI.ClaimPopupType.Claim)
			{
				return LoadSprites(stPatricksStartSprites);
			}

			return LoadSprites(stPatricksEndSprites);
		}
		if (eventType == WorldRandomEventType.Summer)
		{
			if (type == WorldRandomEventRewardClaimUI.ClaimPopupType.Claim)
			{
				return LoadSprites(summerStartSprites);
			}

			return LoadSprites(summerEndSprites);
		}
		return null;
	}
	
	public static Sprite LoadEventRewardSprite(WorldRandomEventType eventType)
	{
		if (eventType == WorldRandomEventType.StPatricks)
		{
			return LoadSprite(stPatricksEventRewardSprite);
		}
		if (eventType == WorldRandomEventType.Summer)
		{
			return LoadSprite(summerEventRewardSprite);
		}
		return null;
	}
	
	/// <summary>
	/// Uses the block sprite for the event type rather than a Resources path, so this sprite never
	/// enters the cache.
	/// </summary>
	public static Sprite LoadEventResultSprite(WorldRandomEventType eventType)
	{
		if (eventType == WorldRandomEventType.StPatricks)
		{
			return ControllerHelper.genericStorage.GetBlockSprite(World.BlockType.PotOfGems);
		}
		if (eventType == WorldRandomEventType.Summer)
		{
			return ControllerHelper.genericStorage.GetBlockSprite(World.BlockType.BreakableItemQuestSummer);
		}
		return null;
	}

	#endregion
	
	#region Menu Sprites

	public static Sprite LoadEventMainMenuButtonSprite(WorldRandomEventType eventType)
	{
		if (eventType == WorldRandomEventType.StPatricks)
		{
			return LoadSprite(stPatricksMainMenuButtonSprite);
		}
		if (eventType == WorldRandomEventType.Summer)
		{
			return LoadSprite(summerMainMenuButtonSprite);
		}
		// Both Halloween event types share one menu button sprite.
		if (eventType == WorldRandomEventType.HalloweenTower || eventType == WorldRandomEventType.HalloweenSpirits)
		{
			return LoadSprite(halloweenMainMenuButtonSprite);
		}
		return null;
	}

	/// <summary>
	/// Static field initializers all run before any static member is first used, so this value is
	/// set before the method above can read it.
	/// </summary>
	private static readonly string halloweenMainMenuButtonSprite = "Textures/WorldRandomEvent/Halloween/menu_specialEvent_Halloween";

	#endregion
}
