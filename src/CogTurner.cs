/*
 * Spins a cog about its axis, either at its own turnSpeed or driven by a parent cog like meshing
 * gears. A cog with a Rigidbody becomes a platform and is moved in FixedUpdate through
 * MoveRotation from its start pose; any other cog rotates its Transform in Update. Speed changes
 * set through TurnSpeed are passed to linked Activateables as a fraction of InitialSpeed. Break
 * stops the cog, restores the collisions recorded in ignoredCollider, and lets child cogs fall
 * back to their own speed.
 */
using UnityEngine;
using System.Collections.Generic;

public class CogTurner : MonoBehaviour {
	
	
	
	public Activateable[] activateables;
	
	
	public float turnSpeed = 360f;
	
	
	
	float currentTurnSpeed;
	
	/// <summary>
	/// The setter reports currentTurnSpeed / InitialSpeed to each Activateable; the update loops
	/// write currentTurnSpeed directly and so send no report.
	/// </summary>
	public float TurnSpeed {
		get { return currentTurnSpeed; }
		set {
			currentTurnSpeed = value;
			foreach( var a in activateables )
				a.AdjustValue( currentTurnSpeed / InitialSpeed );
		}
	}
	
	public float InitialSpeed { 
		get { 
			if( parent == null )
				return initialSpeed;
			
			if( axialConnection )
				return parent.InitialSpeed;
			
			// Meshing gears turn the opposite way in inverse ratio to their radii: a parent at 360
			// with radius 2 drives a radius-1 cog at -720. The value is resolved recursively up
			// the parent chain.
			return ( - parent.InitialSpeed * ( parent.radius / radius ) );
		}
	}
	
	public float radius = 1;
	public Vector3 axis = Vector3.up;
	
	public CogTurner parent;
	
	public bool axialConnection;
	
	public bool isPlatform;
	
	public bool dontOptimizeCollisions;
	[HideInInspector]
	public List<Collider> ignoredCollider = new List<Collider>();
	
	public bool preventJumping;
	
	Vector3 initialPosition;
	Quaternion initialRotation;
	
	
	Rigidbody body;
	
	Transform tf;

	float initialSpeed;
	
	bool isBroken;
	
	float totalRotationAngle;
	
	// Use this for initialization
	void Start () {
		currentTurnSpeed = turnSpeed;
		initialSpeed = turnSpeed;
		
		initialPosition = transform.position;
		initialRotation = transform.rotation;
		
		totalRotationAngle = 0;
		
		// A Rigidbody forces platform mode, so FixedUpdate rather than Update moves this cog.
		body = rigidbody;
		tf = transform;
		
		if( body != null )
			isPlatform = true;
		
		Hub.Register( this );
	}
	
	
	void FixedUpdate () {
		if( !isPlatform )
			return;
		
		// Collisions stay off for an unseen, unbroken platform unless dontOptimizeCollisions is
		// set.
		body.detectCollisions = renderer.isVisible || isBroken || dontOptimizeCollisions;
		
		if( isBroken )
			return;
		
		if( parent != null ){
			// Once the parent has broken, the link is dropped and the cog keeps its own speed, set
			// through TurnSpeed so the Activateables hear of it.
			if( parent.isBroken ){
				parent = null;
				TurnSpeed = initialSpeed;
			}
			else {
				if( !axialConnection ){
					float ratio = parent.radius / radius;
					currentTurnSpeed = -parent.currentTurnSpeed * ratio;
				}
				else
					currentTurnSpeed = parent.TurnSpeed;
			}
		}
		
		// The rotation is rebuilt from the start rotation plus the accumulated angle, and the
		// position is pinned, so the body cannot drift away.
		body.MoveRotation( initialRotation * Quaternion.AngleAxis( totalRotationAngle, axis ) );
		body.MovePosition( initialPosition );
		totalRotationAngle += currentTurnSpeed * Time.fixedDeltaTime;
	}
	
	// Update is called once per frame
	void Update () {
		
		if( isPlatform )
			return;
		
		if( body != null && body.isKinematic )
			body.detectCollisions = renderer.isVisible || isBroken || dontOptimizeCollisions;
		
		if( isBroken )
			return;
		
		if( parent != null ){
			if( parent.isBroken ){
				parent = null;
				TurnSpeed = initialSpeed;
			}
			else {
				if( !axialConnection ){
					float ratio = parent.radius / radius;
					currentTurnSpeed = -parent.TurnSpeed * ratio;
				}
				else
					currentTurnSpeed = parent.TurnSpeed;
			}
		}
		
		// A non-platform cog drives its Transform directly, scaled by frame time.
		tf.Rotate( axis, currentTurnSpeed * Time.deltaTime );
	}
	
	
	void OnDrawGizmosSelected () {
		
		Gizmos.color = Color.green;
		Gizmos.DrawWireSphere( transform.position, radius );
		
		Gizmos.color = Color.red;
		if( parent != null )
			Gizmos.DrawLine( transform.position, parent.transform.position );
		else
			Gizmos.DrawSphere( transform.position, 0.2f );
	}
	
	public void Break() {
		// These pairs were set to ignore each other by CogTurnerCollision; breaking turns their
		// collisions back on.
		foreach( var c in ignoredCollider ){
			if( c != null )
		    	Physics.IgnoreCollision( collider, c, false);
		}
		ignoredCollider.Clear();
		isBroken = true;
		var fader = GetComponent<DetectiveModeMarker>();
		if( fader != null )
			fader.FadeOut();
	}
		
}
