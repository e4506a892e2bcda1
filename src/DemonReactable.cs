using UnityEngine;

/// <summary>
/// Base class for all corals that a demon can interact with via activation (dash on entry).
/// </summary>
public class DemonReactable : MonoBehaviour
{
    protected DemonCorals nearbyDemon;

    public virtual void OnDemonEnter(DemonCorals demon)
    {
        demon.SetReactable(this);
    }

    public virtual void OnDemonExit(DemonCorals demon)
    {
        if (demon != null)
        {
            demon.SetReactable(null);
        }

        nearbyDemon = null;
    }

    public virtual void OnDemonStay(DemonCorals demon) { }

    /// <summary>
    /// True when the demon faces the coral within about 53 degrees, since a dot product above 0.6
    /// is the cosine of roughly that angle.
    /// </summary>
    public virtual bool IsActivatable
    {
        get
        {
            if (nearbyDemon == null) return false;
            return
                Vector3.Dot(
                    ((transform.position - nearbyDemon.transform.position).normalized).Flatten(),
                    nearbyDemon.transform.forward)
                > difAngle;
        }
    }

    public bool ActivatedByDemon
    {
        get { return nearbyDemon != null && nearbyDemon.IsActivating; }
    }

    protected const float difAngle = 0.6f;

    /// <summary>
    /// In order to programmatically move the coral away, the collider must be destroyed so that it doesn't keep triggering.
    /// </summary>
    public void DestroyReactTrigger()
    {
        // Releases the demon first so it isn't left holding a reactable whose trigger is gone.
        if (nearbyDemon != null) OnDemonExit(nearbyDemon);
        Destroy(collider);
    }

    void OnTriggerStay(Collider c)
    {
        DemonCorals demon = c.GetComponent<DemonCorals>();
        if (demon == null) return;

        // Only one demon is tracked; another DemonCorals in range is ignored while one is held.
        if (nearbyDemon != null)
        {
            // A tracked object that stops being a demon is released while still inside the
            // trigger.
            if (!nearbyDemon.IsDemon)
            {
                OnDemonExit(nearbyDemon);
            }
            else
            {
                OnDemonStay(nearbyDemon);
            }
        }
        else
        {
            // Only entering as a demon claims the coral; a non-demon entering does nothing.
            if (demon.IsDemon)
            {
                nearbyDemon = demon;
                OnDemonEnter(nearbyDemon);
            }
        }
    }

    void OnTriggerExit(Collider c)
    {
        DemonCorals demon = c.GetComponent<DemonCorals>();
        if (demon == null) return;

        // Any DemonCorals leaving releases the tracked one, even if another object left;
        // OnDemonExit tolerates null.
        OnDemonExit(nearbyDemon);
    }
}
