/*
 * Drives a Rigidbody2D horizontally from the Horizontal input axis or from on-screen button flags.
 * OnButtonDown and OnButtonUp take codes 1 right, 2 left, 3 jump and 4 use, and set the held,
 * pressed and released flags. Update reads only the held right and left flags and sets horizontal
 * velocity, leaving vertical velocity to physics.
 */
using UnityEngine;

public class PlayerWithPhysics : MonoBehaviour
{
	/// <summary>
	/// Horizontal speed in units per second at full input.
	/// </summary>
	private float maxSpeed = 2f;

	private Transform myTransform;

	private Rigidbody2D rigidbody2D;

	/// <summary>
	/// In this class the Down and Up flags are only ever set to true, never cleared.
	/// </summary>
	[System.NonSerialized]
	[HideInInspector]
	public bool leftButtonDown = false;		// flag for left button in Player
	[System.NonSerialized]
	[HideInInspector]
	public bool leftButton = false;			
	[System.NonSerialized]
	[HideInInspector]
	public bool leftButtonUp = false;	
	[System.NonSerialized]
	[HideInInspector]
	public bool rightButtonDown = false;		// flag for right button in Player
	[System.NonSerialized]
	[HideInInspector]
	public bool rightButton = false;			
	[System.NonSerialized]
	[HideInInspector]
	public bool rightButtonUp = false;	
	[System.NonSerialized]
	[HideInInspector]
	public bool jumpButtonDown = false;		// flag for jump button in Player
	[System.NonSerialized]
	[HideInInspector]
	public bool jumpButton = false;			
	[System.NonSerialized]
	[HideInInspector]
	public bool jumpButtonUp = false;
	[System.NonSerialized]
	[HideInInspector]
	public bool useButtonDown = false;		// flag for use button in Player
	[System.NonSerialized]
	[HideInInspector]
	public bool useButton = false;			
	[System.NonSerialized]
	[HideInInspector]
	public bool useButtonUp = false;
	[System.NonSerialized]
	[HideInInspector]
	public float cooldownCounterToUseFist;
	[System.NonSerialized]
	[HideInInspector]
	public bool isClickToUseFist;

	void Awake()
	{
		myTransform = this.transform;
	}

	// Use this for initialization
	void Start ()
	{
		// Fetched in Start, which Unity runs before the first Update.
		rigidbody2D = myTransform.GetComponent<Rigidbody2D>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		float move = Input.GetAxis( "Horizontal" );

		// Held buttons override the axis, and right wins when both are held; with neither held, an
		// axis value of 0.5 gives an x velocity of 1.
		if( rightButton )
		{
			move = 1.0f;
		}
		else if( leftButton )
		{
			move = -1.0f;
		}

		rigidbody2D.velocity = new Vector2( move * maxSpeed, rigidbody2D.velocity.y );
	}

	public void OnButtonDown( int button )
	{
		switch( button )
		{
		case 1:		// Right
			rightButtonDown = true;
			rightButton = true;
			break;
		case 2:		// Left
			leftButtonDown = true;
			leftButton = true;
			break;
		case 3:		// Jump
			jumpButtonDown = true;
			jumpButton = true;
			break;
		case 4:		// Use
			useButtonDown = true;
			useButton = true;
			// Each new use press resets the fist cooldown counter to zero.
			cooldownCounterToUseFist = 0.0f;
			break;
		default:
			break;
		}
	}
	
	public void OnButtonUp( int button )
	{
		switch( button )
		{
		case 1:		// Right
			rightButton = false;
			rightButtonUp = true;
			break;
		case 2:		// Left
			leftButton = false;
			leftButtonUp = true;
			break;
		case 3:		// Jump
			jumpButton = false;
			jumpButtonUp = true;
			break;
		case 4:		// Use
			useButton = false;
			useButtonUp = true;
			break;
		default:
			break;
		}
	}
}
