using UnityEngine;

public class AnimationSpriteSettings : MonoBehaviour {

	public float number;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
