/*
 * Detects when an object tagged Cog stays within a horizontal radius of this target. When that
 * first happens, it toggles up to two fans, sets the assigned cog rigidbody kinematic if
 * freezeOnSuccess is set, and destroys its own collider.
 */
using UnityEngine;

public class CogTarget : MonoBehaviour
{
    public float triggerDistance = 1;
    private bool triggered = false;
    public bool freezeOnSuccess = true;
    public FanBlow activateable1, activateable2;
    public Rigidbody cog;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	    
	}

    void OnTriggerStay(Collider other)
    {
        if (other.tag == "Cog" && !triggered)
        {
            Vector3 cogPosition = other.transform.position;

            // Only x and z are compared, so height is ignored and a cog above or below the target
            // still counts as placed.
            float dist = Mathf.Sqrt(
                Mathf.Pow(cogPosition.x - transform.position.x, 2) +
                Mathf.Pow(cogPosition.z - transform.position.z, 2));
            if (dist < triggerDistance)
            {
                Debug.Log("Cog is placed");
                if (activateable1 != null)
                    activateable1.Activate();
                if (activateable2 != null)
                    activateable2.Activate();
                cog.isKinematic = freezeOnSuccess;
                triggered = true;
                Destroy(collider);
            }
        }
    }
}
