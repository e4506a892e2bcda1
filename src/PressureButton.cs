using UnityEngine;

public class PressureButton : MonoBehaviour {

	public Activateable[] activations;
	public float minTriggerInterval = 1.0f;
	public float pressDistance = 0.2f;

	private float timer;
	private int cubesOnMe;
	private float desiredPressDistance;
	private float currentPressDistance;
	private bool triggeredByPlayer;
	private bool triggered;
	private Vector3 initialPosition;
	private Material mat;

	// Use this for initialization
	void Start () {
		mat = renderer.material;
		if (!mat.HasProperty ("_Emmisive"))
			mat = null;
		initialPosition = transform.position;
	}

	// Update is called once per frame
	void FixedUpdate () {
		// Anything on the button keeps the timer full, so release only starts counting once it
		// leaves.
		if (triggeredByPlayer || cubesOnMe>0)
			timer = minTriggerInterval;

		// Deactivation happens only once the timer runs out after release.
		if (MathEx.CountDown (ref timer))
		if (triggered) {
			Deactivate();
			triggered = false;
		}

		// Press depth follows the remaining timer, easing the button up over the trigger interval.
		var p = timer / minTriggerInterval;
		desiredPressDistance = p * pressDistance;

		// Only press further down while something is on the button
		if (desiredPressDistance < currentPressDistance || cubesOnMe > 0 || triggeredByPlayer)
			// Speed is KEY, changing this will result in flutter
			currentPressDistance = MathEx.LinearChange(currentPressDistance, desiredPressDistance, 1);

		// How much do we have to press to emmit light
		var emissive = Mathf.Clamp01((currentPressDistance/pressDistance-0.25f) * 2f);

		// Light
		if (mat != null)
			mat.SetColor("_Emmisive", new Color(0,0,0, emissive));

		// Trigger
		if (emissive >= 1f && !triggered) {
			triggered = true;
			Activate();
		}

		// Move the button
		rigidbody.MovePosition(initialPosition + transform.TransformDirection(Vector3.down) * currentPressDistance);
	}
		
	private void Activate() {
		foreach (var a in activations)
			a.Activate();
		timer = minTriggerInterval;
	}

	private void Deactivate() {
		foreach (var a in activations)
			a.Deactivate();
	}

	public void OnCollisionEnter(Collision c) {
		if (c.gameObject.tag == "Player" && c.gameObject.GetComponent<PlayerMorph>().IsDemon) {
			triggeredByPlayer = true;
		}
		else if (c.gameObject.tag == "Cube") {
			// Cubes are counted so that several cubes keep it held until the last one leaves.
			cubesOnMe ++;
		}
	}

	public void OnCollisionExit(Collision c) {
		if (c.gameObject.tag == "Cube") {
			cubesOnMe --;
		}
		else if (c.gameObject.tag == "Player") {
			triggeredByPlayer = false;
		}
	}

	public void OnCollisionStay(Collision c) {
		if (c.gameObject.tag == "Player") {
			triggeredByPlayer = c.gameObject.GetComponent<PlayerMorph>().IsDemon;
		}
	}
}
