/*
 * Registry of familiar food recipes, keyed by the food's block type and filled through
 * AddFamiliarFoodData. Each entry holds its required items, craft time in hours, an instant-buy
 * price and a stock flag. Time is turned into a gem cost by converting it to whole seconds and
 * passing it to ConfigData.CalculateTimeToGems.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class FamiliarFoodDatas
{
    public class FoodRequirementTuple
    {
        public PlayerData.InventoryKey itemType = PlayerData.InventoryKey.GetNoneBlockKey();
        public int requiredAmount;

        public FoodRequirementTuple(PlayerData.InventoryKey itemType, int amount)
        {
            this.itemType = itemType;
            this.requiredAmount = amount;
        }
    }

    public class FamiliarFoodData
    {
        World.BlockType resultBlockType;
        List<FoodRequirementTuple> itemRequirements = new List<FoodRequirementTuple>();
        int craftTimeInHours = short.MaxValue;
        int instantBuyPrice = short.MaxValue;
        bool usesStock = false;

        public FamiliarFoodData(World.BlockType foodBlockType, int craftTimeInHours, int instantBuyPrice, bool usesStock)
        {
            resultBlockType = foodBlockType;
            this.craftTimeInHours = craftTimeInHours;
            this.instantBuyPrice = instantBuyPrice;
            this.usesStock = usesStock;
        }

        public void AddRequiredItem(PlayerData.InventoryKey itemType, int amount)
        {
            this.itemRequirements.Add(new FoodRequirementTuple(itemType, amount));
        }

        public bool UsesStockPrice()
        {
            return usesStock;
        }

        public World.BlockType GetFoodBlockType()
        {
            return resultBlockType;
        }

        public List<FoodRequirementTuple> GetItemRequirements()
        {
            return itemRequirements;
        }

        public int GetInstantBuyPrice()
        {
            return instantBuyPrice;
        }

        /// <summary>
        /// Adds the gem cost of the full craft time to the base price, e.g. 2 hours becomes 7200
        /// seconds passed to CalculateTimeToGems, and that result is added to instantBuyPrice.
        /// </summary>
        public int GetInstantBuyPriceWithTimeAdded()
        {
            return instantBuyPrice + GetPriceForTimeReduction(TimeSpan.FromHours(craftTimeInHours).Ticks);
        }

        public int GetTotalTimeRequiredToCraftInHours()
        {
            return craftTimeInHours;
        }
    }

    static Dictionary<World.BlockType, FamiliarFoodData> familiarFoods = new Dictionary<World.BlockType, FamiliarFoodData>();

    /// <summary>
    /// Registering the same block type again replaces the earlier entry, and its required items are
    /// lost with it.
    /// </summary>
    public static FamiliarFoodData AddFamiliarFoodData(World.BlockType foodBlockType, int craftTimeInHours, int instantBuyPrice, bool usesStock = false)
    {
        familiarFoods[foodBlockType] = new FamiliarFoodData(foodBlockType, craftTimeInHours, instantBuyPrice, usesStock);
        return familiarFoods[foodBlockType];
    }

    public static FamiliarFoodData GetFamiliarFoodData(World.BlockType blockType)
    {
        if(familiarFoods.ContainsKey(blockType))
        {
            return familiarFoods[blockType];
        }

        return null;
    }

    /// <summary>
    /// Swaps in a new dictionary rather than clearing the old one, so a dictionary obtained earlier
    /// from GetAllFamiliarFoodDatas keeps its old entries.
    /// </summary>
    public static void ClearFamiliarFoodDatas()
    {
        familiarFoods = new Dictionary<World.BlockType, FamiliarFoodData>();
    }

    public static Dictionary<World.BlockType, FamiliarFoodData> GetAllFamiliarFoodDatas()
    {
        return familiarFoods;
    }

    /// <summary>
    /// Fractions of a second are dropped by the int cast, e.g. 90.7 seconds is priced as 90.
    /// </summary>
    public static int GetPriceForTimeReduction(long timeLeftInTicks)
    {
        return ConfigData.CalculateTimeToGems((int)TimeSpan.FromTicks(timeLeftInTicks).TotalSeconds);
    }
}
