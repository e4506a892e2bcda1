/*
 * On activation, rotates this object -90 degrees about its local X axis over one eased second,
 * then activates each linked Activateable.
 */
using System.Collections;
using UnityEngine;

public class CubeSlide : Activateable
{
	public Activateable[] activations;

	public override void Activate()
	{
		StartCoroutine(this.Dispense());
		
		// The base activation runs immediately, while the linked activations wait until the
		// rotation ends.
		base.Activate();
	}

	IEnumerator Dispense()
	{
		float time = 0;
		
		Quaternion currentRotation = transform.rotation;
		Quaternion targetRotation = transform.rotation * Quaternion.Euler(-90, 0, 0);
		
		while (time < 1)
		{
			time = Mathf.Min(1, time + Time.deltaTime);
			transform.rotation = Quaternion.Slerp(currentRotation, targetRotation, Mathf.SmoothStep(0, 1, time));
			yield return 0;
		}
		
		foreach (Activateable a in this.activations)
		{
			a.Activate();
		}
	}
}
