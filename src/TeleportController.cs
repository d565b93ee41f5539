/*
 * Pools Teleport effects, one per wrapper instance, and hands them out for departures and
 * arrivals. Each request first reuses the teleport last used by the same player, then any teleport
 * whose wrapper is inactive, and only then instantiates a new wrapper from the prefab. A teleport
 * that is still running is Reset before reuse, and its wrapper is activated before the Activate
 * call, because FadeOver and Reset deactivate it.
 */
using UnityEngine;
using System.Collections.Generic;

public class TeleportController : MonoBehaviour {
	
	private Transform myTransform;
	
	public Camera renderCamera;
	/// <summary>
	/// Created in Start and filled only by InstantiateNewTeleport.
	/// </summary>
	private List< Teleport > teleports;

	public GameObject teleportWrapperPrefab;
	
	public PlayerForTeleport playerForTeleport;
	
	void Awake() {
		this.myTransform = this.transform;
	}

	void Start () {
		this.teleports = new List<Teleport>();
	}

    /// <summary>
    /// Returns the teleport that plays the leaving effect.
    /// </summary>
    public Teleport ActivateOut(GameObject player, World.BlockType blockType, bool itsScaleOutIntoThisWorld = false) {

        for (int i = 0; i < teleports.Count; i++) {
			if (teleports [i].playerGameObject == player) {
				if (!teleports [i].isFadeOver) {
					teleports [i].Reset ();
				}
				teleports [i].myParentGameObject.SetActive (true);
				teleports [i].ActivateOut (player, blockType, itsScaleOutIntoThisWorld);
				return teleports [i];
			}
		}
		
		for (int i = 0; i < teleports.Count; i++) {
			if (!teleports [i].myParentGameObject.activeSelf) {
				if (!teleports [i].isFadeOver) {
					teleports [i].Reset ();
				}
				teleports [i].myParentGameObject.SetActive (true);
				teleports [i].ActivateOut (player, blockType, itsScaleOutIntoThisWorld);
				return teleports [i];
			}
		}
		
		Teleport anotherTeleport = InstantiateNewTeleport ();
		anotherTeleport.ActivateOut (player, blockType, itsScaleOutIntoThisWorld);
		return anotherTeleport;
    }

    /// <summary>
    /// Uses the same selection order as ActivateOut and starts the arriving effect.
    /// </summary>
    public Teleport ActivateIn(GameObject player, World.BlockType blockType) {
		
		for (int i = 0; i < teleports.Count; i++) {
			if (teleports [i].playerGameObject == player) {
				if (!teleports [i].isFadeOver) {
					teleports [i].Reset ();
				}
				teleports [i].myParentGameObject.SetActive (true);
				teleports [i].ActivateIn (player, blockType);
				return teleports [i];
			}
		}
		
		for (int i = 0; i < teleports.Count; i++) {
			if (!teleports [i].myParentGameObject.activeSelf) {
				if (!teleports [i].isFadeOver) {
					teleports [i].Reset ();
				}
				teleports [i].myParentGameObject.SetActive (true);
				teleports [i].ActivateIn (player, blockType);
				return teleports [i];
			}
		}
		
		Teleport anotherTeleport = InstantiateNewTeleport ();
		anotherTeleport.ActivateIn (player, blockType);
		return anotherTeleport;
    }
	
	/// <summary>
	/// Instantiates the wrapper at the origin under this controller, registers the Teleport found
	/// in its children and gives it the shared renderCamera; the Teleport moves the wrapper onto
	/// the player when activated.
	/// </summary>
	private Teleport InstantiateNewTeleport(){
		
		GameObject teleportWrapper = (GameObject)GameObject.Instantiate (teleportWrapperPrefab, Vector3.zero, Quaternion.identity);
		teleportWrapper.transform.SetParent (myTransform);
		
		teleports.Add (teleportWrapper.GetComponentInChildren<Teleport> ());
		teleports [teleports.Count - 1].renderCamera = renderCamera;
		return teleports [teleports.Count - 1];
	}
}
