using UnityEngine;

/// <summary>
/// Follows the player at its starting offset, looking at the player, until a script takes the
/// camera over.
/// </summary>
[RequireComponent(typeof(TargetCamera))]
public class CameraFollow : MonoBehaviour {
	
	public float shakeSpeed = 2000f;
	
	Transform player;
	Vector3 offset;
	TargetCamera targetCamera;
	bool scripting;
	float shakeAmount;
	float shakeTimer;
	
	void Start () {
		player = GameObject.FindGameObjectWithTag("Player").transform;
		offset = transform.position - player.position;
		targetCamera = GetComponent<TargetCamera>();
	}
	
	public void StartScripting() {
		scripting = true;
	}
	
	public void shake(float amount, float seconds) {
		shakeAmount = amount;
		shakeTimer = seconds;
	}
	
	void LateUpdate () {
		if (scripting)
			return;
		
		Vector3 shakeOffset = Vector3.zero;
		if (!MathEx.CountDown(ref shakeTimer))
			shakeOffset = SmoothRandom.GetVector3(shakeSpeed) * shakeAmount;
		
		transform.position = player.position + offset + shakeOffset;
		targetCamera.SetTargetPosition(player.position);
	}
}
