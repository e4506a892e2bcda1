using UnityEngine;

/// <summary>
/// Kills the player: a kill box calls Die, and a fall kills on landing unless a FallBox was
/// crossed on the way down. PlayerMovement.OnDie respawns at the last checkpoint.
/// </summary>
public class PlayerDead : MonoBehaviour {
	
	[HideInInspector]
	public bool dieWhenFall = true;
	
	bool falling;
	
	public void Die() {
		falling = false;
		SendMessage("OnDie");
	}
	
	void OnFalling() {
		falling = true;
	}
	
	void OnLand() {
		if (falling && dieWhenFall)
			Die();
		falling = false;
		// Landing sets it back, so the next fall kills again.
		dieWhenFall = true;
	}
}
