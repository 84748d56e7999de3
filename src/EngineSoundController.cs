/*
 * Wraps Fabric SoundPack engine calls for the single "V8" event, and Awake stores the instance in
 * a static field for global access. StartEngine starts the sound and sets its RPM and load;
 * ResumeEngine only restarts it, keeping the last RPM and load.
 */
using UnityEngine;

public class EngineSoundController : MonoBehaviour {
	const string eventName = "V8";
	public static EngineSoundController instance;

	void Awake () {
		instance = this;
	}

	public void SetVolume(float soundVolume){
        Fabric.SoundPack.Engine.SetVolume(eventName, soundVolume, null);
	}

	public void StartEngine(float RPM){
        Fabric.SoundPack.Engine.Start(eventName, null);
        Fabric.SoundPack.Engine.SetRPM(eventName, RPM, null);
        // Start always resets load to 0.1, whatever SetLoad set before.
        Fabric.SoundPack.Engine.SetLoad(eventName, 0.1f, null);
	}

	public void StopEngine(){
        Fabric.SoundPack.Engine.Stop(eventName, null);
	}

	public void ResumeEngine(){
        Fabric.SoundPack.Engine.Start(eventName, null);
	}

	public void SetRPM(float RPM){
        Fabric.SoundPack.Engine.SetRPM(eventName, RPM, null);
	}

	public void SetLoad(float loadValue){
        Fabric.SoundPack.Engine.SetLoad(eventName, loadValue, null);
	}
}
