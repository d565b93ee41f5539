/*
 * Renders up to 64 player bodies into one 512 by 512 camera image, laid out as an 8 by 8 grid of
 * 64-pixel cells. A caller reserves a cell with GetFreeTexturePointIndex, places its helper at
 * GetPlayerRenderHelperPosition and releases the cell with SetTexturePointIndexFree. After each
 * render the frame is copied into a CPU texture that becomes the material's main texture.
 */
using UnityEngine;

public class PlayerRendering : MonoBehaviour
{
	public Camera renderingCamera;
	public RenderTexture renderTexture;
	public SpriteRenderer spriteRenderer;
	public Material myMaterial;

	private Texture2D myTexture;

	private int renderingTextureWidth = 512;
	private int renderingTextureHeight = 512;
	private int playerTextureWidth = 64;
	private int playerTextureHeight = 64;
	private int rows = 8;
	private int cols = 8;

	private bool[] isTexturePointIndexFree;

	private Rect readPixelsRect;

	// Use this for initialization
	void Start ()
	{
		myTexture = new Texture2D(renderingTextureWidth, renderingTextureHeight, TextureFormat.ARGB32, false, true);
		myTexture.filterMode = FilterMode.Point;

		// Half the target height at 100 pixels per unit: a 512-pixel target gives size 2.56, one
		// world unit per 100 rendered pixels.
		renderingCamera.orthographicSize = (float) renderTexture.height * 0.5f * 0.01f;
		renderingCamera.transform.localPosition = new Vector3( 0, 0, -10 );

		isTexturePointIndexFree = new bool[rows*cols];

		for( int i = 0; i < isTexturePointIndexFree.Length; i++ )
		{
			isTexturePointIndexFree[i] = true;
		}

		readPixelsRect = new Rect( 0, 0, renderingTextureWidth, renderingTextureHeight );
	}
	
	void OnPostRender()
	{
		RenderTexture.active = renderingCamera.targetTexture;		// apparently very important
		// ReadPixels reads from the active render target, which is why the camera's target is made
		// active first.
		myTexture.ReadPixels(readPixelsRect, 0, 0, false );

		myTexture.Apply( false );

		myMaterial.SetTexture( "_MainTex", myTexture );
	}

	public Vector3 GetPlayerRenderHelperPosition( int index )
	{
		// The column is index%8 and the row is index/8, with each cell 0.64 units and the grid
		// centred on the camera. Index 9 gives x = 0.64 - 2.56 + 0.32 = -1.6 and y = 0.64 + 0.04 -
		// 2.56 = -1.88.
		return new Vector3( playerTextureWidth * 0.01f * (index%cols) - renderingTextureWidth * 0.01f*0.5f + playerTextureWidth * 0.01f*0.5f, 
			playerTextureHeight * 0.01f * (index/rows) + 0.04f - renderingTextureHeight * 0.01f*0.5f, 0 );
	}

	public Vector2 GetPlayerRenderHelperTextureOffset( int index )
	{
		// The x offset is (index%8)/8 and the y offset (index/8)/8, for example 0.375 and 0 for index 3.
		return new Vector2(playerTextureWidth*0.01f*(index%cols)/(renderingTextureWidth*0.01f), playerTextureHeight*0.01f*(index/cols)/(renderingTextureHeight*0.01f));
	}

	public Vector2 GetPlayerRenderHelperTextureScale()
	{
		// Each cell covers 0.125 of the texture on both axes.
		return new Vector2( playerTextureWidth*0.01f/(renderingTextureHeight*0.01f), playerTextureHeight*0.01f/(renderingTextureWidth*0.01f) );
	}

	// GetFreeTexturePoint returns an index instead of a Vector3 to make it easier to free the texture point
	public int GetFreeTexturePointIndex()
	{
		for( int i = 0; i < isTexturePointIndexFree.Length; i++ )
		{
			if( isTexturePointIndexFree[i] )
			{
				isTexturePointIndexFree[i] = false;
				return i;
			}
		}
		// When every cell is taken, this returns 0 without reserving anything.
		return 0;
	}

	public void SetTexturePointIndexFree( int index )
	{
		// Indices past the grid, and calls made before Start builds the array, are ignored.
		if( isTexturePointIndexFree != null && isTexturePointIndexFree.Length > index )
		{
			isTexturePointIndexFree[index] = true;
		}
	}
}
