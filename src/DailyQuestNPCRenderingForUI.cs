/*
 * Renders a daily quest NPC into a small sprite for the UI. MyStart spawns the NPC prefab beside
 * this object, moves its Body and Face onto layer 14, creates a 64 by 64 point-filtered texture
 * and sizes the rendering camera from the render texture. OnPostRender makes the camera's target
 * active, copies it into that texture and shows the result through spriteRenderer, image and
 * myMaterial. MyStart has to run before the first render, since OnPostRender uses the texture and
 * rectangle it creates. Activate and Deactivate show or hide the parent that holds both this
 * object and the NPC.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static PlayerData;

public class DailyQuestNPCRenderingForUI : MonoBehaviour {

    Transform myTransform;

    public GameObject dailyQuestNPCPrefab;
    GameObject dailyQuestNPCGameObject;

    private TutorialBot dailyQuestNPCScript;

    public Camera renderingCamera;
    public RenderTexture renderTexture;

    public SpriteRenderer spriteRenderer;
    public Image image;

    public Material myMaterial;


    private Texture2D myTexture;
    private Rect readPixelsRect;

    private int textureWidth = 64;
    private int textureHeight = 64;

    public void MyStart()
    {
        myTransform = transform;

        if( dailyQuestNPCPrefab != null )
        {
            dailyQuestNPCGameObject = Instantiate( dailyQuestNPCPrefab, Vector3.zero, dailyQuestNPCPrefab.transform.rotation );


            if( dailyQuestNPCGameObject.transform.Find( "DirectionWrapper/Wrapper/Body" ) != null )
            {
                dailyQuestNPCGameObject.transform.Find( "DirectionWrapper/Wrapper/Body" ).gameObject.layer = 14;
            }

            if( dailyQuestNPCGameObject.transform.Find( "DirectionWrapper/Wrapper/Face" ) != null )
            {
                dailyQuestNPCGameObject.transform.Find( "DirectionWrapper/Wrapper/Face" ).gameObject.layer = 14;
            }

            // The NPC is reparented first and then given localPosition, so its offset is measured
            // from the shared parent.
            dailyQuestNPCGameObject.transform.parent = myTransform.parent;

            dailyQuestNPCGameObject.transform.localPosition = new Vector3( 0.0f, -0.32f, 0.0f );

            dailyQuestNPCScript = dailyQuestNPCGameObject.GetComponent<TutorialBot>();
        }

        myTexture = new Texture2D( textureWidth, textureHeight, TextureFormat.ARGB32, false, true );
        myTexture.filterMode = FilterMode.Point;

        renderingCamera.orthographicSize = ( renderTexture.height * 0.5f ) * 0.01f;

        renderingCamera.transform.localPosition = new Vector3( 0.0f, 0.0f, -10.0f );

        readPixelsRect = new Rect( 0.0f, 0.0f, textureWidth, textureHeight );
    }

    void OnPostRender()
    {
        // ReadPixels reads from RenderTexture.active, so the camera's target is made active before
        // the copy.
        RenderTexture.active = renderingCamera.targetTexture;

        myTexture.ReadPixels( readPixelsRect, 0, 0, false );
        myTexture.Apply( false );

        // myTexture is refilled in place every frame, so a Sprite is created only when none exists
        // or the current one wraps another texture.
        if( spriteRenderer.sprite == null || spriteRenderer.sprite.texture != myTexture )
        {
            spriteRenderer.sprite = Sprite.Create( myTexture, new Rect( 0.0f, 0.0f, myTexture.width, myTexture.height ), new Vector2( 0.0f, 0.0f ), PixelPerfect.pixelsPerUnit );
        }

        image.sprite = spriteRenderer.sprite;

        myMaterial.SetTexture( "_MainTex", myTexture );
    }

    public void Activate()
    {
        Debug.Log( "Activate DailyQuestNPCForUI rendering" );
        transform.parent.gameObject.SetActive( true );
    }

    public void Deactivate()
    {
        Debug.Log( "Deactivate DailyQuestNPCForUI rendering" );
        transform.parent.gameObject.SetActive( false );
    }

    public TutorialBot GetDailyQuestNPCScript()
    {
        return dailyQuestNPCScript;
    }

}
