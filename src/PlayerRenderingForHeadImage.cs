/*
 * Produces 40 by 40 head-portrait sprites for UI images and caches one per player id. Activate
 * first looks for a cached entry whose id, gender, skin colour, face animation and worn gear all
 * match, and on a hit it reuses that sprite without rendering. Otherwise it enables the rig, poses
 * the head and points currentPlayerHeadStoragesIndex at the entry to fill. It then calls Render,
 * and OnPostRender copies the frame into that entry's texture and gives the image a new sprite.
 * The rig is switched off again after every Activate.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PlayerRenderingForHeadImage : MonoBehaviour
{
	public PlayerForHeadImage playerForHeadImageScript;
	public Camera renderingCamera;
	public RenderTexture renderTexture;
	public SpriteRenderer spriteRenderer;
	public Image image;
	public Material myMaterial;

	/// <summary>
	/// Selects which cache entry OnPostRender writes into, so Activate must set it before calling
	/// Render.
	/// </summary>
	private int currentPlayerHeadStoragesIndex;

	private int textureWidth = 40;
	private int textureHeight = 40;

	/// <summary>
	/// Faces of the head image by their index in ConfigData.faceAnimations (the default face index):
	/// a dazed head shows the tired face, as an eliminated player's head does.
	/// </summary>
	public enum eFaceSheetIndex
	{
		Dazed = 9
	}

	public class PlayerHeadStorage
	{
		public string playerId;
		public PlayerData.Gender gender;
		public int skinColorIndex;
		public int defaultFaceAnimationIndex;
		public World.BlockType[] hotSpotsBlockTypes;
		public Texture2D texture2D;
		public Sprite sprite;
	}

	/// <summary>
	/// Never shrinks; there is one entry per player id, refreshed in place when that player's look
	/// changes.
	/// </summary>
	List<PlayerHeadStorage> playerHeadStorages = new List<PlayerHeadStorage>();

	private Rect readPixelsRect;

	public void Awake()
	{
		ControllerHelper.SetPlayerRenderingForHeadImage( this.GetComponent<PlayerRenderingForHeadImage>() );

		renderingCamera.orthographicSize = (float) renderTexture.height * 0.5f * 0.01f;
		renderingCamera.transform.localPosition = new Vector3( 0, 0, -10 );

		readPixelsRect = new Rect( 0, 0, textureWidth, textureHeight );

		Deactivate();
	}
	
	void OnPostRender()
	{
		RenderTexture.active = renderingCamera.targetTexture;		// apparently very important

		playerHeadStorages[currentPlayerHeadStoragesIndex].texture2D.ReadPixels( readPixelsRect, 0, 0, false );
		playerHeadStorages[currentPlayerHeadStoragesIndex].texture2D.Apply( false );

		// Pivot at the bottom-left corner. The sprite is kept in the entry so that later cache
		// hits need no render.
		if( playerHeadStorages[currentPlayerHeadStoragesIndex].sprite == null || playerHeadStorages[currentPlayerHeadStoragesIndex].sprite.texture != playerHeadStorages[currentPlayerHeadStoragesIndex].texture2D )
			playerHeadStorages[currentPlayerHeadStoragesIndex].sprite = Sprite.Create( playerHeadStorages[currentPlayerHeadStoragesIndex].texture2D, new Rect(0, 0, playerHeadStorages[currentPlayerHeadStoragesIndex].texture2D.width, playerHeadStorages[currentPlayerHeadStoragesIndex].texture2D.height), new Vector2(0,0), PixelPerfect.pixelsPerUnit );

		image.sprite = playerHeadStorages[currentPlayerHeadStoragesIndex].sprite;

		playerHeadStorages[currentPlayerHeadStoragesIndex].texture2D.ReadPixels( readPixelsRect, 0, 0, false );
	}

	// returns true if new data and rendered the image, false if sprite got taken from storage
	public bool Activate( PlayerData playerData, Image image )
	{
		if( playerData == null )	return false;

		// Remembered so that OnPostRender, which runs during Render, knows which image receives
		// the sprite.
		if( image != this.image )
		{
			this.image = image;
		}

		// will return here if already have the image stored (this might take up a lot of storage)
		for( int i = 0; i < playerHeadStorages.Count; i++ )
		{
			if( playerHeadStorages[i].playerId.Equals( playerData.playerId ) &&
				playerHeadStorages[i].gender == playerData.gender &&
				playerHeadStorages[i].skinColorIndex == playerData.skinColorIndex &&
				playerHeadStorages[i].defaultFaceAnimationIndex == playerData.defaultFaceAnimationIndex )
			{
				// gear worn check, need to iterate array to compare every element
				bool hotSpotsSame = playerHeadStorages[i].hotSpotsBlockTypes.Length == playerData.hotSpotsBlockTypes.Length;
				// The gear arrays are compared element by element. A length mismatch, or any
				// differing block type such as stored [A, B] against [A, C], forces a new render.
				for( int j = 0; j < playerHeadStorages[i].hotSpotsBlockTypes.Length; j++ )
				{
					if( playerHeadStorages[i].hotSpotsBlockTypes.Length == playerData.hotSpotsBlockTypes.Length ) 
					{
						if( playerHeadStorages[i].hotSpotsBlockTypes[j] != playerData.hotSpotsBlockTypes[j] )
						{
							hotSpotsSame = false;
							break;
						}
					}
					else
					{
						hotSpotsSame = false;
						break;
					}
				}
				if( hotSpotsSame )
				{
					this.image.sprite = playerHeadStorages[i].sprite;
					Deactivate();
					return false;
				}
			}
		}

		// ooops, making head image...

		this.transform.parent.gameObject.SetActive( true );

		playerForHeadImageScript.PlayHeadAnimation( playerData );

		// An existing entry for the same id is overwritten rather than duplicated and keeps its
		// texture, so no new Texture2D is allocated.
		bool createNewStorage = true;
		for( int i = 0; i < playerHeadStorages.Count; i++ )
		{
			if( playerHeadStorages[i].playerId.Equals( playerData.playerId ) )
			{
				PlayerHeadStorage phs = playerHeadStorages[i];
				SetPlayerHeadStorageValuesHelper( ref phs, playerData, playerHeadStorages[i].texture2D, playerHeadStorages[i].sprite );
				playerHeadStorages[i] = phs;
				createNewStorage = false;
				currentPlayerHeadStoragesIndex = i;
				break;
			}
		}
		if( createNewStorage )
		{
			PlayerHeadStorage temp = new PlayerHeadStorage();

			Texture2D texture2D = new Texture2D(textureWidth, textureHeight, TextureFormat.ARGB32, false, true);
			texture2D.filterMode = FilterMode.Point;

			// This placeholder sprite is replaced by OnPostRender during the Render call below.
			SetPlayerHeadStorageValuesHelper( ref temp, playerData, texture2D, new Sprite() );	
			playerHeadStorages.Add( temp );
			currentPlayerHeadStoragesIndex = playerHeadStorages.Count-1;
		}

		// Camera.Render draws immediately, so OnPostRender has filled the entry before this method
		// returns.
		renderingCamera.Render ();

		Deactivate();

		return true;
	}

	private void SetPlayerHeadStorageValuesHelper( ref PlayerHeadStorage playerHeadStorage, PlayerData playerData, Texture2D texture2D, Sprite sprite )
	{
		playerHeadStorage.playerId = playerData.playerId;
		playerHeadStorage.gender = playerData.gender;
		playerHeadStorage.skinColorIndex = playerData.skinColorIndex;
		playerHeadStorage.defaultFaceAnimationIndex = playerData.defaultFaceAnimationIndex;
		// Builds a fresh copy of the gear array, so later changes to playerData's array cannot
		// alter the cached key.
		playerHeadStorage.hotSpotsBlockTypes = new World.BlockType[playerData.hotSpotsBlockTypes.Length];
		for( int i = 0; i < playerData.hotSpotsBlockTypes.Length; i++ )
		{
			playerHeadStorage.hotSpotsBlockTypes[i] = playerData.hotSpotsBlockTypes[i];
		}
		playerHeadStorage.texture2D = texture2D;
		playerHeadStorage.sprite = sprite;
	}

	public void Deactivate()
	{
		transform.parent.gameObject.SetActive( false );
	}
}
