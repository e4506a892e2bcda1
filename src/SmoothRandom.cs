/*
 * Returns smoothly varying pseudo-random values over time from one lazily created FractalNoise.
 * Get(float) scales time by a further 0.01, so it varies a hundred times more slowly than
 * GetVector3 at the same speed.
 */
using UnityEngine;

public class SmoothRandom {

	static FractalNoise s_Noise;

	public static Vector3 GetVector3( float speed ) {
		float x = (Time.time * 0.01f)* speed ;
		
		// Different second arguments give each axis its own value.
		var v = new Vector3(	Get().HybridMultifractal( x, 15.73f, 0.58f ),
								Get().HybridMultifractal( x, 63.94f, 0.58f ),
								Get().HybridMultifractal( x, 0.2f, 0.58f ) );
		return v;
	}
	
	public static float Get( float speed ) {
		float x = (Time.time * 0.01f)* speed ;
		return Get().HybridMultifractal( x * 0.01f , 15.7f, 0.65f );
	}
		
	static FractalNoise Get()  {
		if( s_Noise == null ) 
			s_Noise = new FractalNoise( 1.27f, 2.04f, 8.36f );
			
		return s_Noise;
	}	
}
