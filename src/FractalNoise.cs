using UnityEngine;

/// <summary>
/// Fractal noise over 2D gradient (Perlin) noise. H sets how fast the octave weights fall,
/// lacunarity the frequency step between octaves, octaves the count (a fraction adds part of one
/// more). The permutation is fixed, so the same input always gives the same value.
/// </summary>
public class FractalNoise
{
	private float[] exponent;
	private float lacunarity;
	private float octaves;
	private int[] perm = new int[512];

	public FractalNoise(float inH, float inLacunarity, float inOctaves)
	{
		lacunarity = inLacunarity;
		octaves = inOctaves;

		// Weight of octave i is lacunarity^(-i*H).
		exponent = new float[(int)octaves + 1];
		float frequency = 1f;
		for (int i = 0; i < exponent.Length; i++)
		{
			exponent[i] = Mathf.Pow(frequency, -inH);
			frequency *= lacunarity;
		}

		// A shuffled 0..255 table from a fixed linear congruential sequence, doubled so
		// perm[i + 1] never runs past the end.
		int[] p = new int[256];
		for (int i = 0; i < 256; i++)
			p[i] = i;
		uint seed = 12345;
		for (int i = 255; i > 0; i--)
		{
			seed = seed * 1664525 + 1013904223;
			int j = (int)((seed >> 8) % (uint)(i + 1));
			int t = p[i];
			p[i] = p[j];
			p[j] = t;
		}
		for (int i = 0; i < 512; i++)
			perm[i] = p[i & 255];
	}

	/// <summary>
	/// Musgrave's hybrid multifractal: each octave is weighted by the running product of the
	/// earlier ones, so smooth areas stay smooth and rough areas get rougher.
	/// </summary>
	public float HybridMultifractal(float x, float y, float offset)
	{
		float result = (Noise(x, y) + offset) * exponent[0];
		float weight = result;
		x *= lacunarity;
		y *= lacunarity;

		int i;
		for (i = 1; i < (int)octaves; i++)
		{
			if (weight > 1f)
				weight = 1f;
			float signal = (Noise(x, y) + offset) * exponent[i];
			result += weight * signal;
			weight *= signal;
			x *= lacunarity;
			y *= lacunarity;
		}

		float remainder = octaves - (int)octaves;
		if (remainder != 0f)
			result += remainder * Noise(x, y) * exponent[i];

		return result;
	}

	/// <summary>
	/// 2D Perlin noise, about -1..1, 0 on every integer grid point.
	/// </summary>
	private float Noise(float x, float y)
	{
		int xi = Mathf.FloorToInt(x);
		int yi = Mathf.FloorToInt(y);
		float xf = x - xi;
		float yf = y - yi;
		xi &= 255;
		yi &= 255;

		float u = Fade(xf);
		float v = Fade(yf);

		float n00 = Grad(perm[perm[xi] + yi], xf, yf);
		float n10 = Grad(perm[perm[xi + 1] + yi], xf - 1f, yf);
		float n01 = Grad(perm[perm[xi] + yi + 1], xf, yf - 1f);
		float n11 = Grad(perm[perm[xi + 1] + yi + 1], xf - 1f, yf - 1f);

		return Mathf.Lerp(Mathf.Lerp(n00, n10, u), Mathf.Lerp(n01, n11, u), v);
	}

	private static float Fade(float t)
	{
		return t * t * t * (t * (t * 6f - 15f) + 10f);
	}

	// One of eight gradient directions picked by the low bits of the hash.
	private static float Grad(int hash, float x, float y)
	{
		switch (hash & 7)
		{
			case 0: return x + y;
			case 1: return -x + y;
			case 2: return x - y;
			case 3: return -x - y;
			case 4: return x;
			case 5: return -x;
			case 6: return y;
			default: return -y;
		}
	}
}
