/*
 * When an object tagged Bolt enters the trigger, it is destroyed, its corals are detached and a
 * blow-up coroutine starts. The coroutine swaps the cog audio for the explosion sound, allows
 * jumping on every gear and removes the killboxes. It then jerks the main gear's speed for 2.5
 * seconds. Finally it launches the other gears with impulse force and torque and schedules their
 * removal.
 */
using UnityEngine;
using System.Collections;

public class SquashCogs : MonoBehaviour
{
    public float explosionForce = 5;
    public float torqueForce = 1;


    public CogTurner mainGear;
    public CogTurner[] otherGears;
    private bool isBlowingUp;
    public AudioSource cogsAudioSource;
    public AudioSource blowUpAudioSource;
    private float blowUpTimer = 2.5f;
    private float speedTimer = 0.125f;

    public GameObject[] killboxesToDestroy;

    // Use this for initialization
    void Start()
    {
    }

    public IEnumerator BlowUp()
    {
        cogsAudioSource.Stop();
        blowUpAudioSource.Play();

        mainGear.TurnSpeed = 15;
        mainGear.preventJumping = false;

        foreach (CogTurner gear in otherGears) gear.preventJumping = false;
        foreach (GameObject killbox in killboxesToDestroy) Destroy(killbox);

        while (!MathEx.CountDown(ref blowUpTimer))
        {
            if (MathEx.CountDown(ref speedTimer))
            {
                // Speed cycles from negative to zero to positive and back to negative. Stops last
                // 0.005 to 0.25 seconds and spins last 0.05 to 0.1 seconds. The integer range
                // gives 50 to 149 forward and -150 to -51 backward.
                if (mainGear.TurnSpeed < 0)
                {
                    mainGear.TurnSpeed = 0;
                    speedTimer = Random.Range(0.005f, 0.25f);
                }
                else if (mainGear.TurnSpeed == 0)
                {
                    mainGear.TurnSpeed = 100 + Random.Range(-50, 50);
                    speedTimer = Random.Range(0.05f, 0.1f);
                }
                else
                {
                    mainGear.TurnSpeed = -100 + Random.Range(-50, 50);
                    speedTimer = Random.Range(0.05f, 0.1f);
                }

            }
            yield return 0;
        }
        mainGear.TurnSpeed = 0;

        foreach (CogTurner gear in otherGears)
        {
            gear.rigidbody.isKinematic = false;

            // The impulse pushes each gear along the direction from this object's position to the
            // gear.
            gear.rigidbody.AddForceAtPosition(
                (gear.transform.position - transform.position).normalized * explosionForce,
                transform.position,
                ForceMode.Impulse);
            gear.rigidbody.AddTorque(gear.transform.up * gear.InitialSpeed * torqueForce + gear.transform.right, ForceMode.Impulse);

            gear.parent = null; // just in case it was parented so I could rotate it
            gear.TurnSpeed = 0;
            gear.Break();

            // Corals are detached so they are no longer carried along with the launched gear.
            Coral[] c = gear.gameObject.GetComponentsInChildren<Coral>(true);

            foreach (var coral in c)
            {
                coral.transform.parent = null;
            }

            Destroy(gear, 10);
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        if (collider.tag == "Bolt" && !isBlowingUp)
        {
            Coral[] c = collider.gameObject.GetComponentsInChildren<Coral>(true);

            foreach (var coral in c)
            {
                coral.transform.parent = null;
            }

            Destroy(collider.gameObject);

            // The flag is set before the coroutine starts, so later Bolts entering the trigger are
            // ignored.
            isBlowingUp = true;

            StartCoroutine(BlowUp());
        }
    }
}
