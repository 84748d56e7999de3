using UnityEngine;

/// <summary>
/// Camera shake on a crash and under nitro. Each frame of a shake moves the object by a random
/// offset of up to the current strength on each axis, and takes that offset away again at the start
/// of the next frame, so the offsets never add up into the camera's own movement. The strength
/// fades to 0 over the shake's time.
/// </summary>
public class Shake : MonoBehaviour {

	// A shake started with no time of its own lasts this long.
	private const float defaultTime = 0.3f;

	private Transform tr;
	private float strength;
	private float fade;
	private float timeLeft;

	private Vector3 offset;
	private bool shaken;

	void Awake () {
		tr = transform;
	}

	/// <summary>
	/// Takes the object's current position as its resting place: an offset still applied is
	/// forgotten rather than taken away. Called after the camera has been placed anew.
	/// </summary>
	public void SaveStartPos () {
		shaken = false;
		offset = Vector3.zero;
	}

	/// <summary>
	/// Starts a shake of the given strength. time is how long it lasts (0 for the default), fade is
	/// the strength lost per second (0 to fade out evenly over the time), and add puts the strength
	/// on top of a shake still running instead of replacing it.
	/// </summary>
	public void StartShake (float amount, float time, float fadePerSecond, bool add) {
		strength = add ? strength + amount : amount;
		timeLeft = time > 0f ? time : defaultTime;
		fade = fadePerSecond > 0f ? fadePerSecond : strength / timeLeft;
	}

	void Update () {
		if (shaken) {
			tr.localPosition -= offset;
			shaken = false;
		}
	}

	void LateUpdate () {
		if (timeLeft <= 0f) {
			return;
		}
		offset = new Vector3(Random.Range(-strength, strength), Random.Range(-strength, strength), Random.Range(-strength, strength));
		tr.localPosition += offset;
		shaken = true;

		timeLeft -= Time.deltaTime;
		strength -= fade * Time.deltaTime;
		if (strength < 0f) {
			strength = 0f;
		}
	}
}
