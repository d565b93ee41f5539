/*
 * Renders the player body into a 64 by 64 texture and shows it as a UI Image sprite, on a
 * SpriteRenderer and on a material. MyStart must run before the first OnPostRender, because it
 * creates the target texture. Activate and ActivateFixedGear enable the rig, then wait one
 * fixed-update step before setting up the model and starting its animations. Deactivate disables
 * the rig again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class PlayerRenderingForUI : MonoBehaviour
{
	public PlayerForUI playerForUIScript;
	public Camera renderingCamera;
	public RenderTexture renderTexture;
	public SpriteRenderer spriteRenderer;
	public Image image;
	public Material myMaterial;

	private Texture2D myTexture;

	private int textureWidth = 64;
	private int textureHeight = 64;

	private Rect readPixelsRect;

	public void MyStart()
	{
		myTexture = new Texture2D(textureWidth, textureHeight, TextureFormat.ARGB32, false, true);
		myTexture.filterMode = FilterMode.Point;

		renderingCamera.orthographicSize = (float) renderTexture.height * 0.5f * 0.01f;
		renderingCamera.transform.localPosition = new Vector3( 0, 0, -10 );

		readPixelsRect = new Rect( 0, 0, textureWidth, textureHeight );
	}
	
	void OnPostRender()
	{
		RenderTexture.active = renderingCamera.targetTexture;		// apparently very important
		myTexture.ReadPixels( readPixelsRect, 0, 0, false );

		myTexture.Apply( false );

		// The sprite is created once and reused, since it shares the texture updated above.
		if ( spriteRenderer.sprite == null || spriteRenderer.sprite.texture != myTexture )
			spriteRenderer.sprite = Sprite.Create( myTexture, new Rect(0, 0, myTexture.width, myTexture.height), new Vector2(0,0), PixelPerfect.pixelsPerUnit );

		image.sprite = spriteRenderer.sprite;

		myMaterial.SetTexture( "_MainTex", myTexture );
	}

	public void Activate()
	{
		this.transform.parent.gameObject.SetActive( true );

		StartCoroutine( WaitForIt() );
	}

	IEnumerator WaitForIt()
	{
		// Setup starts only after the next fixed-update step that follows enabling the rig.
		yield return new WaitForFixedUpdate();
		
		playerForUIScript.SetPlayerForUI();
		playerForUIScript.PlayMainAnimation( AnimationNames.Move, 0, 0, 0 );
		playerForUIScript.PlayMainAnimation( AnimationNames.Idle, 0, 0, 0 );
	}

	public void ActivateFixedGear( PlayerData.Gender gender )
	{
		this.transform.parent.gameObject.SetActive( true );
		
		StartCoroutine( WaitForItFixedGear( gender ) );
	}
	
	IEnumerator WaitForItFixedGear( PlayerData.Gender gender )
	{
		yield return new WaitForFixedUpdate();
		
		playerForUIScript.SetPlayerForUIFixedGear( gender );
		playerForUIScript.PlayMainAnimation( AnimationNames.Move, 0, 0, 0 );
		playerForUIScript.PlayMainAnimation( AnimationNames.Idle, 0, 0, 0 );
	}

	/// <summary>
	/// Like Activate, then the rig plays the body expression; a face expression is shown on the
	/// idle rig as the head's default face (the head animator is not reachable from here).
	/// </summary>
	public void ActivateExpressionPreview( AnimationNames expression )
	{
		this.transform.parent.gameObject.SetActive( true );

		StartCoroutine( WaitForItExpressionPreview( expression ) );
	}

	IEnumerator WaitForItExpressionPreview( AnimationNames expression )
	{
		yield return new WaitForFixedUpdate();

		playerForUIScript.SetPlayerForUI();
		playerForUIScript.PlayMainAnimation( AnimationNames.Move, 0, 0, 0 );
		playerForUIScript.PlayMainAnimation( expression.ToString().StartsWith( "Face" ) ? AnimationNames.Idle : expression, 0, 0, 0 );
	}

	public void Deactivate()
	{
		transform.parent.gameObject.SetActive( false );
	}
}
