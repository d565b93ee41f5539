/*
 * Fills the scene with fifty copies of the Player-tagged object, laid out in a five-by-ten grid.
 */
using UnityEngine;

public class AnimationFPSTest : MonoBehaviour {

	GameObject player;

	// Use this for initialization
	void Awake () {
		ControllerHelper.Init();
	}
		
	void Start () {

		player = GameObject.FindGameObjectWithTag("Player");

		var pos = player.transform.position;

		pos.y += .2f;

		for (int y = 0; y < 5; y++)
		{
			// Row y sits 0.2*y below the player; columns run from x = -0.35 to 1.0.
			pos.x = -.5f;
			pos.y -= .2f;
			for (int x = 0; x < 10; x++)
			{
				pos.x += .15f;
				Instantiate(player, pos, player.transform.rotation);

			}				
		}
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
