using UnityEngine;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// Owns the saved game. The whole PrefsContainer is kept as one XML string under PREFS_KEY in
/// DistributedPrefs (PlayerPrefs, or iCloud when that is switched on). It is loaded in Awake, so
/// prefsContainer is ready before any Start runs, and Global.prefsLoaded tells the Loader.
/// </summary>
public class PrefsManager : MonoBehaviour {

	public const string PREFS_KEY = "PrefsContainer";

	public static PrefsManager instance;
	public static PrefsContainer prefsContainer;

	// Building a serializer is slow, so one is shared.
	private static XmlSerializer serializer = new XmlSerializer(typeof(PrefsContainer));

	void Awake() {
		if (instance != null) {
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);

		LoadPrefs();
	}

	void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}

	/// <summary>
	/// Reads the saved container, or starts a new one when nothing is saved. Fields missing from
	/// the saved text keep PrefsContainer's defaults.
	/// </summary>
	private void LoadPrefs() {
		string xml = DistributedPrefs.GetString(PREFS_KEY, "");
		if (xml != "") {
			using (StringReader reader = new StringReader(xml)) {
				prefsContainer = serializer.Deserialize(reader) as PrefsContainer;
			}
		} else {
			prefsContainer = NewContainer();
		}

		// The tilt option lives in prefs; the race reads it from Global.
		Global.tiltSensitivity = prefsContainer.sensitivity;

		Global.prefsLoaded = true;
	}

	/// <summary>
	/// Writes the container back and flushes the store to disk.
	/// </summary>
	public void SavePrefs() {
		DistributedPrefs.SetString(PREFS_KEY, ToXml(prefsContainer));
		DistributedPrefs.Save();
	}

	/// <summary>
	/// A first-run container: PrefsContainer's defaults, with sound and music on full and the tilt
	/// sensitivity in the middle (0 would be silent and the slowest tilt).
	/// </summary>
	private static PrefsContainer NewContainer() {
		PrefsContainer container = new PrefsContainer();
		container.soundValue = 1f;
		container.musicValue = 1f;
		container.sensitivity = 0.5f;
		// A new player is on level 1 (Global.playerLevel's start), so CheckLevel finds no level gap to keep.
		container.playerLevel = 1;
		return container;
	}

	private static string ToXml(PrefsContainer container) {
		using (StringWriter writer = new StringWriter()) {
			serializer.Serialize(writer, container);
			return writer.ToString();
		}
	}
}
