/*
 * Kills any PlayerDead it touches, by collision or trigger. A non-kinematic body entering the
 * trigger is destroyed after 5 seconds, once its Coral children are detached. Activate removes
 * this component, ending both behaviours.
 */
using UnityEngine;

public class KillBox : Activateable {
	
	public override void Activate () {
		Destroy(this);
		base.Activate();
	}
	
	void OnCollisionEnter (Collision other) {
		var player = other.collider.GetComponent<PlayerDead>();
		if (player != null) {
			player.Die();
		}
	}
	
	void OnTriggerEnter (Collider other) {
		var player = other.GetComponent<PlayerDead>();
		if (player != null) {
			player.Die();
			return;
		} 
		if (other.rigidbody != null && !other.rigidbody.isKinematic) {
			// detach coral before destroying the object
			foreach (var item in other.gameObject.GetComponentsInChildren<Coral>(true)) {
				item.transform.parent = null;
			}
			
			Destroy(other.gameObject, 5.0f);
		}
	}
}
