/*
 * Drives the player car every frame. Tilt, pad or return-to-centre steering becomes turnValue. A
 * brake, accelerate or coast state machine runs over a gear table whose per-gear curves map
 * progress to speed. The transform then moves sideways and forward, is held between the outer
 * track lines, and the body is pitched and rolled. Start saves base gear values (top speed,
 * per-gear times to max, first-gear minimum) so turbo, nitro and EMP handling can scale gears and
 * later rebuild them. Collisions send traffic cars and traps to PlayerCarCollision by speed and
 * throttle, count pickups into GameController and slow the car on oil, while coroutines started by
 * name animate nitro, EMP slow-down, the oil overlay and camera field of view.
 */
using System;
using UnityEngine;
using System.Collections;

	public class PlayerCarControl : CarController
	{
		#region Car speed
        private const float speed100kmh = 6.34f;

		#endregion

		#region Car acceleration limits
		private const float maxAcceleration = 0.35f;
		private const float minAcceleration = 0.05f;
		#endregion

		#region Car limits
		
		/// <summary>
		/// Which outer track line the car is pinned against. Update sets left or right on contact
		/// and returns to none only once the car is 0.4 units clear, so the collision sound and
		/// speed loss happen once per contact.
		/// </summary>
		private BarierCollision barierCollision = BarierCollision.none;

		/// <summary>
		/// Extents of the collider measured from the car's position, filled by SetBounds.
		/// </summary>
		public ColliderBounds bounds;
		public Transform EmpSpot;

		#region Car speed limits
        
		/// <summary>
		/// One gear band: speed runs from minVel to maxVel as curve is evaluated over 0..1 across
		/// timeToMax seconds, and engine RPM is mapped linearly onto minRPM..maxRPM across the same
		/// band.
		/// </summary>
		[Serializable]
		public class Gear
		{
			public float acceleration;
			public float minVel;
            public float maxVel;
			public float timeToMax;
			public AnimationCurve curve;
            /// <summary>
            /// Field-by-field copy; AnimationCurve is a class, so the copy shares the same curve
            /// object rather than owning a new one.
            /// </summary>
            public Gear Duplicate()
            {
                Gear newInstance = new Gear();
                newInstance.acceleration = acceleration;
                newInstance.minVel = minVel;
                newInstance.maxVel = maxVel;
                newInstance.timeToMax = timeToMax;
                newInstance.curve= curve;
                newInstance.minRPM = minRPM;
                newInstance.maxRPM = maxRPM;
                return newInstance;
            }
			public float minRPM=1000.0f;
			public float maxRPM=5000f;
		}
		
		/// <summary>
		/// Ordered from low to high gear. The last gear's maxVel is the car's top speed and is
		/// raised at runtime by turbo in Start and by nitro in NitroCoor.
		/// </summary>
		public Gear[] gears;
		
		/// <summary>
		/// Set in SetCarData from prefs; when true the car accelerates without throttle and stops
		/// accelerating only while brakes are held.
		/// </summary>
		[NonSerialized]
		public bool autoAcceleration = false;
		[NonSerialized]
		public bool isThrottleOn = false;
		[NonSerialized]
		public bool isBrakesOn = false;
		[NonSerialized]
		public bool tiltSteering = false;
		/// <summary>
		/// When set, and neither tilt nor pad steering is active, Update moves turnValue toward 0
		/// at turnSpeed2 per second and clears this flag on reaching 0.
		/// </summary>
		[NonSerialized]
		public bool turnToZero = false;
		[NonSerialized]
		public bool hornLoop = false;
		/// <summary>
		/// Highest currentSpeed reached while accelerating.
		/// </summary>
		[NonSerialized]
		public float maxSpeedInGame;
        [NonSerialized]
        public bool padSteering = false;
        /// <summary>
        /// Target pad steering; lastPadSteeringValue keeps the smoothed value between frames so
        /// Lerp can ease toward the target.
        /// </summary>
        [NonSerialized]
        public float padSteeringValue = 0f;
		private float lastPadSteeringValue = 0f;

		#endregion

		#region Braking
		#region Car break limits
		/// <summary>
		/// Brake deceleration, in speed units per second, rises from minVel to maxVel along curve
		/// as breakTime goes from 0 to timeToMax.
		/// </summary>
		[Serializable]
		public class BreakController
		{
			public float timeToMax;
			public float minVel;
            public float maxVel;
			public AnimationCurve curve;

            public BreakController Duplicate()
            {
                BreakController newInstance = new BreakController();
                newInstance.minVel = minVel;
                newInstance.maxVel = maxVel;
                newInstance.timeToMax = timeToMax;
                newInstance.curve = curve;

                return newInstance;
            }
		}
		#endregion
		
		public BreakController brakeController;

		#endregion

		#region car parameters
		
		#region car upgrades
		public int speedUpgrade;
		public int steerUpgrade;
		public int brakeUpgrade;
		public int price;
		public float changeGearTime;
		
		/// <summary>
		/// Zero-based index into gears; GetCurrentGear reports it one-based.
		/// </summary>
		public int gearIndex = 0;
		#endregion

		/// <summary>
		/// Seconds since braking started, capped at brakeController.timeToMax in Update.
		/// </summary>
		private float breakTime = 0;
		/// <summary>
		/// Countdown of the gear-change pause. While it is positive, speed is held and UpdateRPM
		/// lowers RPM toward the next gear's minimum.
		/// </summary>
		private float gearTime = 0;
		
		public string carName;
		public GameObject carBody;
		public GameObject lightsFront;
		public GameObject lightsBack;
		public GameObject singalRed;
		public GameObject signalBlue;
		public Renderer bodyRenderer;
		public Renderer glassRenderer;
		public Material nightGlassMaterial;
		public GameObject explosive;
		/// <summary>
		/// When non-zero, scales the share of speed lost on oil. Example with oilBrakingMain 0.5 at
		/// speed 100: 0 gives 50, 0.5 gives 75.
		/// </summary>
		public float oilBraking = 0;
        private GyroControl gyro;
		private float policeSignalsTime = 0f;
		public float oilBrakingMain = 0.5f;
		
		public bool special = false;
		public bool repairing = false;
		
		[NonSerialized]
		public bool brakesUsed = false;
		#endregion
		#endregion
		
		#region Control varibles
		#region Acceleration control
		private bool accelerating = false;
		private bool braking = false;
        private bool sharpTurn = false;
		[NonSerialized]
		public float currentAccelerationTime = 0;
		#endregion
		
		#region Turning control
		/// <summary>
		/// Seconds to reach full roll; rotTimeF and rotTimeB are the same for pitch back under
		/// throttle and pitch forward under braking. The max values below are those limits in
		/// degrees.
		/// </summary>
		public float rotTimeLR = 0.15f;
		public float rotTimeF = 0.25f;
		public float rotTimeB = 0.1f;
		public float maxRotLR = 4f;
		public float maxCarRot = 6f;
		public float maxRotFB = 3f;
		public bool canTurn = true;
		/// <summary>
		/// Static, and reset to 0.03 in every Update.
		/// </summary>
		public static float deadZone = 0.03f;
		
		private float maxTurn;
		private float turnSpeed2;
        private float turnToZeroSpeed;
        private float moveSideSpeed;
        private int speedMod;
		#endregion

		#region others
		/// <summary>
		/// Per-gear timeToMax before turbo scaling. StartNitro and StopNitro rebuild from these so
		/// repeated calls do not compound.
		/// </summary>
		private float[] baseTimeToMax;
		/// <summary>
		/// Top gear maxVel saved in Start before turbo and nitro change it.
		/// </summary>
		public float maxVelCpy;
		private float turboTimeToMax = 1f;
		public bool nitro = false;
		
		public float nitroTime = 0f;
		public GameObject[] nitroFlame;
		public GameObject carShadow;
		public SetRotation setRotationBody;
		public SetRotation setRotationGlass;
        public Transform carAll;
		private Shake nitroShake;
		
		public bool onShadow = false;
	    public bool inHeliLight = false;
		/// <summary>
		/// Extra top speed from turbo, 0 without it. Example: maxVelCpy 200 with a turbo factor of
		/// 1.1 gives 20.
		/// </summary>
		private float turboMaxSpeed;
		/// <summary>
		/// Number of steps between the 8.2 and -8.2 z positions searched by GetSteerPos;
		/// overwritten from GameController in Start.
		/// </summary>
		private int spotsNum = 16;
		private bool firstUpdate = true;
		#endregion
		#endregion
		
		#region regular speed limits
		#region Lower speed limits
		
		private float turnToZeroDestination = 0;
		private bool turnToZeroPosChecked = false;

		public bool turnLock = false;
		
		[NonSerialized]
		public bool empHit = false;
		#endregion	
		
		#region steering
		public AnimationCurve steeringCurve;
		#endregion
		
		
		#region temp
		/// <summary>
		/// First gear minVel saved in Start. EmpHitCor sets gears[0].minVel to 0 so speed can fall
		/// below it, and StopEmpHit restores it from here.
		/// </summary>
		public float minVelCpy;
		
		#endregion
		#endregion

		#region nitro trap

		public GameObject nitroShield;
		/// <summary>
		/// X offset kept behind removingCar while removingTrafficCar is set.
		/// </summary>
		public float dist = 0;
		public bool removingTrafficCar = false;
		public TrafficCar removingCar;
        public Material nitroShieldMat;
		#endregion
        
        private float sideMove;
        private float rotationChange;
		private float barrierMarginFactor;
		private Vector3 pos;
        private float multiplierRPM;
        private float currentRPM;
        private GameController currentGameController;
        private float rawInput;
        private float sensitivity;
        private float steeringValue;
		public Transform playerTr;
		public GameObject smoke;
		private bool repairChangeInvoked=false;
		private int blinkCount=0;
		private bool show=true;

		public int GetCurrentGear()
		{
			return gearIndex + 1;
		}

		// Use this for initialization
		void Start () {
			SoundManager.instance.ResetComboPitch();
			playerTr = this.transform;
			
			// Replaces any curve set in the inspector with an ease-out shape: input 0.5 maps to
			// 0.83, 0.25 to 0.54.
			steeringCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
			steeringCurve.AddKey (0.125f, 0.335f);
			steeringCurve.AddKey (0.25f, 0.54f);
			steeringCurve.AddKey (0.375f, 0.71f);
			steeringCurve.AddKey (0.5f, 0.83f);
			steeringCurve.AddKey (0.625f, 0.91f);
			steeringCurve.AddKey (0.75f, 0.95f);
			steeringCurve.AddKey (0.875f, 0.98f);
			
			
			EngineSoundController.instance.StartEngine (1000.0f);
			
			barierCollision = BarierCollision.none;
			oilBrakingMain = GameParameters.instance.oilBrakingMain;
			
			spotsNum = GameController.instance.spotsNum_GUI;
			
			if (Global.sceneType == Global.SceneType.postapoNight
			    || Global.sceneType == Global.SceneType.tokyo
			    || Global.sceneType == Global.SceneType.lasVegas) {
				lightsFront.SetActive (true);
			}
			
			// Copied before the turbo scaling below, so later restores use the untouched value.
			maxVelCpy = gears [gears.Length - 1].maxVel;
			
			baseTimeToMax = new float[gears.Length];
			for(int i = 0; i < gears.Length; i++){
				baseTimeToMax[i] = gears[i].timeToMax;
			}
			
			minVelCpy = gears[0].minVel;
			
			if (GameController.instance.turbo) {
				// Turbo multiplies top speed. turboMaxSpeed keeps only the added part, so
				// NitroCoor can add it on top of maxVelCpy.
				gears [gears.Length - 1].maxVel = gears [gears.Length - 1].maxVel * BoostsData.instance.turboMaxSpeed;
				
				turboMaxSpeed = BoostsData.instance.turboMaxSpeed * maxVelCpy - maxVelCpy;
				
				turboTimeToMax = BoostsData.instance.turboTimeToMax;
				
				// Every gear's time to max is scaled by the turbo factor; baseTimeToMax above
				// still holds the unscaled times.
				for(int i = 0; i < gears.Length; i++){
					gears[i].timeToMax = gears[i].timeToMax * turboTimeToMax;
				}
			}
			
			// The Shake component is added to the car camera here and used by the nitro camera
			// coroutines and SaveShakeStartPos.
			nitroShake = GameController.instance.carCamera.gameObject.AddComponent<Shake>();
			
			// Hands the body material and its starting body and decal colours to PlayerCarColor.
			PlayerCarColor.instance.bodyMat = bodyRenderer.material;
			PlayerCarColor.instance.bodyStartColor = PlayerCarColor.instance.bodyMat.color;
			PlayerCarColor.instance.decalStartColor = PlayerCarColor.instance.bodyMat.GetColor("_DecalColor");
			
			SetBounds ();
			
			if(Global.tutorial){
				GameInterface.instance.HideGuiBlend();
			}
		}

		/// <summary>
		/// Each value is the world-axis collider box edge minus the car's position, so the result
		/// reflects the car's orientation at the moment of the call.
		/// </summary>
		public void SetBounds()
		{
			bounds = new ColliderBounds();

			bounds.maxX = carCollider.bounds.max.x - transform.position.x;
			bounds.minX = carCollider.bounds.min.x - transform.position.x;
			bounds.maxY = carCollider.bounds.max.y - transform.position.y;
			bounds.minY = carCollider.bounds.min.y - transform.position.y;
			bounds.maxZ = carCollider.bounds.max.z - transform.position.z;
			bounds.minZ = carCollider.bounds.min.z - transform.position.z;
		}
				
		/// <summary>
		/// Resumes the gear curve at the point matching the current speed instead of restarting it
		/// at the gear's minimum.
		/// </summary>
		void StartAcceleration()
		{
			accelerating = true;
			currentAccelerationTime = GetCurrentValue ();
		}
		
		/// <summary>
		/// Searches only downward from the current gear and keeps the highest gear whose band
		/// contains currentSpeed; if none does, the gear is left unchanged. At a shared band edge
		/// the higher gear wins. Progress is then recomputed for the chosen gear.
		/// </summary>
		public void UpdateGear()
		{
			for (int i = gearIndex; i >= 0; i--) {
				if (currentSpeed >= gears [i].minVel && currentSpeed <= gears [i].maxVel) {
					gearIndex = i;
					currentAccelerationTime = GetCurrentValue ();
					break;
				}
			}
		}
		
		/// <summary>
		/// Normal case maps speed linearly across the gear's RPM range, capped at the top. Example:
		/// band 50..100, speed 75, RPM 1000..5000 gives 0.5 and 3000. During a gear change RPM runs
		/// from this gear's maxRPM at the start of the pause down to the next gear's minRPM as
		/// gearTime reaches 0, which needs a next gear to exist.
		/// </summary>
		void UpdateRPM ()
		{
			if(gearTime <= 0 ){
				multiplierRPM = (currentSpeed - gears [gearIndex].minVel) / (gears [gearIndex].maxVel - gears [gearIndex].minVel);
				if(multiplierRPM > 1){
					multiplierRPM = 1;
				}
				
				currentRPM = (gears [gearIndex].maxRPM - gears [gearIndex].minRPM) * multiplierRPM + gears [gearIndex].minRPM;
				EngineSoundController.instance.SetRPM (currentRPM);
			}else{
				currentRPM = gears [gearIndex + 1].minRPM + (gears [gearIndex].maxRPM - gears [gearIndex + 1].minRPM)  * (gearTime / changeGearTime);
				EngineSoundController.instance.SetRPM (currentRPM);
			}
		}
		
		void StopAcceleration()
		{
			accelerating = false;
		}
		
		/// <summary>
		/// breakTime restarts at 0 so each brake press begins at the start of the brake curve.
		/// </summary>
		void StartBraking()
		{
			braking = true;
			breakTime = 0;
			lightsBack.SetActive (true);
			brakesUsed = true;
		}
		
		/// <summary>
		/// Braking may have pushed speed into a lower band, so the gear and curve progress are
		/// re-picked before acceleration can resume.
		/// </summary>
		void StopBraking()
		{
			UpdateGear ();
			braking = false;
			lightsBack.SetActive (false);
		}
		
		/// <summary>
		/// Inverts the gear curve by scanning t in steps of 0.001 and returning the first t whose
		/// mapped speed reaches currentSpeed, or 0 if none does. Example: band 50..100 with a
		/// linear curve at speed 75 gives about 0.5.
		/// </summary>
		private float GetCurrentValue()
		{
			for (float i = 0; i <= 1; i += 0.001f) {
				if (gears [gearIndex].curve.Evaluate (i) * (gears [gearIndex].maxVel - gears [gearIndex].minVel) + gears [gearIndex].minVel >= currentSpeed) {
					return i;
				}
			}
			return 0f;
		}
		
		/// <summary>
		/// Braking subtracts the brake-curve deceleration times deltaTime. Accelerating without an
		/// EMP hit advances progress by deltaTime/timeToMax and sets speed straight from the curve.
		/// Otherwise the car coasts, losing 1 speed unit per second.
		/// </summary>
		private float GetCurrentSpeed()
		{
			if(braking)
			{
				float brakeCurveValue = brakeController.curve.Evaluate(breakTime / brakeController.timeToMax);
				float brakeSpeed = brakeCurveValue*(brakeController.maxVel-brakeController.minVel) + brakeController.minVel;
				return currentSpeed - brakeSpeed*Time.deltaTime;
			}
			else if(accelerating && !empHit)
			{
				currentAccelerationTime += Time.deltaTime/gears [gearIndex].timeToMax;
				float t = gears [gearIndex].curve.Evaluate(currentAccelerationTime);
				return t*(gears [gearIndex].maxVel-gears [gearIndex].minVel) + gears [gearIndex].minVel;
			}
			else
			{ 
				return currentSpeed - Time.deltaTime;
			}
		}
		
		public void SetCarData()
		{
			currentSpeed = gears [0].minVel;
			
			// A stored acceleration pref of 0 selects auto acceleration.
			autoAcceleration = PrefsManager.prefsContainer.acceleration == 0;
			
			maxSpeed = gears [gears.Length - 1].maxVel;

			gyro = GyroControl.Instance;
		}
		
		
		/// <summary>
		/// The coroutine is started by name so StopEmpHit and Update can refer to it by the same
		/// name; active nitro is cancelled and made ready again.
		/// </summary>
		public void EmpHit()
		{
			empHit = true;
			StartCoroutine ("EmpHitCor");
			
			if(nitro){
				GameController.instance.nitro = false;
				
				GameController.instance.nitroReady = true;
				GameController.instance.NitroOff();
			}
		}
		
		public void StopEmpHit()
		{
			empHit = false;
			gears [0].minVel = minVelCpy;
			StopCoroutine ("EmpHitCor");
		}
		
		/// <summary>
		/// Dropping first gear's floor to 0 lets speed decay below it. Every 0.01 s speed is
		/// multiplied by 0.98 (100 becomes about 36 after 50 steps) and the gear is re-picked. When
		/// the loop ends the game is marked over, and the repair popup shows if game time has run
		/// out.
		/// </summary>
		IEnumerator EmpHitCor()
		{
			gears [0].minVel = 0;
			while (currentSpeed > gears [0].minVel && !GameController.instance.gameOver) {
				
				if(currentSpeed * 0.98f < gears [0].minVel){
					currentSpeed = gears [0].minVel; 
				}else{
					currentSpeed = currentSpeed * 0.98f;
				}
				
				UpdateGear();
				
				yield return new WaitForSeconds(0.01f);
			}
			
			GameController.instance.gameOver = true;
			
			if(GameController.instance.gameTime <= 0f){
				GameController.instance.ShowRepairPopup2();
			}
			
			yield return null;
			
		}
		
		private void ResetTime()
		{
			Time.timeScale = 1;
		}
		
		/// <summary>
		/// Dispatches on the other object's tag. Traffic and trap contacts go to
		/// PlayerCarCollision; the listed object names are kept out of that branch.
		/// </summary>
		private void OnCollisionEnter (Collision incomingCollision)
		{
			String tag = incomingCollision.gameObject.tag;
			if(incomingCollision.gameObject.tag == "Coin"){
				CollectCoin(incomingCollision.gameObject);
			}
			else if((tag.Contains("RoadTrap") || tag.Contains("TrafficCar"))
			        && incomingCollision.gameObject.name != "CoinCollider"
			        && incomingCollision.gameObject.name != "Coin4(Clone)"
			        && incomingCollision.gameObject.name != "canister(Clone)")
			{
					TrafficCar car = incomingCollision.gameObject.GetComponent<TrafficCar>();
                    RoadTrap trap = incomingCollision.gameObject.GetComponent<RoadTrap>();
					
					if(tag.Contains("RoadTrap"))
					{	
						// Anything tagged as a road trap always counts as a crash, whatever the
						// speed.
						PlayerCarCollision.instance.CarCrash(incomingCollision.gameObject);
					}
					else if(car != null)
					{
						// Hitting a car other than the one being pushed aside ends the push.
						if(car != removingCar)
						{
							removingTrafficCar = false;
						}
						//if crashing with backwards car or giantPylone
						if(car.backward || trap != null){
							PlayerCarCollision.instance.CarCrash(car, incomingCollision.contacts[0].point);
						}else{
							// Below 60 contact is soft. From 60 to 80 it is soft unless the
							// throttle is held (and not auto-acceleration with brakes) while
							// steering beyond ±0.25. From 80 up it is a crash. Example: speed 70,
							// throttle on, turnValue 0.3 gives a crash.
							if(currentSpeed < 60){
								PlayerCarCollision.instance.CarCollision(car);
								car.PlayerCollisionSlow();
							}else if(currentSpeed < 80){
								if(!isThrottleOn || (autoAcceleration && isBrakesOn)){
									PlayerCarCollision.instance.CarCollision(car);
									car.PlayerCollisionSlow();
								}else{
									if(turnValue < -0.25f || turnValue > 0.25f)
									{
										PlayerCarCollision.instance.CarCrash(car, incomingCollision.contacts[0].point);
										car.PlayerCollisionFast();
									}else{
										PlayerCarCollision.instance.CarCollision(car);
										car.PlayerCollisionSlow();
									}
								}
							}else{
								PlayerCarCollision.instance.CarCrash(car, incomingCollision.contacts[0].point);
								car.PlayerCollisionFast();
							}
						}
					}
					// Returning here keeps a traffic or trap contact from also reaching the pickup
					// branches below.
					return;
			}
			else if(incomingCollision.gameObject.tag == "Coin2"){
				
				Coin coin = incomingCollision.collider.gameObject.GetComponent<Coin>();
				
				// The collected flag keeps a coin from counting twice. The Basic counter grows
				// only before any continue, and the Video counter only after a video continue.
				if(!coin.collected){
					coin.CoinCollected();
					GameController.instance.stars10++;
					
					if(GameController.instance.continueCounter == 0){
						GameController.instance.stars10Basic++;
					}else if(GameController.instance.videoContinue){
						GameController.instance.stars10Video++;
					}
					
					GameController.instance.coin2Collected++;
				}
			}else if(incomingCollision.gameObject.tag == "Coin3"){
				Coin coin = incomingCollision.collider.gameObject.GetComponent<Coin>();
				if(!coin.collected){
					coin.CoinCollected();
					ShopManager.instance.CreditPremiumBalance(1);
					GameController.instance.coin3Collected++;
					
					if(GameController.instance.continueCounter == 0){
						GameController.instance.coin3CollectedBasic++;
					}else if(GameController.instance.videoContinue){
						GameController.instance.coin3CollectedVideo++;
					}
				}
			}else if(incomingCollision.gameObject.tag == "Coin4"){
				
				// Tries a FloatingLetter first and falls back to a Coin4 component, also when the
				// letter was already collected.
				FloatingLetter letter = incomingCollision.collider.gameObject.GetComponent<FloatingLetter>();
				
				if(letter != null && !letter.collected){
					letter.LetterCollected();
					GameController.instance.coin4Collected++;
					
					WordProgress.instance.CollectLetter();
				}else{					
					Coin4 coin4 = incomingCollision.collider.gameObject.GetComponent<Coin4>();
					
					if( coin4 != null && !coin4.collected){
						GameController.instance.coin4Collected++;
						
						coin4.LetterCollected();
						WordProgress.instance.CollectLetter();
					}
				}
				
			}else if(incomingCollision.gameObject.tag == "Fuel"){
				Coin coin = incomingCollision.collider.gameObject.GetComponent<Coin>();
				if(!coin.collected){
					coin.CoinCollected();
					
					// Fuel adds canisterCapacity seconds of game time, capped at startMaxTime.
					GameController.instance.gameTime += GameController.instance.canisterCapacity;
					
					if(GameController.instance.gameTime > GameController.instance.startMaxTime){
						GameController.instance.gameTime = GameController.instance.startMaxTime;
					}
				}
			}else if(tag.Contains("Shadow") && !inHeliLight){
				onShadow = true;
				
				PlayerCarColor.instance.StopCoroutine("HideShadow");
				PlayerCarColor.instance.StartCoroutine("ShowShadow");
			}
			else if(tag.Contains("HeliLight")){
				inHeliLight = true;
				
				PlayerCarColor.instance.StopCoroutine("HideShadow");
				PlayerCarColor.instance.StopCoroutine("ShowShadow");
				PlayerCarColor.instance.StopCoroutine("HideHeliLight");
				PlayerCarColor.instance.StartCoroutine("ShowHeliLight");
			}else if(tag.Contains("Oil")){
				SoundManager.instance.PlayOilSound();
				// Disabling the collider makes each oil patch apply once.
				incomingCollision.collider.enabled = false;
				
				float speedLimit;
				
				if(oilBraking != 0){
					speedLimit = currentSpeed - (currentSpeed * (1f - oilBrakingMain) * oilBraking);
				}else{
					speedLimit = currentSpeed - (currentSpeed * (1f - oilBrakingMain));
				}
				
				// Oil can lower speed to first gear's minimum but not below it; the gear is then
				// re-picked for the new speed.
				if(speedLimit < gears [0].minVel){
					currentSpeed = gears [0].minVel;
				}else{
					currentSpeed = speedLimit;
				}
				
				UpdateGear();
				
				// Restarting the coroutine restarts the overlay fade at full alpha.
				StopCoroutine("ShowOil");
				StartCoroutine("ShowOil");
			}
		}
		
		/// <summary>
		/// Counts a star once per coin, using the same basic/video split as the other pickups.
		/// </summary>
		public void CollectCoin(GameObject nearCoin){
					Coin coin = nearCoin.GetComponent<Coin>();
				
				if(!coin.collected){
					coin.CoinCollected();
					GameController.instance.stars++;
					
					if(GameController.instance.continueCounter == 0){
						GameController.instance.starsBasic++;
					}else if(GameController.instance.videoContinue){
						GameController.instance.starsVideo++;
					}
					
				}

		}
		
		private void SetOilObjectsActive(bool active)
		{
			foreach (GameObject go in GameInterface.instance.oil) {
				go.SetActive (active);
			}
		}
		
		/// <summary>
		/// Alpha falls from 1 by 0.02 every 0.1 s, so the fade takes about 5 seconds. The overlay
		/// objects stay active until HideOil turns them off.
		/// </summary>
		private IEnumerator ShowOil()
		{
			SetOilObjectsActive (true);
			
			float alpha;
			alpha = 1f;
			
			if(GameInterface.instance.oilMat.GetFloat("_Alpha") < 1){
				GameInterface.instance.oilMat.SetFloat("_Alpha", 1f);
			}
			
			while(alpha > 0)
			{
				GameInterface.instance.oilMat.SetFloat("_Alpha", alpha);
				
				alpha -= 0.02f;
				
				if(alpha < 0){
					alpha = 0;
				}
				yield return new WaitForSeconds(0.1f);
			}
			
			yield return null;
		}
		
		public void HideOil()
		{
			GameInterface.instance.oilMat.SetFloat("_Alpha", 0);
			
			SetOilObjectsActive (false);
		}
		
		/// <summary>
		/// Exit matches tags exactly, while entry uses Contains. The colour changes are delayed 0.1
		/// s through Invoke on PlayerCarColor.
		/// </summary>
		private void OnCollisionExit (Collision incomingCollision)
		{
			if(incomingCollision.collider!=null){
				string tag = incomingCollision.collider.tag;
				if(tag == "Shadow"){
					onShadow = false;
					PlayerCarColor.instance.Invoke("ExitShadow", 0.1f);
				}else if(tag == "HeliLight"){
					inHeliLight = false;
					PlayerCarColor.instance.Invoke("ExitHeliLight", 0.1f);
				}
			}
		}
		
		/// <summary>
		/// Plays the sound once; Update re-arms it only after the turn eases to 0.2 or below.
		/// </summary>
		private void SharpTurn()
		{
			sharpTurn = true;
			SoundManager.instance.PlaySharpTurnSound();
		}
		
		/// <summary>
		/// Guarded by the nitro flag. Gear times are rebuilt from baseTimeToMax, so turbo and nitro
		/// factors multiply the base value once.
		/// </summary>
		public void StartNitro(){
			if(!nitro){
				nitro = true;
				
				for(int i = 0; i < gears.Length; i++){
					gears[i].timeToMax = baseTimeToMax[i] * turboTimeToMax * GameParameters.instance.nitroTimeToMaxMod;
				}
				
				changeGearTime = GameParameters.instance.nitroTimeToChangeGear;
				
				StopCoroutine("NitroCoor");
				StartCoroutine("NitroCoor");
				
				StopCoroutine("StopNitroCam");
				StartCoroutine("StartNitroCam");
				
				for(int i = 0; i < nitroFlame.Length; i++){
					nitroFlame[i].SetActive(true);
				}
			}
		}
		
		/// <summary>
		/// Unguarded: restores turbo-only gear times and normal gear-change time, and restarts
		/// NitroCoor, which with nitro false lowers top speed back down.
		/// </summary>
		public void StopNitro(){
			for(int i = 0; i < gears.Length; i++){
				gears[i].timeToMax = baseTimeToMax[i] * turboTimeToMax;
			}
			
			changeGearTime = GameParameters.instance.timeToChangeGear;
			
			nitro = false;
			
			StopCoroutine("NitroCoor");
			StartCoroutine("NitroCoor");
			
			StopCoroutine("StartNitroCam");
			StartCoroutine("StopNitroCam");
			
			for(int i = 0; i < nitroFlame.Length; i++){
				nitroFlame[i].SetActive(false);
			}
		}
		
		/// <summary>
		/// Widens the field of view by 0.1 every 0.01 s up to 47 (42 in police mode), then shakes
		/// the camera without end until StopNitro stops this coroutine.
		/// </summary>
		private IEnumerator StartNitroCam(){
			float newFOV;
			
			if(GameController.instance.policeMode){
				newFOV = 42;
			}else{
				newFOV = 47;
			}
			
			nitroShake.SaveStartPos();
			
			while(GameController.instance.carCamera.camera.fieldOfView < newFOV)
			{ 
				GameController.instance.carCamera.camera.fieldOfView += 0.1f;
				nitroShake.StartShake(0.004f, 0, 0, false);
				yield return new WaitForSeconds(0.01f);
			}
			
			while(true){
				nitroShake.StartShake(0.004f, 0, 0, false);
				yield return new WaitForSeconds(0.04f);
			}
		}
		
		/// <summary>
		/// Narrows the field of view back to 45 (40 in police mode) in steps of 0.1.
		/// </summary>
		private IEnumerator StopNitroCam(){
			float newFOV;
			
			if(GameController.instance.policeMode){
				newFOV = 40;
			}else{
				newFOV = 45;
			}
			
			while(GameController.instance.carCamera.camera.fieldOfView > newFOV)
			{ 
				GameController.instance.carCamera.camera.fieldOfView -= 0.1f;
				yield return new WaitForSeconds(0.01f);
			}
			
			yield return null;
		}
		
		public void SaveShakeStartPos(){
			nitroShake.SaveStartPos();
		}
		
		/// <summary>
		/// With nitro on, raises top gear maxVel by 1.7 every 0.1 s to the nitro target, then sets
		/// it exactly. Example: maxVelCpy 200, mod 1.2, no turbo gives 240, about 24 steps. With
		/// nitro off it lowers while the car is still faster than normal top speed, then snaps to
		/// the normal top speed.
		/// </summary>
		private IEnumerator NitroCoor(){
			float currentMaxSpeed;
			
				currentMaxSpeed = maxVelCpy * GameParameters.instance.nitroMaxSpeedMod + turboMaxSpeed;
			
			if(nitro){
				while(gears [gears.Length - 1].maxVel < currentMaxSpeed){
					gears [gears.Length - 1].maxVel += 1.7f;
					yield return new WaitForSeconds(0.1f);
				}
				
				gears [gears.Length - 1].maxVel = currentMaxSpeed;
			}else{
				while(gears [gears.Length - 1].maxVel > maxVelCpy + turboMaxSpeed && currentSpeed > maxVelCpy + turboMaxSpeed){
					gears [gears.Length - 1].maxVel -= 1.7f;
					yield return new WaitForSeconds(0.1f);
				}
				
				gears [gears.Length - 1].maxVel = maxVelCpy + turboMaxSpeed;
			}
		}

		/// <summary>
		/// Walks spotsNum + 1 evenly spaced z points from 8.2 down to -8.2 (step 1.025 for 16
		/// spots) and returns the nearest one on the side the car is turning toward, as PosDif
		/// judges it. If turnValue is 0, or no point lies on that side, the result is 0.
		/// </summary>
		public float GetSteerPos(float posZ)
		{
			float currentMin = float.MaxValue;
			float nearPoint = 0;
			float distance;
			
			float spotStep = 16.4f / spotsNum;

			float currentPoint = 8.2f;
			for(int i = 0; i <= spotsNum; i++){
				distance = PosDif(currentPoint, posZ, currentMin);
				if(distance < currentMin) {
					currentMin = distance;
					nearPoint = currentPoint;
				}
				currentPoint -= spotStep;
			}

			return nearPoint;
		}
		
		/// <summary>
		/// Returns the absolute gap when it beats currentMin and the point lies on the turning
		/// side: at or above posZ for negative turnValue, at or below for positive. Otherwise it
		/// returns currentMin, so the caller's strict comparison fails.
		/// </summary>
		private float PosDif(float nearPoint, float currentPosZ, float currentMin)
		{
			float difPos;
			float result = float.MaxValue;
			
			if(nearPoint - currentPosZ < 0){
				difPos = - (nearPoint - currentPosZ);
			}else{
				difPos = nearPoint - currentPosZ;
			}
			
			if(difPos < currentMin
			   && (turnValue < 0f && currentPosZ <= nearPoint || turnValue > 0f && currentPosZ >= nearPoint)){
					currentMin = difPos;
					result = difPos;
			}else{
				result = currentMin;
			}
			
			return result;
		}

		private void Update ()
		{
			currentGameController = GameController.instance;
			
			// Running out of game time triggers the same EMP slow-down once, since empHit is set
			// here.
			if(currentGameController != null && currentSpeed >= 0 && currentGameController.gameTime <= 0 && !empHit)
			{
				if(currentGameController.nitro){
					currentGameController.nitro = false;
					
					currentGameController.nitroReady = true;
					currentGameController.NitroOff();
				}
				empHit = true;
				StartCoroutine ("EmpHitCor");
			}
			
			
			// While the game is over, resetting, paused or starting, nothing moves and the body
			// rotators are stopped.
			if(currentGameController.gameOver || currentGameController.carResetting || currentGameController.isPaused || currentGameController.starting)
			{
				setRotationBody.speed = 0;
				setRotationGlass.speed = 0f;
				return;
			}

			// The camera mode selects which GUI tuning set drives steering and side speed.
			if(!CamTest.instance.cam3){
				maxTurn = currentGameController.maxTurn1_GUI;
				turnSpeed2 = currentGameController.turnSpeed2_1GUI;
				moveSideSpeed = currentGameController.moveSideSpeed1_GUI;
				deadZone = 0.03f;
				turnToZeroSpeed = currentGameController.turnToZeroSpeed1_GUI;
				speedMod = currentGameController.speed_GUI;
			}else{
				maxTurn = currentGameController.maxTurn2_GUI;
				turnSpeed2 = currentGameController.turnSpeed2_2GUI;
				moveSideSpeed = currentGameController.moveSideSpeed2_GUI;
				deadZone = 0.03f;
				turnToZeroSpeed = currentGameController.turnToZeroSpeed2_GUI;
				speedMod = currentGameController.speed_GUI2;
			}
			if (tiltSteering) {
				rawInput = gyro.currentInput;

				// Example: tiltSensitivity 0.5 gives (20 + 40) / 100 = 0.6.
				sensitivity = (20f + 0.8f * (Global.tiltSensitivity * 100f)) / 100f;					
				
				if (Mathf.Abs (rawInput) < deadZone) {
					turnValue = 0;
				} else {
					turnValue = rawInput;
					if(turnValue < 0){
						// Inputs outside the dead zone are pulled slightly toward zero. Example:
						// rawInput 0.5 with deadZone 0.03 loses 0.003 and becomes 0.497, before
						// sensitivity and the ±maxTurn clamp.
						turnValue += ((1f - rawInput) * deadZone) / 5f;
					}else if(turnValue > 0){
						turnValue -= ((1f - rawInput) * deadZone) / 5f;
					}
					
					turnValue = turnValue * sensitivity * currentGameController.tiltVal_GUI;
					
					if (turnValue < -maxTurn) {
						turnValue = -maxTurn;
					}
					if (turnValue > maxTurn) {
						turnValue = maxTurn;
					}
				}
			}else if (padSteering){
				// Eases toward the pad target; at 60 fps the factor is about 0.13 of the remaining
				// gap per frame.
				steeringValue = Mathf.Lerp(lastPadSteeringValue, padSteeringValue, Time.deltaTime * 8f);
				
				lastPadSteeringValue = steeringValue;
				
				if (Mathf.Abs (steeringValue) < deadZone) {
					turnValue = 0;
				} else {
					turnValue = steeringValue;
					if(turnValue < 0){
						turnValue += ((1f - steeringValue) * deadZone) / 5f;
					}else if(turnValue > 0){
						turnValue -= ((1f - steeringValue) * deadZone) / 5f;
					}
					
					turnValue = turnValue;

					if (turnValue < -maxTurn) {
						turnValue = -maxTurn;
					}
					if (turnValue > maxTurn) {
						turnValue = maxTurn;
					}
				}
			}else if (turnToZero) {
				// Returns the wheel to centre from either side and stops exactly at 0.
				bool turningRight = turnValue>0;
				if(turningRight)
				{
					turnValue = turnValue - Time.deltaTime * turnSpeed2;
					if(turnValue <= 0)
					{
						turnValue = 0;
						turnToZero = false;
					}
				}
				else
				{
					turnValue = turnValue + Time.deltaTime * turnSpeed2;
					if(turnValue >= 0)
					{
						turnValue = 0;
						turnToZero = false;
					}
				}	
			}
			
			// Braking takes priority: while braking, acceleration is stopped and never started.
			if (!braking && isBrakesOn) {
				StartBraking ();
			} else if (braking && !isBrakesOn) {
				StopBraking ();
			}
			if(!braking)
			{
				if(!accelerating)
				{
					if(isThrottleOn || autoAcceleration)
					{
						StartAcceleration();
					}
				}

				if(accelerating)
				{   
					// Manual mode stops when the throttle is released; auto mode stops only while
					// brakes are held.
					if((!autoAcceleration && !isThrottleOn) || (autoAcceleration && isBrakesOn))
					{
						StopAcceleration();
					}
				}
			}
			else if(accelerating)
			{
				StopAcceleration();
			}
			if (isMoving) {
                //add timer for overtakes
                OverTake.instance.overTakingTime -= Time.deltaTime;
                
				if(!Global.tutorial){
					OverTake.instance.CheckCloseOverTake(carCollider, currentSpeed);
				}
                
				if (braking) {
					breakTime += Time.deltaTime;
					
					if(breakTime > brakeController.timeToMax){
						breakTime = brakeController.timeToMax;
					}
					currentSpeed = GetCurrentSpeed ();
					
					// Falling below the gear's minimum steps down one gear per frame; in first
					// gear speed is clamped at the minimum instead.
					if(currentSpeed < gears [gearIndex].minVel){
						if(gearIndex > 0){
							gearIndex--;
						}else{
							currentSpeed = gears[gearIndex].minVel;
						}
					}
				} else if (accelerating) {	
					// At or above top speed, curve progress is pinned to its end.
					if (currentSpeed >= gears[gears.Length - 1].maxVel) {
						currentAccelerationTime = 1;
					}
					
					// During the gear-change pause speed is frozen. When it ends the car shifts up
					// only if still at the top of the gear, and progress restarts at 0 on the new
					// gear's curve.
					if (gearTime > 0) {
						gearTime -= Time.deltaTime;
						if (gearTime <= 0 && currentSpeed >= gears [gearIndex].maxVel) {
							gearIndex = gearIndex + 1;
							currentAccelerationTime = 0;
						}
					} else {
						currentSpeed = GetCurrentSpeed ();
						
						// Clamps to the gear's maximum and starts the gear-change pause, except in
						// the top gear.
						if (currentSpeed >= gears [gearIndex].maxVel) {
							currentSpeed = gears [gearIndex].maxVel;
							if(gearIndex < gears.Length - 1){
								gearTime = changeGearTime;
							}
						}
					}
				
					if (currentSpeed > maxSpeedInGame) {
						maxSpeedInGame = currentSpeed;
					}
				} else {
					currentSpeed = GetCurrentSpeed ();
				
					if(currentSpeed < gears [gearIndex].minVel){
						if (gearIndex > 0) {
							gearIndex--;
						} else {
							currentSpeed = gears[gearIndex].minVel;
						}
					}
				}
			
				// While pushing a traffic car aside, the player copies its speed and keeps a fixed
				// x offset behind it. This ends when that car is gone.
				if (removingTrafficCar)
				{
					if(removingCar != null)
					{
						currentSpeed = removingCar.currentSpeed;
						playerTr.position = new Vector3(removingCar.transform.position.x - dist, 
						                                playerTr.position.y,
						                                playerTr.position.z);
					}else{
						removingTrafficCar = false;
					}
				}

				// Steering further into a barrier already touched is cancelled.
				if(barierCollision == BarierCollision.right && turnValue > 0){
					turnValue = 0;
				}else if(barierCollision == BarierCollision.left && turnValue < 0){
					turnValue = 0;
				}
				
				// Above speed 100 the sharp-turn sound fires when the absolute turn passes 0.8 and
				// re-arms at 0.2 or below. At 100 or less it is always re-armed.
				if(currentSpeed > 100){
					if(!sharpTurn){
						if(Mathf.Abs(turnValue) > 0.8f){
							SharpTurn();
						}
					}else{
						if(Mathf.Abs(turnValue) <= 0.2f){
							sharpTurn = false;
						}
					}
				}else{
					sharpTurn = false;
				}
				
				// Sideways distance for this frame; turnSpeed and backward come from the base
				// class, and backward flips the sign.
				sideMove = turnValue * turnSpeed * moveSideSpeed 
					* (backward ? -1 : 1) * Time.deltaTime * speedMod;
				
				rotationChange = 1;
				
				// If sideways travel would exceed forward travel this frame, it is capped at 70%
				// of forward travel, and rotationChange scales the visual yaw by the same ratio.
				// Example: forward 1.0 and sideMove 2.0 give sideMove 0.7 and rotationChange 0.35.
				if(sideMove > Global.GetUnitySpeed(currentSpeed) * Time.deltaTime 
				   || sideMove < -Global.GetUnitySpeed(currentSpeed) * Time.deltaTime){
					rotationChange = Global.GetUnitySpeed(currentSpeed) * Time.deltaTime * 0.7f / sideMove;
					if(rotationChange < 0){
						rotationChange = -1f * rotationChange;
					}	
					if(sideMove < 0){
						sideMove = -Global.GetUnitySpeed(currentSpeed) * Time.deltaTime * 0.7f;
					}else{
						sideMove = Global.GetUnitySpeed(currentSpeed) * Time.deltaTime * 0.7f;
					}
				}
				playerTr.Translate(new Vector3(sideMove,
				                               0,
				                               Global.GetUnitySpeed (currentSpeed) * Time.deltaTime));
				// The root always faces 90 or 270 degrees. Steering yaw is shown only on carAll,
				// and that update is skipped if the angle is NaN.
				playerTr.rotation = Quaternion.Euler (0.0f, (backward ? 270 : 90), 0.0f);
				
				if(!float.IsNaN(turnValue * turnSpeed * rotationChange + (backward ? 270 : 90)))
				{
				carAll.rotation = Quaternion.Euler (
					carAll.rotation.x,
					turnValue * turnSpeed * rotationChange + (backward ? 270 : 90),
					carAll.rotation.z);
				}
				// The margin is 10% of the collider's x size. Track 0's left line is the upper z
				// limit and the last track's right line the lower limit. On contact the car is
				// placed inside the limit, loses 20% of its speed, re-picks its gear and plays the
				// sound.
				barrierMarginFactor = 0.1f;
				if(barierCollision == BarierCollision.none)
				{
					if(playerTr.position.z + carCollider.bounds.size.x * barrierMarginFactor >= currentGameController.tracks[0].leftLine.transform.position.z)
					{
						pos=playerTr.position;
						pos.z = currentGameController.tracks[0].leftLine.transform.position.z 
							- carCollider.bounds.size.x * barrierMarginFactor;
						playerTr.position=pos;
						currentSpeed *= 0.8f;
						UpdateGear();
						if(barierCollision == BarierCollision.none){
							SoundManager.instance.PlayCollisionSound();
						}
						barierCollision = BarierCollision.left;
					}
					else if(playerTr.position.z - carCollider.bounds.size.x * barrierMarginFactor <= currentGameController.tracks[currentGameController.tracks.Length - 1].rightLine.transform.position.z)
					{
						pos=transform.position;
						pos.z = currentGameController.tracks[currentGameController.tracks.Length - 1].rightLine.transform.position.z
							+ carCollider.bounds.size.x * barrierMarginFactor;
						playerTr.position=pos;
						currentSpeed *= 0.8f;
						UpdateGear();
						if(barierCollision == BarierCollision.none){
							SoundManager.instance.PlayCollisionSound();
						}
						barierCollision = BarierCollision.right;
					}
				}
				else if(barierCollision == BarierCollision.left)
				{
					// Pinned on the left: contact is released once 0.4 units clear; otherwise,
					// while not steering away (turnValue 0 or below), the car is held at the
					// limit.
					if(playerTr.position.z + carCollider.bounds.size.x * barrierMarginFactor < currentGameController.tracks[0].leftLine.transform.position.z - 0.4f)
					{
						barierCollision = BarierCollision.none;
					}
					else if(turnValue <= 0)
					{
						pos=playerTr.position;
						pos.z = currentGameController.tracks[0].leftLine.transform.position.z 
							- carCollider.bounds.size.x * barrierMarginFactor;
						playerTr.position=pos;
					}
				}
				else {
					// Same release and hold for the right side, where steering away means a
					// negative turnValue.
					if(playerTr.position.z - carCollider.bounds.size.x * barrierMarginFactor >
					    currentGameController.tracks[currentGameController.tracks.Length - 1].rightLine.transform.position.z + 0.4f)
					{
						barierCollision = BarierCollision.none;
					}
					else if(turnValue >= 0)
					{
						pos=playerTr.position;
						pos.z = currentGameController.tracks[currentGameController.tracks.Length - 1].rightLine.transform.position.z
							+ carCollider.bounds.size.x * barrierMarginFactor;
						playerTr.position=pos;
					}
				}
				
				// wheelRotate selects which local axis the wheels spin around.
				foreach (Transform wheel in wheelObjs) {
					if(!wheelRotate){
						wheel.Rotate (wheelSpeed * Time.deltaTime, 0, 0);
					}else{
						wheel.Rotate (0, 0, wheelSpeed * Time.deltaTime);
					}
				}
				
				UpdateRPM ();
				RotateCar ();
				
				// repairing is cleared 3.2 s later by ChangeRepairing; repairChangeInvoked keeps
				// the Invoke from being queued again every frame.
				if(!currentGameController.gameOver && repairing && !repairChangeInvoked)
				{
					Invoke ("ChangeRepairing", 3.2f);
					repairChangeInvoked = true;
				}
			
				setRotationBody.speed = currentSpeed;
				setRotationGlass.speed = currentSpeed;
			}
		}

		private void ChangeRepairing()
		{
			repairing = false;
			repairChangeInvoked = false;
		}
		//End of Update
		private void RotateCar()
		{
			if (isBrakesOn) {
					Vector3 rot = carBody.transform.localEulerAngles;
					if (rot.x > 180) {
						rot.x -= 360;
					}
					rot.x += Time.deltaTime * maxRotFB / rotTimeB;
					if (rot.x > maxRotFB) {
						rot.x = maxRotFB;
					}
					carBody.transform.localEulerAngles = rot;
			} else {
				if((isThrottleOn || autoAcceleration) && gearTime <= 0 && GameController.instance.gameTime > 0){
						Vector3 rot = carBody.transform.localEulerAngles;
						if (rot.x > 180) {
							rot.x -= 360;
						}
						rot.x -= Time.deltaTime * maxRotFB / rotTimeF;
						if (rot.x < -maxRotFB) {
							rot.x = -maxRotFB;
						}
						carBody.transform.localEulerAngles = rot;
				}else{
					Vector3 rot = carBody.transform.localEulerAngles;
					if (rot.x > 180) {
						rot.x -= 360;
					}
					if (rot.x < 0) {
						rot.x += Time.deltaTime * maxRotFB / rotTimeF * 0.7f;
						
						if (rot.x > 0) {
							rot.x = 0;
						}
					} else if (rot.x > 0) {
						rot.x -= Time.deltaTime * maxRotFB / rotTimeB * 0.7f;
						if (rot.x < 0) {
							rot.x = 0;
						}
					} 
					
					carBody.transform.localEulerAngles = rot;
				}
			}
			
			if (turnValue != 0) {
				
				// Roll is capped in proportion to speed and reaches its full amount at 100.
				// Example: speed 50 with maxRotLR 4 caps roll at 2 degrees.
				float rollSpeedFactor = currentSpeed / 100;
				if(rollSpeedFactor > 1){
					rollSpeedFactor = 1;
				}
				
				Vector3 rot = carBody.transform.localEulerAngles;
				
				if (rot.z > 180) {
					rot.z -= 360;
				}
				
				if (turnValue > 0) {
					rot.z += Time.deltaTime * maxRotLR / rotTimeLR;
					if (rot.z > maxRotLR * rollSpeedFactor) {
						rot.z = maxRotLR * rollSpeedFactor;
					}
				} else {
					rot.z -= Time.deltaTime * maxRotLR / rotTimeLR;
					if (rot.z < -maxRotLR * rollSpeedFactor) {
						rot.z = -maxRotLR * rollSpeedFactor;
					}
				}
				
				carBody.transform.localEulerAngles = rot;
			} else {
				Vector3 rot = playerTr.localEulerAngles;
				Vector3 rot2 = carBody.transform.localEulerAngles;
				
					if (rot2.z > 180) {
						rot2.z -= 360;
					}
				
					// With no steering, roll eases back to 0 at 70% of the roll rate.
					if (rot2.z < 0) {
						rot2.z += Time.deltaTime * maxRotLR / rotTimeLR * 0.7f;
						if (rot2.z > 0) {
							rot2.z = 0;
						}
					} else if (rot2.z > 0) {
						rot2.z -= Time.deltaTime * maxRotLR / rotTimeLR * 0.7f;
						if (rot2.z < 0) {
							rot2.z = 0;
						}
					}
					if (rot.y < 90) {
						rot.y += Time.deltaTime * maxCarRot / rotTimeLR * 0.7f;
						
						if (rot.y > 90) {
							rot.y = 90;
						}
					} else if (rot.y > 90) {
						rot.y -= Time.deltaTime * maxCarRot / rotTimeLR * 0.7f;
						
						if (rot.y < 90) {
							rot.y = 90;
						}
					}
				carBody.transform.localEulerAngles = rot2;
			}
		}
		
		void LateUpdate ()
		{
		}
		
		/// <summary>
		/// Places the car at the centre of the player's track, back in first gear at its minimum
		/// speed, and restarts the engine sound.
		/// </summary>
		private void RestartCar()
		{
			canTurn = true;
			playerTr.position = new Vector3(playerTr.position.x, 
			                             0, 
			                             GameController.instance.tracks[GameController.instance.GetPlayerTrack()].GetCenter());
			currentSpeed = gears[0].minVel;
			gearIndex = 0;
			currentAccelerationTime = 0;
			
			blinkCount = 0;
			removingTrafficCar = false;
			
			GameController.instance.carResetting = false;
			
			EngineSoundController.instance.StartEngine (1000.0f);
		}
		
		/// <summary>
		/// Restarts at 4% above GameController.startSpeed (100 gives 104) and picks the first gear
		/// whose band contains it, treating maxVel as exclusive; with no match it stops at the top
		/// gear.
		/// </summary>
		public void LateRestartCar()
		{
			canTurn = true;
			
			gearIndex = 0;
			
			float startSpeed = GameController.instance.startSpeed * 1.04f;
			
			currentSpeed = startSpeed;
			
			while((!(gears [gearIndex].minVel <= startSpeed) || !(gears [gearIndex].maxVel > startSpeed)) && gearIndex < (gears.Length - 1)){
				gearIndex++;
			}
			
			currentAccelerationTime = 0;
			
			blinkCount = 0;
			removingTrafficCar = false;
			
			GameController.instance.carResetting = false;
			
			EngineSoundController.instance.StartEngine (1000.0f);
		}
		
		private void StartCar()
		{
			gameObject.SetActive(true);
		}
		
		/// <summary>
		/// Toggles every child of the car each 0.2 s for four toggles in all, so the children end
		/// in the state they started in; the restart methods reset blinkCount.
		/// </summary>
		private void Blink()
		{
			show = !show;
			for(int i = 0;i < playerTr.childCount; i++)
					{
						playerTr.GetChild(i).gameObject.SetActive(show);
					}
			
			if(++blinkCount < 4){
				Invoke ("Blink", 0.2f);
			}
		}
		
		/// <summary>
		/// Plain holder for the extents filled by SetBounds.
		/// </summary>
		public class ColliderBounds
		{
			public float maxX;
			public float minX;
			public float maxY;
			public float minY;
			public float maxZ;
			public float minZ;
			
		}
		
		/// <summary>
		/// Which outer track line the car is touching, if any.
		/// </summary>
		private enum BarierCollision
		{
			none,
			left,
			right
		}

	}
