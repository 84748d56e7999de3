/*
 * Drives the chasing police car and its helicopter searchlight during a chase. StartTrack resets
 * the chase state and starts the coroutines. Each LateUpdate then keeps the car behind the player
 * by diff plus escape, raises or lowers escape from the player's speed against a ramping speed
 * cap, and ends the chase as escaped or busted when escape crosses escapeOn or catchOn. The
 * searchlight wanders between random targets in HeliLight, then follows the player, and HeliShoot
 * shrinks a viewfinder and fires a hit or miss rocket. Coroutines are started and stopped by name
 * so StopTrack and SetCam can halt them, and they all wait while the game is paused.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class PoliceCar : MonoBehaviour
{
    /// <summary>
    /// Set in Start and cleared in OnDestroy; PoliceCatch reaches the car through it.
    /// </summary>
    public static PoliceCar instance = null;
    /// <summary>
    /// Gates all per-frame chase work in LateUpdate; StartTrack sets it, and an escape or a catch
    /// clears it.
    /// </summary>
    public bool trackActive = false;
    
    public Transform tr;
    
    public Transform helicopter;
    public Transform helicopterLight;
    public Transform viewfinder;
    public Material viewfinderMat;
    public Transform[] wheelObjs;
    public float camDiff = 0.0f;
    /// <summary>
    /// Extra gap behind the player on top of diff: it grows while the player outruns the threshold
    /// and shrinks otherwise, and reaching escapeOn or catchOn ends the chase.
    /// </summary>
    public float escape = 0.0f;
    public float turnSpeed = 0.005f;
    private float wheelSpeed = 1800.0f;
    public float maxTurn = 0.1f;
    public float maxRotate = 0.1f;
    /// <summary>
    /// The defaults here are replaced from Global in Start; escapeSpeed is the fraction of
    /// playerCurrentMaxSpeed the player must beat to gain ground.
    /// </summary>
    private float escapeSpeed = 0.8f;
    private float escapeOn = 3.0f;
    private float catchOn = -3.0f;
    /// <summary>
    /// After escapeTime passes this many seconds, escape is pushed up steadily while canEscape
    /// holds.
    /// </summary>
    private float maxTime = 30.0f;
    private float escapeModifier = 50.0f;
    public float policeDistance = 0.0f; //distance when police has driven
    private float policeDistanceStart = 0.0f; //starting distance
    private float policeDistanceEnd = 0.0f; // end distance
    
    private Vector3 playerPos = Vector3.zero;
    private Quaternion playerRot = Quaternion.identity;
    /// <summary>
    /// Parallel queues of the player's per-frame x, position and rotation, one entry per
    /// LateUpdate; the same index in each belongs to the same frame.
    /// </summary>
    private List<float> distanceList = new List<float>();
    private List<Vector3> positionList = new List<Vector3>();
    private List<Quaternion> rotationList = new List<Quaternion>();
    /// <summary>
    /// Base gap behind the player, set to 15 by StartTrack and closed to 10 at 2 units per second.
    /// </summary>
    public float diff = 0.0f;
    public float lerpVal = 0.0f;
    
    public float helicopterChange = 0.1f;
    /// <summary>
    /// Random searchlight target chosen by HeliLight, used while neither following nor shooting.
    /// </summary>
    public float helicopterX = 0.0f;
    public float helicopterZ = 0.0f;
    
    public float heliSpeed = 8f;
    public float heliSlowSpeed = 5f;

    private float searchingTime = 3f;
    private float followingTime = 2f;
    private float viewfinderScaleTime = 0.05f;
    private float shootSize = 4f;

    /// <summary>
    /// Time.time when the current search phase began; HeliLight starts following once searchingTime
    /// has passed since then.
    /// </summary>
    public float duration = 0.0f;
    /// <summary>
    /// followPlayer and shooting pick the searchlight target in LateUpdate: following tracks the
    /// player's z, and shooting keeps the last target.
    /// </summary>
    public bool followPlayer = false;
    public bool shooting = false;
    public float heliCurrentSpeed = 0f;

    private float positionDelay = 0.0f;
    
    private float playerSpeed = 0.0f;
    /// <summary>
    /// Speed cap behind the escape threshold, ramped toward playerMaxSpeed by CheckMaxSpeed when
    /// the chase starts below top speed.
    /// </summary>
    private float playerCurrentMaxSpeed = 0.0f;
    private float playerMaxSpeed = 0.0f;
    
    private Vector3 newHeliPos = Vector3.zero;

    /// <summary>
    /// Cleared once a rocket is fired, which blocks both the timed push and the escape exit in
    /// LateUpdate.
    /// </summary>
    public bool canEscape = true;

    /// <summary>
    /// LateUpdate sets this to 1 when the light reaches its target; HeliLight then picks a new
    /// target and resets it.
    /// </summary>
    private float heliTime = 0f;

    /// <summary>
    /// Seconds counted since the chase began; reset only on escape or catch.
    /// </summary>
    private float escapeTime = 0f;
    private float escapeStartTime = 0f;
    
    private void Start()
    {
        instance = this;
        tr = transform;
        
        // Start overrides the inline defaults, so those defaults hold only until Start runs.
        escapeSpeed = Global.policeEscapeSpeed;
        escapeOn = Global.policeEscapeOn;
        catchOn = Global.policeCatchOn;
        maxTime = Global.policeMaxTime;
        escapeModifier = Global.escapeModifier;

        searchingTime = GameParameters.instance.searchingTime;
        followingTime = GameParameters.instance.followingTime;
        viewfinderScaleTime = GameParameters.instance.viewfinderScaleTime;
        shootSize = GameParameters.instance.shootSize;

    }
    
    void OnDestroy()
    {
        instance = null;
        Destroy(gameObject.rigidbody);
        Destroy(gameObject.collider);
        Destroy(gameObject);
        Destroy(this);
    }
    
    public IEnumerator CheckMaxSpeed()
    {
        // Remaining time to top speed, taken as what is left of the last gear's timeToMax plus one
        // gear-change time for each remaining gear step.
        float timeToMaxSpeed = GameController.instance.playerObj.gears[GameController.instance.playerObj.gears.Length - 1].timeToMax - GameController.instance.playerObj.currentAccelerationTime + (GameController.instance.playerObj.gears.Length - GameController.instance.playerObj.gearIndex + 1) * GameParameters.instance.timeToChangeGear;
        float speedDif = GameController.instance.playerObj.maxSpeed - GameController.instance.playerObj.currentSpeed;
        // Per-second speed gain; a zero timeToMaxSpeed gives an infinite or NaN step here.
        speedDif /= timeToMaxSpeed;
        
        // Each 0.1 s step adds a tenth of the per-second gain. For example, cap 100, max 200 and a
        // 10 s estimate give 10 per second, so 1 per step and about 100 steps, with pauses not
        // counted.
        while (playerCurrentMaxSpeed < GameController.instance.playerObj.maxSpeed)
        {
            playerCurrentMaxSpeed += (speedDif / 10.0f);
            if (playerCurrentMaxSpeed > GameController.instance.playerObj.maxSpeed)
            {
                playerCurrentMaxSpeed = GameController.instance.playerObj.maxSpeed;
            }
            yield return new WaitForSeconds(0.1f);
            
            while (GameController.instance.isPaused)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }
        yield return null;
    }
    
    public void SetCam()
    {
        // StopCoroutine with a string stops only coroutines started by that name, so the restart
        // goes by name too.
        this.StopCoroutine("PoliceCamera");
        this.StartCoroutine("PoliceCamera");
    }
    
    public void StartTrack()
    {
        // Hides the viewfinder until HeliShoot shows it; outside bonus mode it starts pulsing at
        // once.
        viewfinder.gameObject.SetActive(false);

        if (Global.playModeType != Global.PlayModeType.bonus)
        {
            StartCoroutine("ViewfinderPulse");
        }
    
        helicopterX = 0f;
        helicopterZ = 0f;
    
        escape = 0f;
        heliCurrentSpeed = heliSpeed;
        canEscape = true;
        
        playerPos = GameController.instance.playerObj.transform.position;
        // Moves the searchlight 15 units back on its local x at the start of each chase.
        helicopterLight.localPosition = new Vector3(helicopterLight.localPosition.x - 15.0f, helicopterLight.localPosition.y, helicopterLight.localPosition.z);
        duration = Time.time;
        shooting = false;
        followPlayer = false;
        
        playerMaxSpeed = GameController.instance.playerObj.maxSpeed;
        // If the player is already at top speed, the cap starts at its limit and no ramp runs.
        if (GameController.instance.playerObj.currentSpeed < playerMaxSpeed)
        {
            playerCurrentMaxSpeed = GameController.instance.playerObj.currentSpeed;
            StartCoroutine("CheckMaxSpeed");
        }
        else
        {
            playerCurrentMaxSpeed = playerMaxSpeed;
        }
        // Yaw 90 points the car along the world +x axis the player drives on.
        tr.eulerAngles = new Vector3(tr.eulerAngles.x, 90.0f, tr.eulerAngles.z);
        diff = 15.0f;
        
        // The first frame after the approach adds the whole time since here to escapeTime, so the
        // approach counts toward maxTime.
        escapeStartTime = Time.time;
        
        trackActive = true;
        this.StopCoroutine("PoliceCamera");
        this.StartCoroutine("PoliceCamera");
        // policeDistanceStart is taken from distanceTravelled so the chase length can be added to
        // policeDistance when the chase ends.
        policeDistanceStart = GameController.instance.distanceTravelled; // nustatau pradzios taska

        if (Global.playModeType != Global.PlayModeType.bonus)
        {
            this.StartCoroutine("HeliLight");
        }
    }
    
    public void StopTrack()
    {
        // Halts the chase coroutines at once, while the repositioning waits 2.5 s through Invoke.
        StopCoroutine("HeliLight");
        StopCoroutine("ViewfinderPulse");
        StopCoroutine("CheckMaxSpeed");
        StopCoroutine("HeliShoot");
        StopCoroutine("CountingSound");
        
        this.Invoke("LateStopTrack", 2.5f);
    }
    
    public void LateStopTrack()
    {
        // Translate works in the objects' own space, moving the light 20 back on its x and the car
        // 20 back along its forward axis.
        helicopterLight.Translate(new Vector3(-20f, 0f, 0f));

        tr.Translate(new Vector3(0f, 0f, -20f));
    }
    
    IEnumerator HeliLight()
    {
        // Runs once per call and restarts itself every 0.1 s while police mode lasts. Once
        // searchingTime has passed and no shot is in progress, it stops restarting and hands over
        // to HeliShoot.
        if (Time.time - duration > searchingTime && shooting == false)
        {
            followPlayer = true;
            heliCurrentSpeed = heliSlowSpeed;

            if (GameController.instance.policeMode)
            {
                this.StartCoroutine("HeliShoot");
            }
        }
        else
        {
            // When the light has reached its target, it picks a fresh random one before polling
            // again.
            if (heliTime >= 1f)
            {
                heliTime = 0f;
                helicopterX = UnityEngine.Random.Range(-5f, 5f);
                helicopterZ = UnityEngine.Random.Range(8.2f, -8.27f);
                yield return new WaitForSeconds(0.1f);
            
                //paused
                while (GameController.instance.isPaused)
                {
                    yield return new WaitForSeconds(0.1f);
                }
                
                if (GameController.instance.policeMode)
                {
                    this.StartCoroutine("HeliLight");
                }
            }
            else
            {
                yield return new WaitForSeconds(0.1f);
                
                //paused
                while (GameController.instance.isPaused)
                {
                    yield return new WaitForSeconds(0.1f);
                }
                
                if (GameController.instance.policeMode)
                {
                    this.StartCoroutine("HeliLight");
                }
            }
        }
    }
    
    IEnumerator CountingSound()
    {
        // Each flag makes its cue play only once per run.
        bool empBefore = false;
        bool fire = false;
        bool emp = false;
        
        float delay = 0.5f;
    
        while (true)
        {
            SoundManager.instance.PlayCountingSound();
            yield return new WaitForSeconds(delay);
            
            //paused
            while (GameController.instance.isPaused)
            {
                yield return new WaitForSeconds(0.1f);
            }
        
            // The beat speeds up by 0.8 each time: waits of 0.5, 0.4, 0.32, 0.256 and so on. The
            // pre-shot cue plays after the second beat, the radio fire after the third, and the
            // shot after the sixth, about 1.84 s in.
            delay = delay * 0.8f;
        
            if (delay < 0.4f && empBefore == false)
            {
                empBefore = true;
                SoundManager.instance.PlayEmpShootBefore(0.0f);
            }
        
            if (delay < 0.3f && fire == false)
            {
                fire = true;
                SoundManager.instance.PlayRadioFire(0.0f);
            }
        
            if (delay < 0.15f && emp == false)
            {
                emp = true;
                SoundManager.instance.PlayEmpShoot(0.0f);
            }
        }
    }
    
    IEnumerator ViewfinderPulse()
    {
        while (true)
        {
            // Fades the alpha down and back up in 0.05 steps, about 20 steps each way, resetting
            // the color to white.
            while (viewfinderMat.color.a > 0.0f)
            {
                viewfinderMat.color = new Color(1f, 1f, 1f, viewfinderMat.color.a - 0.05f);
                yield return new WaitForSeconds(0.001f);

                //paused
                while (GameController.instance.isPaused)
                {
                    yield return new WaitForSeconds(0.1f);
                }
            }

            while (viewfinderMat.color.a < 1f)
            {
                viewfinderMat.color = new Color(1f, 1f, 1f, viewfinderMat.color.a + 0.05f);
                yield return new WaitForSeconds(0.001f);

                //paused
                while (GameController.instance.isPaused)
                {
                    yield return new WaitForSeconds(0.1f);
                }
            }

            // After a full pulse with the viewfinder shown, the crosshair hint is marked as seen
            // and saved, so it appears at most once per saved profile.
            if (PrefsManager.prefsContainer.crosshairTutorial == 0 && viewfinder.gameObject.activeSelf == true)
            {
                PrefsManager.prefsContainer.crosshairTutorial = 1;
                PrefsManager.instance.SavePrefs();

                if (GameParameters.instance.tutorialEMP)
                {
                    TutorialController.instance.ShowCrosshairHint();
                }
            }
        }
    }
    
    IEnumerator HeliShoot()
    {
        // The light follows the player for followingTime first, and then the locked-on countdown
        // starts.
        viewfinder.localScale = new Vector3(1.25f, 1.25f, 1f);

        yield return new WaitForSeconds(followingTime);

        //paused
        while (GameController.instance.isPaused)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // With followPlayer off and shooting on, LateUpdate stops changing the target, so the
        // light finishes moving to the player's z as it was when following ended.
        followPlayer = false;
        shooting = true;
        viewfinder.gameObject.SetActive(true);
        StartCoroutine("CountingSound");

        // Shrinks from 1.25 to 0.5 in 0.0125 steps, which is 60 steps; at a 0.05 s
        // viewfinderScaleTime that is about 3 s.
        while (viewfinder.transform.localScale.x > 0.5f)
        {
            viewfinder.localScale = new Vector3(viewfinder.localScale.x - 0.0125f, viewfinder.localScale.y - 0.0125f, viewfinder.localScale.z);
            
            yield return new WaitForSeconds(viewfinderScaleTime);

            //paused
            while (GameController.instance.isPaused)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }
        
        viewfinder.gameObject.SetActive(false);
        StopCoroutine("CountingSound");

        // A hit is decided by how far the player's last recorded position is from the light's
        // world position, against shootSize.
        float lightToPlayerDistance = Vector3.Distance(playerPos, helicopterLight.position);

        if (lightToPlayerDistance < shootSize)
        {
            if (GameController.instance.policeMode)
            {
                Rocket.instance.FlyToPlayer();
                canEscape = false;
            }
        }
        else
        {
            // On a miss, the search phase restarts by resetting duration and relaunching
            // HeliLight.
            if (GameController.instance.policeMode && GameController.instance.policeMode)
            {
                canEscape = false;
                duration = Time.time;
                StartCoroutine("HeliLight");
                Rocket.instance.FlyMiss();

                if (TutorialController.instance.lateEmpTutorial)
                {
                    TutorialController.instance.lateEmpTutorial = false;
                    SwrveEvents.instance.SendEvent("tutorial.gameplay.emp.finished", "avoided", "1");
                }
            }
        }

        shooting = false;
    }
    
    IEnumerator UpdatePolice(Vector3 newPos, Quaternion newRot, float delay)
    {
        yield return new WaitForSeconds(delay);
        // Uses the same x formula as LateUpdate but takes z from newPos, after the given delay.
        tr.position = new Vector3(playerPos.x - diff - GameController.instance.carCamera.nitroDelta - escape, playerPos.y, newPos.z);
        tr.rotation = newRot;
        yield return null;
    }
    
    public IEnumerator PoliceCamera()
    {
        if (GameController.instance.policeMode)
        {
            // In police mode it ramps camDiff to 4 and lerpVal to 1 in 0.02 steps (200 and 50
            // steps); otherwise it ramps both back to 0, clamped, and then tells the camera to
            // leave police view.
            while (camDiff < 4f || lerpVal < 1f)
            {
                if (camDiff < 4f)
                {
                    camDiff += 0.02f;
                }
                
                if (lerpVal < 1f)
                {
                    lerpVal += 0.02f;
                }
                
                yield return new WaitForSeconds(0.001f);

                //paused
                while (GameController.instance.isPaused)
                {
                    yield return new WaitForSeconds(0.1f);
                }
            }
        }
        else
        {
            while (camDiff > 0f || lerpVal > 0f)
            {
                if (camDiff > 0f)
                {
                    camDiff -= 0.02f;

                    if (camDiff < 0f)
                    {
                        camDiff = 0f;
                    }
                }

                if (lerpVal > 0f)
                {
                    lerpVal -= 0.02f;

                    if (lerpVal < 0f)
                    {
                        lerpVal = 0f;
                    }
                }

                yield return new WaitForSeconds(0.001f);

                //paused
                while (GameController.instance.isPaused)
                {
                    yield return new WaitForSeconds(0.1f);
                }
            }
            
            CamTest.instance.StopPoliceCam();
        }
    }
    
    void LateUpdate()
    {
        // Runs in LateUpdate so it reads the player's position after this frame's movement.
        if (trackActive && GameController.instance.policeMode && GameController.instance.isPaused == false && GameController.instance.gameOver == false)
        {
            foreach (Transform wheelObj in wheelObjs)
            {
                wheelObj.Rotate(wheelSpeed * Time.deltaTime, 0, 0);
            }

            playerPos = GameController.instance.playerObj.transform.position;
            // The helicopter tracks the player's x at its own height and on the z = 0 line.
            helicopter.position = new Vector3(playerPos.x, helicopter.position.y, 0.0f);
            playerRot = GameController.instance.playerObj.carAll.rotation;

            playerSpeed = GameController.instance.playerObj.currentSpeed;

            // While diff is above 10 the car is still closing in, and no escape or catch is
            // checked.
            if (diff > 10.0f)
            {
                diff = diff - 2.0f * Time.deltaTime;
            }
            else
            {
                // Escape moves at (speed − threshold) / (cap × escapeModifier) × 100 per second.
                // With cap 100, escapeSpeed 0.8 (threshold 80), speed 90 and modifier 50, that is
                // 10 / 5000 × 100 = 0.2 per second.
                if (playerSpeed > playerCurrentMaxSpeed * escapeSpeed && escapeTime <= maxTime)
                {
                    if (playerSpeed > playerMaxSpeed)
                    {
                        // Speed above playerMaxSpeed counts only partly: with max 100, speed 120
                        // and a modifier of 0.5, it counts as 110.
                        playerSpeed = playerMaxSpeed + ((playerSpeed - playerMaxSpeed) * GameParameters.instance.policeOverSpeedMod);
                    }

                    escape = escape + ((playerSpeed - (playerCurrentMaxSpeed * escapeSpeed)) / (playerCurrentMaxSpeed * escapeModifier)) * 100f * Time.deltaTime;
                }
                else if (escapeTime <= maxTime)
                {
                    escape = escape - (((playerCurrentMaxSpeed * escapeSpeed) - playerSpeed) / (playerCurrentMaxSpeed * escapeModifier)) * 100f * Time.deltaTime;
                }

                // Past maxTime escape rises 3 per second until it reaches escapeOn; until then
                // escapeTime keeps adding elapsed frame time.
                if (escapeTime > maxTime && canEscape)
                {
                    if (escape < escapeOn)
                    {
                        escape = escape + 3f * Time.deltaTime;
                    }
                }
                else
                {
                    escapeTime = escapeTime + (Time.time - escapeStartTime);
                    escapeStartTime = Time.time;
                }

                // Escaping is disabled in bonus mode and after a rocket is fired; the return skips
                // the positioning below.
                if (escape >= escapeOn && canEscape && Global.playModeType != Global.PlayModeType.bonus)
                {
                    escapeTime = 0f;
                    escape = 0.0f;
                    GameController.instance.StopPoliceMode();
                    policeDistanceEnd = GameController.instance.distanceTravelled; // nustatau pabaigos taska
                    policeDistance = policeDistance + (policeDistanceEnd - policeDistanceStart); // atimu ir sudedu atstuma
                    trackActive = false;
                    GameController.instance.policeChaseBonus++;
                    if (GameController.instance.continueCounter == 0)
                    {
                        GameController.instance.policeChaseBonusBasic += 1;
                    }
                    else
                    {
                        if (GameController.instance.videoContinue == true)
                        {
                            GameController.instance.policeChaseBonusVideo += 1;
                        }
                    }
                    return;
                }

                // Being caught ends the game; the arrest scene plays only when no bonus life is
                // left.
                if (escape <= catchOn && !GameController.instance.gameOver)
                {
                    escapeTime = 0f;
                    escape = 0.0f;
                    GameController.instance.gameOver = true;
                    GameController.instance.busted = true;
                    GameController.instance.bustedResult = true;
                    policeDistanceEnd = GameController.instance.distanceTravelled; // nustatau pabaigos taska
                    policeDistance = policeDistance + (policeDistanceEnd - policeDistanceStart); // atimu ir sudedu atstuma
                    trackActive = false;
                    if (GameController.instance.bonusLife <= 0)
                    {
                        GameController.instance.policeCatch.ShowPoliceCatch();
                    }
                    return;
                }
            }
            
            // A larger escape puts the car further behind the player; nitroDelta adds to the gap
            // as well.
            tr.position = new Vector3(playerPos.x - diff - GameController.instance.carCamera.nitroDelta - escape, playerPos.y, tr.position.z);
        
            if (followPlayer)
            {
                newHeliPos = new Vector3(0f, helicopterLight.position.y, playerPos.z);
            }
            else if (shooting == false)
            {
                newHeliPos = new Vector3(helicopterX, helicopterLight.position.y, helicopterZ);
            }
            
            if (Global.playModeType != Global.PlayModeType.bonus)
            {
                helicopterLight.localPosition = Vector3.MoveTowards(helicopterLight.localPosition, newHeliPos, Time.deltaTime * heliCurrentSpeed);
            }
        
            // Checks whether one more step would reach the target, which tells HeliLight to choose
            // the next wander point.
            if (Vector3.MoveTowards(helicopterLight.localPosition, newHeliPos, Time.deltaTime * heliCurrentSpeed) == newHeliPos)
            {
                heliTime = 1f;
            }

            positionList.Add(playerPos);
            rotationList.Add(playerRot);
            distanceList.Add(playerPos.x);
            
            if (distanceList.Count > 0)
            {
                if (tr.position.x >= distanceList.First())
                {
                    // Replays the player's path: each pose whose x the car has passed gives it
                    // that pose's z and rotation and is then dropped, so the car follows the
                    // player's lane changes with a distance delay.
                    while (distanceList.Count > 0 && tr.position.x >=  distanceList.First())
                    {
                        tr.position = new Vector3(tr.position.x, tr.position.y, positionList.First().z);
                        tr.rotation = rotationList.First();

                        positionList.RemoveAt(0);
                        rotationList.RemoveAt(0);
                        distanceList.RemoveAt(0);
                    }
                }
            }
        }
    }
}
