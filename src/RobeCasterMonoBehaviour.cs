using UnityEngine;

public class RobeCasterMonoBehaviour : AIEnemyMonoBehaviourBase
{
	public RobeCasterMonoBehaviour()
	{
		
	}
	
	protected override void Init()
	{
		defaultAnimation = AIEnemyAnimationAnimationNames.Idle;
		currentAnimation = defaultAnimation;
		
		base.Init();
	}
}
