using UnityEngine;
using System.Collections;

/// <summary>
/// Steering input from tilt. It uses gravity.x from the gyroscope when one is present, otherwise
/// low-pass-filtered accelerometer x, and maps it to -1..1.
/// </summary>
public class GyroControl : MonoBehaviour
{
	/// <summary>
	/// Singleton instance of the class
	/// </summary>
	private static GyroControl instance;
	
	/// <summary>
	/// Device's gyroscope
	/// </summary>
	private Gyroscope gyro;
	
	/// <summary>
	/// Does device have gyroscope
	/// </summary>
	private bool deviceHasGyro;
	
	/// <summary>
	/// Does device have acclerometer
	/// </summary>
	private bool deviceHasAccel;
	
	/// <summary>
	/// Filerered value from accelerometer
	/// </summary>
	private Vector3 filteredAccelValue;
	
	/// <summary>
	/// Current input normalized to gyroscope range (-1, 1)
	/// </summary>
	public float currentInput;
	
	/// <summary>
	/// Raw input from the devices' gyroscope or accelerometer
	/// </summary>
	public float rawX;
	
	
	#region Parameters for devices without gyroscope
	
	// Interval of accelerometer
	private readonly float accelerometerUpdateInterval = 1.0f / 60.0f;
	
	// Width of kernel used for filtering signal from device without gyroscope
	private float lowPassKernelWidthInSeconds = 0.015f;
	
	// Factor for filtering signal from device without gyroscope
	private float lowPassFilterFactor = 1.0f;
	#endregion

	// Debug log flag
	private bool logState = true;
	
	/// <summary>
	/// Boundaries of gyroscopes input range
	/// </summary>
	public float xLimit = 0.45f;

	#region Static parameters and methods

	public static GyroControl Instance
	{
		get {
			// Lazily spawns a host object on first access, so reading Instance never returns null.
			if (instance == null)
				Create();
			return instance;	
		}
	}

	static void Create()
	{
		// Init must run before StartGyro, because StartGyro chooses its coroutine from the device
		// flags that Init sets.
		instance = CreationHelper.SpawnScriptInstance<GyroControl>(null);
		instance.Init();
		instance.StartGyro();
	}

	#endregion
	
	/// <summary>
	/// Destroy instance of the class
	/// </summary>
	private void OnDestroy()
	{
		instance = null;
		
		Destroy(gameObject.rigidbody); //Remove rigidbody from the object
		Destroy(gameObject.collider); //Remove collider from the object
		Destroy (gameObject); // Destroy the object itself
		Destroy(this);	// Destroy script component
	}
	
	/// <summary>
	/// Initializes device's gyroscope, if device  doesn't have gyroscope, initializes  accelerometer and low pass filter
	/// </summary>
	public void Init()
	{
		// These are assignments, not comparisons. When a gyro is present, deviceHasAccel is never
		// set, so the accelerometer path is used only on devices without a gyro.
		if (deviceHasGyro = SystemInfo.supportsGyroscope)
		{
			gyro = Input.gyro;
			gyro.updateInterval = accelerometerUpdateInterval;
			// The gyro stays off until GetGyroState turns it on, and StopGyro turns it off again.
			gyro.enabled = false;

			// (1/60) / 0.015 is about 1.11, so the Lerp factor is clamped to 1 and the filtered
			// value simply follows the raw input.
			lowPassFilterFactor = accelerometerUpdateInterval / lowPassKernelWidthInSeconds;
		}
		else if (deviceHasAccel = SystemInfo.supportsAccelerometer)
		{
			lowPassFilterFactor = accelerometerUpdateInterval / lowPassKernelWidthInSeconds;
		}
	}
	
	/// <summary>
	/// Starts the gyroscope corouting collecting input data.
	/// </summary>
	public void StartGyro()
	{
		if (deviceHasGyro)
			RestartCoroutine("GetGyroState");
		else if (deviceHasAccel)
			RestartCoroutine("GetAccelState");
	}
	
	/// <summary>
	/// Stops gyroscope coroutine.
	/// </summary>
	public void StopGyro()
	{
		StopAllCoroutines();
		
		if (deviceHasGyro)
			gyro.enabled = false;
	}
	
	#region Coroutines
	/// <summary>
	/// Coroutine for gyroscope input.
	/// </summary>
	/// <returns>
	/// A <see cref="IEnumerator"/>
	/// </returns>
	private IEnumerator GetGyroState()
	{
		gyro.enabled = true;
		while (true) {
			rawX = gyro.gravity.x;
			// Example with xLimit 0.45: a rawX of 0.225 gives 0.5, and anything at or beyond 0.45
			// gives full lock of 1.
			currentInput = Mathf.Clamp(rawX, -xLimit, xLimit) / xLimit; // Normalize to (-1, 1)
			yield return null;
		}
	}

	/// <summary>
	/// Coroutine for accelerometerinput.
	/// </summary>
	/// <returns>
	/// A <see cref="IEnumerator"/>
	/// </returns>
	private IEnumerator GetAccelState()
	{
		float filteredAccelValue = Input.acceleration.x;
		yield return null; // According to Unity Docs, low-pass filtering should be calculated starting from second frame.
		while (true) {
			rawX = Input.acceleration.x;
			filteredAccelValue = Mathf.Lerp(filteredAccelValue, rawX, lowPassFilterFactor);
			currentInput = Mathf.Clamp(filteredAccelValue, -xLimit, xLimit) / xLimit; // Normalize to (-1, 1)
			yield return null;
		}
	}
	#endregion

	/// <summary>
	/// Stopping first keeps repeated StartGyro calls from running two input loops at once.
	/// </summary>
	private void RestartCoroutine(string funcName)
	{
		StopCoroutine(funcName);
		StartCoroutine(funcName);
	}
}
