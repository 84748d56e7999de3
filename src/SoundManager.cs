using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays the menu and race sounds. Each sound is its own AudioSource with its clip set in the
/// scene. Effects play at PrefsContainer.soundValue and music at musicValue; both are re-read every
/// frame for whatever is playing, so the options sliders take effect at once. Methods taking a bool
/// fade in or out instead of starting or stopping at once.
/// </summary>
public class SoundManager : MonoBehaviour {

	public static SoundManager instance;

	// Music
	public AudioSource menuMusic;
	public AudioSource gamePlayMusic;

	// Menu
	public AudioSource buttonSound;
	public AudioSource achievementSound;
	public AudioSource buyCarSound;
	public AudioSource freeCarSound;
	public AudioSource dailyRewardSound;
	public AudioSource levelUpSound;
	public AudioSource levelUpSwishSound;
	public AudioSource levelUpRewardSound;
	public AudioSource pinStarSound;
	public AudioSource unlockPinSound;
	public AudioSource unlockTierSound;
	public AudioSource starSound;
	public AudioSource wheelSpinSound;

	// Race
	public AudioSource coinCollectSound;
	public AudioSource fuelSound;
	public AudioSource collisionSound;
	public AudioSource crashSound;
	public AudioSource comboSound;
	public AudioSource overtakeSound;
	public AudioSource hornSound;
	public AudioSource doubleHornSound;
	public AudioSource oilSound;
	public AudioSource sharpTurnSound;
	public AudioSource nitroStartSound;
	public AudioSource nitroEndSound;
	public AudioSource speedCameraSound;

	// Police
	public AudioSource helicopterLoop;
	public AudioSource policeSiren;
	public AudioSource policeRadio;
	public AudioSource policeChase;
	public AudioSource countingSound;
	public AudioSource empShootBefore;
	public AudioSource empShoot;
	public AudioSource empHit;
	public AudioSource radioFire;

	// Rising pitch for a run of combos and stars
	private const float pitchStep = 0.05f;
	private const float maxPitch = 2f;

	// Seconds for a fade in or out
	private const float fadeTime = 0.5f;

	// Sources fading now: true = fading out to stop, false = fading in
	private Dictionary<AudioSource, bool> fading = new Dictionary<AudioSource, bool>();
	private List<AudioSource> fadeDone = new List<AudioSource>();

	void Awake() {
		if (instance != null) {
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}

	void Update() {
		// Music and running loops follow the option values.
		KeepVolume(menuMusic, MusicVolume());
		KeepVolume(gamePlayMusic, MusicVolume());
		KeepVolume(helicopterLoop, SoundVolume());
		KeepVolume(policeSiren, SoundVolume());
		KeepVolume(policeRadio, SoundVolume());
		KeepVolume(nitroStartSound, SoundVolume());
		KeepVolume(hornSound, SoundVolume());

		// Fades run on unscaled time, so they finish while the game is paused.
		fadeDone.Clear();
		foreach (KeyValuePair<AudioSource, bool> fade in fading) {
			AudioSource source = fade.Key;
			float target = fade.Value ? 0f : SoundVolume();
			float step = Time.unscaledDeltaTime / fadeTime;
			source.volume = Mathf.MoveTowards(source.volume, target, step);
			if (source.volume == target) {
				if (fade.Value) {
					source.Stop();
				}
				fadeDone.Add(source);
			}
		}
		for (int i = 0; i < fadeDone.Count; i++) {
			fading.Remove(fadeDone[i]);
		}
	}

	private float SoundVolume() {
		return PrefsManager.prefsContainer.soundValue;
	}

	private float MusicVolume() {
		return PrefsManager.prefsContainer.musicValue;
	}

	private void KeepVolume(AudioSource source, float volume) {
		if (source.isPlaying && !fading.ContainsKey(source)) {
			source.volume = volume;
		}
	}

	// One sound effect from its start.
	private void Play(AudioSource source) {
		fading.Remove(source);
		source.volume = SoundVolume();
		source.Play();
	}

	private void Stop(AudioSource source) {
		fading.Remove(source);
		source.Stop();
	}

	// A sound effect whose pitch rises by pitchStep each time, up to maxPitch.
	private void PlayRising(AudioSource source) {
		Play(source);
		source.pitch = Mathf.Min(source.pitch + pitchStep, maxPitch);
	}

	private void ResetPitch(AudioSource source) {
		source.pitch = 1f;
	}

	// A looping sound; with fade it rises from silence.
	private void PlayLoop(AudioSource source, bool fade) {
		source.loop = true;
		if (fade) {
			if (!source.isPlaying) {
				source.volume = 0f;
				source.Play();
			}
			fading[source] = false;
		}
		else if (!source.isPlaying || fading.ContainsKey(source)) {
			Play(source);
		}
	}

	// Stops a sound; with fade it falls to silence first.
	private void StopLoop(AudioSource source, bool fade) {
		if (!source.isPlaying) {
			return;
		}
		if (fade) {
			fading[source] = true;
		}
		else {
			Stop(source);
		}
	}

	private void PlayMusic(AudioSource music, AudioSource other) {
		Stop(other);
		if (music.isPlaying) {
			return;
		}
		music.loop = true;
		music.volume = MusicVolume();
		music.Play();
	}

	// Music

	public void PlayMenuMusic() {
		PlayMusic(menuMusic, gamePlayMusic);
	}

	public void StopMenuMusic() {
		Stop(menuMusic);
	}

	public void PlayGamePlayMusic() {
		PlayMusic(gamePlayMusic, menuMusic);
	}

	public void StopGamePlayMusic() {
		Stop(gamePlayMusic);
	}

	// Menu

	public void PlayButtonSound() {
		Play(buttonSound);
	}

	public void PlayAchievementSound() {
		Play(achievementSound);
	}

	public void PlayBuyCarSound() {
		Play(buyCarSound);
	}

	public void PlayFreeCarSound() {
		Play(freeCarSound);
	}

	public void PlayDailyRewardSound() {
		Play(dailyRewardSound);
	}

	public void PlayLevelUpSound() {
		Play(levelUpSound);
	}

	public void PlayLevelUpSwishSound() {
		Play(levelUpSwishSound);
	}

	public void PlayLevelUpRewardSound() {
		Play(levelUpRewardSound);
	}

	public void PlayUnlockPinSound() {
		Play(unlockPinSound);
	}

	public void PlayUnlockTierSound() {
		Play(unlockTierSound);
	}

	public void PlayWheelSpinSound() {
		Play(wheelSpinSound);
	}

	public void PlayPinStar() {
		PlayRising(pinStarSound);
	}

	public void ResetPinStarPitch() {
		ResetPitch(pinStarSound);
	}

	public void PlayStar() {
		PlayRising(starSound);
	}

	public void ResetStarPitch() {
		ResetPitch(starSound);
	}

	// Race

	public void PlayCoinCollectSound() {
		Play(coinCollectSound);
	}

	public void PlayFuelSound() {
		Play(fuelSound);
	}

	public void PlayCollisionSound() {
		Play(collisionSound);
	}

	public void PlayCrashSound() {
		Play(crashSound);
	}

	public void PlayOvertakeSound() {
		Play(overtakeSound);
	}

	public void PlayCombo() {
		PlayRising(comboSound);
	}

	public void ResetComboPitch() {
		ResetPitch(comboSound);
	}

	public void PlayHornSound() {
		Play(hornSound);
	}

	public void StopHornSound() {
		Stop(hornSound);
	}

	public void PlayDoubleHornSound() {
		Play(doubleHornSound);
	}

	public void PlayOilSound() {
		Play(oilSound);
	}

	public void PlaySharpTurnSound() {
		Play(sharpTurnSound);
	}

	public void PlayNitroStart(bool fade) {
		PlayLoop(nitroStartSound, fade);
	}

	public void StopNitroStart(bool fade) {
		StopLoop(nitroStartSound, fade);
	}

	// The burst at the end of nitro; with fade it rises in.
	public void PlayNitroEnd(bool fade) {
		if (fade) {
			fading.Remove(nitroEndSound);
			nitroEndSound.volume = 0f;
			nitroEndSound.Play();
			fading[nitroEndSound] = false;
		}
		else {
			Play(nitroEndSound);
		}
	}

	public void PlaySpeedCamera() {
		Play(speedCameraSound);
	}

	// Police

	public void PlayHelicopterLoop(bool fade) {
		PlayLoop(helicopterLoop, fade);
	}

	public void StopHelicopterLoop(bool fade) {
		StopLoop(helicopterLoop, fade);
	}

	public void PlayPoliceSiren(bool fade) {
		PlayLoop(policeSiren, fade);
	}

	public void StopPoliceSiren(bool fade) {
		StopLoop(policeSiren, fade);
	}

	public void PlayPoliceRadio() {
		PlayLoop(policeRadio, false);
	}

	public void StopPoliceRadio() {
		Stop(policeRadio);
	}

	public void PlayPoliceChase() {
		Play(policeChase);
	}

	public void PlayCountingSound() {
		Play(countingSound);
	}

	// The EMP sounds take a delay in seconds before they start.
	public void PlayEmpShootBefore(float delay) {
		PlayAfter(empShootBefore, delay);
	}

	public void PlayEmpShoot(float delay) {
		PlayAfter(empShoot, delay);
	}

	public void PlayRadioFire(float delay) {
		PlayAfter(radioFire, delay);
	}

	public void PlayEmpHit() {
		Play(empHit);
	}

	private void PlayAfter(AudioSource source, float delay) {
		if (delay <= 0f) {
			Play(source);
		}
		else {
			StartCoroutine(PlayLater(source, delay));
		}
	}

	private System.Collections.IEnumerator PlayLater(AudioSource source, float delay) {
		yield return new WaitForSeconds(delay);
		Play(source);
	}
}
