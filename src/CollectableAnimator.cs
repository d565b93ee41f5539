/*
 * Bobs each wrapper between local y -0.02 and 0.02 on a sine wave, starting from a random phase.
 * It works only while ConfigData.useCollectableAnimation is set.
 */
using UnityEngine;

public class CollectableAnimator : MonoBehaviour 
{
	private Transform myTransform;

	public Transform[] collectableWrapperTransforms;
	private float[] sinLerpValues;

	private float speed = 0.4f;
	private Vector3 minPosition = new Vector3(0,-0.02f,0);
	private Vector3 maxPosition = new Vector3(0,0.02f,0);

	private void Awake()
	{
		myTransform = transform;
	}

	void Start()
	{
		sinLerpValues=new float[collectableWrapperTransforms.Length];

		for (int i = 0; i < collectableWrapperTransforms.Length; i++) 
		{
			sinLerpValues[i]=Random.Range(0f,1f);
		}
	}

	void Update()
	{
		if(ConfigData.useCollectableAnimation)
		{
			for (int i = 0; i < collectableWrapperTransforms.Length; i++) 
			{
				sinLerpValues[i]+=Time.deltaTime*speed;
				
				// Phase 0–1 maps to 0–2π, and (sin+1)/2 gives the blend; at 0.4 per second one
				// cycle takes 2.5 s. Local x and z are also set to 0.
				collectableWrapperTransforms[i].localPosition=Vector3.Lerp(minPosition,maxPosition,(Mathf.Sin(Mathf.Lerp(0,6.28318530718f,sinLerpValues[i]))+1)*0.5f);
				
				if(sinLerpValues[i]>=1)
				{
					sinLerpValues[i]=0;
				}
			}
		}
	}
}
