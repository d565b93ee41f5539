/*
 * Test script that walks a Prime31 CharacterController2D back and forth between x = 0 and x = 10
 * without input, to watch how its velocity behaves. Each FixedUpdate picks a direction, eases
 * horizontal speed toward it, adds gravity, moves, and then reloads the velocity from the
 * controller. The Up arrow jumps while grounded.
 */
using UnityEngine;

public class PlayerStutteringTest : MonoBehaviour
{
	private Prime31.CharacterController2D _controller;
	private RaycastHit2D _lastControllerColliderHit;
	private Vector3 _velocity;

	[System.NonSerialized]
	[HideInInspector]
	private float normalizedHorizontalSpeed;
	
	public float gravity = -25f;
	public float runSpeed = 8f;
	public float groundDamping = 20f; // how fast do we change direction? higher means faster
	public float inAirDamping = 5f;
	public float jumpHeight = 3f;

	/// <summary>
	/// True walks right; FixedUpdate flips it when x goes above 10 or below 0.
	/// </summary>
	private bool directionFlag = true;

	private bool _jumpPressed;

	void Awake()
	{
		_controller = GetComponent<Prime31.CharacterController2D>();
		
		// listen to some events for illustration purposes
		_controller.onControllerCollidedEvent += onControllerCollider;
		_controller.onTriggerEnterEvent += onTriggerEnterEvent;
		_controller.onTriggerExitEvent += onTriggerExitEvent;
	}
	
	void onControllerCollider( RaycastHit2D hit )
	{
		// bail out on plain old ground hits cause they arent very interesting
		if( hit.normal.y == 1f )
			return;
	}
	
	void onTriggerEnterEvent( Collider2D col )
	{
		Debug.Log( "onTriggerEnterEvent: " + col.gameObject.name );
	}
	
	void onTriggerExitEvent( Collider2D col )
	{
		Debug.Log( "onTriggerExitEvent: " + col.gameObject.name );
	}
	
	void Update()
	{
		if( Input.GetKeyDown( KeyCode.UpArrow ) )
			_jumpPressed = true;
	}
	
	void FixedUpdate()
	{
		if( _controller.isGrounded )
		{
			// Vertical speed restarts from zero while grounded, so gravity does not pile up while
			// standing.
			_velocity.y = 0;
		}
		
		if( directionFlag ) 
		{
			normalizedHorizontalSpeed = 1;
			// The sign of scale x mirrors the sprite so it faces the walking direction.
			if( transform.localScale.x < 0f )
				transform.localScale = new Vector3( -transform.localScale.x, transform.localScale.y, transform.localScale.z );
		}
		else if( !directionFlag )
		{
			normalizedHorizontalSpeed = -1;
			if( transform.localScale.x > 0f )
				transform.localScale = new Vector3( -transform.localScale.x, transform.localScale.y, transform.localScale.z );
		}
		else
		{
			normalizedHorizontalSpeed = 0;
		}
		
		if( _controller.isGrounded && _jumpPressed ) 
		{
			// The launch speed that reaches jumpHeight under this gravity: sqrt(2 * 3 * 25), about
			// 12.25, with the defaults.
			_velocity.y = Mathf.Sqrt( 2f * jumpHeight * -gravity );
		}
		_jumpPressed = false;
		
		// apply horizontal speed smoothing it. dont really do this with Lerp. Use SmoothDamp or something that provides more control
		var smoothedMovementFactor = _controller.isGrounded ? groundDamping : inAirDamping; // how fast do we change direction?
		// The Lerp factor is deltaTime times damping. A 0.02 s step gives 0.4 on the ground and
		// 0.1 in the air, closing 40 or 10 percent of the speed gap each step.
		_velocity.x = Mathf.Lerp( _velocity.x, normalizedHorizontalSpeed * runSpeed, Time.deltaTime * smoothedMovementFactor );
		
		// apply gravity before moving
		_velocity.y += gravity * Time.deltaTime;
		
		// this is where the actual speed stutter is happening. The _velocity gets changed by the CharacterController2D class
		_controller.move( _velocity * Time.deltaTime );
		
		// grab our current _velocity to use as a base for all calculations
		_velocity = _controller.velocity;

		// It turns only after passing a bound, so how far it overshoots depends on its speed.
		if( this.transform.position.x > 10.0f )
		{
			directionFlag = false;
		}
		else if( this.transform.position.x < 0.0f )
		{
			directionFlag = true;
		}
	}
}
