/*
 * Animates a block or seed sprite flying from a start point to a target point, growing from
 * quarter scale to full scale on the way, then hides itself. ThrowBlockToTarget activates the
 * object, picks the seed or block sprites, and resets the interpolation state. FixedUpdate then
 * advances lerpValue every physics step until it reaches 1. GetTimeToWait lets callers compute how
 * long a flight over a given distance lasts.
 */
using UnityEngine;

public class ThrowBlock : MonoBehaviour {
	
	// references
	private Transform myTransform;
	private GameObject myGameObject;
	public SpriteRenderer blockSpriteSpriteRenderer; // use in editor
	public SpriteRenderer seedSpriteSpriteRenderer; // use in editor
	public SpriteRenderer effectSpriteRenderer; // use in editor
	
	// work resources
	private Vector3 startLocalScale = new Vector3(0.25f, 0.25f, 0.25f);
	private Vector3 endLocalScale = Vector3.one;
	private Vector3 startPosition;
	private Vector3 targetPosition;
	private float speed;
	private float lerpValue;
	
	
	
	private void Awake() {
		myTransform = transform;
		myGameObject = gameObject;
	}
	
	private void Start() {
	}

	private void FixedUpdate() {
		// speed is throwBlockSpeed divided by the distance, so the flight moves at constant world
		// speed: with throwBlockSpeed 4 and distance 2, speed is 2 and lerpValue reaches 1 after
		// 0.5 s.
		lerpValue += Time.deltaTime * speed;
		myTransform.position = Vector3.Lerp(startPosition, targetPosition, lerpValue);
		myTransform.localScale = Vector3.Lerp(startLocalScale, endLocalScale, lerpValue);
		// Vector3.Lerp clamps t to 1, so an overshooting last step still lands exactly on the
		// target at full scale before hiding.
		if(lerpValue >= 1f) {
			myGameObject.SetActive(false);
		}
	}

	public void ThrowBlockToTarget(World.BlockType blockType, Vector3 startPosition, Vector3 targetPosition, bool isSeed) {
		// Activation comes first so that FixedUpdate runs for this throw.
		myGameObject.SetActive(true);
		myTransform.position = startPosition;
		if(isSeed) {
			blockSpriteSpriteRenderer.gameObject.SetActive(false);
			seedSpriteSpriteRenderer.gameObject.SetActive(true);
			seedSpriteSpriteRenderer.sprite = ControllerHelper.genericStorage.GetSeedSprite(blockType);
			// set seed hsl
			int hue = 0, saturation = 0, lightness = 0;
			ConfigData.GetSeedHSLViaRef(blockType, ref hue, ref saturation, ref lightness);
			seedSpriteSpriteRenderer.color=Functions.HSLToColor(hue, saturation, lightness);
		} else {
			blockSpriteSpriteRenderer.gameObject.SetActive(true);
			seedSpriteSpriteRenderer.gameObject.SetActive(false);
			
			// set block sprite
			if(blockType == World.BlockType.Dice) {
				// special handling for dice
				blockSpriteSpriteRenderer.sprite = ControllerHelper.genericStorage.GetBlockSprite(blockType, ConfigData.GetBlockDirection(blockType), 2);
			} else if(ConfigData.IsBlockLock(blockType)) {
				blockSpriteSpriteRenderer.sprite = ControllerHelper.genericStorage.GetBlockAnotherStateSprite(blockType, ConfigData.GetBlockDirection(blockType), 0);
			} else {
				blockSpriteSpriteRenderer.sprite = ControllerHelper.genericStorage.GetBlockSprite(blockType, ConfigData.GetBlockDirection(blockType), 0);
			}
			// The sprite offset depends on block type and direction, so it is reapplied on every
			// throw.
			blockSpriteSpriteRenderer.transform.localPosition = (Vector3)ControllerHelper.genericStorage.GetBlockSpriteOffset(blockType, ConfigData.GetBlockDirection(blockType));
			// set block effect sprite
			if(ConfigData.IsNewBlockAnimationOn(blockType)) {
				effectSpriteRenderer.sprite = ControllerHelper.genericStorage.GetBlockEffectSprite(blockType, 0);
				effectSpriteRenderer.transform.localPosition = (Vector3)ControllerHelper.genericStorage.GetBlockEffectOffset(blockType, ConfigData.GetBlockDirection(blockType));
			} else {
				// Clearing the effect sprite stops an effect from a previous throw of another type
				// from showing.
				effectSpriteRenderer.sprite = null;
			}
		}
		this.startPosition = myTransform.position;
		this.targetPosition = targetPosition;
		// A zero distance gives an infinite speed, so the first FixedUpdate jumps straight to the
		// target and hides the object.
		speed = ConfigData.throwBlockSpeed/Vector3.Distance(this.targetPosition, this.startPosition);
		lerpValue = 0f;
		myTransform.localScale = startLocalScale;
	}
	
	public static float GetTimeToWait(Vector3 startPosition, Vector3 endPosition) {
		float dist = Vector3.Distance(startPosition, endPosition);
		// 1/(fixedDeltaTime*speed) is the number of fixed steps, and multiplying by fixedDeltaTime
		// turns it into seconds, i.e. dist/throwBlockSpeed: dist 2, speed 4 and step 0.02 give 25
		// steps, 0.5 s.
		return (1f/(Time.fixedDeltaTime * (ConfigData.throwBlockSpeed/dist)))*Time.fixedDeltaTime;
	}
}
