/*
 * Drives the visuals of a charging enemy whose AI is ArmoredWalkerCharge. In patrol it idles while
 * paused and otherwise walks facing its look direction. On entering charge it idles and faces
 * along its x velocity, then switches to PreCharge with a sound shortly before the charge wait
 * ends. If patrol resumes during Charge or PreCharge, LateCharge plays. It also saves and restores
 * the AI's pause state around server map-point corrections.
 */
using UnityEngine;

public class ArmoredWalkerChargeMonoBehaviour : AIEnemyMonoBehaviourBase 
{
	private bool tempIsStandingInPatrolMode;

	private float tempTimer;


	/// <summary>
	/// Seconds before the end of the charge wait at which PreCharge starts. With 0.3, it starts
	/// once GetWaitTimeLeftInSeconds drops below 0.3.
	/// </summary>
	private float doAnimationWaitTime = 0.3f;

	public ArmoredWalkerChargeMonoBehaviour()
	{

	}

	protected override void Init()
	{
		defaultAnimation = AIEnemyAnimationAnimationNames.Walk;
		currentAnimation = defaultAnimation;


		base.Init();
	}

	protected override void MyUpdate()  		//Update is called once per frame
	{
		if(aiBase != null && aiBase.IsAlive()) //if not yet died
		{
			//process him:

			switch(aiBase.GetCurrentAIBehaviorType())
			{
				case AIBehaviorType.Patrol:
				{
					// When the behaviour type is Patrol, the behaviour object is cast to
					// PatrolBehavior.
					if(((PatrolBehavior)(aiBase.GetCurrentAIBehavior())).IsPaused())
					{
						//stand still
						PlayAnimation(AIEnemyAnimationAnimationNames.Idle);
					}
					else
					{					
						//walk
						if(lookDirectionFunction != null)
						{
							lookDirectionFunction();
						}
						PlayAnimation(AIEnemyAnimationAnimationNames.Walk);
					}
					break;
				}
			}
			


		}
	}

	public override void BehaviorChanged()
	{
		if(aiBase != null)
		{
			switch (aiBase.GetCurrentAIBehaviorType())
			{
				case AIBehaviorType.Charge:
				{
					PlayAnimation(AIEnemyAnimationAnimationNames.Idle);

					// A velocity of exactly zero faces the enemy left.
					if(aiBase.GetVelocityX() > 0.0f)
					{
						FlipToRight();
					}
					else
					{
						FlipToLeft();
					}

					// The animation flag is cleared by UpdateIsWaitingForParentAnimation near the
					// end of the wait. The visual flag is cleared once the charge behaviour stops
					// waiting.
					StartWaitingForAnimation();
					StartWaitingForVisual();

					break;
				}
				case AIBehaviorType.Patrol:
				{
					if(GetCurrentAnimation() == AIEnemyAnimationAnimationNames.Charge || GetCurrentAnimation() == AIEnemyAnimationAnimationNames.PreCharge)
					{
						PlayAnimation(AIEnemyAnimationAnimationNames.LateCharge);
					}
					break;
				}
			}
		}
		base.BehaviorChanged();
	}

	
	protected override void UpdateAccurateMapPointSetValues(UnityEngine.Vector2 accurateMapPoint, double diffSeconds, float[] parameters)
	{	
		base.UpdateAccurateMapPointSetValues(accurateMapPoint, diffSeconds, parameters);

		// Saves the current pause state after the base update so
		// UpdateAccurateMapPointSetValuesBack can restore it.
		tempIsStandingInPatrolMode = ((ArmoredWalkerCharge)aiBase).IsStandingInPatrolMode();
		tempTimer = ((ArmoredWalkerCharge)aiBase).GetPauseTimer();

		//save mod parameters
		if(parameters != null)
		{
			// With exactly five parameters, index 3 equal to 1 means standing, and index 4 is the
			// pause timer, aged by diffSeconds (for example 2.0 − 0.5 = 1.5).
			if(parameters.Length == 5)
			{
				((ArmoredWalkerCharge)aiBase).ForcePauseTimerValues(parameters[3] == 1.0f, parameters[4] - ((float)diffSeconds));
			}
		}
	}

	protected override void UpdateAccurateMapPointSetValuesBack()
	{
		base.UpdateAccurateMapPointSetValuesBack();

		((ArmoredWalkerCharge)aiBase).ForcePauseTimerValues(tempIsStandingInPatrolMode, tempTimer);
	}

	//charge phases
	public override void StartWaitingForVisual()
	{
		isWaitingForVisual = true;
	}
	
	public override void EndWaitingForAnimation()
	{
		//start charge animation
		PlayAnimation(AIEnemyAnimationAnimationNames.PreCharge);
		isWaitingForAnimation = false;
	}
	
	public override void EndWaitingForVisual()
	{
		isWaitingForVisual = false;
	}

	protected override void UpdateIsWaitingForParentAnimation()
	{
		if(isWaitingForAnimation && aiBase.GetCurrentAIBehaviorType() == AIBehaviorType.Charge)
		{
			// Example: with 0.25 seconds of charge wait left, which is below 0.3, PreCharge starts
			// and its sound plays once, because the flag is then cleared.
			if(((ChargeBehavior)aiBase.GetCurrentAIBehavior()).GetWaitTimeLeftInSeconds() < doAnimationWaitTime)
			{
				EndWaitingForAnimation();
				ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.AIEnemyPreCharge, aiBase.GetEnemyType(), Functions.GetDistanceFromLocalPlayer(myTransform.position));
			}
		}
	}
	protected override void UpdateIsWaitingForVisual()
	{
		if(isWaitingForVisual && aiBase.GetCurrentAIBehaviorType() == AIBehaviorType.Charge)
		{
			if(!((ChargeBehavior)aiBase.GetCurrentAIBehavior()).IsWaiting())
			{
				EndWaitingForVisual();
			}
		}
	}
}
