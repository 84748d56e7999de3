using UnityEngine;

/// <summary>
/// One options slider (sound, music or tilt sensitivity). GameSliderButton moves the handle with
/// the finger and calls UpdateBar; releasing it calls SetNewValue, which saves the value. The value
/// runs from 0 at minX to 1 at maxX, measured on the handle's local x, and the bar's x scale shows
/// it.
/// </summary>
public class SliderVert : MonoBehaviour {

	public enum SliderType {
		sound = 0,
		music = 1,
		sensitivity = 2
	}

	public SliderType type;
	public Transform handle;
	public Transform bar;
	public float minX = -1f;
	public float maxX = 1f;

	/// <summary>
	/// Set while a finger holds the handle; until then the handle is kept at the saved value.
	/// </summary>
	[System.NonSerialized]
	public bool dragging;

	private float value;

	void OnEnable () {
		dragging = false;
		value = GetSavedValue();
		PlaceHandle();
	}

	void Update () {
		if (!dragging) {
			value = GetSavedValue();
			PlaceHandle();
		}
	}

	/// <summary>
	/// Clamps the dragged handle to the bar and applies the value it points at, so sound and tilt
	/// follow the finger before it lifts.
	/// </summary>
	public void UpdateBar () {
		float x = Mathf.Clamp(handle.localPosition.x, minX, maxX);
		handle.localPosition = new Vector3(x, handle.localPosition.y, handle.localPosition.z);
		value = (x - minX) / (maxX - minX);
		bar.localScale = new Vector3(value, bar.localScale.y, bar.localScale.z);
		Apply();
	}

	/// <summary>
	/// Ends the drag and saves the value into PrefsContainer.
	/// </summary>
	public void SetNewValue () {
		UpdateBar();
		dragging = false;
		switch (type) {
		case SliderType.sound:
			PrefsManager.prefsContainer.soundValue = value;
			break;
		case SliderType.music:
			PrefsManager.prefsContainer.musicValue = value;
			break;
		case SliderType.sensitivity:
			PrefsManager.prefsContainer.sensitivity = value;
			break;
		}
		PrefsManager.instance.SavePrefs();
	}

	/// <summary>
	/// SoundManager re-reads the volumes itself; the engine sound and the tilt sensitivity are set
	/// here.
	/// </summary>
	private void Apply () {
		if (type == SliderType.sound && EngineSoundController.instance != null) {
			// The same 0.6 factor GameController uses when the race starts.
			EngineSoundController.instance.SetVolume(value * 0.6f);
		} else if (type == SliderType.sensitivity) {
			Global.tiltSensitivity = value;
		}
	}

	private float GetSavedValue () {
		switch (type) {
		case SliderType.music:
			return PrefsManager.prefsContainer.musicValue;
		case SliderType.sensitivity:
			return PrefsManager.prefsContainer.sensitivity;
		default:
			return PrefsManager.prefsContainer.soundValue;
		}
	}

	private void PlaceHandle () {
		handle.localPosition = new Vector3(minX + value * (maxX - minX), handle.localPosition.y, handle.localPosition.z);
		bar.localScale = new Vector3(value, bar.localScale.y, bar.localScale.z);
	}
}
