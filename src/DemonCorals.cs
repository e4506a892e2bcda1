using UnityEngine;

/// <summary>
/// The demon's power to grow coral: while the demon holds Activate, coral grows where it aims, on
/// the object hit.
/// </summary>
public class DemonCorals : MonoBehaviour {
	
	public GameObject coralPrefab;
	public float coralSize = 1f;
	public float coralsPerSecond = 10f;
	public float reach = 6f;
	
	[HideInInspector]
	public RaycastHit? hit;
	
	PlayerMorph morph;
	DemonReactable reactable;
	float growTimer;
	
	void Start () {
		morph = GetComponent<PlayerMorph>();
	}
	
	public bool IsDemon {
		get { return morph.IsDemon; }
	}
	
	public bool IsActivating {
		get { return IsDemon && Input.GetButton("Activate"); }
	}
	
	public void SetReactable(DemonReactable r) {
		reactable = r;
	}
	
	void Update () {
		hit = null;
		if (!IsActivating)
			return;
		
		// Aim at the reactable it was handed while it faces it, else straight ahead.
		Vector3 origin = transform.position + Vector3.up;
		Vector3 direction = transform.forward;
		if (reactable != null && reactable.IsActivatable)
			direction = reactable.transform.position - origin;
		
		foreach (var h in Physics.RaycastAll(origin, direction, reach)) {
			if (!h.collider.isTrigger && (hit == null || h.distance < hit.Value.distance))
				hit = h;
		}
		
		if (hit != null && MathEx.CountDown(ref growTimer)) {
			growTimer = 1f / coralsPerSecond;
			Grow(hit.Value);
		}
	}
	
	void Grow(RaycastHit h) {
		var coral = ((GameObject)Instantiate(coralPrefab, h.point, transform.rotation)).GetComponent<Coral>();
		coral.transform.parent = h.collider.transform;
		coral.coralActivate = h.collider.GetComponent<CoralActivate>();
		coral.BeginGrowing(coralSize);
		
		var cluster = h.collider.GetComponent<GrowCorals>();
		if (cluster != null)
			cluster.Grow();
	}
}
