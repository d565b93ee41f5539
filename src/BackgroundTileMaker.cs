using UnityEngine;

public class BackgroundTileMaker : MonoBehaviour {
	//Public Variables
	public int colums = 20;
	public int rows = 5;
	public Vector2 startPosition = Vector2.zero;
	public float offsetX = 2.56f;
	public float offsetY = 2.56f;
	
	//Private Variables
	private Transform myTransform;
	public GameObject tilePrefab;
    Vector2 wantedPosition;
    GameObject tempGameObject;
	
	//Awake
	void Awake ()
	{
		//Obtain Parent's Transfrom
		myTransform = transform;
	}
	
	// Use this for initialization
	void Start ()
	{
		//Prepare our wanted Start Position
		wantedPosition = startPosition;
		
		//Make sure that our prefab is assigned
		if(tilePrefab != null)
		{
			//For amount of Colums
			for (int i = 0; i < colums; i++)
			{
				//For amount of Rows
				for (int j = 0; j < rows; j++)
				{
					//Clone new prefab instanec 
                    tempGameObject = Instantiate(tilePrefab, Vector3.zero, tilePrefab.transform.rotation) as GameObject;
					
					//Root the instance to our parent GameObject
					tempGameObject.transform.parent = myTransform;
					
					//Fix-Up our local position
					tempGameObject.transform.localPosition = wantedPosition;
					wantedPosition.y += offsetY;
				}
				
				//Update our X position for next set of gameObjects
				wantedPosition.x += offsetX;
				wantedPosition.y = startPosition.y;
			}
		}
		Destroy(gameObject.GetComponent<BackgroundTileMaker>());
	}
}
