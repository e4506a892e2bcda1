/*
 * When a Player-tagged collider enters the trigger, stores this checkpoint's position as the
 * player's spawn position, then runs the base activation.
 */
using UnityEngine;

public class Checkpoint : Activateable
{
    public override void Activate()
    {
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		player.GetComponent<PlayerMovement>().spawnPosition = transform.position;
		base.Activate();
    } 

    public void OnTriggerEnter(Collider c)
    {
        if (c.gameObject.tag == "Player")
        {
            this.Activate();
        }
    }
}
