/*
 * Base class for an AI enemy, holding position, velocity, direction, health and three strategy
 * lists: behaviors, hurt models and damage models, each paired with an index for its active entry.
 * Spawn seeds this state and then calls the subclass Init to fill the lists. It puts a one-entry
 * fallback in place of any list Init left null. Each tick, Update forwards to the active behavior,
 * and ChangeBehavior moves that index and resets totalMoveDistance. TakeDamage lowers health and
 * ends in Kill, which runs the OnDeath hook; other virtual hooks let subclasses react to damage
 * and to behaviors starting or stopping.
 */
using System;

public abstract class AIBase
{
    /// <summary>
    /// Fixed by the constructor; Spawn uses it as the key for the per-type hit points, and it is
    /// the type named in the null-data error log.
    /// </summary>
    private AIEnemyType enemyType;

    protected AIBehavior[] behaviors;
    /// <summary>
    /// Index into behaviors; it starts at 0, so after Spawn the first entry is active until
    /// ChangeBehavior moves it.
    /// </summary>
    protected int currentBehavior;

    protected AIHurtModel[] hurtModels;
    protected int currentHurtModel;

    protected AIDamageModel[] damageModels;
    protected int currentDamageModel;

    /// <summary>
    /// Called by Spawn after id, position, health, isAlive and direction are set; subclasses are
    /// expected to fill the three model arrays here.
    /// </summary>
    protected abstract void Init(AIBase parent = null);

    private int id;
    /// <summary>
    /// Holds -1 when the AI was spawned without a parent.
    /// </summary>
    private int parentID;

    protected float mapPointX;
    protected float mapPointY;

    protected float xVelocityInBlocksPerSecond;
    protected float yVelocityInBlocksPerSecond;

    /// <summary>
    /// Grown by IncreaseTotalMoveDistance, zeroed by every successful ChangeBehavior and compared
    /// by IsAnotherAIBehind.
    /// </summary>
    protected float totalMoveDistance;

    protected AIEnemyDirection direction;

    protected bool isAlive;
    protected int health;

    protected ProjectileData projectileData;

    protected string targetPlayerID;

    private bool markedForRemoval;

    /// <summary>
    /// projectileData stays null unless a subclass assigns it.
    /// </summary>
    public AIBase(AIEnemyType objectType)
    {
        enemyType = objectType;
        projectileData = null;
    }

    public void Spawn(int id, BasicTypes.Vector2i mapPoint, AIEnemyDirection direction, AIBase parent = null)
    {
        // Passes the map point's x and y on to the float overload, so both overloads share one
        // setup path.
        Spawn(id, mapPoint.x, mapPoint.y, direction, parent);
    }

    public void Spawn(int id, float x, float y, AIEnemyDirection direction, AIBase parent = null)
    {
        this.id = id;
        parentID = parent == null ? -1 : parent.GetID();

        mapPointX = x;
        mapPointY = y;

        // Read from the per-type table, not the default; a type never given a value through
        // SetMaxHitPoints starts with 0 health.
        health = AIEnemyConfigData.GetMaxHitPoints(enemyType);

        isAlive = true;
        this.direction = direction;

        // Runs after the base fields are set, so Init can read them and may overwrite health or
        // direction.
        Init(parent);

        //if not set in Init then default to safe versions of everything
        if (damageModels == null || behaviors == null || hurtModels == null)
        {
            // Each null list is replaced on its own, lists Init did fill are kept, and a single
            // error is logged if any of the three was missing.
            if (damageModels == null)
                damageModels = new AIDamageModel[] { new NoDamageModel(this) };

            if (behaviors == null)
                behaviors = new AIBehavior[] { new WalkBehavior(this) };

            if (hurtModels == null)
                hurtModels = new AIHurtModel[] { new ImmortalHurtModel(this) };

            UnityEngine.Debug.LogError("FATAL:" + enemyType + " AIBase has null data!");
        }
    }
#region Getters
    public int GetID()
    {
        return id;
    }

    public AIEnemyType GetEnemyType()
    {
        return enemyType;
    }

    public float GetX()
    {
        return mapPointX;
    }

    public float GetY()
    {
        return mapPointY;
    }

    public BasicTypes.Vector2i GetRoundedMapPoint()
    {
        // Math.Round defaults to rounding halves to even, so 2.5 gives 2 while 3.5 gives 4.
        return new BasicTypes.Vector2i((int)(Math.Round(mapPointX)), (int)Math.Round(mapPointY));
    }

    public int GetParentID()
    {
        return parentID;
    }

    public AIEnemyDirection GetDirection()
    {
        return direction;
    }

    public string GetTargetPlayerID()
    {
        return targetPlayerID;
    }

    public ProjectileData GetProjectileData()
    {
        return projectileData;
    }

    public AIBehavior[] GetAllAIBehaviors()
    {
        return behaviors;
    }

    public AIBehaviorType GetCurrentAIBehaviorType()
    {
        // Only the upper bound is checked; currentBehavior is kept non-negative because
        // ChangeBehavior stores only indices that passed a full range check or came from its own
        // loop.
        if (behaviors != null && currentBehavior < behaviors.Length)
            return behaviors[currentBehavior].GetBehaviorType();

        return AIBehaviorType.None;
    }

    public AIBehavior GetCurrentAIBehavior()
    {
        if (behaviors != null && currentBehavior < behaviors.Length)
            return behaviors[currentBehavior];

        return null;
    }

    public AIBehavior GetAIBehaviorByIndex(int index)
    {
        if (behaviors != null && index >= 0 && index < behaviors.Length)
            return behaviors[index];

        return null;
    }

    public AIBehaviorType GetAIBehaviorTypeByIndex(int index)
    {
        if (behaviors != null && index >= 0 && index < behaviors.Length)
            return behaviors[index].GetBehaviorType();

        return AIBehaviorType.None;
    }

    /// <summary>
    /// Linear search that returns the first entry of the type, so with behaviors [Walk, Jump,
    /// Walk], Walk gives 0; -1 when there's no match or the list is null.
    /// </summary>
    public int GetAIBehaviorIndexByType(AIBehaviorType type)
    {
        if (behaviors != null)
        {
            for (int i = 0; i < behaviors.Length; i++)
            {
                if (behaviors[i].GetBehaviorType() == type)
                    return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// The hurt-model and damage-model accessors below follow the behavior ones: an out-of-range
    /// index or null list yields None, null or -1.
    /// </summary>
    public AIHurtModel[] GetAllAIHurtModels()
    {
        return hurtModels;
    }

    public AIHurtModelType GetCurrentAIHurtModelType()
    {
        if (hurtModels != null && currentHurtModel < hurtModels.Length)
            return hurtModels[currentHurtModel].GetHurtModelType();

        return AIHurtModelType.None;
    }

    public AIHurtModel GetCurrentAIHurtModel()
    {
        if (hurtModels != null && currentHurtModel < hurtModels.Length)
            return hurtModels[currentHurtModel];

        return null;
    }

    public AIHurtModel GetAIHurtModelByIndex(int index)
    {
        if (hurtModels != null && index >= 0 && index < hurtModels.Length)
            return hurtModels[index];

        return null;
    }

    public AIHurtModelType GetAIHurtModelTypeByIndex(int index)
    {
        if (hurtModels != null && index >= 0 && index < hurtModels.Length)
            return hurtModels[index].GetHurtModelType();

        return AIHurtModelType.None;
    }

    public int GetAIHurtModelIndexByType(AIHurtModelType type)
    {
        if (hurtModels != null)
        {
            for (int i = 0; i < hurtModels.Length; i++)
            {
                if (hurtModels[i].GetHurtModelType() == type)
                    return i;
            }
        }

        return -1;
    }

    public AIDamageModel[] GetAllAIDamageModels()
    {
        return damageModels;
    }

    public AIDamageModelType GetCurrentAIDamageModelType()
    {
        if (damageModels != null && currentDamageModel < damageModels.Length)
            return damageModels[currentDamageModel].GetDamageModelType();

        return AIDamageModelType.None;
    }

    public AIDamageModel GetCurrentAIDamageModel()
    {
        if (damageModels != null && currentDamageModel < damageModels.Length)
            return damageModels[currentDamageModel];

        return null;
    }

    public AIDamageModel GetAIDamageModelByIndex(int index)
    {
        if (damageModels != null && index >= 0 && index < damageModels.Length)
            return damageModels[index];

        return null;
    }

    public AIDamageModelType GetAIDamageModelTypeByIndex(int index)
    {
        if (damageModels != null && index >= 0 && index < damageModels.Length)
            return damageModels[index].GetDamageModelType();

        return AIDamageModelType.None;
    }

    public int GetAIDamageModelIndexByType(AIDamageModelType type)
    {
        if (damageModels != null)
        {
            for (int i = 0; i < damageModels.Length; i++)
            {
                if (damageModels[i].GetDamageModelType() == type)
                    return i;
            }
        }

        return -1;
    }

    public float GetVelocityX()
    {
        return xVelocityInBlocksPerSecond;
    }
    public float GetVelocityY()
    {
        return yVelocityInBlocksPerSecond;
    }

    /// <summary>
    /// Scales both axes by the same factor, so (2, -1) times 0.5 becomes (1, -0.5), and a factor of
    /// 0 stops the AI.
    /// </summary>
    public void MultiplyVelocityScalar(float multiplier)
    {
        xVelocityInBlocksPerSecond *= multiplier;
        yVelocityInBlocksPerSecond *= multiplier;
    }

    public float GetTotalMoveDistance()
    {
        return totalMoveDistance;
    }

    public bool IsAnotherAIBehind(float compareTotalMoveDistance)
    {
        // True only when this AI's distance is strictly greater: 5 against 3 is true, 3 against 3
        // is false.
        if (totalMoveDistance > compareTotalMoveDistance)
            return true;

        return false;
    }

    public bool IsAlive()
    {
        return isAlive;
    }

    public bool IsMarkedForRemoval()
    {
        return markedForRemoval;
    }
#endregion
#region Setters

    public void SetPosition(float x, float y)
    {
        mapPointX = x;
        mapPointY = y;
    }

    public void SetPosition(BasicTypes.Vector2i mapPoint)
    {
        mapPointX = mapPoint.x;
        mapPointY = mapPoint.y;
    }

    public void SetVelocity(float x, float y)
    {
        xVelocityInBlocksPerSecond = x;
        yVelocityInBlocksPerSecond = y;
    }

    /// <summary>
    /// Sets both axes to the same value.
    /// </summary>
    public void SetVelocity(float both)
    {
        xVelocityInBlocksPerSecond = both;
        yVelocityInBlocksPerSecond = both;
    }

    public void SetVelocityX(float x)
    {
        xVelocityInBlocksPerSecond = x;
    }

    public void SetVelocityY(float y)
    {
        yVelocityInBlocksPerSecond = y;
    }

    public void SetX(float x)
    {
        mapPointX = x;
    }

    public void SetY(float y)
    {
        mapPointY = y;
    }

    public void SetTotalMoveDistance(float newTotalMoveDistance)
    {
        totalMoveDistance = newTotalMoveDistance;
    }

    /// <summary>
    /// Adds the argument to the running total rather than replacing it.
    /// </summary>
    public void IncreaseTotalMoveDistance(float newTotalMoveDistance)
    {
        totalMoveDistance += newTotalMoveDistance;
    }

    public void SetDirection(AIEnemyDirection direction)
    {
        this.direction = direction;
    }

    public virtual void SetTargetPlayer(string playerID)
    {
        targetPlayerID = playerID;
    }
#endregion
#region Public Methods

    /// <summary>
    /// The base version accepts every block type; subclasses override it to restrict which blocks
    /// they handle.
    /// </summary>
    public virtual bool UnderstandsBlock(World.BlockType block)
    {
        return true;
    }

    /// <summary>
    /// Matches by behavior type, not by reference, and takes the first entry of that type. It only
    /// moves the index and zeroes the distance, without calling Stop on the old behavior or Start
    /// on the new one. It assumes behaviors is non-null, which Spawn guarantees.
    /// </summary>
    public bool ChangeBehavior(AIBehavior newBehavior)
    {
        if (newBehavior != null)
        {
            for (int i = 0; i < behaviors.Length; i++)
            {
                if (behaviors[i].GetBehaviorType() == newBehavior.GetBehaviorType())
                {
                    totalMoveDistance = 0;
                    currentBehavior = i;
                    return true;
                }
            }
        }
        return false;
    }

    public bool ChangeBehavior(int newBehaviorIndex)
    {
        // Range-checks the index through GetAIBehaviorByIndex, so negative or too-large indices
        // return false and leave the current behavior and distance untouched.
        AIBehavior behaviorResult = GetAIBehaviorByIndex(newBehaviorIndex);
        if (behaviorResult != null)
        {
            totalMoveDistance = 0;
            currentBehavior = newBehaviorIndex;
            return true;
        }
        return false;
    }

    public bool ChangeBehavior(AIBehaviorType newBehaviorType)
    {
        // An unknown type gives -1, which the index overload rejects, so the call returns false.
        int behaviorResultIndex = GetAIBehaviorIndexByType(newBehaviorType);
        return (ChangeBehavior(behaviorResultIndex));
    }

    public void Update(World world, double deltaTime)
    {
        // Dead AIs stop updating entirely; the behavior's Update is the only per-tick work done
        // here.
        if (isAlive && behaviors != null && currentBehavior < behaviors.Length)
        {
            behaviors[currentBehavior].Update(world, deltaTime);
        }
    }

    public virtual void PlayerDetected(BasicTypes.Vector2i playerMapPoint, Player player = null)
    {

    }

    public void TakeDamage(int amount)
    {
        // Damage is ignored once dead, so Kill and OnDeath run at most once through this path.
        if (isAlive)
        {
            health -= amount;
            // The hook runs before the death check and sees the reduced health; with 10 health and
            // 12 damage health reaches -2 and Kill then sets it to 0.
            OnDamageTaken(amount);
            if (health <= 0)
                Kill();
        }
    }

    /// <summary>
    /// Unlike TakeDamage, Kill doesn't check isAlive, so every direct call runs OnDeath again.
    /// </summary>
    public void Kill()
    {
        health = 0;
        isAlive = false;
        OnDeath();
    }

    public virtual void OnDeath()
    {
        // The base death reaction plays the Dying animation for this AI's id.
        AIEnemies.PlayAnimation(id, AIEnemyAnimationAnimationNames.Dying);
    }

    public virtual void OnDamageTaken(int damage)
    {

    }

    public virtual void OnBehaviorStarted(AIBehavior aiBehavior)
    {

    }

    public virtual void OnBehaviorStopped(AIBehavior aiBehavior)
    {

    }
    #endregion
    /// <summary>
    /// Links a projectile to the AI that fired it and tracks whether it is still in its initial
    /// wait.
    /// </summary>
    public class ProjectileData
    {
        private AIBase shooter;
        private readonly float initialWaitTime;
        private bool waiting;

        public ProjectileData(AIBase shooter, float initialWaitTime)
        {
            this.shooter = shooter;
            this.initialWaitTime = initialWaitTime;
            // Starts waiting only for a positive wait time, so 0.25 begins waiting and 0 or a
            // negative value does not; SetWaiting changes the flag afterwards while the wait time
            // stays fixed.
            this.waiting = this.initialWaitTime > 0;
        }

        public AIBase GetParent()
        {
            return shooter;
        }

        public float GetInitialWaitTime()
        {
            return initialWaitTime;
        }

        public bool IsWaiting()
        {
            return waiting;
        }

        public void SetWaiting(bool waiting)
        {
            this.waiting = waiting;
        }
    }
}
