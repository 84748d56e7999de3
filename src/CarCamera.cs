/*
 * Moves the player camera in LateUpdate to follow targetTrans in one of three views chosen by
 * CamTest's flags, blending toward a raised police view by PoliceCar's lerpVal and shaking once
 * that blend is complete. StartCamera begins an intro pan from the cameraDeltaStarting offset to
 * the cameraDelta offset. When the game is over, the target is missing or the car is resetting,
 * the camera instead drifts forward along x while slowing down. A separate background camera is
 * moved vertically by SetCam and by two coroutines, with bgCamStartY as the height they return to.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CarCamera : MonoBehaviour
{
	[NonSerialized]
	public Transform targetTrans;
	public AnimationCurve curve;
	public Vector3 cameraDelta;
	public Vector3 cameraDeltaStarting;
	public Vector3 cameraDelta2;
	public Vector3 cameraDelta3;
	public Vector3 camera2Rot;
	public Vector3 camera3Rot;
	/// <summary>
	/// Difference between cameraDelta and cameraDeltaStarting, set by StartCamera and scaled by the
	/// pan curve.
	/// </summary>
	private Vector3 startDelta;
	public BoxCollider boxCollider;
	
	[NonSerialized]
	public float speed = 0.2f;
	
	private bool justOnce;
	private float deceleration;
	public bool startCamera;
	private float time;
	
	public float nitroDelta;
	private float nitroTime;

	public float bgCamSwitchPos = -40;

	public Transform backgroundCam;
	public Transform tr;
	/// <summary>
	/// Height the background camera returns to; SetCam overwrites it with each view's height.
	/// </summary>
	private float bgCamStartY;
	/// <summary>
	/// Background height from Awake; SetCam offsets views from this value, so switching views never
	/// accumulates offsets.
	/// </summary>
	private float currentStartY;

	private Vector3 policeCamPos;
	private Vector3 policeCamRot;
	private Vector3 currentCamPos;
	private Vector3 currentCamRot;

	public float positionShakeSpeed = 0.1f;
	public Vector3 positionShakeRange = new Vector3(0.1f, 0.1f, 0.1f);
	public float rotationShakeSpeed = 0.1f;
	public Vector3 rotationShakeRange = new Vector3(4f, 4f, 4f);

	public static Camera currentCamera;

	private Quaternion initialRotation;

	/// <summary>
	/// How far BackgroundCamOn has lowered the background camera; BackgroundCamOff resets it to 0.
	/// </summary>
	private float backgroundCamMove;
	
	private Vector3[] carCam;
	private int carNum;

	private Vector3 car0 = new Vector3(0.5f, 1.1f, 27);
	private Vector3 car1 = new Vector3(0.85f, 1.2f, 27); 
	private Vector3 car2 = new Vector3(0.95f, 1.22f, 27);
	private Vector3 car3 = new Vector3(0.65f, 1.125f, 27);
	private Vector3 car4 = new Vector3(0.18f, 1.15f, 27);
	private Vector3 car5 = new Vector3(1.05f, 1.25f, 27);
	private Vector3 car6 = new Vector3(0.8f, 1.18f, 27);
	private Vector3 car7 = new Vector3(0.95f, 1.16f, 27);
	private Vector3 car8 = new Vector3(0.83f, 1.18f, 27);
	private Vector3 car9 = new Vector3(0.5f, 1.15f, 27);
	private Vector3 car10 = new Vector3(0.5f, 1.15f, 27);
	private Vector3 car11 = new Vector3(0.43f, 1.2f, 27);
	private Vector3 car12 = new Vector3(0.41f, 1.25f, 27);
	private Vector3 car13 = new Vector3(0.45f, 1.15f, 27);
	private Vector3 car14 = new Vector3(0.6f, 1f, 27);
	private Vector3 car15 = new Vector3(0.65f, 1.11f, 27);
	private Vector3 car16 = new Vector3(0.85f, 1.23f, 27);
	private Vector3 car17 = new Vector3(0.21f, 1.1f, 27);
	private Vector3 car18 = new Vector3(0.8f, 1.2f, 27);
	private Vector3 car19 = new Vector3(1.26f, 0.928f, 27);
	private Vector3 car20 = new Vector3(0.7f, 1.05f, 27);
	private Vector3 car21 = new Vector3(1.2f, 1.025f, 27);
	private Vector3 car22 = new Vector3(0.9f, 1.08f, 27);
	private Vector3 car23 = new Vector3(0.8f, 1f, 27);
	private Vector3 car24 = new Vector3(1.1f, 1.03f, 27);
	
	/// <summary>
	/// Ramps from 0 to about 1 over one second once the police view is fully blended, scaling the
	/// shake range.
	/// </summary>
	private float shakeCamDelay;
	
	private int camNum = 1;
	
	private void Awake()
	{
		tr = transform;
		
		if(Global.lowMemory)
		{
			camera.farClipPlane = 170f;
		}
		else
		{
			camera.farClipPlane = 220f;
		}
		
		carNum = PrefsManager.prefsContainer.activeCarNr;
		
		// Per-car offsets for view 3, indexed by activeCarNr, so valid car numbers are 0 to 24.
		carCam = new Vector3[25]{car0, car1, car2, car3, car4, car5, car6, car7, car8, car9, car10, car11, car12, car13, car14, car15, car16, car17, car18, car19, car20, car21, car22, car23, car24};
		
		cameraDelta3 = carCam[carNum];
		
		bgCamStartY = backgroundCam.transform.position.y;
		currentStartY = bgCamStartY;
		
		// Bonus mode uses camNum 0, which matches no branch in Start, leaving the transform
		// unchanged.
		if(Global.playModeType == Global.PlayModeType.bonus)
		{
			camNum = 0;
		}
		else
		{
			camNum = PrefsManager.prefsContainer.camNum;
		}
	}
	
	private void OnDestroy()
	{
		currentCamera = null;
		
		Destroy(gameObject.rigidbody);
		Destroy(gameObject.collider);
		Destroy(gameObject);
		Destroy(this);
	}
	
	private void Start ()
	{
		currentCamera = gameObject.camera;

		if(camNum == 1)
		{
			// In these offset vectors z is used as the pitch angle, not as a position.
			tr.eulerAngles = new Vector3(cameraDeltaStarting.z, 90, 0);
			tr.position = new Vector3(10 + cameraDeltaStarting.x, cameraDeltaStarting.y, 0);
			speed = 0.05f;
		}
		else if(camNum == 2)
		{
			tr.eulerAngles = new Vector3(camera2Rot.x, camera2Rot.y, camera2Rot.z);
			tr.position = new Vector3(10 + cameraDelta2.x, 0 + cameraDelta2.y, 0);
			speed = 0;
		}
		else if(camNum == 3)
		{
			tr.eulerAngles = new Vector3(camera3Rot.x, camera3Rot.y, camera3Rot.z);
			tr.position = new Vector3(10 + cameraDelta3.x, 0 + cameraDelta3.y, 0);
			speed = 0;
		}
	}

	public void PoliceBackgroundOn()
	{
		// View 3 lowers the background further and faster: 68 at 1.5 per step instead of 50 at 1.
		if(CamTest.instance.camNum == 3)
		{
			StartCoroutine(BackgroundCamOn(68, 1.5f));
		}
		else
		{
			StartCoroutine(BackgroundCamOn(50, 1f));
		}
	}
	
	public void PoliceBackgroundOff()
	{
		if(CamTest.instance.camNum == 3)
		{
			StartCoroutine(BackgroundCamOff(1.3f));
		}
		else
		{
			StartCoroutine(BackgroundCamOff(1f));
		}
	}

	/// <summary>
	/// Here speed is the parameter, not the field. Each step lowers the background by speed and
	/// waits at least 0.01 s, so at most one step runs per frame. For moveBy 68 and speed 1.5 it
	/// stops after 46 steps, having moved 69, since 45 steps give only 67.5.
	/// </summary>
	private IEnumerator BackgroundCamOn(float moveBy, float speed)
	{
		while(backgroundCamMove < moveBy)
		{
			backgroundCamMove += speed;
			backgroundCam.position = new Vector3(backgroundCam.position.x, backgroundCam.position.y - speed, backgroundCam.position.z);
			yield return new WaitForSeconds(0.01f);
		}
		yield return null;
	}
	
	private IEnumerator BackgroundCamOff(float speed)
	{
		// Raises in steps of speed until at or above bgCamStartY, so it can end up to one step
		// above it.
		while(backgroundCam.position.y < bgCamStartY)
		{
			backgroundCam.position = new Vector3(backgroundCam.position.x, backgroundCam.position.y + speed, backgroundCam.position.z);
			yield return new WaitForSeconds(0.01f);
		}
		backgroundCamMove = 0;
		yield return null;
	}
	
	public void SetCam(int camNum)
	{
		// Views 1 and 3 put the background at its Awake height; view 2 offsets it by
		// bgCamSwitchPos, 40 lower with the default of -40.
		if(camNum == 1)
		{
			tr.eulerAngles = new Vector3(cameraDeltaStarting.z, 90f, 0);
			targetTrans.position = new Vector3(targetTrans.position.x, 0, targetTrans.position.z);
			backgroundCam.position = new Vector3(backgroundCam.position.x, currentStartY, backgroundCam.position.z);
		}
		else if(camNum == 2)
		{
			tr.eulerAngles = new Vector3(camera2Rot.x, camera2Rot.y, camera2Rot.z);
			targetTrans.position = new Vector3(targetTrans.position.x, 0, targetTrans.position.z);
			backgroundCam.position = new Vector3(backgroundCam.position.x, currentStartY + bgCamSwitchPos, backgroundCam.position.z);
		}
		else
		{
			tr.eulerAngles = new Vector3(camera3Rot.x, camera3Rot.y, camera3Rot.z);
			targetTrans.position = new Vector3(targetTrans.position.x, 0.1f, targetTrans.position.z);
			backgroundCam.position = new Vector3(backgroundCam.position.x, currentStartY, backgroundCam.position.z);
		}
		
		// Runs after targetTrans has been moved so the shake start position matches the new target
		// height.
		GameController.instance.playerObj.SaveShakeStartPos();
		bgCamStartY = backgroundCam.transform.position.y;
	}
	
	public void SetStartValues()
	{
		if(targetTrans != null)
		{
			tr.eulerAngles = new Vector3(cameraDeltaStarting.z, 90f, 0);
			tr.position = new Vector3(targetTrans.position.x + cameraDeltaStarting.x, targetTrans.position.y + cameraDeltaStarting.y, 0);
		}
	}
	
	private void LateUpdate()
	{
		if(!GameController.instance.gameOver && targetTrans != null && !GameController.instance.carResetting)
		{
			if(!startCamera)
			{
	    		float policeLerpMove = 0;
	    		float policeLerpVal = 0;
	    		if(PoliceCar.instance != null)
				{
					policeLerpMove = PoliceCar.instance.camDiff;
					policeLerpVal = PoliceCar.instance.lerpVal;
				}
				
				
				// The police view sits 4 higher than view 1 and moves back by 4 times camDiff and
				// up by camDiff.
				policeCamPos= new Vector3(targetTrans.position.x + cameraDelta.x - nitroDelta - (policeLerpMove*4), targetTrans.position.y + cameraDelta.y + policeLerpMove + 4, 0);
				policeCamRot = new Vector3(cameraDeltaStarting.z, 90f, 0);
				
				// nitroDelta pulls the camera back along x in views 1 and 2. With nitro off it
				// shrinks by one unit per second and nitroTime tracks it; a negative value snaps
				// both to 0.
				if(!GameController.instance.playerObj.nitro)
				{
					if (nitroDelta > 0)
					{
						nitroDelta -= Time.deltaTime;
						nitroTime = nitroDelta;
					}
					else if (nitroDelta < 0)
					{
						nitroDelta = 0;
						nitroTime = 0;
					}
				}
				else
				{
					if(nitroTime < 1.7f)
					{
						// Grows in proportion to car speed: at speed 120 this is 6 per second, so
						// the 1.7 cap is reached in about 0.28 s.
						nitroTime += Time.deltaTime*6*GameController.instance.playerObj.currentSpeed/120f;
						nitroDelta = nitroTime;
						if(nitroTime > 1.7f)
						{
							nitroTime = 1.7f;
							nitroDelta = 1.7f;
						}
					}
					else if(nitroTime == 1.7f)
					{
						if(nitroDelta > 0.5f)
						{
							nitroDelta -= Time.deltaTime;
							if(nitroDelta < 0.5f)
							{
								nitroDelta = 0.5f;
							}
						}
					}
				}
				
				if(CamTest.instance.cam1)
				{
					currentCamPos = new Vector3(targetTrans.position.x + cameraDelta.x - nitroDelta - (policeLerpMove*3), targetTrans.position.y + cameraDelta.y + policeLerpMove, 0);
					currentCamRot = new Vector3(cameraDeltaStarting.z, 90f, 0);
				}
				else if(CamTest.instance.cam2)
				{
					currentCamPos = new Vector3(targetTrans.position.x + cameraDelta2.x - nitroDelta, targetTrans.position.y + cameraDelta2.y, targetTrans.position.z);
					// Roll follows the car's yaw relative to 90 degrees, scaled by 0.2: a yaw of
					// 100 gives 2 degrees. View 3 uses 0.5 instead.
					currentCamRot = new Vector3(camera2Rot.x, camera2Rot.y, (targetTrans.rotation.eulerAngles.y - 90)*0.2f);
					// The background roll only follows the car while no police blend is active.
					if(policeLerpVal <= 0)
					{
						backgroundCam.eulerAngles = new Vector3(backgroundCam.eulerAngles.x, backgroundCam.eulerAngles.y, (targetTrans.rotation.eulerAngles.y - 90)*0.2f);
					}					
				}
				else if(CamTest.instance.cam3)
				{
					currentCamPos = new Vector3(targetTrans.position.x + cameraDelta3.x, targetTrans.position.y + cameraDelta3.y, targetTrans.position.z);
					currentCamRot = new Vector3(camera3Rot.x, camera3Rot.y, (targetTrans.rotation.eulerAngles.y - 90)*0.5f);
					
					if(policeLerpVal <= 0)
					{
						backgroundCam.eulerAngles = new Vector3(backgroundCam.eulerAngles.x, backgroundCam.eulerAngles.y, (targetTrans.rotation.eulerAngles.y - 90)*0.5f);
					}
				}

				// Below 1 the camera blends from the current view toward the police view, and the
				// shake ramp is reset.
				if(policeLerpVal < 1)
				{	
					tr.position = Vector3.Lerp(currentCamPos, policeCamPos, policeLerpVal);
					tr.rotation = Quaternion.Lerp(Quaternion.Euler(currentCamRot), Quaternion.Euler(policeCamRot), policeLerpVal);
					shakeCamDelay = 0;
				}
				else
				{
					if(shakeCamDelay < 1)
					{
						shakeCamDelay += Time.deltaTime;
					}
					
					// SmoothRandom offsets are scaled by their ranges and by shakeCamDelay, so the
					// shake fades in over the first second.
					tr.position = policeCamPos + Vector3.Scale(SmoothRandom.GetVector3(positionShakeSpeed), positionShakeRange * shakeCamDelay);
					tr.rotation = Quaternion.Euler(policeCamRot + Vector3.Scale(SmoothRandom.GetVector3(rotationShakeSpeed), rotationShakeRange * shakeCamDelay));
				}
			}
			else
			{
				// Intro pan: for the first second the camera holds at the cameraDeltaStarting
				// offset. Between one and two seconds the curve, evaluated from 0 to 1, scales
				// startDelta, so a curve value of 1 reaches the cameraDelta offset and
				// startDelta.z tilts the pitch.
				time += Time.deltaTime;
				if(time > 1f)
				{
					float lerp = curve.Evaluate(time - 1f);

					Vector3 panPosition = new Vector3(targetTrans.position.x + cameraDeltaStarting.x, targetTrans.position.y + cameraDeltaStarting.y, 0);
					panPosition.x += startDelta.x * lerp;
					panPosition.y += startDelta.y * lerp;
					tr.position = panPosition;
					
					Vector3 panAngles = new Vector3(cameraDeltaStarting.z, 90f, 0);
					panAngles.x += startDelta.z * lerp;
					tr.eulerAngles = panAngles;

					// After two seconds normal following takes over, with the pitch set from
					// cameraDelta.z.
					if(time >= 2f)
					{
						startCamera = false;
						tr.eulerAngles = new Vector3(cameraDelta.z, 90f, 0);
					}
				}
				else
				{
					tr.position = new Vector3(targetTrans.position.x + cameraDeltaStarting.x, targetTrans.position.y + cameraDeltaStarting.y, 0);
				}
			}

			boxCollider.enabled = false;
			// Clearing justOnce means the next stop recomputes deceleration from the speed at that
			// moment.
			justOnce = false;
        }
		else
		{
			if(!justOnce)
			{
				// Half the current speed per second, so the camera stops in about two seconds;
				// speed 0.2 gives deceleration 0.1.
				deceleration = 50*speed/100;
				justOnce = true;
				boxCollider.enabled = true;
			}
			else
			{
				speed -= Time.deltaTime*deceleration;
				if(speed < 0)
				{speed = 0;}
			}

			// Drifts along x only, converting speed with Global.GetUnitySpeed.
			tr.position = new Vector3(tr.position.x + Global.GetUnitySpeed(speed)*Time.deltaTime, tr.position.y, tr.position.z);
		}
	}
	
	/// <summary>
	/// Needs targetTrans to be set, unlike SetStartValues, which checks it for null.
	/// </summary>
	public void StartCamera()
	{
		tr.eulerAngles = new Vector3(cameraDeltaStarting.z, 90f, 0);
		tr.position = new Vector3(targetTrans.position.x + cameraDeltaStarting.x, targetTrans.position.y + cameraDeltaStarting.y, 0);
		
		startDelta = cameraDelta - cameraDeltaStarting;
		
		startCamera = true;
	}
}
