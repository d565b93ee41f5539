/*
 * Caster enemy with one multi-spell behavior, the default hurt model and a stun on touch. Init is
 * empty, so the behavior is neither given parameters nor started here.
 */
using UnityEngine;

public class StaffCaster : AIBase
{
    public StaffCaster()
        : base(AIEnemyType.StaffCaster)
    {
        MultiSpellCasterBehavior multiSpellCaster = new MultiSpellCasterBehavior(this);

        behaviors = new AIBehavior[] { multiSpellCaster };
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
    }
}
