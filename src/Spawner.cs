/*
 * Instantiates the prefab at this object's position and rotation on each activation.
 */
using UnityEngine;

public class Spawner : Activateable
{
    public GameObject prefab;

    public override void Activate()
    {
        Instantiate(prefab, transform.position, transform.rotation);

        base.Activate();
    }
}
