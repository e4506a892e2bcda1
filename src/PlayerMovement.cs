/*
 * Drives the player's rigidbody each physics step: FixedUpdate zeroes its velocity and rebuilds it
 * from mouse-aimed forward speed, gravity, jump state, smoke forces and the velocity of the
 * rigidbody underfoot. Collision callbacks that run between steps record standing, ceiling and
 * pushable contacts. isGrounded and ApplyMovement then read and clear these, so each step sees
 * only fresh contacts. A small state machine goes from Grounded to AnticipateJump to Airborne and
 * back, and sends messages such as OnJump, OnFalling and OnLand to other components. Morph
 * messages hand momentum between smoke and the solid forms, and turn collisions with SmokePassable
 * objects on or off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// PlayerMovement controls the player character movement
/// including being smoke and being affected by smoke
/// </summary>
[RequireComponent(typeof(PlayerMorph))]
public class PlayerMovement : MonoBehaviour {

	// Public
	public const float MINIMUM_MOUSE_DISTANCE_TO_MOVE = 0.4f;
	/// <summary>
	/// Grounding rays start 1 unit above the pivot and reach down GROUNDING_RAY_LENGTH + 1, so
	/// ground up to 0.5 below the pivot counts.
	/// </summary>
	public const float GROUNDING_RAY_LENGTH = 0.5f;
	/// <summary>
	/// Seconds without ground before a non-airborne state becomes Airborne, so brief gaps in
	/// contact do not send OnFalling.
	/// </summary>
	public const float AIRTIME_DELAY = .2f;
	/// <summary>
	/// Seconds a push stays reported after the last head-on contact; isStandingCollision also uses
	/// it as the height limit for floor contacts.
	/// </summary>
	private const float PUSH_TIME = 0.3f;
	
	public Light highlight;

	// Private
	private bool isPushing;

	// State
	private enum MovementState {
		Grounded,
		AnticipateJump,
		Airborne,
	}
	/// <summary>
	/// Grounded goes to AnticipateJump when jump is pressed, then to Airborne when the 0.1 s timer
	/// expires or AIRTIME_DELAY passes without ground, and back to Grounded on landing.
	/// </summary>
	private MovementState state = MovementState.Grounded;
	/// <summary>
	/// Persists across steps: gravity lowers it every step, and grounding resets it to zero.
	/// </summary>
	private float verticalVelocity;
	private float currentMovementSpeed; // Current foward/backward speed
	/// <summary>
	/// Jump wind-up timer; while it is nonzero the player does not accelerate forward.
	/// </summary>
	private float anticipateTimer;
	private float airTime;
	public Vector3 spawnPosition;

	// Components
	private PlayerMorph morph;
	/// <summary>
	/// Read in ApplyMovement to face the corals' hit point when the button is released.
	/// </summary>
	private DemonCorals corals;
	/// <summary>
	/// Rigidbody under the player this step, chosen by isGrounded; its point velocity is added to
	/// movement.
	/// </summary>
	private Rigidbody platform;

	// Cached Input
	private bool LeftMouseButtonIsPressed = false;
	/// <summary>
	/// True only on the first step on which Move is held.
	/// </summary>
	private bool LeftMouseButtonEdge = false;
	private bool MouseIsOnPlayer;

	// Controls
	public float movementAcceleration = 15.0f; // Forward acceleration
	public float movementDeceleration = 30.0f; // Forward deceleration
	public float gravity = 80.78f;
	public float speedOfDemon = 8.0f;
	public float speedOfGirl = 10.0f;
	public float jumpVelocity = 35.0f;
	public float CurrentSpeed { get { return currentMovementSpeed; } }
	/// <summary>
	/// Every form other than girl, smoke included, uses speedOfDemon.
	/// </summary>
	public float CurrentMaxSpeed { get { return morph.IsGirl ? speedOfGirl : speedOfDemon; } }
	public float VerticalVelocity { get { return verticalVelocity; } }

	// Status
	public bool Airborne { get { return state==MovementState.Airborne; } }
	public bool Pushing { get { return isPushing; } }
	public bool IsGrounded { get { return state == MovementState.Grounded; } }
	private bool lockControls;
	public bool ControlsLocked { get { return lockControls; } set { lockControls = value; } }

	/// <summary>
	/// A tenth of the final velocity; it becomes smokeVelocity when the player turns into smoke.
	/// </summary>
	private Vector3 lastVelocity;
	private float speakTimer;
	private float pushTimer;
	private Vector3 pushDirection;

	// Passables
	private List<Collider> smokePassables = new List<Collider> ();

	// Forces
	private Vector3 smokeVelocity = Vector3.zero;

	// Movement controlled externally
	[HideInInspector]
	public bool forceDirection;
	/// <summary>
	/// ForceGoTo refreshes this, and GetMouseVector aims at it instead of the mouse while
	/// forceDirection is set.
	/// </summary>
	private Vector3 forceDirectionTarget;

	// Collision handling
	private List<Collision> pushingCollisions = new List<Collision> ();
	private List<Collision> standingCollisions = new List<Collision> ();
	/// <summary>
	/// Set by RegisterCollision when any contact looks like floor; isGrounded trusts this before it
	/// tries raycasts.
	/// </summary>
	private bool appearToBeStandingOnSomething;
	private Collision closestStandingCollision;
	/// <summary>
	/// Only compared while appearToBeStandingOnSomething is true, so a stale value from an earlier
	/// step is overwritten by the first new floor contact.
	/// </summary>
	private float closestStandingContactSqrDistance;
	/// <summary>
	/// True when this component switched the platform to Interpolate and must set it back to None
	/// on leaving.
	/// </summary>
	private bool revertInterpolating;
	private bool hitTheCeiling;

	/// <summary>
	/// Collects the SmokePassable colliders once, so objects created after Start are not affected
	/// by SetPassables.
	/// </summary>
	void Start () {
		morph = GetComponent<PlayerMorph>();
		corals = GetComponent<DemonCorals>();
		spawnPosition = transform.position;

		// Setup passables
		foreach (var o in GameObject.FindGameObjectsWithTag("SmokePassable")) {
			if (o.collider!=null)
				smokePassables.Add(o.collider);
		}

		highlight.enabled = false;
		Hub.Register(this);
	}

	///
	/// Methods
	///

	public void OnDie () {
		transform.position = spawnPosition;
		StopMoving ();
	}

	/// <summary>
	/// Clears all three velocity sources but leaves the position where it is.
	/// </summary>
	public void StopMoving() {
		verticalVelocity = 0;
		currentMovementSpeed = 0;
		smokeVelocity = Vector3.zero;
	}

	/// <summary>
	/// Adds to a value that ApplyMovement uses and then resets every step, so a source has to keep
	/// adding each step to keep pushing.
	/// </summary>
	public void AddSmokeForce(Vector3 velocity) { 
		smokeVelocity += velocity; 
	}
	
	/// <summary>
	/// FixedUpdate zeroes the velocity first, so what accumulates here is all the motion for the
	/// step.
	/// </summary>
	public void Move(Vector3 movement) {
		rigidbody.velocity += movement;
	}

	/// <summary>
	/// Coroutine that steers the player through forceDirection until it is within range of pos
	/// horizontally, then faces finalDirection. It leaves ControlsLocked true.
	/// </summary>
	public IEnumerator ForceGoTo (Vector3 pos, Vector3 finalDirection, float range) {
		forceDirection = true;
		ControlsLocked = true;
		forceDirectionTarget = pos;
		while (Vector3.Distance(pos.Flatten(), transform.position.Flatten()) > range) {
			forceDirectionTarget = pos;
			yield return null;
		}
		transform.LookAt(transform.position + finalDirection);
		forceDirection = false;
	}

	///
	/// Update
	///

	void FixedUpdate () {
		// The edge must be computed before the pressed flag is updated. Pressed also counts forced
		// movement, so a forced walk acts like a held button.
		LeftMouseButtonEdge = Input.GetButton("Move") && !LeftMouseButtonIsPressed;
		LeftMouseButtonIsPressed = Input.GetButton("Move") || forceDirection;

		// Update highlight
		if (MouseIsOnPlayer) {
			// speakTimer ramps toward 0.5 while hovering, and intensity is speakTimer * 2, so the
			// highlight goes from 0 to 1.
			MathEx.CountUpTo(ref speakTimer, 0.5f);
			highlight.enabled = true;
			highlight.intensity = speakTimer * 2f;
		} else {
			highlight.intensity = speakTimer * 2f;
			if (MathEx.CountDown (ref speakTimer))
				highlight.enabled = false;
		}

		Vector3 mouseVector;
		if (GetMouseVector(out mouseVector)) {
			MouseIsOnPlayer = mouseVector.magnitude < MINIMUM_MOUSE_DISTANCE_TO_MOVE;

			if (MouseIsOnPlayer && LeftMouseButtonEdge) {
				// Talking needs the highlight to have reached full, which means speakTimer exactly
				// 0.5.
				if (speakTimer == 0.5f) {
					switch (morph.CurrentState) {
					case PlayerMorph.State.Girl:
						SendMessage("GirlTalk", SendMessageOptions.DontRequireReceiver);
						break;
					case PlayerMorph.State.Demon:
						SendMessage("DemonTalk", SendMessageOptions.DontRequireReceiver);
						break;
					default:
						SendMessage("SmokeTalk", SendMessageOptions.DontRequireReceiver);
						break;
					}
				}
			}
		}


		// Calc velocity
		rigidbody.velocity = Vector3.zero;
		
		// Handle morph
		if (GetComponent<PlayerMorph>().IsMorphing) {
			// While morphing, only the smoke momentum moves the player, and it loses 10% per step
			// (10, 9, 8.1…); grounding and input are skipped.
			rigidbody.velocity += smokeVelocity;
			smokeVelocity *= 0.9f;
			return;
		}

		float? groundDistance;
		bool grounded = isGrounded (out groundDistance);
		
		if (grounded) {
			// Landing only counts from Airborne, so AnticipateJump is not cut short by ground
			// contact.
			if (state == MovementState.Airborne) {
				SendMessage("OnLand", SendMessageOptions.DontRequireReceiver);
				state = MovementState.Grounded;

				if (morph.IsDemon)
					Camera.main.GetComponent<CameraFollow>().shake(.5f,.5f);
			}

			airTime = 0;
			verticalVelocity = 0;
		}
		else {
			if (state != MovementState.Airborne) {
				// The airtime grows only while ungrounded and not yet airborne; once it reaches
				// AIRTIME_DELAY the player falls.
				if (MathEx.CountUpTo(ref airTime, AIRTIME_DELAY)) {
					SendMessage("OnFalling", SendMessageOptions.DontRequireReceiver);
					state = MovementState.Airborne;
				}
			}
		}

		if (state == MovementState.AnticipateJump) {
			if (MathEx.CountDown (ref anticipateTimer)) {
				verticalVelocity = jumpVelocity;
				state = MovementState.Airborne;
			}
		}

		// Jumping?
		if (state == MovementState.Grounded) {
			// Only the girl jumps, and only when locked controls allow it.
			if (grounded && morph.IsGirl && Input.GetButton("Jump") && !ControlsLocked) {

				// Not jumping on sloped cog?
				var cog = platform != null ? platform.GetComponent<CogTurner>() : null;
				// A cog whose preventJumping is set blocks the jump.
				if (cog == null || !cog.preventJumping) {
					SendMessage("OnJump", SendMessageOptions.DontRequireReceiver);
					anticipateTimer = 0.1f;
					state = MovementState.AnticipateJump;
				}
			}
		}

		ApplyMovement(groundDistance, grounded);

		// Stored at a tenth of the velocity and used as smoke momentum in the OnMorph…ToSmoke
		// handlers.
		lastVelocity = rigidbody.velocity / 10f;
		rigidbody.WakeUp();

		// Pushing contacts are cleared here, while standing and ceiling data are cleared at the
		// end of ApplyMovement; callbacks refill them all before the next step.
		pushingCollisions.Clear ();
	}

	/// <summary>
	/// Only the first contact of each collision is checked, and only the first head-on one (dot ≤
	/// -0.7, about 134° or more) is used. Example: flat move (5,0,0) against normal (-0.8,0,-0.6)
	/// gives blocked (3.2,0,2.4) and accepted (1.8,0,-2.4). The return of (-1.8,0,2.4) makes the
	/// player's flat motion (3.2,0,2.4), the same as the push.
	/// </summary>
	private Vector3 ApplyPush (Vector3 movement) {
		// Get flat movement but don't manipulate height
		var flatMovement = movement.Flatten();
		// Returning early avoids normalizing a zero vector.
		if (flatMovement == Vector3.zero)
			return Vector3.zero;

		foreach (var col in pushingCollisions) {
			var contact = col.contacts[0];

			// Pushing against it head-on?
			if (Vector3.Dot(contact.normal, flatMovement.normalized) <= -0.7) {
				// Bounce back what is blocked
				var blocked = Vector3.Project(flatMovement, contact.normal);
				var acceptedMovement = flatMovement - blocked;
				pushTimer = PUSH_TIME;
				pushDirection = -contact.normal;
				// The blocked part goes to the pushed body as a velocity change; the returned vector
				// subtracts the sideways part from the player's own movement.
				col.rigidbody.AddForce(blocked, ForceMode.VelocityChange);
				return -acceptedMovement;
			}
		}

		return Vector3.zero;
	}

	private void ApplyMovement (float? groundDistance, bool isGrounded) {
		// Get mouse vector
		Vector3 mouseVector;
		// Deceleration is the default; only held input while not anticipating a jump replaces it
		// with acceleration.
		var velocityChange = -movementDeceleration * Time.fixedDeltaTime;
		// Input steers only when controls are unlocked or forced movement is on.
		if (!lockControls || forceDirection)
		if (GetMouseVector (out mouseVector)) {

			// Release mouse vs false look direction
			if (!LeftMouseButtonIsPressed && corals.IsActivating && corals.hit != null) {
				var p = corals.hit.Value.point;
				p.y = transform.position.y;
				transform.LookAt(p);
			}
			// Else normal
			else if (LeftMouseButtonIsPressed) {
	
				// Look towards aim
				if (mouseVector.magnitude > MINIMUM_MOUSE_DISTANCE_TO_MOVE)
					transform.LookAt(transform.position + mouseVector);
				
				// Accelerate
				if (anticipateTimer == 0) {
					// Example: speed 9.8, acceleration 15, step 0.02 adds 0.3 to give 10.1, which
					// the clamp below cuts to the girl's 10.
					velocityChange = movementAcceleration * Time.fixedDeltaTime;
				}
			}
		}

		currentMovementSpeed = Mathf.Clamp(currentMovementSpeed + velocityChange, 0.0f, CurrentMaxSpeed);
		var movement = transform.forward * currentMovementSpeed;
		verticalVelocity += -gravity * Time.fixedDeltaTime;
		// Smoke lift is added on top of gravity. Below, a falling player near the ground has y
		// scaled by 1 + 20·groundDistance, so at 0.05 above the ground the fall is doubled.
		movement.y += verticalVelocity + smokeVelocity.y;

		// Push down faster when close to ground
		if (groundDistance != null && verticalVelocity < 0)
			movement.y *= 1f+2f*groundDistance.Value/0.1f;

		// Stop falling while smoke lifts
		if (smokeVelocity.y > 0 && verticalVelocity < 0)
			verticalVelocity = 0;

		// Apply platform velocity
		if (platform != null) {
			// Velocity at the player's point, so a turning body carries the player along its arc.
			var platformVelocity = platform.GetPointVelocity(transform.position);
			movement += platformVelocity;
		}

		// Smoke force lasts one step.
		smokeVelocity = Vector3.zero;

		// Trigger feedback
		if (MathEx.CountDown (ref pushTimer) || Vector3.Dot(pushDirection, movement) < 0 || ! LeftMouseButtonIsPressed) {
			// pushTimer is set by ApplyPush, which runs later, so this reads the previous step's
			// push. Pushing ends on timeout, on moving against the push direction, or on release.
			pushTimer = 0f;
			if (Pushing) {
				isPushing = false;
				SendMessage ("OnStopPushing", SendMessageOptions.DontRequireReceiver);
			}
		} else {
			if (!Pushing) {
				isPushing = true;
				SendMessage ("OnStartPushing", SendMessageOptions.DontRequireReceiver);
			}
		}

		// Apply blocking collisions
		if (morph.IsDemon) {
			// Only a grounded demon pushes bodies.
			if (isGrounded && state==MovementState.Grounded) {
				movement += ApplyPush(movement);
			}
		}

		// Cancel upwards movement if blocked
		if (hitTheCeiling && verticalVelocity > 0)
			verticalVelocity = 0;

		Move (movement);

		// Per-step contact flags are reset after use.
		hitTheCeiling = false;
		appearToBeStandingOnSomething = false;
		standingCollisions.Clear ();
	}
	
	/// <summary>
	/// Drops last step's platform first, setting its interpolation back if needed. A rising player
	/// is never grounded. Contacts found by collision callbacks win over raycasts.
	/// </summary>
	private bool isGrounded(out float? groundDistance) {
		groundDistance = null;

		// Unregister current platform
		if (platform != null && revertInterpolating) {
			platform.interpolation = RigidbodyInterpolation.None;
			revertInterpolating = false;
		}
		platform = null;
		
		if (verticalVelocity > 0)
			return false;

		// Register new platform from collisions
		if (appearToBeStandingOnSomething ) {
			if (platform==null) {
				platform = closestStandingCollision != null ? closestStandingCollision.collider.attachedRigidbody : null;
				
				if (platform != null) {
					// The platform is interpolated while ridden, and the old setting is
					// remembered.
					revertInterpolating = platform.interpolation!=RigidbodyInterpolation.Interpolate;
					platform.interpolation = RigidbodyInterpolation.Interpolate;
				}
			}
			return true;
		}

		var isGrounded = false;
		Rigidbody possiblePlatform = null;

		// Do some grounded checks
		foreach (var hit in Physics.RaycastAll(transform.position + Vector3.up, Vector3.down, GROUNDING_RAY_LENGTH + 1f)) {
			
			// Ignore triggers
			if (hit.collider.isTrigger)
				continue;

			isGrounded = true;

			if (groundDistance == null)
				groundDistance = float.MaxValue;
			// The ray starts 1 above the pivot, so subtracting 1.01 gives the gap below the pivot
			// less 0.01; a hit at 1.06 gives 0.05. The nearest hit chooses the platform.
			if (groundDistance.Value > hit.distance-1.01f) {
				groundDistance = hit.distance-1.01f;
				possiblePlatform = hit.collider.attachedRigidbody;
			}
		}

		if (possiblePlatform!=null) {
			platform = possiblePlatform;
			if (platform != null) {
				revertInterpolating = platform.interpolation!=RigidbodyInterpolation.Interpolate;
				platform.interpolation = RigidbodyInterpolation.Interpolate;
			}
		}

		return isGrounded;
	}

	///
	/// Help methods
	///

	public bool GetMouseVector(out Vector3 desiredDirection) {
		// Returns the forced target direction, or the point where the mouse ray meets a horizontal
		// plane at the player's height. It returns false when the ray is parallel to that plane or
		// meets it behind the camera.
		desiredDirection = Vector3.zero;

		if (forceDirection) {
			desiredDirection = (forceDirectionTarget-transform.position).Flatten();
			return true;
		}

		var mainCam = Camera.main;
		var mousePos3D = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);
		var ray = mainCam.ScreenPointToRay(mousePos3D);
		var playerPlane = new Plane(Vector3.up, transform.position);

		float distance;
		if (!playerPlane.Raycast(ray, out distance))
			return false;
		
		var mouseInWorldSpace = ray.origin + ray.direction*distance;
		desiredDirection = (mouseInWorldSpace - transform.position).Flatten();
		return true;
	}

	private void OnDrawGizmos() {
	}

	///
	/// Collision handling
	///

	private bool isStandingCollision (Collision c) {
		// A contact counts as floor if it is at most 0.3 above the pivot and its normal is within
		// about 32° of up (dot > 0.85).
		foreach (var p in c.contacts) {
			// Not too high above?
			if (p.point.y <= transform.position.y + PUSH_TIME)
			// Resonable angle?
			if (Vector3.Dot(Vector3.up, p.normal) > 0.85f)
				return true;
		}
		return false;
	}

	/// <summary>
	/// A contact counts as ceiling if it is at least 1 above the pivot and its normal is within
	/// about 32° of down.
	/// </summary>
	private bool isCeilingCollision (Collision c) {
		foreach (var p in c.contacts) {
			// Not too low below?
			if (p.point.y >= transform.position.y + 1f)
			// Resonable angle?
			if (Vector3.Dot(Vector3.down, p.normal) > 0.85f)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Reads contacts[0] first, so the collision must have at least one contact; it picks the
	/// nearest contact by squared distance.
	/// </summary>
	private ContactPoint findClosestContact (Collision c) {
		var closestContact = c.contacts[0];
		
		if (c.contacts.Length == 1) {
			return closestContact;
		}

		var closestDistance = float.MaxValue;
		foreach (ContactPoint p in c) {
			var d = Vector3.SqrMagnitude(transform.position - p.point);
			if (d < closestDistance) {
				closestDistance = d;
				closestContact = p;
			}
		}

		return closestContact;
	}

	///
	/// Event Handling
	///

	private void RegisterCollision(Collision col) {

		// Register pushing collisions
		if (morph.IsDemon) {
			// Only non-kinematic bodies can be pushed.
			if (col.rigidbody != null && !col.rigidbody.isKinematic) {
				pushingCollisions.Add(col);
			}
		}

		// Register ceiling and standing
		if (isCeilingCollision(col)) {
			hitTheCeiling = true;
		}

		if (isStandingCollision(col)) {

			// Pick out closest contact
			var closestContact = findClosestContact (col);
			var sqrDistance = Vector3.SqrMagnitude(transform.position - closestContact.point);

			// Keeps the nearest floor collision across all callbacks in one step.
			if (!appearToBeStandingOnSomething || sqrDistance < closestStandingContactSqrDistance) {
				closestStandingCollision = col;
				closestStandingContactSqrDistance = sqrDistance;
			}

			appearToBeStandingOnSomething = true;
			standingCollisions.Add(col);
		}
	}

	private void OnCollisionEnter(Collision col) {
		RegisterCollision(col);
	}
	
	private void OnCollisionStay(Collision col) {
		RegisterCollision(col);
	}

	/// <summary>
	/// When true, collisions with SmokePassable colliders are ignored so smoke passes through them.
	/// </summary>
	private void SetPassables(bool value) {
		foreach (var c in smokePassables)
			Physics.IgnoreCollision(collider, c, value);
	}

	///
	/// Message handling
	///

	private void OnMorphGirlToSmoke () {
		// Cancel jumps
		if (state == MovementState.AnticipateJump) {
			// A jump that is still winding up is dropped, so it cannot launch after the morph.
			state = MovementState.Grounded;
			anticipateTimer = 0;
		}

		// The solid form's momentum carries into the smoke.
		smokeVelocity = lastVelocity;
		verticalVelocity = 0;
	}

	private void OnMorphDemonToSmoke () {
		smokeVelocity = lastVelocity;
		verticalVelocity = 0;
	}

	private void OnMorphSmokeToGirl () {
		// The smoke's upward drift becomes the girl's vertical velocity.
		verticalVelocity = smokeVelocity.y;
		currentMovementSpeed = 0;
	}

	private void OnMorphSmokeToDemon () {
		// The demon keeps no upward velocity and collides with passables again.
		if (verticalVelocity > 0)
			verticalVelocity = 0;
		currentMovementSpeed = 0;
		SetPassables(false);
	}

	private void OnEnterSmoke () {
		SetPassables(true);
	}

	private void OnExitSmoke () {
		SetPassables(false);
	}
}
