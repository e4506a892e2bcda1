/*
 * Drives a kinematic rigidbody back and forth along a local axis in a loop: it smashes out by
 * smashDistance over timeToSmash, optionally waits, retracts over timeToRetract, optionally waits
 * again, and repeats. A single actionTimer, decremented at the end of each FixedUpdate, times
 * whichever phase the state names. Each transition adds the next phase's length to the timer
 * instead of resetting it, so any overshoot carries into the next phase. Start records the rest
 * position and picks the first phase. The audio sources are optional.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class PistonSmashTimed : MonoBehaviour {
	
	
	
	
	
	public float smashDistance = 4.0f;
	
	public float timeToSmash = 0.5f;
	
	public float timeToRetract = 0.5f;
	
	/// <summary>
	/// Some timeouts for the piston positions
	/// </summary>
	public float timeToWaitAfterSmash;
	public float timeToWaitAfterRetract;
	public float initialDelay; // The delay before the piston will start. Only applies to the first
	
	public AudioSource PunchAudio;
	public AudioSource RetractAudio;
	public AudioSource SmashAudio;
	
	
	
	public Vector3 axis = Vector3.forward;	
		
	enum SmashingState
	{
		Waiting,
		RetractWaiting,
		Smashing,
		Retracting
	}
	
	SmashingState state = SmashingState.Smashing;
	
	
	private float smashTimer;
	private float retractTimer;
	
	private float waitTimer;
	private float waitRetractTimer;
	void Start ()
	{
		// Kinematic, so the movement comes only from MovePosition and not from physics forces.
		rigidbody.isKinematic = true;
		
		initialPosition = transform.position;
		
		if (initialDelay > 0)
		{
			actionTimer = initialDelay;
			
			state = SmashingState.Waiting;
		}
		else
		{
			actionTimer = timeToSmash;
			
			state = SmashingState.Smashing;
		}
	}
	
	void OnDrawGizmosSelected ()
	{
		Gizmos.color = Color.red;
		
		// The gizmo shows the full stroke, with the axis scaled by smashDistance in local space.
		Gizmos.DrawLine (transform.position, transform.TransformPoint(axis * smashDistance));
	}
	
	private Vector3 initialPosition;
	
	
	float actionTimer;
	
	void FixedUpdate ()
	{
		switch(this.state)
		{
		case SmashingState.Waiting:
			if (actionTimer <= 0)
			{
				actionTimer += timeToSmash;
				
				state = SmashingState.Smashing;
				
				if (PunchAudio != null)
				{
					PunchAudio.Play();
				}
			}
			break;
			
		case SmashingState.RetractWaiting:
			if (actionTimer <= 0)
			{
				actionTimer += timeToRetract;
				
				state = SmashingState.Retracting;
				
				if (RetractAudio != null)
				{
					RetractAudio.Play();
				}
			}
			break;
			
		case SmashingState.Smashing:
			
			// This is the fraction of the stroke done; with timeToSmash 0.5 and actionTimer 0.2,
			// progress is 0.6, which places the piston at 60% of smashDistance.
			float smashProgress = actionTimer > 0 ? (this.timeToSmash - actionTimer)/this.timeToSmash : 1;
			rigidbody.MovePosition(this.initialPosition + this.transform.TransformDirection(axis) * smashProgress * this.smashDistance);
			
			if (actionTimer <= 0)
			{
				if (this.timeToWaitAfterSmash > 0)
				{
					this.state = SmashingState.RetractWaiting;
					actionTimer += timeToWaitAfterSmash;
					
					if (SmashAudio != null)
					{
						SmashAudio.Play();
					}
				}
				else
				{
					this.state = SmashingState.Retracting;
					actionTimer += timeToRetract;
					
					if (RetractAudio != null)
					{
						RetractAudio.Play();
					}
				}
			}
			break;
			
		case SmashingState.Retracting:
			
			// Remaining time maps to position, so the piston returns from the full stroke (1) to
			// rest (0).
			float retractProgress = actionTimer > 0 ? actionTimer/this.timeToRetract : 0;
			rigidbody.MovePosition(this.initialPosition + this.transform.TransformDirection(axis) * retractProgress * this.smashDistance);
			
			if (actionTimer <= 0)
			{
				if (this.timeToWaitAfterRetract > 0)
				{
					this.state = SmashingState.Waiting;
					actionTimer += timeToWaitAfterRetract;
				}
				else
				{
					state = SmashingState.Smashing;
					actionTimer += timeToSmash;
					
					if (PunchAudio != null)
					{
						PunchAudio.Play();
					}
				}
			}
			break;
		}
		
		actionTimer -= Time.fixedDeltaTime;
	}
}
