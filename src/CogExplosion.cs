/*
 * Blows a set of gear rigidbodies outward from this object with a boom sound, either at once or
 * after delay seconds.
 */
using System.Collections;
using UnityEngine;

public class CogExplosion : Activateable
{
	public Rigidbody[] gears;
	public float explosionForce = 5f;
	public float torqueForce = 1f;
	public float delay = 0;
	
	public AudioSource boom;
	
	public override void Activate()
	{
		// Only a delay of exactly 0 explodes immediately; any other value defers the explosion.
		if (delay == 0) BOOM();
		else StartCoroutine(this.DeferredActivation());
	}

	void BOOM ()
	{
		this.boom.Play();
		
		foreach (Rigidbody r in gears)
		{
			r.isKinematic = false;
			// Each gear turns dynamic and gets an impulse of explosionForce pointing from this
			// object toward the gear. Gears with a CogTurner are detached and stopped, then spun
			// by a torque scaled by their initial speed plus a fixed push about their right axis.
			r.AddForceAtPosition((r.transform.position - transform.position).normalized * explosionForce, transform.position, ForceMode.Impulse);
			CogTurner ct = r.GetComponent<CogTurner>();
			if (ct != null)
			{
				ct.Break();
				ct.parent = null;
				ct.TurnSpeed = 0;
				r.AddTorque(r.transform.up * ct.InitialSpeed * torqueForce + r.transform.right, ForceMode.Impulse);
			}
		}
	}

	IEnumerator DeferredActivation()
	{
		yield return new WaitForSeconds(delay);
		this.BOOM();
	}
}
