using UnityEngine;

/// <summary>
/// Base of every switchable level object. Pressure buttons, gears, fans and the other triggers
/// call these; subclasses override them and call base.Activate.
/// </summary>
public class Activateable : MonoBehaviour
{
	public virtual void Activate()
	{
	}
	
	public virtual void Deactivate()
	{
	}
	
	/// <summary>
	/// A running value from a driver, such as a gear's speed as a fraction of its initial speed.
	/// </summary>
	public virtual void AdjustValue(float x)
	{
	}
}
