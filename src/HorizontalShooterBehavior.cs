/*
 * Holds the firing settings for an AI object. StartAction loads bullet velocity, fire interval and
 * bullet type from the stored parameters, and falls back to zero velocity and interval when they
 * are missing or malformed. StopAction zeroes velocity and interval again, and Update does nothing
 * here.
 */
using UnityEngine;

public class HorizontalShooterBehavior : AIBehavior
{
    private float bulletVelocity = 0f;
    private float fireIntervalInSeconds = 0f;
    private float intervalTimer = 0f;
    private AIEnemyType bulletType = AIEnemyType.Nil;

    public HorizontalShooterBehavior(AIBase parent)
        : base(parent, AIBehaviorType.HorizontalShooter)
    {

    }

    protected override void StartAction()
    {
        if (!UpdateParameters())
        {
            bulletVelocity = 0f;
            fireIntervalInSeconds = 0f;
        }
        // The timer is seeded after the fallback, so failed parameters leave it at zero.
        this.intervalTimer = fireIntervalInSeconds;
    }

    protected override void StopAction()
    {
        bulletVelocity = 0f;
        fireIntervalInSeconds = 0f;
    }

    /// <summary>
    /// 0:Bullet velocity, 
    /// 1:Fire interval in seconds
    /// 2:Bullet type
    /// </summary>
    /// <returns></returns>
    public sealed override bool UpdateParameters()
    {
        if (storedParameters != null)
        {
            if (storedParameters.Length == 3)
            {
                bulletVelocity = storedParameters[0];
                fireIntervalInSeconds = storedParameters[1];
                // The float is truncated to int before the enum cast, so 2.9 gives the same member
                // as 2.
                this.bulletType = (AIEnemyType)((int)storedParameters[2]);
                return true;
            }
            else
            {
                Debug.LogError("Invalid parameters!");
            }
        }

        return false;
    }

    public override void Update(World world, double deltaTime) { }
}
