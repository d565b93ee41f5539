/*
 * Animates the sprite's _Hue, _Sat and _Bright shader values as sine waves with random
 * frequencies, writing them through a MaterialPropertyBlock every frame.
 */
using UnityEngine;

public class RandHue : MonoBehaviour
{
	private float speed;
	private float h;
	private float s;
	private float v;
	private MaterialPropertyBlock block;

    // Use this for initialization
    void Start ()
	{
		block = new MaterialPropertyBlock();

		GetComponent<SpriteRenderer>().GetPropertyBlock(block);

		speed = Random.Range(0.3f, 4);
		h = Random.Range(0.3f, 2);
		s = Random.Range(0.3f, 2);
		v = Random.Range(0.3f, 2);
	}
    
    // Update is called once per frame
    void Update ()
	{
		float t = Time.time;
		// Each value stays within -0.5 to 0.5; speed only shifts each channel's starting phase.
		block.SetFloat("_Hue", Mathf.Sin(speed * h + h * t) * 0.5f);
		block.SetFloat("_Sat", Mathf.Sin(speed * s + s * t) * 0.5f);
		block.SetFloat("_Bright", Mathf.Sin(speed * v + v * t) * 0.5f);

		GetComponent<SpriteRenderer>().SetPropertyBlock(block);
	}
}
