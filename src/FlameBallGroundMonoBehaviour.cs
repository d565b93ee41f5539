using UnityEngine;

public class FlameBallGroundMonoBehaviour : AIEnemyMonoBehaviourBase
{
	public FlameBallGroundMonoBehaviour()
	{
		
	}
	
	protected override void Init()
	{
		defaultAnimation = AIEnemyAnimationAnimationNames.Walk;
		currentAnimation = defaultAnimation;
		
		base.Init();
	}
	
	protected override void MyUpdate()
	{
		if(aiBase != null)
		{
			if(aiBase.IsAlive())
			{
				if(lookDirectionFunction != null)
				{
					lookDirectionFunction();
				}
			}
		}
	}
}
