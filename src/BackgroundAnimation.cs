/*
 * Scrolls this object left by speed units per second in local space. Once x reaches minPositionX
 * it jumps to maxPositionX, so the strip repeats without end.
 */
using UnityEngine;

public class BackgroundAnimation : MonoBehaviour 
{
	private Transform myTransform;
	
	public float speed=1;
	
	public float minPositionX=-7.5f;
	public float maxPositionX;
	
	private Vector3 wantedPosition;
	
	private void Awake()
	{
		myTransform = transform;
	}
	
	private void Update()
	{		
		wantedPosition=myTransform.localPosition;
		wantedPosition.x-=Time.deltaTime*speed;
		myTransform.localPosition=wantedPosition;
		
		if(myTransform.localPosition.x<=minPositionX)
		{
			wantedPosition.x=maxPositionX;
			myTransform.localPosition=wantedPosition;
		}
	}
}
