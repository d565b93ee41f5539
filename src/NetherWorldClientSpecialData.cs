/*
 * Holds Nether world score data: world totals seeded from server values, plus per-player kills,
 * deaths and finish flags. InitializeEventData seeds the counters. Setters, Add* methods and event
 * hooks then update them, and getters read them for display. Per-player entries are created on
 * first use, so lookups for unknown ids return zero, false or the full lives count.
 */
using System.Collections.Generic;

public class NetherWorldClientSpecialData : WorldClientSpecialData
{
	public NetherWorldClientSpecialData()
	{
	}

	/// <summary>
	/// Exactly nine values are accepted, in this order: gems, XP, keys, total keys, kills, total
	/// enemies, total gift boxes, exit bonus, max lives. Any other input is logged, and the fields
	/// are left unchanged.
	/// </summary>
	public override void InitializeEventData(object rawData)
	{
		List<int> values = rawData as List<int>;
		if (values != null && values.Count == 9)
		{
			this.gemsCollected = values[0];
			this.xpCollected = values[1];
			this.keysCollected = values[2];
			this.totalKeys = values[3];
			this.enemiesKilled = values[4];
			this.totalEnemies = values[5];
			this.totalGiftBoxes = values[6];
			this.exitBonus = values[7];
			this.maxLives = values[8];
			// Gift boxes and crystals are not part of the input and restart at zero on each
			// initialisation.
			this.giftBoxesCollected = (this.crystalsCollected = 0);
			return;
		}
		UnityEngine.Debug.LogError("Faulty input: " + rawData);
	}

	public int GetGiftBoxesCollected()
	{
		return this.giftBoxesCollected;
	}

	public int GetTotalGiftBoxes()
	{
		return this.totalGiftBoxes;
	}

	public int GetCrystalsCollected()
	{
		return this.crystalsCollected;
	}

	public int GetExitBonus()
	{
		return this.exitBonus;
	}

	public int GetTotalGemsCollected()
	{
		return this.gemsCollected;
	}

	public int GetTotalXPCollected()
	{
		return this.xpCollected;
	}

	public int GetTotalKeysCollected()
	{
		return this.keysCollected;
	}

	public int GetTotalEnemiesKilled()
	{
		return this.enemiesKilled;
	}

	public int GetTotalKeys()
	{
		return this.totalKeys;
	}

	public int GetTotalEnemies()
	{
		return this.totalEnemies;
	}

	public int GetPlayerKills(string id)
	{
		if (this.playerStats != null && this.playerStats.ContainsKey(id))
		{
			return this.playerStats[id].kills;
		}
		return 0;
	}

	public int GetPlayerDeaths(string id)
	{
		if (this.playerStats != null && this.playerStats.ContainsKey(id))
		{
			return this.playerStats[id].deaths;
		}
		return 0;
	}

	public int GetMaxLives()
	{
		return this.maxLives;
	}

	/// <summary>
	/// Lives left is maxLives minus this player's deaths. For example, maxLives 3 with 1 death
	/// gives 2. An unknown id has lost no lives yet.
	/// </summary>
	public int GetPlayerLivesLeft(string id)
	{
		if (this.playerStats != null && this.playerStats.ContainsKey(id))
		{
			return this.maxLives - this.playerStats[id].deaths;
		}
		return this.maxLives;
	}

	public bool HasPlayerFinished(string id)
	{
		return this.playerStats != null && this.playerStats.ContainsKey(id) && this.playerStats[id].finished;
	}

	public void SetKeysCollected(int current, int max)
	{
		this.keysCollected = current;
		this.totalKeys = max;
	}

	public void SetExperienceTotal(int totalXP)
	{
		this.xpCollected = totalXP;
	}

	public void SetGemAmountTotal(int totalGems)
	{
		this.gemsCollected = totalGems;
	}

	/// <summary>
	/// Raises both the world kill total and this player's own kill count, so enemiesKilled can
	/// exceed the value that was seeded.
	/// </summary>
	public void AddPlayerKill(string id)
	{
		if (this.playerStats == null)
		{
			this.playerStats = new Dictionary<string, NetherWorldClientSpecialData.PlayerStats>();
		}
		if (!this.playerStats.ContainsKey(id))
		{
			this.playerStats[id] = new NetherWorldClientSpecialData.PlayerStats();
		}
		this.enemiesKilled++;
		this.playerStats[id].kills++;
	}

	public void AddPlayerDeath(string id)
	{
		if (this.playerStats == null)
		{
			this.playerStats = new Dictionary<string, NetherWorldClientSpecialData.PlayerStats>();
		}
		if (!this.playerStats.ContainsKey(id))
		{
			this.playerStats[id] = new NetherWorldClientSpecialData.PlayerStats();
		}
		this.playerStats[id].deaths++;
	}

	/// <summary>
	/// Every non-null opened box counts once. Boxes holding NetherCrystal also add their item
	/// amount to the crystal total.
	/// </summary>
	public sealed override void EventGiftBoxAccessed(BasicTypes.Vector2i mapPoint, CollectableData items)
	{
		if (items != null)
		{
			this.giftBoxesCollected++;
			if (items.blockType == World.BlockType.NetherCrystal)
			{
				this.crystalsCollected += items.amount;
			}
		}
	}

	public override void EventPlayerComplete(string id)
	{
		if (this.playerStats == null)
		{
			this.playerStats = new Dictionary<string, NetherWorldClientSpecialData.PlayerStats>();
		}
		if (!this.playerStats.ContainsKey(id))
		{
			this.playerStats[id] = new NetherWorldClientSpecialData.PlayerStats();
		}
		this.playerStats[id].finished = true;
	}

	private int gemsCollected;

	private int xpCollected;

	private int keysCollected;

	private int totalKeys;

	private int enemiesKilled;

	private int totalEnemies;

	private int giftBoxesCollected;

	private int totalGiftBoxes;

	private int crystalsCollected;

	private int exitBonus;

	private int maxLives;

	/// <summary>
	/// Keyed by player id and created lazily by the first kill, death or completion event.
	/// </summary>
	private Dictionary<string, NetherWorldClientSpecialData.PlayerStats> playerStats;

	/// <summary>
	/// Per-player counters, all starting at zero and not finished.
	/// </summary>
	private class PlayerStats
	{
		public PlayerStats()
		{
			this.kills = (this.deaths = 0);
			this.finished = false;
		}

		public int kills;

		public int deaths;

		public bool finished;
	}
}
