/*
 * Keeps the chosen car camera view as three mutually exclusive flags (cam1, cam2, cam3) plus
 * camNum, which CarCamera reads every frame. Start loads the view from saved prefs, ChangeCam
 * cycles 1 to 2 to 3 and back to 1 and saves it, and the other methods reapply a view to the
 * CarCamera and the game interface. The static instance is set in Start and cleared in OnDestroy.
 */
using UnityEngine;

public class CamTest : MonoBehaviour
{

	public static CamTest instance;
	public bool cam1 = true;
	public bool cam2 = false;
	public bool cam3 = false;
	
	public CarCamera carCamera;
	public int camNum;
	public int saveCam;
	
	private void Start ()
	{			
		instance = this;
		
		// In bonus mode camNum is 0, so none of the branches below match and the flags keep their
		// field values.
		if(Global.playModeType == Global.PlayModeType.bonus)
		{
			camNum = 0;
		}
		else
		{
			camNum = PrefsManager.prefsContainer.camNum;
		}
		
		if(camNum == 1)
		{
			cam1 = true;
			cam2 = false;
			cam3 = false;
		}
		else if(camNum == 2)
		{
			cam1 = false;
			cam2 = true;
			cam3 = false;
		}
		else if(camNum == 3)
		{
			cam1 = false;
			cam2 = false;
			cam3 = true;
		}
	}
	
	
	private void OnDestroy()
	{
		instance = null;
		
		Destroy(gameObject.rigidbody);
		Destroy(gameObject.collider);
		Destroy(gameObject);
		Destroy(this);
	}

	public void ChangeCam()
	{
		// Switching is ignored until the game is ready, and while it is paused, starting or in
		// police mode.
		if(!GameController.instance.gameReady || GameController.instance.isPaused || GameController.instance.starting || GameController.instance.policeMode)
		{return;}
		
		if(cam1)
		{
			cam1 = false;
			cam2 = true;
			cam3 = false;
			
			carCamera.SetCam(2);
			GameInterface.instance.setCam(2);
			
			camNum = 2;
			PrefsManager.prefsContainer.camNum = 2;
			PrefsManager.instance.SavePrefs();
		}
		else if(cam2)
		{
			cam1 = false;
			cam2 = false;
			cam3 = true;
			
			carCamera.SetCam(3);
			GameInterface.instance.setCam(3);
			
			camNum = 3;
			PrefsManager.prefsContainer.camNum = 3;
			PrefsManager.instance.SavePrefs();
		}
		else if(cam3)
		{
			cam1 = true;
			cam2 = false;
			cam3 = false;
			
			carCamera.SetCam(1);
			GameInterface.instance.setCam(1);
			
			camNum = 1;
			PrefsManager.prefsContainer.camNum = 1;
			PrefsManager.instance.SavePrefs();
		}
	}
	
	/// <summary>
	/// Reapplies camNum to the flags, the CarCamera and the interface without saving prefs.
	/// </summary>
	public void ForceChangeCam()
	{
		if(camNum == 1)
		{
			cam1 = true;
			cam2 = false;
			cam3 = false;
			
			carCamera.SetCam(1);
			GameInterface.instance.setCam(1);
		}
		else if(camNum == 2)
		{
			cam1 = false;
			cam2 = true;
			cam3 = false;
			
			carCamera.SetCam(2);
			GameInterface.instance.setCam(2);
		}
		else if(camNum == 3)
		{
			cam1 = false;
			cam2 = false;
			cam3 = true;
			
			carCamera.SetCam(3);
			GameInterface.instance.setCam(3);
		}
	}

	/// <summary>
	/// Only moves the CarCamera; the interface and prefs are left as they are.
	/// </summary>
	public void RefreshCam()
	{
		if(cam1)
		{
			carCamera.SetCam(1);
		}
		else if(cam2)
		{
			carCamera.SetCam(2);
		}
		else if(cam3)
		{
			carCamera.SetCam(3);
		}
	}
	
	/// <summary>
	/// Only the interface switches to view 1; CarCamera blends toward its police view by itself,
	/// driven by PoliceCar's lerp value.
	/// </summary>
	public void PoliceCam()
	{
		GameInterface.instance.setCam(1);
	}
	
	/// <summary>
	/// Restores the view stored in saveCam, which this class never assigns, and saves it to prefs;
	/// any value other than 1 to 3 changes nothing.
	/// </summary>
	public void StopPoliceCam()
	{
		if(saveCam == 1)
		{
			cam1 = true;
			cam2 = false;
			cam3 = false;

			carCamera.SetCam(1);
			GameInterface.instance.setCam(1);
			
			PrefsManager.prefsContainer.camNum = 1;
			PrefsManager.instance.SavePrefs();
		}
		else if(saveCam == 2)
		{
			cam1 = false;
			cam2 = true;
			cam3 = false;
			
			carCamera.SetCam(2);
			GameInterface.instance.setCam(2);
			
			PrefsManager.prefsContainer.camNum = 2;
			PrefsManager.instance.SavePrefs();
		}
		else if(saveCam == 3)
		{
			cam1 = false;
			cam2 = false;
			cam3 = true;

			carCamera.SetCam(3);
			GameInterface.instance.setCam(3);

			PrefsManager.prefsContainer.camNum = 3;
			PrefsManager.instance.SavePrefs();
		}
	}
}
