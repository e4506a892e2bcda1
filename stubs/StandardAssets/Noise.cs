// Replacement for the standard-asset noise that LightningBolt and SmoothRandom use: two-dimensional
// gradient noise, and a hybrid multifractal sum of its octaves. Written from those callers.
using UnityEngine;

public class Perlin
{
	const int SIZE = 256;
	int[] perm = new int[SIZE * 2];
	float[] gradX = new float[SIZE], gradY = new float[SIZE];

	public Perlin()
	{
		var rng = new System.Random(12345);
		for (int i = 0; i < SIZE; i++) {
			perm[i] = i;
			double a = rng.NextDouble() * 2 * System.Math.PI;
			gradX[i] = (float)System.Math.Cos(a);
			gradY[i] = (float)System.Math.Sin(a);
		}
		for (int i = SIZE - 1; i > 0; i--) {
			int j = rng.Next(i + 1);
			int t = perm[i]; perm[i] = perm[j]; perm[j] = t;
		}
		for (int i = 0; i < SIZE; i++)
			perm[SIZE + i] = perm[i];
	}

	static float Fade(float t) { return t * t * t * (t * (t * 6 - 15) + 10); }

	float Corner(int ix, int iy, float dx, float dy)
	{
		int g = perm[perm[ix & (SIZE - 1)] + (iy & (SIZE - 1))];
		return gradX[g] * dx + gradY[g] * dy;
	}

	/// <summary>Smooth noise, about -1 to 1, zero at whole coordinates.</summary>
	public float Noise(float x, float y)
	{
		int ix = Mathf.FloorToInt(x), iy = Mathf.FloorToInt(y);
		float fx = x - ix, fy = y - iy;
		float u = Fade(fx), v = Fade(fy);
		float bottom = Mathf.Lerp(Corner(ix, iy, fx, fy), Corner(ix + 1, iy, fx - 1, fy), u);
		float top = Mathf.Lerp(Corner(ix, iy + 1, fx, fy - 1), Corner(ix + 1, iy + 1, fx - 1, fy - 1), u);
		return Mathf.Lerp(bottom, top, v) * 1.4142f;
	}
}

public class FractalNoise
{
	Perlin noise = new Perlin();
	float lacunarity;
	float octaves;
	float[] exponents;

	/// <summary>h sets how fast finer octaves fade; lacunarity is the step in frequency between octaves.</summary>
	public FractalNoise(float h, float lacunarity, float octaves)
	{
		this.lacunarity = lacunarity;
		this.octaves = octaves;
		exponents = new float[(int)octaves + 1];
		for (int i = 0; i < exponents.Length; i++)
			exponents[i] = Mathf.Pow(lacunarity, -i * h);
	}

	/// <summary>Each octave's weight is damped by the octaves before it, so smooth parts stay smooth.</summary>
	public float HybridMultifractal(float x, float y, float offset)
	{
		float result = (noise.Noise(x, y) + offset) * exponents[0];
		float weight = result;
		int i = 1;
		for (; i < (int)octaves; i++) {
			x *= lacunarity;
			y *= lacunarity;
			weight = Mathf.Min(weight, 1);
			float signal = (noise.Noise(x, y) + offset) * exponents[i];
			result += weight * signal;
			weight *= signal;
		}
		float remainder = octaves - (int)octaves;
		if (remainder > 0)
			result += remainder * (noise.Noise(x * lacunarity, y * lacunarity) + offset) * exponents[i];
		return result;
	}
}
