/*
 * Pushes a player in smoke form along the line from the parent to the first child while the fan is
 * active. The force fades linearly to zero at the child's distance, and Activate toggles both the
 * push and the steam.
 */
using UnityEngine;

public class FanBlow : Activateable
{

    float max_dist;
    public ParticleEmitter steam;
    public bool isActive = true;

	// Use this for initialization
	void Start ()
    {
        max_dist = Vector3.Distance(transform.parent.position, 
            transform.GetChild(0).position);

        steam.emit = isActive;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public float power = 10;

    void OnTriggerStay(Collider other)
    {
        if (!isActive)
            return;

        PlayerMovement playerMovement = other.GetComponent<PlayerMovement>();
        PlayerMorph morph = other.GetComponent<PlayerMorph>();
        if (playerMovement != null && morph.IsSmoke)
        {
            float strength;
            float dist = Vector3.Distance(transform.parent.position, other.transform.position);
            // For example, with max_dist 4 and the player 1 unit from the parent, strength is (4 -
            // 1) / 4 = 0.75, giving a force of 7.5 at the default power.
            if (dist > max_dist)
                strength = 0;
            else
                strength = (max_dist - dist) / max_dist;

            Vector3 direction = Vector3.Normalize(transform.GetChild(0).position - transform.parent.position);

            playerMovement.AddSmokeForce(direction * strength * power);
        }
    }

    public override void Activate()
    {
        isActive = !isActive;
        steam.emit = isActive;
    }
}
