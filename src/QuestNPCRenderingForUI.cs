/*
 * Shows a QuestNPC in the UI by drawing it with a dedicated camera and copying the result into a
 * texture. MyStart instantiates the prefab, moves its body and eyelid objects to layer 14, parents
 * it next to this object and calls Init. MyStart also creates the 64x64 texture and the read
 * rectangle that OnPostRender needs, so it must run before the camera first renders. After each
 * render, the pixels are read back and handed to the sprite renderer, the UI image and the
 * material.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestNPCRenderingForUI : MonoBehaviour
{
	public void MyStart(QuestNPCVisualType questNPCVisualType)
	{
		this.myTransform = base.transform;
		if (this.questNPCPrefab != null)
		{
			this.questNPCGameObject = UnityEngine.Object.Instantiate<GameObject>(this.questNPCPrefab, Vector3.zero, this.questNPCPrefab.transform.rotation);
			if (this.questNPCGameObject.transform.Find("DirectionWrapper/Wrapper/Body") != null)
			{
				this.questNPCGameObject.transform.Find("DirectionWrapper/Wrapper/Body").gameObject.layer = 14;
			}
			if (this.questNPCGameObject.transform.Find("DirectionWrapper/Wrapper/Body/EyeLids") != null)
			{
				this.questNPCGameObject.transform.Find("DirectionWrapper/Wrapper/Body/EyeLids").gameObject.layer = 14;
			}
			this.questNPCGameObject.transform.parent = this.myTransform.parent;
			this.questNPCGameObject.transform.localPosition = new Vector3(0f, -0.32f, 0f);
			this.questNPCScript = this.questNPCGameObject.GetComponent<QuestNPC>();
			if (this.questNPCScript != null)
			{
				this.questNPCScript.Init(questNPCVisualType);
			}
		}
		this.myTexture = new Texture2D(this.textureWidth, this.textureHeight, TextureFormat.ARGB32, false, true);
		this.myTexture.filterMode = FilterMode.Point;
		// Uses half the render texture's height at 100 pixels per unit. A texture 64 pixels tall
		// gives 0.32, so the camera spans 0.64 units vertically.
		this.renderingCamera.orthographicSize = (float)this.renderTexture.height * 0.5f * 0.01f;
		this.renderingCamera.transform.localPosition = new Vector3(0f, 0f, -10f);
		this.readPixelsRect = new Rect(0f, 0f, (float)this.textureWidth, (float)this.textureHeight);
	}

	private void OnPostRender()
	{
		// ReadPixels reads from the active render texture, so the camera's target is made active
		// first.
		RenderTexture.active = this.renderingCamera.targetTexture;
		this.myTexture.ReadPixels(this.readPixelsRect, 0, 0, false);
		this.myTexture.Apply(false);
		// The texture object never changes after MyStart, so a sprite is created only on the first
		// render and reused after that.
		if (this.spriteRenderer.sprite == null || this.spriteRenderer.sprite.texture != this.myTexture)
		{
			this.spriteRenderer.sprite = Sprite.Create(this.myTexture, new Rect(0f, 0f, (float)this.myTexture.width, (float)this.myTexture.height), new Vector2(0f, 0f), (float)PixelPerfect.pixelsPerUnit);
		}
		this.image.sprite = this.spriteRenderer.sprite;
		this.myMaterial.SetTexture("_MainTex", this.myTexture);
	}

	public void Activate()
	{
		base.transform.parent.gameObject.SetActive(true);
	}

	public void Deactivate()
	{
		base.transform.parent.gameObject.SetActive(false);
	}

	public QuestNPC GetQuestNPCScript()
	{
		return this.questNPCScript;
	}

	private Transform myTransform;

	public GameObject questNPCPrefab;

	private GameObject questNPCGameObject;

	private QuestNPC questNPCScript;

	public Camera renderingCamera;

	public RenderTexture renderTexture;

	public SpriteRenderer spriteRenderer;

	public Image image;

	private Texture2D myTexture;

	private Rect readPixelsRect;

	private int textureWidth = 64;

	private int textureHeight = 64;

	public Material myMaterial;
}
