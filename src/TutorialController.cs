/*
 * Runs the in-game driving tutorial as a numbered step machine: steering (1 tilt or 2 buttons),
 * accelerating (3), braking (4), fuel (5) and finish (6), plus paused police hints for the radar
 * (7 to 9) and the EMP (10). Most Show methods set step, spawn obstacles, set the hint text and
 * arrows, and schedule the next stage with Invoke or coroutines. LateUpdate compares the player's
 * x with a tracked obstacle x to decide when a stage is passed or must restart, and PlayerCrash
 * restarts the current stage. Hints are hidden through HideAllHints, whose delay travels through
 * currentDelay. Police hints freeze Time.timeScale, so their timers count real time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialController : MonoBehaviour
{
    /// <summary>
    /// Set in Start and cleared in OnDestroy, so it is null before this component has started.
    /// </summary>
    public static TutorialController instance;

    public GameObject choseSteeringPopup;

    /// <summary>
    /// Current stage: 0 before steering is chosen, 1 tilt steering, 2 button steering, 3
    /// accelerate, 4 brake, 5 fuel, 6 finished, 7 to 9 radar hints, 10 EMP hint; LateUpdate,
    /// PlayerCrash and ShowTutorialArrow all switch on it.
    /// </summary>
    public int step;
    /// <summary>
    /// Sub-stage of step 4: 0 while waiting for the opening, 1 once the green quads appear, then
    /// raised by ShowBrakeGreenSlow and ShowBrakeNitro; values 2 and 3 enable the pass or
    /// fall-behind check in LateUpdate.
    /// </summary>
    public int brakeStep;

    public GameObject steeringButtonsSelect;
    public GameObject steeringButtonsSelected;
    public GameObject steeringTiltSelect;
    public GameObject steeringTiltSelected;

    public GameObject steeringChoose;
    public GameObject steeringChooseLock;

    public GameObject tiltAnim;

    /// <summary>
    /// 0 means buttons and 1 means tilt; the saved preference uses the opposite values (buttons 1,
    /// tilt 0).
    /// </summary>
    public int steeringType;

    public GameObject hint;
    public TextMesh hintText;

    /// <summary>
    /// Indexed by ShowObstacle: 0 steering block, 1 accelerate car, 2 to 5 the four brake cars, so
    /// at least six entries are needed.
    /// </summary>
    public GameObject[] obstacle;

    /// <summary>
    /// Indexed by ShowTutorialArrow from 0 to 9; HideTutorialArrow touches every slot, so none may
    /// be null.
    /// </summary>
    public GameObject[] tutorialArrow;

    #region BrakeTutorial
    public GameObject[] brakeGreenQuad;
    public GameObject brakeRedQuad;
    /// <summary>
    /// ShowObstacle(2) replaces this with the text child of the spawned red quad; it is shown while
    /// the player drives faster than 40 during brakeStep 0.
    /// </summary>
    public GameObject brakeText;
    /// <summary>
    /// Carries the delay into HideAllHintsCor, which is started by name with no argument.
    /// </summary>
    public float currentDelay;

    private GameObject currentBrakeRedQuad;
    #endregion

    /// <summary>
    /// The four cars of the brake stage, one per track 0 to 3; ShowBrake destroys any that are left
    /// before spawning new ones.
    /// </summary>
    private GameObject[] brakeObstacles = new GameObject[4];

    private GameObject currentObstacle;
    /// <summary>
    /// Tracked x of the current obstacle; for moving cars LateUpdate advances it by speed times
    /// deltaTime instead of reading the car's transform.
    /// </summary>
    private float currentObstacleX;

    private GameObject[] currentBrakeGreenQuad = new GameObject[3];
    /// <summary>
    /// Seconds spent in the current brakeStep, compared with brakeFastObstacleTime and
    /// brakeFastObstacleTime2.
    /// </summary>
    private float obstacleTime;

    private float slowSpeed = 0.2f;

    /// <summary>
    /// Crashes in the current stage; sent with that stage's completion event and then reset.
    /// </summary>
    private int crashCount = 0;

    private float rotZ = 0;

    /// <summary>
    /// Lowest and highest tilt input seen during step 1; both start at 0 and can only move away
    /// from it, so a 0 left on either side means the input never went that way.
    /// </summary>
    private float gyroMin = 0;
    private float gyroMax = 0;
    private float gyroLimit = 0.4f;
    /// <summary>
    /// Degrees added per tick in TiltAnimCor; at 0.5 a swing from 0 to 20 takes 40 ticks.
    /// </summary>
    private float tiltRotSpeed = 0.5f;


    /// <summary>
    /// The brake stage's track 2 car runs at this speed while the other three run at 40; 4.5 s into
    /// brakeStep 0 the opening is shown, and 1.5 s into brakeStep 1 that car is slowed to 40.
    /// </summary>
    private float brakeFastObstacleSpeed = 46;
    private float brakeFastObstacleTime = 4.5f;
    private float brakeFastObstacleTime2 = 1.5f;


    /// <summary>
    /// Set to 1 by HideNitroArrow and reported with the braking-learned event.
    /// </summary>
    private int nitroUsed = 0;

    private GyroControl gyro;

    public GameObject pauseCollider;
    public bool lateRadarTutorial;
    public bool lateEmpTutorial;
    /// <summary>
    /// True from ShowRadarHint or ShowCrosshairHint until their closing coroutine finishes.
    /// </summary>
    bool isShowingPoliceHints;
    public bool IsShowingPoliceHints
    {
        get { return isShowingPoliceHints; }
    }

    // Use this for initialization
    void Start()
    {
        instance = this;
        
        // Step 0 and an immediate HideAllHints clear any popup or hint left visible in the scene.
        step = 0;

        HideAllHints(0);
        // Cached for LateUpdate, which reads its current input during step 1.
        gyro = GyroControl.Instance;
    }

    /// <summary>
    /// Clears the static reference so a later tutorial instance can register itself in Start.
    /// </summary>
    void OnDestroy()
    {
        instance = null;
        Destroy(gameObject.rigidbody);
        Destroy(gameObject.collider);
        Destroy(gameObject);
        Destroy(this);
    }

    /// <summary>
    /// Resets the scoring counters so the real run starts fresh; the start position becomes the
    /// car's current x, so distance is counted from here.
    /// </summary>
    public void ClearGameValues()
    {
        GameController.instance.distanceTravelled = 0;
        GameController.instance.startPlayerCarPosition = GameController.instance.playerObj.transform.position.x;
        GameController.instance.distanceOver100 = 0;
        GameController.instance.scoreWrongWay = 0;
        GameController.instance.stars = 0;
        GameController.instance.stars10 = 0;
        GameController.instance.maxSpeedDistance = 0;
        GameController.instance.policeChaseBonus = 0;
        GameController.instance.scoreOverTake = 0;
    }

    //HIDE
    public void HideAllHints(float delay)
    {
        // Any pending hide is cancelled first, so only the latest delay applies: HideAllHints(3)
        // followed by HideAllHints(0) hides at once.
        StopCoroutine("HideAllHintsCor");

        currentDelay = delay;
        StartCoroutine("HideAllHintsCor");
    }

    /// <summary>
    /// Hides only the hint, immediately, and leaves the steering popup alone; the radar and EMP
    /// coroutines use it while time is frozen.
    /// </summary>
    public void HideAllHints()
    {
        StopCoroutine("HideAllHintsCor");

        hint.SetActive(false);
    }

    public IEnumerator HideAllHintsCor()
    {
        // WaitForSeconds counts scaled time, so this does not finish while Time.timeScale is 0.
        yield return new WaitForSeconds(currentDelay);
        choseSteeringPopup.SetActive(false);
        hint.SetActive(false);
    }

	/// <summary>
	/// Turns on the arrow for the current step; steps without a case, such as 1 and 6, show none.
	/// It only turns arrows on, so most callers clear them with HideTutorialArrow first.
	/// </summary>
	public void ShowTutorialArrow()
	{
        switch(step)
        {
            case 2:
                tutorialArrow[0].SetActive(true);
                break;

            case 3:
                tutorialArrow[1].SetActive(true);
                break;

            case 4:
                #region BrakeTutorial
                // In brakeStep 0 the arrow depends on steering type (index 2 for buttons, 3 for
                // tilt); brakeStep 1 uses index 4 and later sub-stages show none.
                if (brakeStep == 0)
                {
                    if (steeringType == 0)
                    {
                        tutorialArrow[2].SetActive(true);
                    }
                    else
                    {
                        tutorialArrow[3].SetActive(true);
                    }
                }
                else if (brakeStep == 1)
                {
                    tutorialArrow[4].SetActive(true);
                }
                #endregion
                break;

            case 5: //chooseFuel
                tutorialArrow[5].SetActive(true);
                break;

            case 7: //chooseSpeedLimit
                tutorialArrow[6].SetActive(true);
                break;

            case 8: //distanceToRadar
                // With camera number 3 the radar-distance arrow uses index 8 instead of 7.
                if (CamTest.instance.camNum == 3)
                {
                    tutorialArrow[8].SetActive(true);
                }
                else
                {
                    tutorialArrow[7].SetActive(true);
                }
                break;

            // Steps 7 and 9 share arrow 6.
            case 9: //chooseSpeedLimit
                tutorialArrow[6].SetActive(true);
                break;

            case 10: //chooseEMP
                tutorialArrow[9].SetActive(true);
                break;
        }
	}

    public void HideTutorialArrow()
    {
        for (int i = 0; i < tutorialArrow.Length; i++)
        {
            tutorialArrow[i].SetActive(false);
        }
    }

    /// <summary>
    /// Restarts the current stage after a crash; steps 1 and 2 also move the car back to the centre
    /// of track 2 while keeping its x and y.
    /// </summary>
    public void PlayerCrash()
    {
        crashCount++;

        switch (step)
        {
            case 1:
                StopTiltAnim();

                HideAllHints(0);
                GameController.instance.playerObj.playerTr.position = new Vector3(GameController.instance.playerObj.playerTr.position.x, GameController.instance.playerObj.playerTr.position.y, GameController.instance.tracks[2].GetCenter());

                // On the second tilt crash, if either tilt extreme is still 0, time is frozen and
                // the no-gyro popup is shown instead of another retry.
                if (crashCount == 2 && (gyroMin == 0 || gyroMax == 0))
                {
					Time.timeScale = 0;
                    GamePopupsController.instance.ShowNoGyroPopup();
                }
                else
                {
                    ShowSteering();
                }
                break;

            case 2:
                HideAllHints(0);
                GameController.instance.playerObj.playerTr.position = new Vector3(GameController.instance.playerObj.playerTr.position.x, GameController.instance.playerObj.playerTr.position.y, GameController.instance.tracks[2].GetCenter());
                ShowSteering();
                break;

            case 3:
                HideAllHints(0);
                ShowAcc();
                break;

            // A brake-stage crash waits 1.8 s in ShowBrakeCrash before ShowBrake respawns the
            // cars.
            case 4:
                HideAllHints(0);
                ShowBrakeCrash();
                break;
        }
    }

    /// <summary>
    /// Checks stage progress every frame; once TutorialFinished clears Global.tutorial this returns
    /// at once.
    /// </summary>
    void LateUpdate()
    {
        if (!Global.tutorial)
        {
            return;
        }

        switch (step)
        {
            case 1:
                if (gyro.currentInput > gyroMax)
                {
                    gyroMax = gyro.currentInput;
                }

                if (gyro.currentInput < gyroMin)
                {
                    gyroMin = gyro.currentInput;
                }

                // The steering block does not move, so its spawn x is compared directly; being 20
                // units past it counts as avoided and starts the accelerate stage.
                if (currentObstacle != null)
                {
                    if (GameController.instance.playerObj.playerTr.position.x - currentObstacleX > 20)
                    {
                        ShowAcc();
                    }
                }
                break;

            case 2:
                if (currentObstacle != null)
                {
                    if (GameController.instance.playerObj.playerTr.position.x - currentObstacleX > 20)
                    {
                        ShowAcc();
                    }
                }
                break;

            case 3:
                // The step 3 car drives at 40, so its tracked x moves the same way. For example, a
                // player at 100 and a tracked x of 79 gives 21 > 20, so the car is overtaken; a
                // tracked x of 301 means the car got more than 200 ahead and the stage restarts.
                currentObstacleX += Global.GetUnitySpeed(40)*Time.deltaTime;
                if (GameController.instance.playerObj.playerTr.position.x - currentObstacleX > 20)
                {
                    ShowBrake();
                }
                else if (currentObstacleX - GameController.instance.playerObj.playerTr.position.x > 200)
                {
                    ShowAcc();
                }
                break;

            case 4:
                // Advanced at the fast car's starting speed for the whole stage.
                currentObstacleX += Global.GetUnitySpeed(brakeFastObstacleSpeed) * Time.deltaTime;
                #region BrakeTutorial
                if (brakeStep == 0)
                {
                    obstacleTime += Time.deltaTime;
                    // After 4.5 s in brakeStep 0, ShowBrakeGreen reveals the opening and moves to
                    // brakeStep 1.
                    if (obstacleTime > brakeFastObstacleTime)
                    {
                        ShowBrakeGreen();
                    }

                    // The brake text stays visible while the player is above 40, the speed of the
                    // other brake cars.
                    if (GameController.instance.playerObj.currentSpeed > 40)
                    {
                        if (brakeText != null)
                        {
                            brakeText.SetActive(true);
                        }
                    }
                    else
                    {
                        if (brakeText != null)
                        {
                            brakeText.SetActive(false);
                        }
                    }
                }
                else if (brakeStep == 1)
                {
                    obstacleTime += Time.deltaTime;
                    // After 1.5 s in brakeStep 1 the fast car is slowed to 40 and brakeStep moves
                    // on.
                    if (obstacleTime > brakeFastObstacleTime2)
                    {
                        ShowBrakeGreenSlow();
                    }
                }
                #endregion

                // Only at brakeStep 2 or 3: passing the tracked car by 20 completes braking, and
                // falling 200 behind restarts the stage.
                if (brakeStep > 1 && brakeStep < 4)
                {
                    if (GameController.instance.playerObj.playerTr.position.x - currentObstacleX > 20)
                    {
                        ShowFuel();
                    }

                    if (currentObstacleX - GameController.instance.playerObj.playerTr.position.x > 200)
                    {
                        ShowBrake();
                    }
                }
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Freezes time and the game interface until a steering type is picked.
    /// </summary>
    public void ShowChooseSteeringPopup()
    {
        SwrveEvents.instance.SendEvent("tutorial.gameplay.enter");

        choseSteeringPopup.SetActive(true);
        Time.timeScale = 0;
        GameInterface.instance.DisableInterface();
    }

    /// <summary>
    /// Records button steering, saves it and swaps the select and selected graphics so the tilt
    /// option can still be picked.
    /// </summary>
    public void SetSteeringKeys()
    {
        SwrveEvents.instance.SendEvent("tutorial.gameplay.steeringsChosen", "steerings", "buttons");

        steeringType = 0;
        PrefsManager.prefsContainer.steering = 1;
        PrefsManager.instance.SavePrefs();

        GameInterface.instance.EnableInterface();


        steeringChoose.SetActive(true);
        steeringChooseLock.SetActive(false);

        steeringButtonsSelect.SetActive(false);
        steeringButtonsSelected.SetActive(true);

        steeringTiltSelect.SetActive(true);
        steeringTiltSelected.SetActive(false);
    }

    public void SetSteeringTilt()
    {
        SwrveEvents.instance.SendEvent("tutorial.gameplay.steeringsChosen", "steerings", "tilt");

        steeringType = 1;
        PrefsManager.prefsContainer.steering = 0;
        PrefsManager.instance.SavePrefs();

        GameInterface.instance.EnableInterface();

        steeringChoose.SetActive(true);
        steeringChooseLock.SetActive(false);

        steeringButtonsSelect.SetActive(true);
        steeringButtonsSelected.SetActive(false);

        steeringTiltSelect.SetActive(false);
        steeringTiltSelected.SetActive(true);
    }

    /// <summary>
    /// Spawns a stage's obstacles at fixed offsets ahead of the player's x and sets currentObstacle
    /// and currentObstacleX for LateUpdate; other numbers do nothing.
    /// </summary>
    public void ShowObstacle(int obstacleNr)
    {
        switch (obstacleNr)
        {
            case 0: //Steering
                currentObstacle = Instantiate(obstacle[obstacleNr]) as GameObject;
			    // Placed 180 units ahead in the centre of track 2, where PlayerCrash also puts the
			    // player back.
			    currentObstacle.transform.position = new Vector3(GameController.instance.playerObj.playerTr.position.x+180, 0, GameController.instance.tracks[2].GetCenter());
                currentObstacle.SetActive(true);
                currentObstacle.transform.parent = null;
                currentObstacleX = currentObstacle.transform.position.x;
                break;

            case 1: //Accelerate
                currentObstacle = Instantiate(obstacle[obstacleNr]) as GameObject;
                currentObstacle.transform.position = new Vector3(GameController.instance.playerObj.playerTr.position.x + 80, 0, GameController.instance.tracks[2].GetCenter());
                currentObstacle.transform.parent = null;
                // The car drives at 40 in track 2, 80 units ahead, so the player has to go faster
                // to pass it.
                currentObstacle.GetComponent<TrafficCar>().trackIndex = 2;
                currentObstacle.GetComponent<TrafficCar>().maxSpeed = 40;
                currentObstacle.GetComponent<TrafficCar>().currentSpeed = 40;
                currentObstacle.SetActive(true);
                currentObstacleX = currentObstacle.transform.position.x;
                break;

            case 2: //Brake
                // Four cars block tracks 0 to 3 side by side; only the track 2 car is faster, and
                // it becomes currentObstacle.
                obstacleTime = 0;

                brakeObstacles[0] = Instantiate(obstacle[obstacleNr]) as GameObject;
                brakeObstacles[0].transform.position = new Vector3(GameController.instance.playerObj.playerTr.position.x + 80, 0, GameController.instance.tracks[0].GetCenter());
                brakeObstacles[0].transform.parent = null;
                brakeObstacles[0].GetComponent<TrafficCar>().trackIndex = 0;
                brakeObstacles[0].GetComponent<TrafficCar>().maxSpeed = 40;
                brakeObstacles[0].GetComponent<TrafficCar>().currentSpeed = 40;
                brakeObstacles[0].SetActive(true);

                // The red quad is placed 68 ahead of the player and parented to the track 0 car,
                // so it moves with that car and is destroyed with it; brakeText points at its text
                // child.
                currentBrakeRedQuad = Instantiate(brakeRedQuad) as GameObject;
                currentBrakeRedQuad.transform.position = new Vector3(GameController.instance.playerObj.playerTr.position.x + 68, currentBrakeRedQuad.transform.position.y, currentBrakeRedQuad.transform.position.z);
                currentBrakeRedQuad.transform.parent = brakeObstacles[0].transform;
                currentBrakeRedQuad.SetActive(true);
                brakeText = currentBrakeRedQuad.GetComponentInChildren<TextMesh>().gameObject;

                brakeObstacles[1] = Instantiate(obstacle[obstacleNr+1]) as GameObject;
                brakeObstacles[1].transform.position = new Vector3(GameController.instance.playerObj.playerTr.position.x + 80, 0, GameController.instance.tracks[1].GetCenter());
                brakeObstacles[1].transform.parent = null;
                brakeObstacles[1].GetComponent<TrafficCar>().trackIndex = 1;
                brakeObstacles[1].GetComponent<TrafficCar>().maxSpeed = 40;
                brakeObstacles[1].GetComponent<TrafficCar>().currentSpeed = 40;
                brakeObstacles[1].SetActive(true);

                // Green quads are not activated here; ShowBrakeGreen turns them on. Each is
                // parented to its car: track 1 at +93, track 2 at +62, track 3 at +93.
                currentBrakeGreenQuad[0] = Instantiate(brakeGreenQuad[0]) as GameObject;
				currentBrakeGreenQuad[0].transform.position = new Vector3(GameController.instance.playerObj.playerTr.position.x + 93, currentBrakeGreenQuad[0].transform.position.y, currentBrakeGreenQuad[0].transform.position.z);
                currentBrakeGreenQuad[0].transform.parent = brakeObstacles[1].transform;


				brakeObstacles[2] = Instantiate(obstacle[obstacleNr+2]) as GameObject;
				currentObstacle = brakeObstacles[2];
				brakeObstacles[2].transform.position = new Vector3(GameController.instance.playerObj.playerTr.position.x + 80, 0, GameController.instance.tracks[2].GetCenter());
                brakeObstacles[2].transform.parent = null;
				brakeObstacles[2].GetComponent<TrafficCar>().trackIndex = 2;
                brakeObstacles[2].GetComponent<TrafficCar>().maxSpeed = brakeFastObstacleSpeed;
                brakeObstacles[2].GetComponent<TrafficCar>().currentSpeed = brakeFastObstacleSpeed;
                brakeObstacles[2].SetActive(true);
            
                currentBrakeGreenQuad[1] = Instantiate(brakeGreenQuad[1]) as GameObject;
			    currentBrakeGreenQuad[1].transform.position = new Vector3(GameController.instance.playerObj.playerTr.position.x + 62, currentBrakeGreenQuad[1].transform.position.y, currentBrakeGreenQuad[1].transform.position.z);
                currentBrakeGreenQuad[1].transform.parent = brakeObstacles[2].transform;


                brakeObstacles[3] = Instantiate(obstacle[obstacleNr+3]) as GameObject;
                brakeObstacles[3].transform.position = new Vector3(GameController.instance.playerObj.playerTr.position.x + 81, 0, GameController.instance.tracks[3].GetCenter());
                brakeObstacles[3].transform.parent = null;
                brakeObstacles[3].GetComponent<TrafficCar>().trackIndex = 3;
                brakeObstacles[3].GetComponent<TrafficCar>().maxSpeed = 40;
                brakeObstacles[3].GetComponent<TrafficCar>().currentSpeed = 40;
                brakeObstacles[3].SetActive(true);

				currentBrakeGreenQuad[2] = Instantiate(brakeGreenQuad[2]) as GameObject;
				currentBrakeGreenQuad[2].transform.position = new Vector3(GameController.instance.playerObj.playerTr.position.x + 93, currentBrakeGreenQuad[2].transform.position.y, currentBrakeGreenQuad[2].transform.position.z);
				currentBrakeGreenQuad[2].transform.parent = brakeObstacles[3].transform;


                // Tracking follows the fast track 2 car.
                currentObstacleX = currentObstacle.transform.position.x;
                break;
        }
    }

    /// <summary>
    /// Acts only while the steering popup is open, so repeated calls do not restart the steering
    /// stage.
    /// </summary>
    public void HideChooseSteeringPopup()
    {
        if (choseSteeringPopup.activeSelf)
        {
            GameInterface.instance.EnableInterface();
            choseSteeringPopup.SetActive(false);
            Time.timeScale = 1;
            ShowSteering();
        }
    }

    /// <summary>
    /// Resumes time, clears hints and restarts the steering stage with the current steeringType.
    /// </summary>
    public void LateSteeringChange()
    {
        Time.timeScale = 1;
        HideAllHints(0);
        ShowSteering();
    }

    /// <summary>
    /// Starts the accelerate stage. From steering (step 1 or 2) it reports the steering type and
    /// crash count and resets the count; a retry from step 3 sends nothing.
    /// </summary>
    public void ShowAcc()
    {
        if (step == 1)
        {
            SwrveEvents.instance.SendEvent("tutorial.gameplay.steeringsLearned", "steerings", "tilt", "crashCounter", crashCount.ToString());
            crashCount = 0;
        }
        else if (step == 2)
        {
            SwrveEvents.instance.SendEvent("tutorial.gameplay.steeringsLearned", "steerings", "buttons", "crashCounter", crashCount.ToString());
            crashCount = 0;
        }

        step = 3;

        StopTiltAnim();
        ShowObstacle(1);
        HideTutorialArrow();
        hintText.text = "<color=#ffa400ff>Hold to accelerate</color>\nand <color=#ffa400ff>overtake the car</color> ahead of you!";
        hint.SetActive(true);
        ShowTutorialArrow();
        HideAllHints(3);
        SoundManager.instance.PlayAchievementSound();
    }

    /// <summary>
    /// Starts or restarts the brake stage. The learned event fires only when coming from an earlier
    /// step; old brake cars are then destroyed along with their attached quads before
    /// ShowObstacle(2) spawns new ones.
    /// </summary>
    public void ShowBrake()
    {
        if (step < 4)
        {
            SwrveEvents.instance.SendEvent("tutorial.gameplay.acceleratingLearned", "crashCounter", crashCount.ToString());
            crashCount = 0;
        }

        step = 4;

        for (int i = 0; i < brakeObstacles.Length; i++)
        {
            if (brakeObstacles[i] != null)
            {
                Destroy(brakeObstacles[i]);
            }
        }
        brakeStep = 0;
        ShowObstacle(2);
        HideTutorialArrow();
		hintText.text = "<color=#ffa400ff>Hold to brake!</color> Wait for an opening!";
     	hint.SetActive(true);
        ShowTutorialArrow();
        HideAllHints(3);
        SoundManager.instance.PlayAchievementSound();
    }

    /// <summary>
    /// Removes the quads and arrow right away; Invoke counts scaled time, so the respawn waits 1.8
    /// game seconds.
    /// </summary>
    public void ShowBrakeCrash()
    {
        obstacleTime = 0;
        for (int i = 0; i < currentBrakeGreenQuad.Length; i++)
        {
			Destroy(currentBrakeGreenQuad[i]);
        }
        Destroy(currentBrakeRedQuad);
        HideTutorialArrow();
        Invoke("ShowBrake", 1.8f);
    }

    /// <summary>
    /// brakeStep and the timer advance before the red-quad check, so they still move on when the
    /// quad is gone and the rest is skipped.
    /// </summary>
    public void ShowBrakeGreen()
    {
        #region BrakeTutorial
        brakeStep += 1;
        obstacleTime = 0;
        HideTutorialArrow();
        if (currentBrakeRedQuad == null) return;
        currentBrakeRedQuad.SetActive(false);
		for (int i = 0; i < currentBrakeGreenQuad.Length; i++)
		{
            if (currentBrakeGreenQuad[i] != null)
            {
                currentBrakeGreenQuad[i].SetActive(true);
            }
		}
        hintText.text = "Now! <color=#ffa400ff>Use nitro</color> to accelerate quickly!";
        hint.SetActive(true);
        ShowTutorialArrow();
        HideAllHints(2);
        SoundManager.instance.PlayAchievementSound();
        #endregion
    }

    /// <summary>
    /// Drops the fast car to 40 and advances brakeStep without showing a hint.
    /// </summary>
    public void ShowBrakeGreenSlow()
    {
        if (currentObstacle != null)
        {
            TrafficCar obstacleCar = currentObstacle.GetComponent<TrafficCar>();
            obstacleCar.maxSpeed = 40;
            obstacleCar.currentSpeed = 40;
        }

        brakeStep += 1;

    }

    /// <summary>
    /// Advances brakeStep and shows the nitro hint for 2 s.
    /// </summary>
    public void ShowBrakeNitro()
    {
        #region BrakeTutorial
        brakeStep += 1;
        HideTutorialArrow();
        hintText.text = "<color=#ffa400ff>Use nitro</color> to gain your speed faster!";
        hint.SetActive(true);
        ShowTutorialArrow();
        HideAllHints(2);
        SoundManager.instance.PlayAchievementSound();
        #endregion
    }

    /// <summary>
    /// Completes braking and starts the fuel stage by revealing the combo, lower belt and camera
    /// button; ShowTutorialFinished follows 3 s later.
    /// </summary>
    public void ShowFuel()
    {
        SwrveEvents.instance.SendEvent("tutorial.gameplay.brakingLearned", "crashCounter", crashCount.ToString(), "nitroUsed", nitroUsed.ToString());

        step = 5;
        HideTutorialArrow();
        hintText.text = "<color=#ffa400ff>Keep track of fuel bar!</color>\nYour car has limited fuel capacity!";
        hint.SetActive(true);
        ShowTutorialArrow();
        HideAllHints(3);
        GameInterface.instance.combo.SetActive(true);
        GameInterface.instance.downBelt.SetActive(true);
        GameInterface.instance.cameraButton.SetActive(true);
        Invoke("ShowTutorialFinished", 3);
        SoundManager.instance.PlayAchievementSound();
    }

    /// <summary>
    /// Shows the closing message; TutorialFinished runs after another 3 s.
    /// </summary>
    public void ShowTutorialFinished()
    {
        SwrveEvents.instance.SendEvent("tutorial.gameplay.fuelLearned");

        step = 6;
        HideTutorialArrow();
        hintText.text = "Tutorial finished! Good luck!";
        hint.SetActive(true);
        HideAllHints(3);

        Invoke("TutorialFinished", 3);
        SoundManager.instance.PlayAchievementSound();
    }

    /// <summary>
    /// Resets run stats and shows objectives; clearing Global.tutorial stops LateUpdate's checks.
    /// </summary>
    public void TutorialFinished()
    {
        SwrveEvents.instance.SendEvent("tutorial.gameplay.finished");

        ClearGameValues();
        GameInterface.instance.ShowObjectives();
        Global.tutorial = false;
    }

    public void HideNitroArrow()
    {
        HideTutorialArrow();
        nitroUsed = 1;
    }

    /// <summary>
    /// Spawns the steering block and sets step 1 for tilt or 2 for buttons; the tilt animation
    /// starts after 3 s unless StopTiltAnim cancels it first.
    /// </summary>
    public void ShowSteering()
    {
        ShowObstacle(0);
        if (steeringType == 1)
        {
			step = 1;
			hintText.text = "<color=#ffa400ff>Tilt</color> your device\n<color=#ffa400ff>to steer</color> left or right. Try to\n<color=#ffa400ff>avoid the obstacle</color> ahead!";
			hint.SetActive(true);
            Invoke("StartTiltAnim", 3);
			HideAllHints(3);
            SoundManager.instance.PlayAchievementSound();
        }
        else
        {
            step = 2;
            hintText.text = "<color=#ffa400ff>Hold to steer</color>.\nTry to <color=#ffa400ff>avoid the obstacle</color> ahead!";
            hint.SetActive(true);
            ShowTutorialArrow();
            HideAllHints(3);
            SoundManager.instance.PlayAchievementSound();
        }
    }

    /// <summary>
    /// The activeSelf check keeps a repeated call from starting a second animation loop.
    /// </summary>
    public void StartTiltAnim()
    {
        if (!tiltAnim.activeSelf)
        {
            tiltAnim.SetActive(true);
            StartCoroutine("TiltAnimCor");
        }
    }

    /// <summary>
    /// Cancels a pending start as well as a running loop, so it works at any point after
    /// ShowSteering.
    /// </summary>
    public void StopTiltAnim()
    {
        CancelInvoke("StartTiltAnim");
        StopCoroutine("TiltAnimCor");
        tiltAnim.SetActive(false);
    }

    /// <summary>
    /// Swings the icon up to +20 and then down to -20 degrees in tiltRotSpeed steps every 0.01 s,
    /// then restarts itself by name so that StopCoroutine("TiltAnimCor") can stop the next round.
    /// rotZ is kept between rounds, so each later round starts from about -20.
    /// </summary>
    public IEnumerator TiltAnimCor()
    {
        while (rotZ < 20)
        {
            rotZ += tiltRotSpeed;
            tiltAnim.transform.rotation = Quaternion.Euler(tiltAnim.transform.rotation.x, tiltAnim.transform.rotation.y, rotZ);
            yield return new WaitForSeconds(0.01f);
        }
        while (rotZ > -20)
        {
            rotZ -= tiltRotSpeed;
            tiltAnim.transform.rotation = Quaternion.Euler(tiltAnim.transform.rotation.x, tiltAnim.transform.rotation.y, rotZ);
            yield return new WaitForSeconds(0.01f);
        }

        StartCoroutine("TiltAnimCor");
        yield return null;
    }

    /// <summary>
    /// Resumes time, clears hints and restarts the steering stage, as LateSteeringChange does.
    /// </summary>
    public void LateHideSteeringPopup()
    {
        Time.timeScale = 1;
        HideAllHints(0);
        ShowSteering();
    }

    /// <summary>
    /// Pauses the game and begins the radar hint chain: steps 7, 8 and 9 last 3, 2 and 5 real
    /// seconds, because Time.timeScale is 0.
    /// </summary>
    public void ShowRadarHint()
    {
        SwrveEvents.instance.SendEvent("tutorial.gameplay.radar.start");
        SwrveEvents.instance.SendEvent("tutorial.gameplay.radar.text1");

        GameController.instance.isPaused = true;
        pauseCollider.SetActive(true);
        Time.timeScale = 0;
		hintText.alignment = TextAlignment.Center;
        step = 7;
        hintText.text = "Watch out!\nThere is a <color=#ffa400ff>police radar</color> up ahead!";
        // Shifted 130 to the left for the radar hints; HideRadarHints moves it back.
        hint.transform.position = new Vector3(hint.transform.position.x - 130, hint.transform.position.y, hint.transform.position.z);
        hint.SetActive(true);
        HideTutorialArrow();
        ShowTutorialArrow();
        StartCoroutine(ShowRadarHint2Cor()); 
        SoundManager.instance.PlayAchievementSound();
        isShowingPoliceHints = true;
        lateRadarTutorial = true;
    }

    /// <summary>
    /// Counts real time because WaitForSeconds would not advance while time is frozen.
    /// </summary>
    IEnumerator ShowRadarHint2Cor()
    {
        float startTime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - startTime < 3)
        {
            yield return null;
        }
        HideAllHints();
        ShowRadarHint2();
    }

    public void ShowRadarHint2()
    {
        SwrveEvents.instance.SendEvent("tutorial.gameplay.radar.text2");

		step = 8;
        hintText.text = "<color=#ffa400ff>Distance to radar</color> is displayed here.";
        hint.SetActive(true);
        HideTutorialArrow();
        ShowTutorialArrow();
        StartCoroutine(ShowRadarHint3Cor()); 
        SoundManager.instance.PlayAchievementSound();
    }

    IEnumerator ShowRadarHint3Cor()
    {
        float startTime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - startTime < 2)
        {
            yield return null;
        }
        HideAllHints();
        ShowRadarHint3();
    }
    public void ShowRadarHint3()
    {
        SwrveEvents.instance.SendEvent("tutorial.gameplay.radar.text3");

		step = 9;
        hintText.text = "<color=#ffa400ff>Speed limit</color> is displayed here.\n- Driving <color=#ffa400ff>slower</color> = NO police chase!\n- Driving <color=#ffa400ff>faster</color> = police chase! \n(run away and get fuel and cash!)";
        hint.SetActive(true);
        HideTutorialArrow();
        ShowTutorialArrow();
        StartCoroutine(HideRadarHints()); 
		// Only the last radar hint is left-aligned; ShowRadarHint and ShowCrosshairHint set centre
		// alignment.
		hintText.alignment = TextAlignment.Left;
        SoundManager.instance.PlayAchievementSound();
    }

    /// <summary>
    /// After 5 real seconds it clears the hints, calls GameInterface.instance.Pause(), turns off
    /// the pause collider and restores the hint's position.
    /// </summary>
    IEnumerator HideRadarHints()
    {
        SwrveEvents.instance.SendEvent("tutorial.gameplay.radar.text3");

        float startTime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - startTime < 5)
        {
            yield return null;
        }
        HideAllHints();
        HideTutorialArrow();
        GameInterface.instance.Pause();
        pauseCollider.SetActive(false);
        isShowingPoliceHints = false;
        hint.transform.position = new Vector3(hint.transform.position.x + 130, hint.transform.position.y, hint.transform.position.z);
    }

    /// <summary>
    /// Uses the same pause pattern as the radar hints but with a single EMP hint, which
    /// HideCrosshairHints closes after 3 real seconds.
    /// </summary>
    public void ShowCrosshairHint()
    {
        SwrveEvents.instance.SendEvent("tutorial.gameplay.emp.start");
        SwrveEvents.instance.SendEvent("tutorial.gameplay.emp.text1");

        pauseCollider.SetActive(true);
        GameController.instance.isPaused = true;
        Time.timeScale = 0;
        step = 10;
hintText.text = "Watch out!\nPolice is targeting you with EMP missle!\n<color=#ffa400ff>Avoid the crosshair!</color>";
        hint.SetActive(true);
        HideTutorialArrow();
        ShowTutorialArrow();
        StartCoroutine(HideCrosshairHints());
		hintText.alignment = TextAlignment.Center;
        SoundManager.instance.PlayAchievementSound();
        isShowingPoliceHints = true;
        lateEmpTutorial = true;
    }

    IEnumerator HideCrosshairHints()
    {
        float startTime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - startTime < 3)
        {
            yield return null;
        }
        HideAllHints();
        HideTutorialArrow();
        GameInterface.instance.Pause();
        pauseCollider.SetActive(false);
        isShowingPoliceHints = false;
    }

    /// <summary>
    /// Returns true when the back action is handled by offering to quit while the steering popup is
    /// open; false leaves it to the caller.
    /// </summary>
    public bool Back()
    {
        if (choseSteeringPopup.activeSelf)
        {
            GamePopupsController.instance.ShowQuitPopup();
            return true;
        }

        return false;
    }
}
