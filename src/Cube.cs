/*
 * Plays BoxLand when impact speed and own speed both exceed 2, passing a level that rises from 0
 * at impact speed 2 to 1 at 8.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class Cube : Activateable {
	JukeBox jukeBox;
	
	void Start () {
		jukeBox = GetComponent<JukeBox>();
	}
	
	void OnCollisionEnter(Collision collision) {
		if (collision.relativeVelocity.magnitude > 2.0f) {
			if (rigidbody.velocity.magnitude > 2.0f) {
				jukeBox.PlayClip("BoxLand", Mathf.Lerp(0f, 1.0f, (collision.relativeVelocity.magnitude - 2.0f) / 6.0f));
			}
		}
	}
}
