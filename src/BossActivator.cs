/*
 * Plays the boss cutscene when activated, while fading out every other audio source over about one
 * second. The player is forced into girl form and walked to silkePos. The camera is then scripted
 * to glide onto cameraTargetTransform, after which the boss roars and a timed credits sequence
 * starts. Each step waits on the previous one by yielding on its coroutine.
 */
using UnityEngine;
using System.Collections;

public class BossActivator : Activateable
{
	public Transform cameraTargetTransform;
	
	public Transform silkePos;
	
	public Animation boss;
	
	public Activateable credits;
	
	public GameObject silkeHand;
	private ParticleEmitter handParticles;
	
	private AnimationGirl girlAnimation;
	
	private bool stillFollowingCamera = true;

	void Start()
	{	
	}
	
	IEnumerator FadeoutSound(AudioSource[] audioSources)
	{
		// Volumes are captured once so that each frame scales from the original value rather than
		// compounding; t falls from 1 to 0 over about one second of frames.
		float[] originalVolumes = new float[audioSources.Length];
		for (int i = 0; i < originalVolumes.Length; i++)
			originalVolumes[i] = audioSources[i].volume;
			
		float t = 1;
		while (t > 0)
		{
			t = Mathf.Max(0, t - Time.deltaTime);
			for (int i = 0; i < originalVolumes.Length; i++)
			{
				// This component's own source is skipped, so the boss audio started later in
				// StartBoss is not faded.
				if (audioSources[i] != this.audio)
				{
					audioSources[i].volume = originalVolumes[i] * t;
					audioSources[i].maxVolume = originalVolumes[i] * t;
				}
			}
			
			yield return 0;
		}
	}
	
	public override void Activate ()
	{
		// Both coroutines start in the same frame, so the fade overlaps the cutscene rather than
		// coming before it.
		StartCoroutine(this.FadeoutSound((AudioSource[])FindObjectsOfType(typeof(AudioSource))));
		
		StartCoroutine(this.BeginSequence());
	}

	IEnumerator BeginSequence()
	{
		PlayerMorph morph = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMorph>();
		morph.forcingToGirl = true;
		// Yielding on StartCoroutine waits until the morph finishes before the player is moved.
		yield return StartCoroutine(morph.ForceToGirl());
		
		girlAnimation = morph.GetComponent<AnimationGirl>();
		
		//move player back a little bit
		PlayerMovement player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMovement>();
		// The next step waits until the player reaches the flattened silkePos facing negative X.
		yield return StartCoroutine(player.ForceGoTo(silkePos.position.Flatten(), -Vector3.right, 1));
		
		//move camera around, start up
		CameraFollow cam = Camera.main.GetComponent<CameraFollow>();
		// StartScripting is called before MoveCamera, which then writes the camera position
		// directly every frame.
		cam.StartScripting();
		yield return StartCoroutine(this.MoveCamera(cam));
	}
	
	void StartBoss()
	{
		this.audio.Play();
		this.girlAnimation.PlayBoss();
		this.boss.CrossFade("Roar");
	}
	
	IEnumerator Credits()
	{
		// Hand particles start 6.5 seconds after the roar, and the credits start 5 seconds after
		// that, 11.5 seconds in total.
		yield return new WaitForSeconds(6.5f);

		if (this.silkeHand != null)
		{
			foreach (ParticleEmitter pe in this.silkeHand.GetComponentsInChildren<ParticleEmitter>())
			{
				pe.emit = true;
			}
		}
		yield return new WaitForSeconds(5);
		this.credits.Activate();
	}
	
	IEnumerator MoveCamera(CameraFollow cam)
	{
		TargetCamera targetCamera = cam.GetComponent<TargetCamera>();
		Camera camera = cam.GetComponent<Camera>();
		
		float originalFOV = camera.fieldOfView;
		Vector3 originalPos = cam.transform.position;
		
		Vector3 originalTarget = targetCamera.targetPosition;
		
		// At t=1 the camera sits at originalPos, and at t=0 it sits at cameraTargetTransform.
		// Position and field of view (ending at 42.5) are eased with SmoothStep, while the look
		// target moves linearly; at t=0.5 all three are at their midpoints.
		float t = 1;
		while (t > 0)
		{
			t = Mathf.Max(0, t - Time.deltaTime);
			cam.transform.position = Vector3.Lerp(cameraTargetTransform.position, originalPos, Mathf.SmoothStep(0, 1, t));
			targetCamera.SetTargetPosition(Vector3.Lerp(cameraTargetTransform.position - cameraTargetTransform.right, originalTarget, t));
			camera.fieldOfView = Mathf.SmoothStep(42.5f, originalFOV, t);
			yield return 0;
		}
		
		yield return new WaitForSeconds(1);
		
		this.StartBoss();
		
		// Credits runs as a separate coroutine so that its timers count down while the follow loop
		// below runs.
		this.StartCoroutine(this.Credits());
		
		// The camera is pinned each frame to cameraTargetTransform, looking one unit along its
		// negative right axis, for as long as stillFollowingCamera stays true.
		while (stillFollowingCamera)
		{
			cam.transform.position = cameraTargetTransform.position;
			targetCamera.SetTargetPosition(cameraTargetTransform.position - cameraTargetTransform.right);
			yield return 0;
		}
	}
}
