/*
 * Base class for how an AI's attack is turned into damage against a player. The owner's per-type
 * damage in seven elements comes from AIEnemyConfigData. The player's distinct non-weapon hotspot
 * blocks add up armor and elemental resistances through ConfigData. Each element is reduced by its
 * matching resistance and floored at 0; the sum is raised to at least 1 and scaled by
 * damageMultiplier, which starts at 1.0.
 */
using System;

public abstract class AIDamageModel
{
    private AIDamageModelType type;
    protected AIBase parentObject;
    protected float damageMultiplier;

    public AIDamageModel(AIBase parentObject, AIDamageModelType type)
    {
        damageMultiplier = 1.0f;
        this.parentObject = parentObject;
        this.type = type;
    }

    public void SetDamageMultiplier(float multiplier)
    {
        damageMultiplier = multiplier;
    }

    public AIDamageModelType GetDamageModelType()
    {
        return type;
    }

    /// <summary>
    /// This base version never sets wasCritical to true; a dead owner deals 0 damage, and a null
    /// hotspot array means no resistances apply.
    /// </summary>
    public virtual int DamagePlayerBasedOnArmor(World.BlockType[] targetPlayerHotSpots, out bool wasCritical)
    {
        wasCritical = false;

        if (parentObject.IsAlive())
        {
            int physicalDamage = AIEnemyConfigData.GetPhysicalDamage(parentObject.GetEnemyType());
            int fireDamage = AIEnemyConfigData.GetFireDamage(parentObject.GetEnemyType());
            int waterDamage = AIEnemyConfigData.GetWaterDamage(parentObject.GetEnemyType());
            int earthDamage = AIEnemyConfigData.GetEarthDamage(parentObject.GetEnemyType());
            int airDamage = AIEnemyConfigData.GetAirDamage(parentObject.GetEnemyType());
            int lightDamage = AIEnemyConfigData.GetLightDamage(parentObject.GetEnemyType());
            int darkDamage = AIEnemyConfigData.GetDarkDamage(parentObject.GetEnemyType());

            int toughnessPoints = 0;

            int fireResist = 0;
            int waterResist = 0;
            int earthResist = 0;
            int airResist = 0;
            int lightResist = 0;
            int darkResist = 0;

            if (targetPlayerHotSpots != null)
            {
                int hotSpotBlockIndex = 0;
                // Records blocks already counted so each distinct block adds its armor and
                // resistances once; it has room for 35 entries.
                World.BlockType[] hotspotBlocks = new World.BlockType[35];

                //init
                for (int i = 0; i < hotspotBlocks.Length; i++)
                {
                    // Prefilled with None, so a None hotspot always matches an empty slot as a
                    // duplicate while fewer than 35 blocks are recorded, and it adds nothing.
                    hotspotBlocks[i] = World.BlockType.None;
                }

                for (int i = 0; i < targetPlayerHotSpots.Length; i++)
                {
                    //only count non-weapons
                    if (ConfigData.GetBlockTypeInventoryItemType(targetPlayerHotSpots[i]) != PlayerData.InventoryItemType.Weapon)
                    {
                        bool foundDuplicateBlockMatch = false;
                        for (int j = 0; j < hotspotBlocks.Length; j++)
                        {
                            if (hotspotBlocks[j] == targetPlayerHotSpots[i])
                            {
                                foundDuplicateBlockMatch = true;
                                break;
                            }
                        }

                        if (!foundDuplicateBlockMatch)
                        {
                            //Add armor permutation values
                            toughnessPoints += ConfigData.GetArmor(targetPlayerHotSpots[i]);
                            fireResist += ConfigData.GetFireElement(targetPlayerHotSpots[i]);
                            waterResist += ConfigData.GetWaterElement(targetPlayerHotSpots[i]);
                            earthResist += ConfigData.GetEarthElement(targetPlayerHotSpots[i]);
                            airResist += ConfigData.GetAirElement(targetPlayerHotSpots[i]);
                            lightResist += ConfigData.GetLightElement(targetPlayerHotSpots[i]);
                            darkResist += ConfigData.GetDarkElement(targetPlayerHotSpots[i]);

                            if (hotspotBlocks.Length > hotSpotBlockIndex)
                            {
                                hotspotBlocks[hotSpotBlockIndex] = targetPlayerHotSpots[i];
                                hotSpotBlockIndex++;

                            }
                        }
                    }
                }
            }

             // Each element is reduced by its own resistance and can't go negative: physical 10
             // against armor 4 gives 6, and fire 5 against resistance 8 gives 0.
             physicalDamage = Math.Max(0, physicalDamage - toughnessPoints);
             fireDamage = Math.Max(0, fireDamage - fireResist);
             waterDamage = Math.Max(0, waterDamage - waterResist);
             earthDamage = Math.Max(0, earthDamage - earthResist);
             airDamage = Math.Max(0, airDamage - airResist);
             lightDamage = Math.Max(0, lightDamage - lightResist);
             darkDamage = Math.Max(0, darkDamage - darkResist);

            // At least 1 damage gets through before the multiplier, so if every element is fully
            // resisted the total is still 1.
            float totalDamage = Math.Max(1, Math.Abs(physicalDamage + fireDamage + waterDamage + earthDamage + airDamage + lightDamage + darkDamage));

            // The cast truncates toward zero: a total of 6 with multiplier 1.5 gives 9, while 1
            // with multiplier 0.5 gives 0.
            return (int)(totalDamage * damageMultiplier);

        }
        else
        {
            wasCritical = false;
        }

        return 0;
    }
}
