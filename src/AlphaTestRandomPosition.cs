/*
 * Fills the scene with randomly placed copies of two sprite objects at start. Each loop pass makes
 * one copy of each, so an amount of 2.5 runs three passes and makes six objects.
 */
using UnityEngine;

public class AlphaTestRandomPosition : MonoBehaviour {
	public GameObject sprite1GameObject;
	public GameObject sprite2GameObject;
	public float amount;
	public float maxRandomPositionX;
	public float maxRandomPositionY;
	// Use this for initialization
	void Start () {
		GameObject go;
		for (int i = 0; i < amount; i++) {
			// X and Y are drawn separately within plus or minus their maximums, so spawns cover a
			// rectangle centred on the world origin.
			go = Instantiate(sprite1GameObject, new Vector2(Random.Range(-maxRandomPositionX, maxRandomPositionX), Random.Range(-maxRandomPositionY, maxRandomPositionY)), Quaternion.identity) as GameObject;
			go = Instantiate(sprite2GameObject, new Vector2(Random.Range(-maxRandomPositionX, maxRandomPositionX), Random.Range(-maxRandomPositionY, maxRandomPositionY)), Quaternion.identity) as GameObject;
		}
	}
}
