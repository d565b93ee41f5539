using UnityEngine;

public class FlameBallChargingMonoBehaviour : AIEnemyMonoBehaviourBase
{
	private float doAnimationWaitTime = 0.5f;
	
	public FlameBallChargingMonoBehaviour()
	{
		
	}
	
	protected override void Init()
	{
		defaultAnimation = AIEnemyAnimationAnimationNames.Idle;
		currentAnimation = defaultAnimation;
		
		base.Init();
	}
	
	public override void BehaviorChanged()
	{
		if(aiBase != null)
		{
			switch(aiBase.GetCurrentAIBehaviorType())
			{
				case AIBehaviorType.ChargeThrough:
					PlayAnimation(AIEnemyAnimationAnimationNames.Idle);
					if(aiBase.GetVelocityX() > 0f)
					{
						FlipToRight();
					} 
					else 
					{
						FlipToLeft();
					}
					StartWaitingForAnimation();
					StartWaitingForVisual();
					break;
				case AIBehaviorType.StandAndGuard:
					if(GetCurrentAnimation() == AIEnemyAnimationAnimationNames.Charge ||
						GetCurrentAnimation() == AIEnemyAnimationAnimationNames.PreCharge)
					{
						PlayAnimation(AIEnemyAnimationAnimationNames.LateCharge);
					}
					break;
			}
		}
		
		base.BehaviorChanged();
	}
	
	public override void StartWaitingForVisual()
	{
		isWaitingForVisual = true;
	}
	
	public override void EndWaitingForAnimation()
	{
		PlayAnimation(AIEnemyAnimationAnimationNames.PreCharge);
		base.EndWaitingForAnimation();
	}
	
	public override void EndWaitingForVisual()
	{
		isWaitingForVisual = false;
	}
	
	protected override void UpdateIsWaitingForParentAnimation()
	{
		if(isWaitingForAnimation &&
			aiBase.GetCurrentAIBehaviorType() == AIBehaviorType.ChargeThrough &&
		   	((ChargeThroughBehavior)aiBase.GetCurrentAIBehavior()).GetWaitTimeLeftInSeconds() < doAnimationWaitTime)
		{
			EndWaitingForAnimation();
			ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.AIEnemyPreCharge, aiBase.GetEnemyType(), Functions.GetDistanceFromLocalPlayer(myTransform.position), -1);
		}
	}
	
	protected override void UpdateIsWaitingForVisual()
	{
		if(isWaitingForVisual &&
			aiBase.GetCurrentAIBehaviorType() == AIBehaviorType.ChargeThrough &&
		   !((ChargeThroughBehavior)aiBase.GetCurrentAIBehavior()).IsWaiting())
		{
			EndWaitingForVisual();
		}
	}
}
