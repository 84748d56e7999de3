/*
 * Keeps one shared flag that says whether buttons respond, under two locks. The pin lock holds
 * until TrackPinUnlock is called. BtnLock sets a timed lock that Update counts down in unscaled
 * time, so it still runs when the time scale is zero.
 */
using UnityEngine;

public class ButtonController : MonoBehaviour
{
	public static ButtonController instance;
	public bool trackPinLock;
	bool invoked;
	float btnTime;

	public bool btnEnabled = true;
	
	
	void Start()
	{
		instance = this;

		DontDestroyOnLoad(gameObject);
	}


	void OnDestroy()
	{
		instance = null;

		Destroy(gameObject.rigidbody);
		Destroy(gameObject.collider);
		Destroy(gameObject);
		Destroy(this);
	}


	public void TrackPinLock()
	{		
		btnEnabled = false;
		trackPinLock = true;
	}
	

	public void TrackPinUnlock()
	{
		btnEnabled = true;
		trackPinLock = false;
	}
	
	
	public void BtnLock(float time)
	{		
		btnEnabled = false;
		btnTime = time;
		invoked = true;
	}
	
	
	void Update()
	{
		if (invoked) {
			if (btnTime > 0) {
				btnTime -= Time.unscaledDeltaTime;
			} else {
				invoked = false;

				// When the timed lock ends while a pin lock is held, buttons stay disabled until
				// TrackPinUnlock is called.
				if (!trackPinLock) {
					btnEnabled = true;
				}
			}
		}
	}
}
