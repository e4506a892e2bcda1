/*
 * Drives a character's morph between girl and demon forms through a smoke phase, as a state
 * machine stepped once per frame in Update. Holding the Morph button enters a to-smoke state, and
 * releasing it heads to the opposite form. A timer yields a 0–1 demon size. FixedUpdate uses that
 * size to resize the capsule collider, and Update uses it to scale the projector shadow and to
 * send size messages to the components on this GameObject. Start must run first so the projector
 * and collider are cached.
 */
using UnityEngine;
using System.Collections;

public class PlayerMorph : MonoBehaviour
{
    #region Properties and Methods

    //
    // Private
    //

	private const float SMOKE_TO_DEMON_TIME = 0.5f;
	private const float SMOKE_TO_GIRL_TIME = 0.5f;
	private const float MORPH_TO_SMOKE_TIME = 0.5f;

    //
    // Public
    //

	public enum State
	{
		Girl,
		Demon,
		GirlToSmoke,
		SmokeToGirl,
		SmokeToDemon,
		DemonToSmoke
	}

	private State state;
	/// <summary>
	/// Timer over duration, so 0.25 s of the 0.5 s growth gives 0.5.
	/// </summary>
	public float SmokeToDemon01 { get { return smokeToDemonTimer / SMOKE_TO_DEMON_TIME; } }
	public float SmokeToGirl01 { get { return smokeToGirlTimer / SMOKE_TO_GIRL_TIME; } }
	public float DemonSize01 { get { return SmokeToDemon01; } }
	private float smokeToDemonTimer;
	private float smokeToGirlTimer;
	private Projector blobShadow;
	private float morphToSmokeTimer;
	[HideInInspector]
	public bool forcingToGirl = false;
	private bool isSmoke;
	private const float girlHeight = 2.2f;
	private const float girlRadius = 0.6f;
	private const float demonHeight = 4;
	private const float demonRadius = 1.7f;
	
	private CapsuleCollider myCollider;
	private float oldDemonSizeFixed = -1;

	#endregion
	
	#region Methods

	private void Start()
	{
		blobShadow = this.GetComponentInChildren<Projector>();
		myCollider = (CapsuleCollider)this.collider;
	}

	private void FixedUpdate()
	{
		// Both caches start at -1, which no ratio equals, so the first frame always applies the
		// size and later frames touch the collider only on change.
		if (oldDemonSizeFixed != DemonSize01)
		{
			// Doubling makes the collider reach full demon size halfway through growth: at size
			// 0.25 the lerp factor is 0.5, giving radius 1.15 and height 3.1.
			myCollider.radius = Mathf.Lerp(girlRadius, demonRadius, Mathf.Clamp01(DemonSize01*2));
			myCollider.height = Mathf.Lerp(girlHeight, demonHeight, Mathf.Clamp01(DemonSize01*2));
			// Half the height keeps the capsule's base at the object's origin as it grows.
			myCollider.center = new Vector3(0, myCollider.height/2, 0);
			oldDemonSizeFixed = DemonSize01;
		}
	}
	
    public bool IsPressingMorph
    {
        get
        {
            // While forcing, input is ignored: a demon reports a press so it starts toward smoke,
            // then reports a release so it turns into a girl; every other state reports no press.
            if (forcingToGirl)
            {
				switch (state)
				{
				case State.Girl:
					return false;
				case State.Demon:
					return true;
				case State.GirlToSmoke:
					return false;
				case State.SmokeToGirl:
				case State.SmokeToDemon:
				case State.DemonToSmoke:
					return false;
				}
            }
			return Input.GetButton("Morph");
        }
	}

	private float oldDemonSize = -1;
    
    public bool IsMorphing { get { return state != State.Demon && state != State.Girl; } }

	/// <summary>
	/// Only waits, yielding each frame until Update has moved the state to Girl.
	/// </summary>
	public IEnumerator ForceToGirl()
    {
        // wait until girl
        while (state != State.Girl)
            yield return null;
	}
	
    public bool IsGirl
    {
        get
        {
            return state == State.Girl;
        }
    }

	public bool IsDemon
    {
        get
        {
            return state == State.Demon;
        }
	}

    public bool IsSmoke
    {
        get
        {
			return isSmoke;
        }
	}

    public State CurrentState { get { return state; } }

    void Update()
    {
		// At full demon size this gives 0.6 + 1.7 = 2.3.
		blobShadow.orthographicSize = girlRadius + DemonSize01*demonRadius;

		if (state != State.Demon && state != State.SmokeToDemon)
			MathEx.CountDown(ref smokeToDemonTimer);

        if (oldDemonSize != DemonSize01)
        {
            // Sent only on change; the true/false pairs tell receivers when the size reaches or
            // leaves exactly 0 or 1.
            SendMessage("OnDemonSizeChanged", DemonSize01);
            if (DemonSize01 == 1)
                SendMessage("OnDemonSizeIsOne", true);
            else if (DemonSize01 == 0)
                SendMessage("OnDemonSizeIsZero", true);

            if (oldDemonSize == 1)
                SendMessage("OnDemonSizeIsOne", false);
            else if (oldDemonSize == 0)
                SendMessage("OnDemonSizeIsZero", false);
            oldDemonSize = DemonSize01;
        }

        MathEx.CountDown(ref smokeToGirlTimer);
        
		// Smoke begins only once morphToSmokeTimer runs out in a to-smoke state, so it starts
		// MORPH_TO_SMOKE_TIME after the morph press. The !isSmoke check keeps OnEnterSmoke from
		// firing more than once.
		if ((state == State.GirlToSmoke || state == State.DemonToSmoke) && MathEx.CountDown(ref morphToSmokeTimer) && !isSmoke)
        {
			isSmoke = true;
            SendMessage("OnEnterSmoke", SendMessageOptions.DontRequireReceiver);
		}

		// Smoke ends once the button is released and the state leaves both to-smoke states.
		if (isSmoke && state != State.GirlToSmoke && state != State.DemonToSmoke)
        {
			SendMessage("OnExitSmoke", SendMessageOptions.DontRequireReceiver);
            isSmoke = false;
        }

        switch (state)
        {
            case State.Girl:
				if (IsPressingMorph)
                {
                    SendMessage("OnMorphGirlToSmoke", SendMessageOptions.DontRequireReceiver);
					state = State.GirlToSmoke;
					morphToSmokeTimer = MORPH_TO_SMOKE_TIME;
                }
                break;

            case State.Demon:
				if (IsPressingMorph)
                {
                    SendMessage("OnMorphDemonToSmoke", SendMessageOptions.DontRequireReceiver);
					state = State.DemonToSmoke;
					morphToSmokeTimer = MORPH_TO_SMOKE_TIME;
                }
                break;

            // Releasing while coming from girl leads to demon, with growth restarting from zero.
            case State.GirlToSmoke:
				if (!IsPressingMorph)
                {
                    SendMessage("OnMorphSmokeToDemon");
					state = State.SmokeToDemon;
					smokeToDemonTimer = 0;
                }
                break;

            // Releasing while coming from demon leads back to girl.
            case State.DemonToSmoke:
				if (!IsPressingMorph)
                {
					state = State.SmokeToGirl;
                    SendMessage("OnMorphSmokeToGirl");
					smokeToGirlTimer = SMOKE_TO_GIRL_TIME;
                }
                break;
			
			// This state lasts one frame before settling as girl with normal mass.
			case State.SmokeToGirl:
				state = State.Girl;
				rigidbody.mass = 1;
				break;

            case State.SmokeToDemon:
				// Growth finishes when the timer reaches its full duration, and the demon gets a
				// much heavier rigidbody.
				if (MathEx.CountUpTo(ref smokeToDemonTimer, SMOKE_TO_DEMON_TIME))
					{
						state = State.Demon;
						rigidbody.mass = 1000;
					}
                break;
        }
    }

    #endregion
}
