/*
 * Slows a CogTurner as corals attach and breaks it once enough have gathered. CoralAdded and
 * CoralRemoved keep a count, and Update turns that count into a fraction of coralsNeededToBreak to
 * set the turner's speed. On reaching the full amount, Break triggers every linked Activateable
 * once, then the turner either resumes its start speed or breaks.
 */
using UnityEngine;

[RequireComponent(typeof(CogTurner))]
public class CogDisablerRandom : CoralActivate {
	
	const float CORAL_INCREASE_TIME = 0.15f;
	
	public Activateable[] activateables;
	public float coralsNeededToBreak;
	
	
	bool hasBroken;
	
	bool resume;
	
	float coralAmount;
	
	CogTurner turner;
	
	float coralsIncreasingTimer;
	
	float speedTimer;
	
	// Use this for initialization
	void Start () {
		turner = GetComponent<CogTurner>();
	}
	
	// Update is called once per frame
	void Update () {
		if( hasBroken || coralsNeededToBreak == 0 )
			return;
			
		// With 3 of 4 corals attached, t is 0.75.
		float t = Mathf.Clamp01( coralAmount / coralsNeededToBreak );
		
		
		
		// Inside this branch (the coral timer's CountDown reports false), the cog stutters between
		// random speeds capped at InitialSpeed * (1 - t). Otherwise it eases smoothly, for example
		// to a quarter of InitialSpeed at t = 0.75.
		if(  !MathEx.CountDown( ref	coralsIncreasingTimer ) ) {
			
			
			if(  MathEx.CountDown( ref speedTimer ) ) {
				
				turner.TurnSpeed = Random.Range( 1f, turner.InitialSpeed * ( 1f - t ) );
				
				speedTimer = Random.Range( 0f, 0.25f  );
			}
			
			if( t == 1f ) {
				turner.TurnSpeed = 0f;
				Break();
				if( resume )
					turner.TurnSpeed = turner.InitialSpeed;
				else
					turner.Break();
			}
			
			
		
		}
		else
		{
			turner.TurnSpeed = Mathf.Lerp( turner.InitialSpeed, 0f, t );
		}
	}
	
	public override void CoralAdded (Coral c)
	{
		// Restarting this timer after each new coral switches Update to the smooth branch.
		coralsIncreasingTimer = CORAL_INCREASE_TIME;	
		coralAmount ++;
	}
	
	public override void CoralRemoved (Coral c)
	{
		coralAmount --;
	}

	void Break() {
		hasBroken = true;
		
		foreach( var a in activateables )
			a.Activate();
	}
		
}
