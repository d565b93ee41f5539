using UnityEngine;

public class FlameBallAirMonoBehaviour : AIEnemyMonoBehaviourBase
{
	private Vector3 offsetPosition;
	private float offsetSpeed = 0.5f;
	private float offsetLerpValue = 0.5f;
	private float offsetLeft = -0.04f;
	private float offsetRight = 0.04f;
	
	public FlameBallAirMonoBehaviour()
	{
		
	}
	
	protected override void Init()
	{
		defaultAnimation = AIEnemyAnimationAnimationNames.Fly;
		currentAnimation = defaultAnimation;
		
		base.Init();
	}
	
	protected override void MyUpdate()
	{
		if(aiBase != null)
		{
			if(aiBase.IsAlive())
			{
				// Add offset to position
				offsetPosition = myTransform.position;	
				
				// Sin function goes from -1 to 1, so lets do (nextSinValue + 1) * 0.5f to make it go from 0 to 1
				offsetLerpValue += Time.deltaTime * offsetSpeed * Random.Range(0.5f, 1f);
				offsetPosition.x += Mathf.Lerp(offsetLeft, offsetRight, (Mathf.Sin(Mathf.Lerp(0, (2f * Mathf.PI), offsetLerpValue)) + 1f) * 0.5f);
				
				if(offsetLerpValue > 1f)
				{
					offsetLerpValue = 0f;
				}
				
				myTransform.position = offsetPosition;
				
				if(lookDirectionFunction != null)
				{
					lookDirectionFunction();
				}
			}
		}
	}
}
