using UnityEngine;
using System.Collections;

public class GrowCorals : MonoBehaviour {
    public GameObject coralPrefab;
    private bool spawning;
    private Vector3 mainSpawnPoint;
    private float maxAngle;

	// Use this for initialization
	void Start () {
        spawning = false;
        // Base offset 10 units along local down, taken once at start; later rotation doesn't
        // update it.
        mainSpawnPoint = -transform.up * 10;
	}
	
    public void Grow()
    {
        if (spawning)
            return;
        spawning = true;
        StartCoroutine(Spawn());
    }

    private Vector3 GetRandomPointOnSphere()
    {
        // Angles are in degrees; maxAngle widens the cone of spawn directions as growth proceeds.
        float X_rot = Random.Range(-maxAngle, maxAngle);
        float Y_rot = Random.Range(-maxAngle, maxAngle);
        float Z_rot = Random.Range(-maxAngle, maxAngle);

        Vector3 parentPosition = transform.position;
        Vector3 localRot = new Vector3(X_rot, Y_rot, Z_rot);
        
        return parentPosition + Quaternion.Euler(localRot) * mainSpawnPoint;
    }

    /// <summary>
    /// Project a point in space to the surface of the attached Collider
    /// </summary>
    /// <param name="p">Point anywhere</param>
    /// <returns>Point projected on the surface of the collider</returns>
    private Vector3 ProjectPointFromSphereToSurface(Vector3 p)
    {
        // Casts from the outer point back toward the centre so the first hit lies on the facing
        // surface.
        Ray spawnRay = new Ray(p, transform.position - p);
        RaycastHit hit;
        if (collider.Raycast(spawnRay, out hit, 100))
        {
            return hit.point;
        }

        Debug.Log("GetRandomPointOnSurface: couldn't find point on surface!");

        // Fallback off the surface so spawning continues when the ray misses the collider.
        return transform.position + Vector3.one;
    }

    private IEnumerator Spawn()
    {
        // Grow is ignored while this runs, so only one cluster grows at a time.
        Timer timer = new Timer(5);
        maxAngle = 0;

        // Grow from nothing into a big cluster, widening the spread every frame.
        while (!timer.Step(Time.deltaTime))
        {
            for (int i = 0; i < 5; i++)
            {
                // Get a random direction towards the surface that the object is sitting on
                Vector3 targetDirectionRandomPosition = GetRandomPointOnSphere();

                // Raycast the sphere further to make sure it's outside the sphere
                Vector3 targetPosition = ProjectPointFromSphereToSurface(targetDirectionRandomPosition);

                // Make the thing and move it a little bit inside the surface, give it a random direction, 
                //		all to make very sure it will be on the surface
                GameObject thing = (GameObject)Instantiate(coralPrefab);
                thing.transform.parent = transform;
                // Pulled 10 percent of the way toward the centre to sink the base slightly into
                // the surface.
                thing.transform.position = targetPosition - (targetPosition - transform.position) * 0.1f;
                thing.transform.LookAt(targetDirectionRandomPosition);
                
                float maxRandomRotationAngle = 35;
                float x_rot = Random.Range(-maxRandomRotationAngle, maxRandomRotationAngle);
                float y_rot = Random.Range(-maxRandomRotationAngle, maxRandomRotationAngle);
                float z_rot = Random.Range(-maxRandomRotationAngle, maxRandomRotationAngle);

                // The added 90 degrees on x turns the prefab so its up axis points along the look
                // direction.
                thing.transform.rotation *= Quaternion.Euler(new Vector3(x_rot + 90, y_rot, z_rot));

                // Grows 15 degrees per second per coral, so 75 degrees a second for 5 per frame;
                // after 5 seconds the spread reaches about 375.
                maxAngle += 15 * Time.deltaTime;
            }
            yield return 0;
        }

        spawning = false;
    }
}
