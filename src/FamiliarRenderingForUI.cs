using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class that renders a familiar in a RenderTexture and then copies the content to an Image that is rendered in the Canvas Screen Space.
/// </summary>
public class FamiliarRenderingForUI : MonoBehaviour 
{
	private Transform myTransform;

	/// <summary>
	/// Transform used as the basepoint of the familiar.
	/// </summary>
	public Transform followToPoint;

	/// <summary>
	/// Transform used for the familiar to look at.
	/// </summary>
	public Transform lookAtPoint;

	/// <summary>
	/// The familiar prefab used to instantiate the familiar.
	/// </summary>
	public GameObject familiarPrefab;

	/// <summary>
	/// Instantiated familiar prefab game object.
	/// </summary>
	private GameObject familiarGameObject;

	/// <summary>
	/// Script used to control the familiar animations, movements and properties.
	/// </summary>
	private FamiliarAnimator familiarScript;
	
	/// <summary>
	/// Camera used to render to the texture.
	/// </summary>
	public Camera renderingCamera;

	/// <summary>
	/// RenderTexture from where the UI image will be generated.
	/// </summary>
	public RenderTexture renderTexture;

	/// <summary>
	/// SpriteRenderer used for debugging purposes.
	/// </summary>
	public SpriteRenderer spriteRenderer;

	/// <summary>
	/// The image where the result will be rendered in screen space.
	/// </summary>
	public Image image;

	/// <summary>
	/// The GUI material where the rendering texture will be set up.
	/// </summary>
	public Material myMaterial;
	
	/// <summary>
	/// The texture2D where the RenderTexture will be copied to, in order to generate the UI Image.
	/// </summary>
	private Texture2D myTexture;

	/// <summary>
	/// The sprite last created from myTexture.
	/// </summary>
	private Sprite mySprite;
	
	private int textureWidth = 64;
	private int textureHeight = 64;
	
	/// <summary>
	/// The Rect used to copy the rendered content.
	/// </summary>
	private Rect readPixelsRect;
	
	// Use this for initialization
	public void MyStart (FamiliarType familiarType) 
	{
		myTransform = this.transform;

		if (this.familiarPrefab != null)
		{
			familiarGameObject = (GameObject)Instantiate(this.familiarPrefab, Vector3.zero, this.familiarPrefab.transform.rotation);
		
			if (familiarGameObject.transform.Find("WrapperDirectionScale/Body") != null)
			{
				familiarGameObject.transform.Find("WrapperDirectionScale/Body").gameObject.layer = 14;
			}
			
			if (familiarGameObject.transform.Find("WrapperDirectionScale/EyeLids") != null)
			{
				familiarGameObject.transform.Find("WrapperDirectionScale/EyeLids").gameObject.layer = 14;
			}
			
			familiarGameObject.transform.parent = myTransform.parent;

			familiarGameObject.transform.localPosition = new Vector3(0f, -0.32f, 0f);

			familiarScript = familiarGameObject.GetComponent<FamiliarAnimator>();
			if (familiarScript != null)
			{
				familiarScript.InitAnimationsArray(familiarType, string.Empty, false);

				familiarScript.familiarMovementType = FamiliarMovementType.None;
				familiarScript.SetFollowToPoint(followToPoint, lookAtPoint,false);

				familiarScript.Play(FamiliarAnimationNames.Idle, 0f, 0f, 0f, 0);
			}
		}
		
		myTexture = new Texture2D(textureWidth, textureHeight, TextureFormat.ARGB32, false, true);
		myTexture.filterMode = FilterMode.Point;

		renderingCamera.orthographicSize = (renderTexture.height * 0.5f) * 0.01f;

		renderingCamera.transform.localPosition = new Vector3(0f, 0f, -10f);
		
		readPixelsRect = new Rect(0,0, textureWidth, textureHeight);
	}
	
	void OnPostRender()
	{
		RenderTexture.active = renderingCamera.targetTexture;
		myTexture.ReadPixels(readPixelsRect, 0, 0, false);

		myTexture.Apply(false);
		
		if (mySprite != null)
		{
			Destroy(mySprite);
		}
		mySprite = Sprite.Create(myTexture, 	new Rect(0,0, myTexture.width, myTexture.height), 
															new Vector2(0f, 0f), 
															PixelPerfect.pixelsPerUnit);
		spriteRenderer.sprite = mySprite;

		image.sprite = spriteRenderer.sprite;
		myMaterial.SetTexture("_MainTex", myTexture);
	}

	/// <summary>
	/// Activates the familiar object, shows it and animates it.
	/// </summary>
	public void Activate ()
	{
		this.transform.parent.gameObject.SetActive(true);
	}

	/// <summary>
	/// Deactivates the familiar game object, hides it and stops animating it.
	/// </summary>
	public void Deactivate()
	{
		this.transform.parent.gameObject.SetActive(false);
	}

	public FamiliarAnimator GetFamiliarScript()
	{
		return this.familiarScript;
	}
}
