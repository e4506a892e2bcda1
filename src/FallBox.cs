using UnityEngine;

public class FallBox : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// Entering this trigger stops the player dying from the fall that follows.
	/// </summary>
	void OnTriggerEnter(Collider other) {
		var player = other.GetComponent<PlayerDead>();
		if (player != null) {
			player.dieWhenFall = false;
		}
	}
}
