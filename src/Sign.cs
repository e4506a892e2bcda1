/*
 * Fades a sign's material alpha based on the player's form and distance. A time ramp over
 * TIME_TO_FADE, for forms the sign shows in, multiplies a distance factor that is 1 inside
 * minRadius and 0 beyond maxRadius. Activate reveals a hidden sign, or destroys one that is
 * already shown.
 */
using UnityEngine;

public class Sign : Activateable {

	public bool showWhileGirl;
	public bool showWhileDemon;
	public bool showWhileSpirit;
	private Transform player;
	private PlayerMorph morph;

	Color baseColor;
	Color noAlphaColor;
	Material mat;
	float time;
	float factor;
	const float TIME_TO_FADE = 0.5f;
	public bool isActivated = true;

	void SetFactor (float newFactor) {
		// Example: time 0.25 and newFactor 0.5 give factor 0.25, so alpha is a quarter of the
		// base.
		factor = newFactor * (time / TIME_TO_FADE);
		mat.color = Color.Lerp(noAlphaColor, baseColor, factor);
	}

	public float maxRadius = 10.0f;
	public float minRadius = 4.0f;
	public Texture2D dansk;

	void Start () {
		player = GameObject.FindGameObjectWithTag("Player").transform;
		morph = player.GetComponent<PlayerMorph>();
		mat = renderer.material;
		if (Globals.IsDansk)
			mat.mainTexture = dansk;
		baseColor = mat.color;
		noAlphaColor = new Color(baseColor.r, baseColor.g, baseColor.b, 0);
		// A sign that is not activated stays hidden until Activate shows it.
		renderer.enabled = isActivated;
	}

	void Update () {
		if (!isActivated)
			return;

		bool showOverall =
			((morph.IsGirl && showWhileGirl      ) ||
			(morph.IsDemon && showWhileDemon     ) ||
			((morph.IsMorphing || morph.IsSmoke) && showWhileSpirit));

		if (showOverall) {
			// Count up to one
			MathEx.CountUpTo(ref time, TIME_TO_FADE);
		} else {
			// Count down to zero
			MathEx.CountDown(ref time);
		}

		// Setup factors
		float d = Vector3.Distance(transform.position, player.position);
		if (d > maxRadius) {
			SetFactor (0.0f);
		} else if (d < minRadius) {
			SetFactor (1.0f);
		} else {
			// While morphing, the distance counts as minRadius, so the factor is 1. Example with
			// radii 4 and 10: d = 7 gives 0.5.
			SetFactor (Mathf.InverseLerp(maxRadius, minRadius, morph.IsMorphing ? minRadius : d));
		}
	}

	void OnDrawGizmosSelected () {
		Gizmos.color = Color.green;
		Gizmos.DrawWireSphere (transform.position, minRadius);
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere (transform.position, maxRadius);
	}

	public override void Activate () {
		if (isActivated) {
			// Destroy takes effect at the end of the frame, so base.Activate still runs.
			Destroy(gameObject);
			base.Activate();
		} else {
			isActivated = true;
			renderer.enabled = true;
		}
	}

}
