/*
 * Produces smoothly varying values by sampling one shared, lazily created FractalNoise at a
 * time-scaled position. GetVector3 uses three different second arguments for x, y and z.
 */
using UnityEngine;

public class SmoothRandom
{
	static FractalNoise s_Noise;
	
	public static Vector3 GetVector3(float speed)
	{
		float pass=Time.time*0.01f*speed;
		
		return new Vector3(Get().HybridMultifractal(pass,15.73f,0f),Get().HybridMultifractal(pass,63.94f,0f),Get().HybridMultifractal(pass,0.2f,0f));
	}

	public static float Get (float speed)
	{
		float time = Time.time * 0.01f * speed;
		return Get().HybridMultifractal(time * 0.01f, 15.7f, 0.65f);
	}
	
	private static FractalNoise Get()
	{
		if (s_Noise == null)
			s_Noise = new FractalNoise(1.27f , 2.04f , 8.36f);
		
		return s_Noise;
	}
}
