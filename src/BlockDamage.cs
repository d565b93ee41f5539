/*
 * Shows a damage overlay over a block and hides it again. SetDamage runs Init on its first call,
 * turns a 0–1 damage level into one of four stages, and copies the block's texture and UVs onto
 * the overlay mesh. It then hides the block's renderer and mirrors up to four shadow sprites.
 * HideDamage undoes this using state that SetDamage recorded: the block reference, whether the
 * sprite animation was paused, the shadows it hid and the effect and light flags. WaitToScale
 * holds an enlarged shake scale for a delay and then restores the resting scale.
 */
using System.Collections;
using UnityEngine;

public class BlockDamage : MonoBehaviour
{
	private Transform myTransform;
	public GameObject shadowCenterGameObject;
	public GameObject shadowRightGameObject;
	public GameObject shadowBottomGameObject;
	public GameObject shadowCornerGameObject;
	private Transform shadowCenterTransform, shadowRightTransform, shadowBottomTransform, shadowCornerTransform;
	private SpriteRenderer shadowCenterSpriteRenderer;
	private SpriteRenderer shadowRightSpriteRenderer;
	private SpriteRenderer shadowBottomSpriteRenderer;
	private SpriteRenderer shadowCornerSpriteRenderer;
	private Material material;
	private Renderer myRenderer;
	private GameObject originalBlock;
	private Mesh damageMesh;
	private Vector2 uvMin;
	private Vector2 uvMax;
	private MaterialPropertyBlock matBlock;
	private Vector2[] newUvs, newUvs2;

	/// <summary>
	/// Makes Init run once, on the first SetDamage, before any cached field is read.
	/// </summary>
	private bool runOnce;

	private World.BlockType blockType;
	private BasicTypes.Vector2i mapPoint;
	private int damageControllerDamageIndex;
	private bool enableSpriteAnimation;
	private SpriteRenderer enableOriginalShadowCenterSpriteRenderer;
	private SpriteRenderer enableOriginalShadowRightSpriteRenderer;
	private SpriteRenderer enableOriginalShadowBottomSpriteRenderer;
	private SpriteRenderer enableOriginalShadowCornerSpriteRenderer;
	private Vector3 wantedScale;
	/// <summary>
	/// Index 0 is the effect child and index 1 the light child; an entry is true while the damage
	/// has hidden an object that was active.
	/// </summary>
	private bool[] isOtherStuffDisabled = new bool[2];
		
	void Init()
	{
		myTransform = transform;

		shadowCenterTransform = shadowCenterGameObject.transform;
		shadowCenterSpriteRenderer = shadowCenterGameObject.GetComponent<SpriteRenderer>();

		shadowRightTransform = shadowRightGameObject.transform;
		shadowRightSpriteRenderer = shadowRightGameObject.GetComponent<SpriteRenderer>();

		shadowBottomTransform = shadowBottomGameObject.transform;
		shadowBottomSpriteRenderer = shadowBottomGameObject.GetComponent<SpriteRenderer>();

		shadowCornerTransform = shadowCornerGameObject.transform;
		shadowCornerSpriteRenderer = shadowCornerGameObject.GetComponent<SpriteRenderer>();
		
		matBlock = new MaterialPropertyBlock();

		// Reading MeshFilter.mesh and MeshRenderer.material gives this object its own instances,
		// so the UV and texture writes below affect only this overlay.
		damageMesh = GetComponent<MeshFilter>().mesh;
		material = GetComponent<MeshRenderer>().material;
		myRenderer = gameObject.GetComponent<Renderer>();

		uvMax = new Vector2();
		uvMin = new Vector2();

		newUvs = new Vector2[4];
		newUvs2 = new Vector2[4];
	}

	private bool isSprite = true;
	public void SetDamage(int damageControllerDamageIndex, float damageLevelf, World.BlockType blockType, BasicTypes.Vector2i mapPoint, bool isSprite, GameObject renderingGameObject, SpriteRenderer originalShadowCenterSpriteRenderer, SpriteRenderer originalShadowRightSpriteRenderer, SpriteRenderer originalShadowBottomSpriteRenderer, SpriteRenderer originalShadowCornerSpriteRenderer, bool isTouchingBlock)
	{
		this.damageControllerDamageIndex = damageControllerDamageIndex;
		if (!runOnce)
		{
			runOnce = true;

			Init();
		}

		this.isSprite = isSprite;
		this.blockType = blockType;
		this.mapPoint = mapPoint;

		// Ten orders above the block's own order in the same layer, so the overlay draws on top of
		// it.
		SetSortingOrderStatic.Set(myRenderer, ConfigData.GetBlockSortingLayerName(this.blockType), ConfigData.GetBlockSortingOrderInLayer(this.blockType) + 10);

		originalBlock = renderingGameObject;
		// The stage is taken before the level is clamped. A level of 0.6 gives 2. A level of 1.0
		// gives 4, which is clamped to 3 below. A level of zero or less hides the overlay.
		int currentSection = (int)(damageLevelf * 4f);

		if (damageLevelf > 1f)
		{
			damageLevelf = 1f;
		}

		if (damageLevelf > 0f && damageLevelf <= 1.1f)
		{
			gameObject.SetActive(true);
			currentSection = Mathf.Min(Mathf.Max(0, currentSection), 3);

			GetComponent<MeshRenderer>().GetPropertyBlock(matBlock);
			// Stages 0 to 3 become 0, 0.25, 0.5 and 0.75; a level of 0.6 sets 0.5.
			matBlock.SetFloat("_Value", currentSection * .25f);
			GetComponent<MeshRenderer>().SetPropertyBlock(matBlock);
			
			if (!this.isSprite)
			{

				Vector3 wantedPosition = Vector3.zero;
				material.SetTexture("_MainTex", originalBlock.GetComponent<MeshRenderer>().sharedMaterial.mainTexture);
				// For a mesh block both UV channels get the same strip: the first quarter of the
				// width at full height. The array is also assigned to uv at the end.
				newUvs[0].x = 0f;
				newUvs[0].y = 1f;
				newUvs[1].x = .25f;
				newUvs[1].y = 1f;
				newUvs[2].x = 0f;
				newUvs[2].y = 0f;
				newUvs[3].x = .25f;
				newUvs[3].y = 0f;
				   
				damageMesh.uv2 = newUvs;
				// Keeps the block's x scale and fixes y and z at 0.394.
				wantedScale = originalBlock.transform.localScale;
				wantedScale.z = .394f;
				wantedScale.y = .394f;
				this.transform.localScale = wantedScale;
				gameObject.transform.localPosition = wantedPosition;
				gameObject.SetActive(true);
				// The coroutine captures the resting scale now, so the shake factor applied next
				// lasts only for throwBlockShakeTime.
				StartCoroutine(WaitToScale(ConfigData.throwBlockShakeTime, wantedScale));

				if (isTouchingBlock)
				{
					this.transform.localScale *= ConfigData.blockShakeFactor;
				}

				originalBlock.GetComponent<Renderer>().enabled = false;
			}
			else
			{
				Vector3 wantedPosition = Vector3.zero;
				this.isSprite = true;
				// With no sprite, only the sorting order and stage are updated, and the mesh uv
				// gets whatever newUvs held from an earlier call.
				if (originalBlock.GetComponent<SpriteRenderer>().sprite != null)
				{
					Rect sourceRect = originalBlock.GetComponent<SpriteRenderer>().sprite.rect;
					
					float x, y;

					// Half the sprite rect in pixels, divided by 100. A 32x32 rect moves the
					// overlay by 0.16 on x and y.
					x = (float)(sourceRect.xMax - sourceRect.xMin) / 2f;
					y = (float)(sourceRect.yMax - sourceRect.yMin) / 2f;

					x /= 100f;
					y /= 100f;

					wantedPosition.x += x;
					wantedPosition.y += y;
					gameObject.transform.localPosition = wantedPosition;

					gameObject.SetActive(true);
						
					// When the block's renderer is already hidden, as on a repeated hit, the
					// animation and shadow records from the first showing are kept, so HideDamage
					// restores the original state.
					bool willRestoreState = true;
					if (!originalBlock.GetComponent<Renderer>().enabled)
					{
						willRestoreState = false;
					}

					originalBlock.GetComponent<Renderer>().enabled = false;

					if (willRestoreState && !enableSpriteAnimation)
					{
						if (originalBlock.GetComponent<SpriteAnimation>() != null && originalBlock.GetComponent<SpriteAnimation>().enabled)
						{
							originalBlock.GetComponent<SpriteAnimation>().enabled = false;
							enableSpriteAnimation = true;
						}
						else
						{
							enableSpriteAnimation = false;
						}
					}

					material.SetTexture("_MainTex", originalBlock.GetComponent<SpriteRenderer>().sprite.texture);

					// The sentinels lie outside the 0–1 range, so the loop finds the bounding box
					// of the sprite's UVs within its texture.
					uvMax.x = -1f;
					uvMax.y = -1f;

					uvMin.x = 100f;
					uvMin.y = 100f;
                       
					foreach (Vector2 uv in originalBlock.GetComponent<SpriteRenderer>().sprite.uv)
					{
						if (uv.x > uvMax.x)
						{
							uvMax.x = uv.x;
						}

						if (uv.y > uvMax.y)
						{
							uvMax.y = uv.y;
						}

						if (uv.x < uvMin.x)
						{
							uvMin.x = uv.x;
						}

						if (uv.y < uvMin.y)
						{
							uvMin.y = uv.y;
						}
					}

					// Trims the damage strip for sprites smaller than 32 pixels. At 32 pixels both
					// values are 0. A 16-pixel-wide sprite gives 0.0625, so x spans 0.0625–0.1875,
					// centred in the 0–0.25 strip. A 16-pixel-high sprite gives 0.25, so y spans
					// 0.25–0.75.
					float differenceX = (1f - (sourceRect.xMax - sourceRect.xMin) / 32f) / 8f;
					float differenceY = (1f - (sourceRect.yMax - sourceRect.yMin) / 32f) / 2f;

					newUvs[0].x = uvMin.x;
					newUvs[0].y = uvMax.y;
					newUvs[1].x = uvMax.x;
					newUvs[1].y = uvMax.y;
					newUvs[2].x = uvMin.x;
					newUvs[2].y = uvMin.y;
					newUvs[3].x = uvMax.x;
					newUvs[3].y = uvMin.y;

					newUvs2[0].x = differenceX;
					newUvs2[0].y = 1f - differenceY;
					newUvs2[1].x = .25f - differenceX;
					newUvs2[1].y = 1f - differenceY;
					newUvs2[2].x = differenceX;
					newUvs2[2].y = differenceY;
					newUvs2[3].x = .25f - differenceX;
					newUvs2[3].y = differenceY;

					damageMesh.uv2 = newUvs2;
					
					// A 32-pixel side gives a scale of 0.126 and a 16-pixel side gives 0.063. The
					// width goes into z, negated.
					y = (sourceRect.yMax - sourceRect.yMin) / 32f;
					x = (sourceRect.xMax - sourceRect.xMin) / 32f;

					y *= .126f;
					x *= .126f;

					wantedScale = this.transform.localScale;
					wantedScale.z = -x;
					wantedScale.y = y;
					this.transform.localScale = wantedScale;

					// Shadow records are taken only on the first showing, so a repeat call does
					// not overwrite them with already hidden shadows.
					if (willRestoreState)
					{
						enableOriginalShadowCenterSpriteRenderer = ShadowPositionHelper(originalShadowCenterSpriteRenderer, shadowCenterGameObject, shadowCenterTransform, shadowCenterSpriteRenderer);
						enableOriginalShadowRightSpriteRenderer = ShadowPositionHelper(originalShadowRightSpriteRenderer, shadowRightGameObject, shadowRightTransform, shadowRightSpriteRenderer);
						enableOriginalShadowBottomSpriteRenderer = ShadowPositionHelper(originalShadowBottomSpriteRenderer, shadowBottomGameObject, shadowBottomTransform, shadowBottomSpriteRenderer);
						enableOriginalShadowCornerSpriteRenderer = ShadowPositionHelper(originalShadowCornerSpriteRenderer, shadowCornerGameObject, shadowCornerTransform, shadowCornerSpriteRenderer);
					}
					
					StartCoroutine(WaitToScale(ConfigData.throwBlockShakeTime, wantedScale));
					
					if (isTouchingBlock)
					{
						this.transform.localScale *= ConfigData.blockShakeFactor;
					}
				}
			}
			
			damageMesh.uv = newUvs;
		}
		else
		{
			HideDamage();
		}
	}

	Vector3 tempShadowLocalPosition = Vector3.zero;
	/// <summary>
	/// Copies an original shadow's active state, enabled state, sprite and sorting onto the
	/// matching overlay shadow, and positions it relative to the overlay. If the copy is shown
	/// enabled, it hides the original and returns it so HideDamage can reactivate it; otherwise it
	/// returns null. A null original hides the overlay shadow.
	/// </summary>
	SpriteRenderer ShadowPositionHelper(SpriteRenderer originalSpriteRenderer, GameObject shadowGameObject, Transform shadowTransform, SpriteRenderer shadowSpriteRenderer)
	{
		if (originalSpriteRenderer != null)
		{
			shadowGameObject.SetActive(originalSpriteRenderer.gameObject.activeSelf);
			shadowSpriteRenderer.enabled = originalSpriteRenderer.enabled;

			if (shadowGameObject.activeSelf)
			{
				float changeDirection;

				// The offset is converted through the overlay's scale, using z for width as
				// SetDamage does. An offset of 0.1 with a z scale of 0.126 gives 10 × 0.079375 × 1
				// = 0.79375, stored as −0.79375.
				changeDirection = (100f * myTransform.localPosition.x - 100f * originalSpriteRenderer.transform.localPosition.x);
				changeDirection *= 0.079375f;
				changeDirection *= .126f / Mathf.Abs(myTransform.localScale.z);
				tempShadowLocalPosition.z = changeDirection * -1f;

				changeDirection = (100f * myTransform.localPosition.y - 100f * originalSpriteRenderer.transform.localPosition.y);
				changeDirection *= 0.079375f;
				changeDirection *= .126f / Mathf.Abs(myTransform.localScale.y);
				tempShadowLocalPosition.y = changeDirection * -1f;

				shadowTransform.localPosition = tempShadowLocalPosition;
				// Inverse scale cancels the overlay's scale, so the shadow keeps the original's
				// size.
				shadowTransform.localScale = new Vector3(1f / Mathf.Abs(myTransform.localScale.z), 1f / Mathf.Abs(myTransform.localScale.y), 1f);

				shadowSpriteRenderer.sprite = originalSpriteRenderer.sprite;
				shadowSpriteRenderer.sortingLayerName = originalSpriteRenderer.sortingLayerName;
				shadowSpriteRenderer.sortingOrder = originalSpriteRenderer.sortingOrder;

				if (shadowSpriteRenderer.enabled)
				{
					originalSpriteRenderer.gameObject.SetActive(false);

					return originalSpriteRenderer;
				}
			}
		}
		else
		{
			shadowGameObject.SetActive(false);
		}

		return null;
	}

	/// <summary>
	/// Can be called without a prior SetDamage. Everything except deactivation and the
	/// animation-flag reset depends on originalBlock having been set.
	/// </summary>
	public void HideDamage()
	{
		gameObject.SetActive(false);

		if (originalBlock != null)
		{
			originalBlock.GetComponent<Renderer>().enabled = true;
			SetOtherStuffActive(true);

			if (enableSpriteAnimation && originalBlock.GetComponent<SpriteAnimation>() != null)
			{
				originalBlock.GetComponent<SpriteAnimation>().enabled = true;
			}

			if (enableOriginalShadowCenterSpriteRenderer != null)
			{
				enableOriginalShadowCenterSpriteRenderer.gameObject.SetActive(true);
			}

			if (enableOriginalShadowRightSpriteRenderer != null)
			{
				enableOriginalShadowRightSpriteRenderer.gameObject.SetActive(true);
			}

			if (enableOriginalShadowBottomSpriteRenderer != null)
			{
				enableOriginalShadowBottomSpriteRenderer.gameObject.SetActive(true);
			}

			if (enableOriginalShadowCornerSpriteRenderer != null)
			{
				enableOriginalShadowCornerSpriteRenderer.gameObject.SetActive(true);
			}
		}

		enableSpriteAnimation = false;
	}

	/// <summary>
	/// The index passed to the most recent SetDamage.
	/// </summary>
	public int GetDamageControllerDamageIndex()
	{
		return damageControllerDamageIndex;
	}

	/// <summary>
	/// The effect and light are looked up by name among the parent's children, so nothing happens
	/// when the overlay has no parent.
	/// </summary>
	private void SetOtherStuffActive(bool flag)
	{
		if (myTransform.parent != null)
		{
			SetOtherStuffActiveHelper(ConfigData.blockChildEffectName, flag, 0);
			SetOtherStuffActiveHelper(ConfigData.blockChildLightName, flag, 1);
		}
	}

	private void SetOtherStuffActiveHelper(string name, bool flag, int isDisabledIndex)
	{
		// Shows again only what the damage hid, not an effect or light the block had switched off
		if (myTransform.parent.Find(name) != null && (!flag || isOtherStuffDisabled[isDisabledIndex]))
		{
			// Example: if the light is active when hidden, its flag becomes true and it turns off.
			// On show the flag stays true, the light turns back on, and the flag is then cleared.
			isOtherStuffDisabled[isDisabledIndex] |= myTransform.parent.Find(name).gameObject.activeSelf;
			myTransform.parent.Find(name).gameObject.SetActive(flag);
		}
		// Clearing after a show readies the flag for the next hide.
		if (flag)
		{
			isOtherStuffDisabled[isDisabledIndex] = false;
		}
	}

	/// <summary>
	/// Enables or disables the SpriteRenderer of a named child of the parent; the overlay must have
	/// a parent.
	/// </summary>
	private void SetOtherStuffSpriteActiveHelper(string name, bool flag, int isDisabledIndex)
	{
		if (myTransform.parent.Find(name) != null)
		{
			myTransform.parent.Find(name).GetComponent<SpriteRenderer>().enabled = flag;
		}
	}

	/// <summary>
	/// The effect and light are hidden synchronously when the coroutine starts, before the caller
	/// applies the shake factor.
	/// </summary>
	private IEnumerator WaitToScale(float seconds, Vector3 defaultLocalScale)
	{
		SetOtherStuffActive(false);
		yield return new WaitForSeconds(seconds);
		myTransform.localScale = defaultLocalScale;
	}


	/// <summary>
	/// The resting scale, without the shake factor.
	/// </summary>
	public Vector3 GetWantedScale()
	{
		return wantedScale;
	}
}
