/*
 * Registry of familiar definitions keyed by the familiar's block type, holding each one's
 * evolution targets, evolve time and price, food type and food needed per level. FamiliarData
 * copies its inputs into fixed-size arrays, two evolution slots and four level entries, so lookups
 * never index outside them. Entries are added or replaced through AddFamiliarData and read through
 * GetFamiliarData, which returns null for unknown types. Time is priced in gems the same way as
 * for familiar food.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class Familiars
{
    [System.Serializable]
    public class FamiliarData
    {
        World.BlockType familiarBlockType = World.BlockType.NULL;
        World.BlockType[] evolvesInto;
        World.BlockType eatsType = World.BlockType.NULL;
        int[] eatsPerLevel;

        int evolveTimeInHours = short.MaxValue;
        int evolvePrice = short.MaxValue;

        public FamiliarData(World.BlockType familiarBlockType, World.BlockType[] evolvesInto, int evolveTimeInHours, int evolvePrice, World.BlockType eatsType, int[] eatsPerLevel)
        {
            this.familiarBlockType = familiarBlockType;
            // familiars can only evolve twice: level 2 and level 3
            this.evolvesInto = new World.BlockType[2];
            
            if(evolvesInto != null)
            {
                for(int i = 0; i < evolvesInto.Length; i++)
                {
                    this.evolvesInto[i] = evolvesInto[i];
                }
            }

            this.evolveTimeInHours = evolveTimeInHours;
            this.evolvePrice = evolvePrice;

            this.eatsType = eatsType;
            // Four entries, one per level from 1 to 4. The input is copied only when it has
            // exactly four values; any other length, or null, leaves all four at zero.
            this.eatsPerLevel = new int[4]; // MAx Familiar level

            if (eatsPerLevel != null && eatsPerLevel.Length == 4)
            {
                for (int i = 0; i < eatsPerLevel.Length; i++)
                {
                    this.eatsPerLevel[i] = eatsPerLevel[i];
                }
            }
        }

        public World.BlockType GetFamiliarBlockType()
        {
            return familiarBlockType;
        }

        public World.BlockType GetEatsType()
        {
            return eatsType;
        }

        /// <summary>
        /// Levels are 1-based: level 1 reads index 0 and level 4 reads index 3. Level 0, negative
        /// levels and level 5 or higher return -1.
        /// </summary>
        public int GetEatsAmountAtLevel(int level)
        {
            if(eatsPerLevel != null && level - 1 < eatsPerLevel.Length && level - 1 >= 0)
            {
                return eatsPerLevel[level - 1];
            }
            return -1;
        }

        public int GetEvolvePrice()
        {
            return evolvePrice;
        }

        public int GetTotalEvolveTimeInHours()
        {
            return evolveTimeInHours;
        }

        /// <summary>
        /// True when any slot holds a type other than NULL.
        /// </summary>
        public bool CanBeEvolved()
        {
            if (evolvesInto != null)
            {
                for (int i = 0; i < evolvesInto.Length; i++)
                {
                    if (evolvesInto[i] != World.BlockType.NULL)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public bool CanBeEvolvedInto(World.BlockType newForm)
        {
            if (evolvesInto != null)
            {
                for (int i = 0; i < evolvesInto.Length; i++)
                {
                    if (evolvesInto[i] == newForm)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public World.BlockType[] GetEvolvesInto()
        {
            return evolvesInto;
        }

        /// <summary>
        /// Because the constructor always makes two slots, this returns two keys. Each target is
        /// typed Familiar when ConfigData marks it as a familiar and Block otherwise.
        /// </summary>
        public PlayerData.InventoryKey[] GetEvolvesIntoAsInventoryKeys()
        {
            if (evolvesInto != null && evolvesInto.Length > 0)
            {
                PlayerData.InventoryKey[] inventoryItemRepresentation = new PlayerData.InventoryKey[evolvesInto.Length];

                for (int i = 0; i < evolvesInto.Length; i++)
                {
                    inventoryItemRepresentation[i] = new PlayerData.InventoryKey(evolvesInto[i], ConfigData.IsBlockFamiliar(evolvesInto[i]) ? PlayerData.InventoryItemType.Familiar : PlayerData.InventoryItemType.Block);
                }

                return inventoryItemRepresentation;
            }

            return null;
        }
    }

    static Dictionary<World.BlockType, FamiliarData> familiars = new Dictionary<World.BlockType, FamiliarData>();

    public static FamiliarData AddFamiliarData(World.BlockType familiarBlockType, World.BlockType[] evolvesInto, int evolveTimeInHours, int evolvePrice, World.BlockType eatsType, int[] eatsPerLevel)
    {
        // Registering the same block type again replaces the earlier definition.
        familiars[familiarBlockType] = new FamiliarData(familiarBlockType, evolvesInto, evolveTimeInHours, evolvePrice, eatsType, eatsPerLevel);
        return familiars[familiarBlockType];
    }

    public static FamiliarData GetFamiliarData(World.BlockType familiarBlockType)
    {
        if (familiars.ContainsKey(familiarBlockType))
        {
            return familiars[familiarBlockType];
        }

        return null;
    }

    /// <summary>
    /// Like the food registry, this swaps in a new dictionary, so one obtained earlier from
    /// GetAllFamiliarData keeps its old entries.
    /// </summary>
    public static void ClearAllFamiliarData()
    {
        familiars = new Dictionary<World.BlockType, FamiliarData>();
    }

    public static Dictionary<World.BlockType, FamiliarData> GetAllFamiliarData()
    {
        return familiars;
    }

    public static int GetPriceForTimeReduction(long timeLeftInTicks)
    {
        return ConfigData.CalculateTimeToGems((int)TimeSpan.FromTicks(timeLeftInTicks).TotalSeconds);
    }
}
