using UnityEngine;

/// <summary>
/// Keeps the camera looking at a world point.
/// </summary>
public class TargetCamera : MonoBehaviour {
	
	public Vector3 targetPosition;
	
	public void SetTargetPosition(Vector3 position) {
		targetPosition = position;
	}
	
	void LateUpdate () {
		transform.LookAt(targetPosition);
	}
}
