/*
 * Spell-casting enemy with one aiming behavior, the default hurt model and a stun on touch. Init
 * sends the caster's settings to the behavior and starts it.
 */
using UnityEngine;

public class RobeCaster : AIBase
{

    private const float guardRange = 7f;
    private const float spellCooldown = 2.5f;
    private const float spellVelocity = 2.4f;
    private const float spellLifetime = 7f;
    private const float bulletType = 8f;

    public RobeCaster()
        : base(AIEnemyType.RobeCaster)
    {
        AimingSpellCasterBehavior aimingSpellCaster = new AimingSpellCasterBehavior(this);

        behaviors = new AIBehavior[] { aimingSpellCaster };
        currentBehavior = 0;


        DefaultHurtModel defaultHurt = new DefaultHurtModel(this);
        hurtModels = new AIHurtModel[] { defaultHurt };
        currentHurtModel = 0;



        TouchStunDamageModel touchStun = new TouchStunDamageModel(this);

        damageModels = new AIDamageModel[] { touchStun };
        currentDamageModel = 0;
    }

    protected override sealed void Init(AIBase parent = null)
    {
        AIBehavior curr = GetCurrentAIBehavior();
        // Positional parameters: guard range 7, cooldown 2.5, spell velocity 2.4, spell lifetime
        // 7, bullet type 8. The bullet type is a float only because the array is float[].
        curr.SetParameters(new float[] { guardRange,
            spellCooldown, spellVelocity, spellLifetime, bulletType });
        curr.Start();
    }

    

    
}
