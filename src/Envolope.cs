/*
 * Eases from a to b over secs seconds via SmoothStep as Step adds time, then holds at b until
 * Reset.
 */
using UnityEngine;

public class Envolope : Object {
	
	float a, b;
	float t, max_t;
	
	public Envolope(float a, float b, float secs) {
		this.a = a;
		this.b = b;
		max_t = secs;
	}
	
	public float Step(float dt) {
		t += dt;
		if (t >= max_t) {
			t = max_t;			
		}
		
		return Mathf.SmoothStep(a, b, t / max_t);
	}
	
	public bool IsFinish() {
		return t >= max_t;
	}
	
	public void Reset() {
		t = 0;
	}
}
