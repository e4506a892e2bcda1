using UnityEngine;

public class LightningBolt : MonoBehaviour {
	
	public Transform start;
	public Transform endTransform;
	public Vector3 end;
	public bool janniksLyn;
	
	[HideInInspector]
	public Light targetLight;
	
	public int zigs = 100;//the number of zigs
	public float speed = 1.0f;//the speed of the effect
	public float scale = 1.0f;//the scale of the effect
	public float seed = 1.0f;//used to seed the randomness
	
	Perlin noise;//storage for the noise values
	float oneOverZigs;//the distance each zig is from each other
	Particle[] particles;
	ParticleRenderer render;
	
	// Use this for initialization
	void Start () {
		// The bolt has one particle per zig, spaced at 1/zigs of the start-to-end distance.
		oneOverZigs = 1.0f / zigs;
		particleEmitter.emit = false;//disable automatic emitting
		
		// Particles are emitted once here and repositioned every frame rather than re-emitted.
		particleEmitter.Emit(zigs);//emit the particles
		
		particles = particleEmitter.particles;

		if (start == null)
			start = transform;
		
		render = GetComponent<ParticleRenderer>();
	}
	
	public void UpdateParticlePositions() {
		if (!render.isVisible
			&& janniksLyn) {
			return;
		}
		
		//create noise if it doesn't exist
		if (noise == null)
			noise = new Perlin();
		//get the time
		float timex = Time.time * speed * 0.1365143f;
		float timey = Time.time * speed * 1.21688f;
		float timez = Time.time * speed * 2.5564f;
				
		if (particles == null) {
			particles = particleEmitter.particles;
		}
		
		// An assigned end transform takes priority over the fixed end vector.
		Vector3 localEnd = (endTransform != null ? endTransform.position : end);
		Vector3 localStart = start.position;
		//loop through the particles
		for (int i = 0; i < particles.Length; i++) {
			//lerp the particle from start to finsh
			Vector3 pos = Vector3.Lerp(localStart, localEnd, oneOverZigs * i);
			//offset based on perlin noise
			float ofs = Vector3.Distance(localStart, pos);
						
			Vector3 noised = new Vector3 (
				noise.Noise(timex - ofs, seed),
				noise.Noise(timey - ofs, seed),
				noise.Noise(timez - ofs, seed)
			);
				
			// Noise peaks mid-bolt with a sine envelope, and the 0.3 floor keeps the ends moving
			// slightly; for example, weight 0.3 at i=0 and 1.3 at the middle.
			pos += noised * scale * (Mathf.Sin(i * oneOverZigs * Mathf.PI) + 0.3f);
			//set the position
			particles[i].position = pos;
			particles[i].color = Color.white;
			particles[i].energy = 1.0f;
		}

		// The exposed end position follows the noisy tip, not the fixed end point.
		endPosition = particles[particles.Length - 1].position;
		//update the particles
		particleEmitter.particles = particles;
		
		//check if we have particles and if a target has been added
		//then set it to the same position as the end particle
		if (particleEmitter.particleCount >= 2
			&& targetLight != null) {
			targetLight.transform.position = particles[particles.Length - 1].position;
		}
	}
	
	public Vector3 endPosition;

	void LateUpdate() {
		if (janniksLyn) {
			UpdateParticlePositions();
		}
	}
}
