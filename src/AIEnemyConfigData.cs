/// <summary>
/// Static tables of per-enemy-type stats: hit points, armor, six elemental resistances, seven
/// damage values, crit chance, gem drop, XP and name. Each table is an array of 13 indexed by the
/// enemy type's int value. Setters write by raw index and getters read by casting the enum. A
/// separate set of default values has its own getters and setters; the per-type getters never fall
/// back to them. The class also answers type-specific questions: default facing and supported
/// directions, which types show in the spawner menu, and knockback strength per damage model.
/// </summary>
public static class AIEnemyConfigData
{
    /// <summary>
    /// The default hit points start at 1000 and are only read through GetDefaultMaxHitPoints.
    /// </summary>
    static int defaultAIEnemyHitPoints = 1000;
    /// <summary>
    /// Sized for 13 types; any int entry never set stays 0, and any name never set stays null.
    /// </summary>
    static int[] aiEnemyHitPoints = new int[13];

    static int defaultAIEnemyArmor = 0;
    static int[] aiEnemyArmor = new int[13];

    static int defaultAIEnemyFireResistance = 0;
    static int[] aiEnemyFireResistance = new int[13];

    static int defaultAIEnemyWaterResistance = 0;
    static int[] aiEnemyWaterResistance = new int[13];

    static int defaultAIEnemyEarthResistance = 0;
    static int[] aiEnemyEarthResistance = new int[13];

    static int defaultAIEnemyAirResistance = 0;
    static int[] aiEnemyAirResistance = new int[13];

    static int defaultAIEnemyLightResistance = 0;
    static int[] aiEnemyLightResistance = new int[13];

    static int defaultAIEnemyDarkResistance = 0;
    static int[] aiEnemyDarkResistance = new int[13];

    static int defaultAIEnemyDamage = 0;
    static int[] aiEnemyDamage = new int[13];

    static int defaultAIEnemyFireDamage = 0;
    static int[] aiEnemyFireDamage = new int[13];

    static int defaultAIEnemyWaterDamage = 0;
    static int[] aiEnemyWaterDamage = new int[13];

    static int defaultAIEnemyEarthDamage = 0;
    static int[] aiEnemyEarthDamage = new int[13];

    static int defaultAIEnemyAirDamage = 0;
    static int[] aiEnemyAirDamage = new int[13];

    static int defaultAIEnemyLightDamage = 0;
    static int[] aiEnemyLightDamage = new int[13];

    static int defaultAIEnemyDarkDamage = 0;
    static int[] aiEnemyDarkDamage = new int[13];

    static int defaultAIEnemyCritChance = 0;
    static int[] aiEnemyCritChance = new int[13];

    static int defaultAIEnemyGemDrop = 0;
    static int[] aiEnemyGemDrop = new int[13];
    static int defaultAIEnemyXPGain = 0;
    static int[] aiEnemyXPGain = new int[13];

    static string defaultAIEnemyName = string.Empty;
    static string[] aiEnemyName = new string[13];


    #region Getters
    public static int GetMaxHitPoints(AIEnemyType enemyType)
    {
        // The enum is used directly as the index, so a type whose int value is outside 0 to 12
        // throws IndexOutOfRangeException.
        return aiEnemyHitPoints[(int)enemyType];
    }

    public static int GetArmor(AIEnemyType enemyType)
    {
        return aiEnemyArmor[(int)enemyType];
    }

    public static int GetFireResistance(AIEnemyType enemyType)
    {
        return aiEnemyFireResistance[(int)enemyType];
    }

    public static int GetWaterResistance(AIEnemyType enemyType)
    {
        return aiEnemyWaterResistance[(int)enemyType];
    }

    public static int GetEarthResistance(AIEnemyType enemyType)
    {
        return aiEnemyEarthResistance[(int)enemyType];
    }

    public static int GetAirResistance(AIEnemyType enemyType)
    {
        return aiEnemyAirResistance[(int)enemyType];
    }

    public static int GetLightResistance(AIEnemyType enemyType)
    {
        return aiEnemyLightResistance[(int)enemyType];
    }

    public static int GetDarkResistance(AIEnemyType enemyType)
    {
        return aiEnemyDarkResistance[(int)enemyType];
    }

    public static int GetPhysicalDamage(AIEnemyType enemyType)
    {
        return aiEnemyDamage[(int)enemyType];
    }

    public static int GetFireDamage(AIEnemyType enemyType)
    {
        return aiEnemyFireDamage[(int)enemyType];
    }

    public static int GetWaterDamage(AIEnemyType enemyType)
    {
        return aiEnemyWaterDamage[(int)enemyType];
    }

    public static int GetEarthDamage(AIEnemyType enemyType)
    {
        return aiEnemyEarthDamage[(int)enemyType];
    }

    public static int GetAirDamage(AIEnemyType enemyType)
    {
        return aiEnemyAirDamage[(int)enemyType];
    }

    public static int GetLightDamage(AIEnemyType enemyType)
    {
        return aiEnemyLightDamage[(int)enemyType];
    }

    public static int GetDarkDamage(AIEnemyType enemyType)
    {
        return aiEnemyDarkDamage[(int)enemyType];
    }

    public static int GetCritChance(AIEnemyType enemyType)
    {
        return aiEnemyCritChance[(int)enemyType];
    }

    public static int GetGemDrop(AIEnemyType enemyType)
    {
        return aiEnemyGemDrop[(int)enemyType];
    }

    public static int GetXPGain(AIEnemyType enemyType)
    {
        return aiEnemyXPGain[(int)enemyType];
    }

    public static string GetName(AIEnemyType enemyType)
    {
        return aiEnemyName[(int)enemyType];
    }

    public static bool DropsGems(AIEnemyType enemyType)
    {
        // True only for a strictly positive gem count; zero or negative counts as no drop.
        return aiEnemyGemDrop[(int)enemyType] > 0;
    }

    public static bool GrantsXP(AIEnemyType enemyType)
    {
        return aiEnemyXPGain[(int)enemyType] > 0;
    }

    public static bool HasKillRewards(AIEnemyType enemyType)
    {
        // True when either XP or gems is positive, so an enemy that grants only XP still counts as
        // having rewards.
        return aiEnemyXPGain[(int)enemyType] > 0 || aiEnemyGemDrop[(int)enemyType] > 0;
    }
    #endregion

    #region Default Getters
    public static int GetDefaultMaxHitPoints()
    {
        return defaultAIEnemyHitPoints;
    }

    public static int GetDefaultArmor()
    {
        return defaultAIEnemyArmor;
    }

    public static int GetDefaultFireResistance()
    {
        return defaultAIEnemyFireResistance;
    }

    public static int GetDefaultWaterResistance()
    {
        return defaultAIEnemyWaterResistance;
    }

    public static int GetDefaultEarthResistance()
    {
        return defaultAIEnemyEarthResistance;
    }

    public static int GetDefaultAirResistance()
    {
        return defaultAIEnemyAirResistance;
    }

    public static int GetDefaultLightResistance()
    {
        return defaultAIEnemyLightResistance;
    }

    public static int GetDefaultDarkResistance()
    {
        return defaultAIEnemyDarkResistance;
    }

    public static int GetDefaultPhysicalDamage()
    {
        return defaultAIEnemyDamage;
    }

    public static int GetDefaultFireDamage()
    {
        return defaultAIEnemyFireDamage;
    }

    public static int GetDefaultWaterDamage()
    {
        return defaultAIEnemyWaterDamage;
    }

    public static int GetDefaultEarthDamage()
    {
        return defaultAIEnemyEarthDamage;
    }

    public static int GetDefaultAirDamage()
    {
        return defaultAIEnemyAirDamage;
    }

    public static int GetDefaultLightDamage()
    {
        return defaultAIEnemyLightDamage;
    }

    public static int GetDefaultDarkDamage()
    {
        return defaultAIEnemyDarkDamage;
    }

    public static int GetDefaultCritChance()
    {
        return defaultAIEnemyCritChance;
    }

    public static int GetDefaultGemDrop()
    {
        return defaultAIEnemyGemDrop;
    }

    public static int GetDefaultXPGain()
    {
        return defaultAIEnemyXPGain;
    }

    public static string GetDefaultName()
    {
        return defaultAIEnemyName;
    }
    #endregion

    #region Enemy-specific Decisions
    public static AIEnemyDirection GetAIEnemyDefaultDirection(AIEnemyType aiEnemyType)
    {
        switch(aiEnemyType)
        {
            case AIEnemyType.TentacleShooter: return AIEnemyDirection.Right; 
        }
        // Only TentacleShooter has a default facing (Right); every other type gets None.
        return AIEnemyDirection.None;
    }

    public static AIEnemyDirection[] GetSupportedAIEnemyDirections(AIEnemyType aiEnemyType)
    {
        switch (aiEnemyType)
        {
            case AIEnemyType.TentacleShooter:
                return new AIEnemyDirection[] { AIEnemyDirection.Right, AIEnemyDirection.Left};
        }

        // For other types this returns a one-element array holding the enum's zero value.
        return new AIEnemyDirection[1];
    }

    /// <summary>
    /// Converts the supported directions to their int values in the same order, so TentacleShooter
    /// yields the ints of Right then Left.
    /// </summary>
    public static int[] GetSupportedAIEnemyDirectionsIntArray(AIEnemyType aiEnemyType)
    {
        AIEnemyDirection[] aiEnemyDirArr = GetSupportedAIEnemyDirections(aiEnemyType);
        int[] returnIntArr = new int[aiEnemyDirArr.Length];
        for (int i = 0; i < returnIntArr.Length; i++)
        {
            returnIntArr[i] = (int)aiEnemyDirArr[i];
        }
        return returnIntArr;
    }

    public static bool ShouldShowAIEnemyInAISpawnerMenu(AIEnemyType aiEnemyType)
    {
        switch(aiEnemyType)
        {
            case AIEnemyType.RobeCasterSpell:
            case AIEnemyType.TentacleShooterBullet:
            case AIEnemyType.StaffCasterSpell:
            // Projectile and spell types, the boundary values and the test enemy are hidden; every
            // other type is shown.
            case AIEnemyType.END_OF_ENUM:
            case AIEnemyType.None:
            case AIEnemyType.TestBlob:
                return false;
        }
        return true;
    }

    public static int GetAIEnemySpawnerSlotCount()
    {
        int result = 0;
        // Walks int values 0 to 12, matching the table size, and counts each one the menu would
        // show.
        for (int i = 0; i < 13; i++)
        {
            AIEnemyType type = (AIEnemyType)i;
            result += ShouldShowAIEnemyInAISpawnerMenu(type) ? 1 : 0;
        }
        return result;
    }

    public static float GetDamageModelKnockBackX(AIDamageModelType aiDamageModelType)
    {
        // Horizontal knockback per damage model: Strong 1.5, Medium 1.0, Weak 0.5, and 0 for any
        // model without knockback.
        switch (aiDamageModelType)
        {
            case AIDamageModelType.TouchKnockbackStrong:
                return 1.5f;
            case AIDamageModelType.TouchKnockbackMedium:
                return 1.0f;
            case AIDamageModelType.TouchKnockbackWeak:
                return 0.5f;
            default:
                return 0;
        }
    }

    public static float GetDamageModelKnockBackY(AIDamageModelType aiDamageModelType)
    {
        // Vertical knockback for the same models: Strong 0.4, Medium 0.3, Weak 0.2, else 0.
        switch (aiDamageModelType)
        {
            case AIDamageModelType.TouchKnockbackStrong:
                return 0.4f;
            case AIDamageModelType.TouchKnockbackMedium:
                return 0.3f;
            case AIDamageModelType.TouchKnockbackWeak:
                return 0.2f;
            default:
                return 0;
        }
    }
    #endregion

    #region Setting Defaults
    public static void SetDefaultMaxHitPoints(int hp)
    {
        defaultAIEnemyHitPoints = hp;
    }

    /// <summary>
    /// Updates only the defaults; the per-type tables read by the getters above are left unchanged.
    /// </summary>
    public static void SetDefaultResistances(int physical, int fire, int water, int earth, int air, int light, int dark)
    {
        defaultAIEnemyArmor = physical;
        defaultAIEnemyFireResistance = fire;
        defaultAIEnemyWaterResistance = water;
        defaultAIEnemyEarthResistance = earth;
        defaultAIEnemyAirResistance = air;
        defaultAIEnemyLightResistance = light;
        defaultAIEnemyDarkResistance = dark;
    }

    public static void SetDefaultDamages(int physical, int fire, int water, int earth, int air, int light, int dark)
    {
        defaultAIEnemyDamage = physical;
        defaultAIEnemyFireDamage = fire;
        defaultAIEnemyWaterDamage = water;
        defaultAIEnemyEarthDamage = earth;
        defaultAIEnemyAirDamage = air;
        defaultAIEnemyLightDamage = light;
        defaultAIEnemyDarkDamage = dark;
    }

    /// <summary>
    /// The parameter name marks the value as a percentage; it is stored as given, without range
    /// checking.
    /// </summary>
    public static void SetDefaultCritChance(int critPercentage)
    {
        defaultAIEnemyCritChance = critPercentage;
    }

    public static void SetDefaultGemDrop(int gems)
    {
        defaultAIEnemyGemDrop = gems;
    }

    public static void SetDefaultXPGain(int xp)
    {
        defaultAIEnemyXPGain = xp;
    }

    public static void SetDefaultName(string name)
    {
        defaultAIEnemyName = name;
    }
    #endregion

    #region Set Enemy-specific configs
    /// <summary>
    /// Takes a raw int index rather than the enum, so callers must pass the type's int value; an
    /// index of 13 or more throws IndexOutOfRangeException.
    /// </summary>
    public static void SetMaxHitPoints(int hp, int index)
    {
        aiEnemyHitPoints[index] = hp;
    }

    /// <summary>
    /// Writes all seven resistances for one type at once, with physical going into the armor table.
    /// </summary>
    public static void SetResistances(int physical, int fire, int water, int earth, int air, int light, int dark, int index)
    {
        aiEnemyArmor[index] = physical;
        aiEnemyFireResistance[index] = fire;
        aiEnemyWaterResistance[index] = water;
        aiEnemyEarthResistance[index] = earth;
        aiEnemyAirResistance[index] = air;
        aiEnemyLightResistance[index] = light;
        aiEnemyDarkResistance[index] = dark;
    }

    /// <summary>
    /// Writes all seven damage values for one type; AIDamageModel reads these back through the
    /// per-type getters.
    /// </summary>
    public static void SetDamages(int physical, int fire, int water, int earth, int air, int light, int dark, int index)
    {
        aiEnemyDamage[index] = physical;
        aiEnemyFireDamage[index] = fire;
        aiEnemyWaterDamage[index] = water;
        aiEnemyEarthDamage[index] = earth;
        aiEnemyAirDamage[index] = air;
        aiEnemyLightDamage[index] = light;
        aiEnemyDarkDamage[index] = dark;
    }

    public static void SetCritChance(int critPercentage, int index)
    {
        aiEnemyCritChance[index] = critPercentage;
    }

    public static void SetGemDrop(int gems, int index)
    {
        aiEnemyGemDrop[index] = gems;
    }

    public static void SetXPGain(int xp, int index)
    {
        aiEnemyXPGain[index] = xp;
    }

    public static void SetName(string name, int index)
    {
        aiEnemyName[index] = name;
    }
    #endregion
}
