/*
 * Passes coral additions and removals up the chain of parent links until a link has no parent;
 * subclasses can override these methods to react.
 */
using UnityEngine;

public class CoralActivate : MonoBehaviour 
{
	public CoralActivate parentCoralActivate;

	public virtual void CoralAdded(Coral c)
	{
		if (this.parentCoralActivate != null)
			this.parentCoralActivate.CoralAdded(c);
	}
	public virtual void CoralRemoved(Coral c)
	{
		if (this.parentCoralActivate != null)
			this.parentCoralActivate.CoralRemoved(c);
	}
}
