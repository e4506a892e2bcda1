using UnityEngine;

public class FanTurner : Activateable
{
	public Activateable[] activateables;
	public float turnSpeed = 360.0f;
	public float stopTime = 1.0f;
	public Vector3 axis = Vector3.up;
		
	float currentTurnSpeed;
	
	float timer;
	bool isBroken;
	float currentRotation;
	Quaternion initialRotation;
	
	// Use this for initialization
	void Start () {
		initialRotation = transform.localRotation;
		timer = stopTime;
		currentTurnSpeed = turnSpeed;
	}
	
	// Update is called once per frame
	void Update () {
		if (isBroken) {
			MathEx.CountDown(ref timer);
		}
		
		// While slowing, the timer is held as it passes 0.5 until the run-down from there, which
		// turns the blades about turnSpeed / (8 * stopTime) degrees, would end within 15 degrees
		// past a multiple of 90, so the fan stops in a square pose.
		if (timer < 0.5 && timer >= 0.5f - Time.deltaTime && Mathf.Repeat(currentRotation + currentTurnSpeed * 0.125f / stopTime, 90) > 15.0f) {
			timer = 0.5f;
		}
		
		if (0 < timer) {
			// Speed scales with timer/stopTime; for example, 360 deg/s at half the stop time gives
			// 180 deg/s.
			currentRotation += currentTurnSpeed * (timer / stopTime) * Time.deltaTime;
			currentRotation = Mathf.Repeat(currentRotation, 360.0f);
			transform.localRotation = initialRotation * Quaternion.AngleAxis(currentRotation, axis);
		}
		
		foreach (var activateable in activateables) {
			// Linked activateables receive the same 1-to-0 run-down ratio, which goes negative
			// once the timer passes zero.
			activateable.AdjustValue(timer / stopTime);
		}
	}
	
	public override void Activate() {
		isBroken = true;
		base.Activate();
	}
}
