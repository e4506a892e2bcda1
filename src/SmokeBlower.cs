/*
 * Adds a trigger box reaching size.z forward from the object. Each physics step a smoke player
 * spends inside it, the player is pushed along forward with a force that goes from power at the
 * pivot to powerAtEnd at the far end, scaled by amplify. Activate toggles the blower, and
 * AdjustValue sets amplify.
 */
using UnityEngine;

public class SmokeBlower : Activateable {

	public float powerAtEnd;
	public bool isActive = true;
	public float power = 10.0f;
	public Vector3 size = Vector3.one;
	public float amplify = 1f;

	void Start(){
		var col = gameObject.AddComponent<BoxCollider>();
		col.isTrigger = true;
		
		col.size = size;
		// The center is shifted so the box starts at the pivot and extends forward.
		col.center = Vector3.forward * (size.z / 2.0f);
	}

	public override void Activate ()
	{
		isActive = !isActive;
		base.Activate ();
	}

	public override void AdjustValue (float x)
	{
		amplify = x;
	}

	void OnTriggerEnter(Collider other) {
		if (!isActive) return;
		var movement = other.GetComponent<PlayerMovement>();
		var morph = other.GetComponent<PlayerMorph>();

		if (movement != null && morph.IsSmoke) {
			// World-space length of the box, so object scale is included.
			var endDist = Vector3.Distance (transform.position, transform.TransformPoint(new Vector3(0, 0, size.z)));

			var dist = other.transform.position - transform.position;
			var projectedDist = Vector3.Project(dist, transform.forward);
			// The length of the projection has no sign, so a point behind the pivot is treated
			// like one the same distance ahead.
			var forwardDist = projectedDist.magnitude;

			if (forwardDist > endDist)
				return;

			// Example: power 10 and powerAtEnd 2 halfway along give 6, times amplify.
			var lerp = forwardDist / endDist;
			movement.AddSmokeForce(transform.forward * Mathf.Lerp(power,powerAtEnd,lerp) * amplify);
		}
	}
	
	void OnTriggerStay(Collider other) {
		if (!isActive) return;
		var movement = other.GetComponent<PlayerMovement>();
		var morph = other.GetComponent<PlayerMorph>();

		if (movement != null && morph.IsSmoke) {
			var endDist = Vector3.Distance (transform.position, transform.TransformPoint(new Vector3(0, 0, size.z)));
			
			var dist = other.transform.position - transform.position;
			var projectedDist = Vector3.Project(dist, transform.forward);
			var forwardDist = projectedDist.magnitude;
			
			if (forwardDist > endDist)
				return;
			
			var lerp = forwardDist / endDist;
			movement.AddSmokeForce(transform.forward * Mathf.Lerp(power,powerAtEnd,lerp) * amplify);
		}
	}

	public void OnDrawGizmos() {
		if (!Application.isPlaying) {
			Gizmos.color = Color.white;
			Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.localScale);
			Gizmos.DrawWireCube( Vector3.forward * (size.z / 2.0f), size );
		}
	}
}
