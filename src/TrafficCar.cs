/*
 * Drives one AI traffic vehicle along a set of four lanes. The CheckFront coroutine casts rays
 * every 0.1 s and chooses one of three exclusive speed flags (slow, acc, noneAction) or asks
 * TryTurn for a lane change, while Update turns those flags into currentSpeed and also handles
 * jumping, lane centering and removal once the car falls behind the player. A lane change passes
 * from TryTurn, which probes the target lane and sets changingTrack and newPositionZ, to the Turn
 * coroutine, which ramps turnValue until the car's z reaches the target; Update then unwinds
 * turnValue and clears turning 2 s later. Other cars read turning and checkingTurn, so two
 * neighbours are kept from changing lanes into each other. Collisions either remove the car
 * (blinking, emergency lights and a delayed destroy) or fade the body colours recorded in Start
 * while the car is inside a shadow zone.
 */
using UnityEngine;
using System.Collections;

public class TrafficCar : CarController {
    public bool isCar = true;
    public ColliderBounds bounds;
    public int trackIndex;
    public float acceleration;
    public float breakPower;
    /// <summary>
    /// Divides currentSpeed when the forward ray length is computed, so faster cars look further
    /// ahead. Example: speed 30, speedModifier 3 and rayMultiplier 1 give 4 + 30 / 3 * 1.8 = 22
    /// units.
    /// </summary>
    public float speedModifier = 3;
    /// <summary>
    /// Length of the longest side probe in CheckFront, and the base length of the lane-change
    /// clearance probe in TryTurn.
    /// </summary>
    public float checkTrackRay = 120;
    /// <summary>
    /// TryTurn moves the probe origin by this amount opposite to the probe direction, so the
    /// clearance ray also covers the target lane beside and behind the car.
    /// </summary>
    private float turnRayBackDif = 40;
    public GameObject stopLight;
    public GameObject shadowFront;
    public GameObject shadowBack;
    public GameObject frontLight;
    public GameObject backLight;
    public GameObject[] directionLightLeft;
    public GameObject[] directionLightRight;
    public Renderer[] carBodys;
    public float nightReflect;
    /// <summary>
    /// Z coordinate of the target lane's centre during a lane change. Turn and the turnBackTo0
    /// phase of Update keep the car pinned to it.
    /// </summary>
    public float newPositionZ;
    /// <summary>
    /// True from the moment Turn starts until EnableTurning runs 2 s after the car straightens.
    /// While it is set, Update skips lane centering, and this car and its neighbours skip new
    /// lane-change attempts.
    /// </summary>
    public bool turning;
    /// <summary>
    /// slow, acc and noneAction are set as an exclusive trio by SlowDown, Accelerate and KeepSpeed.
    /// Update brakes on slow, accelerates on acc, and leaves the speed unchanged when neither is
    /// set.
    /// </summary>
    public bool slow;
    public bool acc;
    public bool noneAction;
    public bool debugEnabled;
    public Transform[] coinSpotF;
    public Transform[] coinSpotB;
    public string incTag;
    public Renderer bodyMat;
    public Renderer glassMat;
    public bool changeColor;
    /// <summary>
    /// Identifier passed to OverTake.EraseTraffic when this car is destroyed.
    /// </summary>
    public int key;
    private float scrollSpeed;
    /// <summary>
    /// Current child visibility, flipped on every Blink call.
    /// </summary>
    private bool show = true;
    private ChangeTrackType changingTrack;
    [System.NonSerialized]
    private bool carRemoving;
    private bool turnBackTo0;
    private bool checkingTurn;
    /// <summary>
    /// Seconds since the component began updating. OnCollisionEnter treats cars younger than 2 s as
    /// overlapping spawns.
    /// </summary>
    private float timeLife;
    /// <summary>
    /// BlackOut clears the blackOut flag once blackOutTime reaches this many seconds in Update.
    /// </summary>
    private float blackOutLength = 0.3f;
    private bool blackOut;
    private float blackOutTime;
    private bool jumping;
    private float currentJumpSpeed;
    private Transform trafficTr;
    private bool blinkingLong;
    public Texture[] secondTexture;
    /// <summary>
    /// Body colours recorded in Start. They are the baseline for the shadow darkening in ShowShadow
    /// and the target that HideShadow restores.
    /// </summary>
    private Color[] startColor;
    /// <summary>
    /// Cleared on leaving a shadow collider. ExitShadow checks it 0.1 s later, so a quick exit
    /// followed by a re-entry does not start a fade back.
    /// </summary>
    private bool onShadow;
    private float newValue;
    /// <summary>
    /// Scales every CheckFront ray to the car's length. Start sets it from the collider's z scale.
    /// </summary>
    private float rayMultiplier = 1f;
    private float yPos;
    /// <summary>
    /// Gap along x between the player's rear bound and this car's front bound. A positive value
    /// means the player is ahead.
    /// </summary>
    private float xDelta;

    /// <summary>
    /// Only raises the turning flag and starts no lane change. Because the flag is raised,
    /// CheckFront and neighbouring cars treat this car as already busy, and Update stops centering
    /// it in its lane.
    /// </summary>
    public void TryChangeTrack() {
        if (!turning) {
            turning = true;
        }
    }

    public enum ChangeTrackType {
        none = 0,
        left = 1,
        right = 2
    }

    /// <summary>
    /// Returns a random spot from the front or back array. The int overload of Random.Range
    /// excludes its upper bound, so every index is valid, but the chosen array must not be empty.
    /// </summary>
    public Transform GetCoinSpot(bool isFront) {
        if (isFront) {
            int rand = Random.Range(0, coinSpotF.Length);
            return coinSpotF[rand];
        } else {
            int rand = Random.Range(0, coinSpotB.Length);
            return coinSpotB[rand];
        }
    }

    /// <summary>
    /// Outside the tutorial, maxSpeed is scaled by a random factor between the two Global bounds,
    /// and the car starts at that full speed. Awake runs before Start, so a colour chosen here by
    /// SetColor is what Start records in startColor whenever bodyMat is also one of carBodys.
    /// </summary>
    void Awake() {
        if (!Global.tutorial) {
            maxSpeed *= Random.Range(Global.trafficCarsSpeedModMin, Global.trafficCarsSpeedModMax);
            currentSpeed = maxSpeed;
        }
        if (changeColor) {
            SetColor();
        }
    }

    /// <summary>
    /// Sets up each instance and starts the CheckFront polling loop. startColor is captured last,
    /// after the optional texture swap.
    /// </summary>
    void Start() {
        turnValue = 0;
        if (glassMat != null) {
            Material glassMat2 = glassMat.material;
        }
        if (isCar) {
            // The thresholds are strict, so longer vehicles probe further. A z scale of 12 gives
            // 1.9, exactly 15 also gives 1.9, and 8 or less keeps the default 1.
            if (collider.transform.localScale.z > 15) {
                rayMultiplier = 2.2f;
            } else if (collider.transform.localScale.z > 10) {
                rayMultiplier = 1.9f;
            } else if (collider.transform.localScale.z > 8) {
                rayMultiplier = 1.5f;
            }
            backLight.SetActive(true);
        }
        // A 50% chance swaps each body's main texture for the texture at the same index. When
        // secondTexture is not empty, it must hold at least as many entries as carBodys.
        if (Random.Range(0, 100) < 50 && secondTexture.Length > 0) {
            for (int i = 0; i < carBodys.Length; i++) {
                carBodys[i].material.SetTexture("_MainTex", secondTexture[i]);
            }
        }
        trafficTr = transform;
        if (shadowFront != null) {
            shadowFront.SetActive(true);
        }
        if (frontLight != null) {
            // The front light is lit only in the three night-style scene types. CheckFront applies
            // the same rule again when it stops the headlight flashing.
            frontLight.SetActive((Global.sceneType == Global.SceneType.postapoNight || Global.sceneType == Global.SceneType.tokyo || Global.sceneType == Global.SceneType.lasVegas));
        }
        // Starting a coroutine by name twice would run two loops, so any earlier CheckFront is
        // stopped first.
        StopCoroutine("CheckFront");
        StartCoroutine("CheckFront");
        startColor = new Color[carBodys.Length];
        for (int i = 0; i < carBodys.Length; i++) {
            startColor[i] = carBodys[i].material.color;
        }
    }

    /// <summary>
    /// Stores the collider's world-space bounds as offsets from the transform position. Example:
    /// bounds.max.x 12 with position.x 10 gives maxX 2.
    /// </summary>
    public void SetBounds() {
        bounds = new ColliderBounds();
        bounds.maxX = carCollider.bounds.max.x - transform.position.x;
        bounds.minX = carCollider.bounds.min.x - transform.position.x;
        bounds.maxY = carCollider.bounds.max.y - transform.position.y;
        bounds.minY = carCollider.bounds.min.y - transform.position.y;
        bounds.maxZ = carCollider.bounds.max.z - transform.position.z;
        bounds.minZ = carCollider.bounds.min.z - transform.position.z;
    }

    void OnDestroy() {
        // Outside the tutorial, the game controller and OverTake are told about the removal. Only
        // real cars (isCar) also count as destroyed traffic cars.
        if (GameController.instance != null && !Global.tutorial) {
            GameController.instance.CarDestroyed();
            if (OverTake.instance != null) {
                OverTake.instance.EraseTraffic(key);
            }
            if (isCar) {
                GameController.instance.TrafficCarDestroyed();
            }
        }
        Destroy(gameObject.rigidbody);
        Destroy(gameObject.collider);
        Destroy(gameObject);
        Destroy(this);
    }

    /// <summary>
    /// Paints bodyMat with one of five fixed opaque colours, chosen with equal chance. Each channel
    /// is written as a 0–255 value divided by 255.
    /// </summary>
    public void SetColor() {
        int randomIndex = Random.Range(0, 5);
        switch (randomIndex) {
        case 0:
            bodyMat.material.color = new Color(96.0f / 255.0f, 184.0f / 255.0f, 168.0f / 255.0f, 1.0f);
            break;
        case 1:
            bodyMat.material.color = new Color(217.0f / 255.0f, 68.0f / 255.0f, 68.0f / 255.0f, 1.0f);
            break;
        case 2:
            bodyMat.material.color = new Color(246.0f / 255.0f, 200.0f / 255.0f, 52.0f / 255.0f, 1.0f);
            break;
        case 3:
            bodyMat.material.color = new Color(242.0f / 255.0f, 242.0f / 255.0f, 242.0f / 255.0f, 1.0f);
            break;
        case 4:
            bodyMat.material.color = new Color(42.0f / 255.0f, 43.0f / 255.0f, 42.0f / 255.0f, 1.0f);
            break;
        }
    }

    /// <summary>
    /// Polling loop for real cars only; for any other vehicle the coroutine ends at once. Each pass
    /// checks bands in order: first a forward ray whose length grows with speed, then side rays
    /// along world x of 15, 35 and checkTrackRay units, each scaled by rayMultiplier. The first
    /// band with a hit decides among braking, holding speed, accelerating or attempting a lane
    /// change. Rays point along -x instead of +x when backward is set.
    /// </summary>
    IEnumerator CheckFront() {
        TrafficCar carInFront = null;
        if (isCar) {
            while (true) {
                carInFront = null;
                Vector3 position = carCollider.bounds.center;
                // The rays start at a fixed height of 0.3, whatever the car's own height, so they
                // hit the colliders of cars in the same layer.
                position.y = 0.3f;
                if (CheckTrack(position, transform.TransformDirection(Vector3.forward), (4.0f * rayMultiplier) + currentSpeed / speedModifier * 1.8f)) {
                    // CheckTrack has already found a tagged hit, so this recast of the same three
                    // rays returns a hit with a collider. Because the recast ignores tags, the
                    // self and Untagged checks are repeated here.
                    RaycastHit hit = CheckFront(position, transform.TransformDirection(Vector3.forward), (4.0f * rayMultiplier) + currentSpeed / speedModifier * 1.8f);
                    if (hit.collider.gameObject != gameObject && hit.collider.tag != "Untagged") {
                        SlowDown();
                    }
                } else {
                    if (CheckTrack(position, (backward ? Vector3.left : Vector3.right), 15 * rayMultiplier)) {
                        RaycastHit hit = CheckFront(position, (backward ? Vector3.left : Vector3.right), 15 * rayMultiplier);
                        if (hit.collider.gameObject != gameObject && hit.collider.tag != "Untagged") {
                            carInFront = hit.collider.gameObject.GetComponent<TrafficCar>();
                            // A lane change is tried, with braking as the fallback, when neither
                            // car is turning or checking a turn, or when the obstacle is not a
                            // traffic car and this car is not turning. Otherwise the car brakes if
                            // it is idle, or accelerates to finish a turn already under way.
                            if ((carInFront != null && !checkingTurn && !turning && !carInFront.turning && !carInFront.checkingTurn) || (carInFront == null && !turning)) {
                                TryTurn("SlowDown");
                            } else if (!turning) {
                                SlowDown();
                            } else {
                                Accelerate();
                            }
                        } else {
                            Accelerate();
                        }
                    } else {
                        if (CheckTrack(position, (backward ? Vector3.left : Vector3.right), 35 * rayMultiplier)) {
                            RaycastHit hit = CheckFront(position, (backward ? Vector3.left : Vector3.right), 35 * rayMultiplier);
                            if (hit.collider.gameObject != gameObject && hit.collider.tag != "Untagged") {
                                carInFront = hit.collider.gameObject.GetComponent<TrafficCar>();
                                // In the middle band, an idle car tries to change lanes. If the
                                // change fails, it brakes above speed 20 and accelerates
                                // otherwise.
                                if (!checkingTurn && !turning) {
                                    if (currentSpeed > 20) {
                                        TryTurn("SlowDown");
                                    } else {
                                        TryTurn("Accelerate");
                                    }
                                } else if (!checkingTurn && !turning) {
                                    SlowDown();
                                } else if (carInFront != null && currentSpeed >= carInFront.currentSpeed - 5 && carInFront.currentSpeed > 0) {
                                    KeepSpeed();
                                } else if (carInFront != null) {
                                    Accelerate();
                                }
                            } else {
                                Accelerate();
                            }
                        } else {
                            if (CheckTrack(position, (backward ? Vector3.left : Vector3.right), checkTrackRay * rayMultiplier)) {
                                RaycastHit hit = CheckFront(position, (backward ? Vector3.left : Vector3.right), checkTrackRay * rayMultiplier);
                                // The player blocks the far band: the car brakes and starts
                                // headlight flashing and the horn. blinkingLong stays set until
                                // the far band is clear, so this happens only once.
                                if (hit.collider.gameObject.tag == "Player") {
                                    SlowDown();
                                    if (!blinkingLong) {
                                        StartCoroutine("LongLight");
                                        SoundManager.instance.PlayHornSound();
                                    }
                                } else if (hit.collider.gameObject != gameObject && hit.collider.tag != "Untagged") {
                                    carInFront = hit.collider.gameObject.GetComponent<TrafficCar>();
                                    // An overtake is tried when the car ahead is slower now or has
                                    // a lower top speed. The fallback on failure is still to
                                    // accelerate.
                                    if ((carInFront != null && !checkingTurn && !turning && (carInFront.currentSpeed < currentSpeed || carInFront.maxSpeed < maxSpeed)) || ((carInFront == null && !turning))) {
                                        TryTurn("Accelerate");
                                    }
                                } else {
                                    Accelerate();
                                }
                            } else {
                                // With nothing in any band, the car speeds up again, and the
                                // flashing and horn are reset so that a later encounter with the
                                // player can start them once more.
                                Accelerate();
                                StopCoroutine("LongLight");
                                SoundManager.instance.StopHornSound();
                                blinkingLong = false;
                                if (frontLight != null) {
                                    frontLight.SetActive((Global.sceneType == Global.SceneType.postapoNight || Global.sceneType == Global.SceneType.tokyo || Global.sceneType == Global.SceneType.lasVegas));
                                }
                            }
                        }
                    }
                }
                yield return new WaitForSeconds(0.1f);
            }
        }
    }

    /// <summary>
    /// Looks for a free neighbouring lane. It casts the three-ray probe along the target lane's
    /// centre, from a point moved back by turnRayBackDif, over checkTrackRay plus a speed term. If
    /// the lane is clear, it records the direction and newPositionZ and starts Turn. If it is
    /// blocked, it invokes the named fallback (SlowDown or Accelerate) with zero delay.
    /// </summary>
    private void TryTurn(string method) {
        // checkingTurn is set for this synchronous call only. Turn runs up to its first yield
        // inside StartCoroutine, so turning is already true by the time this flag is cleared.
        checkingTurn = true;
        Vector3 position = carCollider.bounds.center;
        position.y = 0.3f;
        // Outside two-way mode, every probe looks along +x. Right means index + 1, and the middle
        // lanes try the higher index first.
        if (Global.playModeType != Global.PlayModeType.twoWay) {
            switch (trackIndex) {
            case 0:
                position.z = GameController.instance.tracks[1].GetCenter();
                position.x -= turnRayBackDif;
                if (!CheckTrack(position, Vector3.right, (checkTrackRay + currentSpeed / speedModifier))) {
                    changingTrack = ChangeTrackType.right;
                    newPositionZ = GameController.instance.tracks[trackIndex + 1].GetCenter();
                    StartCoroutine("Turn");
                } else {
                    Invoke(method, 0);
                }
                break;
            case 1:
                // Lane 1 tries lane 2 first. Only if lane 2 is blocked does it probe lane 0, still
                // from the shifted x position.
                position.z = GameController.instance.tracks[2].GetCenter();
                position.x -= turnRayBackDif;
                if (!CheckTrack(position, Vector3.right, (checkTrackRay + currentSpeed / speedModifier))) {
                    changingTrack = ChangeTrackType.right;
                    newPositionZ = GameController.instance.tracks[trackIndex + 1].GetCenter();
                    StartCoroutine("Turn");
                } else {
                    position.z = GameController.instance.tracks[0].GetCenter();
                    if (!CheckTrack(position, Vector3.right, (checkTrackRay + currentSpeed / speedModifier))) {
                        changingTrack = ChangeTrackType.left;
                        newPositionZ = GameController.instance.tracks[trackIndex - 1].GetCenter();
                        StartCoroutine("Turn");
                    } else {
                        Invoke(method, 0);
                    }
                }
                break;
            case 2:
                position.z = GameController.instance.tracks[3].GetCenter();
                position.x -= turnRayBackDif;
                if (!CheckTrack(position, Vector3.right, (checkTrackRay + currentSpeed / speedModifier))) {
                    changingTrack = ChangeTrackType.right;
                    newPositionZ = GameController.instance.tracks[trackIndex + 1].GetCenter();
                    StartCoroutine("Turn");
                } else {
                    position.z = GameController.instance.tracks[1].GetCenter();
                    if (!CheckTrack(position, Vector3.right, (checkTrackRay + currentSpeed / speedModifier))) {
                        changingTrack = ChangeTrackType.left;
                        newPositionZ = GameController.instance.tracks[trackIndex - 1].GetCenter();
                        StartCoroutine("Turn");
                    } else {
                        Invoke(method, 0);
                    }
                }
                break;
            case 3:
                position.z = GameController.instance.tracks[2].GetCenter();
                position.x -= turnRayBackDif;
                if (!CheckTrack(position, Vector3.right, (checkTrackRay + currentSpeed / speedModifier))) {
                    changingTrack = ChangeTrackType.left;
                    newPositionZ = GameController.instance.tracks[trackIndex - 1].GetCenter();
                    StartCoroutine("Turn");
                } else {
                    Invoke(method, 0);
                }
                break;
            }
        } else {
            // In two-way mode, lanes 0 and 1 probe along -x from an origin moved forward, while
            // lanes 2 and 3 probe along +x. The left and right labels here follow that layout
            // rather than the index direction.
            if (Global.sceneType != Global.SceneType.tokyo) {
                switch (trackIndex) {
                case 0:
                    position.z = GameController.instance.tracks[1].GetCenter();
                    position.x += turnRayBackDif;
                    if (!CheckTrack(position, Vector3.left, (checkTrackRay + currentSpeed / speedModifier))) {
                        changingTrack = ChangeTrackType.left;
                        newPositionZ = GameController.instance.tracks[trackIndex + 1].GetCenter();
                        StartCoroutine("Turn");
                    } else {
                        Invoke(method, 0);
                    }
                    break;
                case 1:
                    position.z = GameController.instance.tracks[0].GetCenter();
                    position.x += turnRayBackDif;
                    if (!CheckTrack(position, Vector3.left, (checkTrackRay + currentSpeed / speedModifier))) {
                        changingTrack = ChangeTrackType.right;
                        newPositionZ = GameController.instance.tracks[trackIndex - 1].GetCenter();
                        StartCoroutine("Turn");
                    } else {
                        Invoke(method, 0);
                    }
                    break;
                case 2:
                    position.z = GameController.instance.tracks[3].GetCenter();
                    position.x -= turnRayBackDif;
                    // When this probe is blocked, no fallback is invoked, so the speed flags stay
                    // as CheckFront last left them.
                    if (!CheckTrack(position, Vector3.right, (checkTrackRay + currentSpeed / speedModifier))) {
                        changingTrack = ChangeTrackType.right;
                        newPositionZ = GameController.instance.tracks[trackIndex + 1].GetCenter();
                        StartCoroutine("Turn");
                    }
                    break;
                case 3:
                    position.z = GameController.instance.tracks[2].GetCenter();
                    position.x -= turnRayBackDif;
                    if (!CheckTrack(position, Vector3.right, (checkTrackRay + currentSpeed / speedModifier))) {
                        changingTrack = ChangeTrackType.left;
                        newPositionZ = GameController.instance.tracks[trackIndex - 1].GetCenter();
                        StartCoroutine("Turn");
                    } else {
                        Invoke(method, 0);
                    }
                    break;
                }
            } else {
                // Tokyo in two-way mode uses the opposite arrangement: lanes 0 and 1 probe along
                // +x, and lanes 2 and 3 probe along -x.
                switch (trackIndex) {
                case 0:
                    position.z = GameController.instance.tracks[1].GetCenter();
                    position.x -= turnRayBackDif;
                    if (!CheckTrack(position, Vector3.right, (checkTrackRay + currentSpeed / speedModifier))) {
                        changingTrack = ChangeTrackType.right;
                        newPositionZ = GameController.instance.tracks[trackIndex + 1].GetCenter();
                        StartCoroutine("Turn");
                    } else {
                        Invoke(method, 0);
                    }
                    break;
                case 1:
                    position.z = GameController.instance.tracks[0].GetCenter();
                    position.x -= turnRayBackDif;
                    if (!CheckTrack(position, Vector3.right, (checkTrackRay + currentSpeed / speedModifier))) {
                        changingTrack = ChangeTrackType.left;
                        newPositionZ = GameController.instance.tracks[trackIndex - 1].GetCenter();
                        StartCoroutine("Turn");
                    } else {
                        Invoke(method, 0);
                    }
                    break;
                case 2:
                    position.z = GameController.instance.tracks[3].GetCenter();
                    position.x += turnRayBackDif;
                    // As in the other two-way layout, a blocked probe for lane 2 invokes no
                    // fallback.
                    if (!CheckTrack(position, Vector3.left, (checkTrackRay + currentSpeed / speedModifier))) {
                        changingTrack = ChangeTrackType.left;
                        newPositionZ = GameController.instance.tracks[trackIndex + 1].GetCenter();
                        StartCoroutine("Turn");
                    }
                    break;
                case 3:
                    position.z = GameController.instance.tracks[2].GetCenter();
                    position.x += turnRayBackDif;
                    if (!CheckTrack(position, Vector3.left, (checkTrackRay + currentSpeed / speedModifier))) {
                        changingTrack = ChangeTrackType.right;
                        newPositionZ = GameController.instance.tracks[trackIndex - 1].GetCenter();
                        StartCoroutine("Turn");
                    } else {
                        Invoke(method, 0);
                    }
                    break;
                }
            }
        }
        checkingTurn = false;
    }

    /// <summary>
    /// Moves turnSpeed toward a target picked from speed bands: 30 below speed 10, 15 below 30, and
    /// 8 otherwise. It steps by 0.1 every 0.05 s and re-checks every 0.1 s. Example: going from 8
    /// to 15 takes about 70 steps, roughly 3.5 s. Because float steps overshoot, the result ends up
    /// within 0.1 of the target.
    /// </summary>
    IEnumerator ChangeTurnSpeed() {
        while (true) {
            float newTurnSpeed;
            if (currentSpeed < 10) {
                newTurnSpeed = 30;
            } else if (currentSpeed < 30) {
                newTurnSpeed = 15;
            } else {
                newTurnSpeed = 8;
            }
            if (newTurnSpeed > turnSpeed) {
                while (newTurnSpeed > turnSpeed) {
                    turnSpeed += 0.1f;
                    yield return new WaitForSeconds(0.05f);
                }
            } else if (newTurnSpeed < turnSpeed) {
                while (newTurnSpeed < turnSpeed) {
                    turnSpeed -= 0.1f;
                    yield return new WaitForSeconds(0.05f);
                }
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Performs one lane change. turnValue moves at 1 per second toward -1 for left and +1 for
    /// right, clamped to [-1, 1]. The loop exits once the transform's z passes newPositionZ, after
    /// which the car snaps to that z and the unwinding is handed to Update through turnBackTo0.
    /// </summary>
    IEnumerator Turn() {
        Accelerate();
        turning = true;
        StartCoroutine("TurningLights");
        StartCoroutine("ChangeTurnSpeed");
        if (!backward) {
            // When not backward, left means z increases toward the target and right means z
            // decreases. The backward branch reverses both.
            if (changingTrack == ChangeTrackType.left) {
                while (trafficTr.position.z < newPositionZ) {
                    turnValue += Time.deltaTime * (changingTrack == ChangeTrackType.left ? -1 : 1);
                    if (turnValue > 1) {
                        turnValue = 1;
                    } else if (turnValue < -1) {
                        turnValue = -1;
                    }
                    // A 0.001 s wait amounts to resuming on the next frame, so turnValue grows by
                    // about one frame's deltaTime on each pass.
                    yield return new WaitForSeconds(0.001f);
                }
            } else if (changingTrack == ChangeTrackType.right) {
                while (trafficTr.position.z > newPositionZ) {
                    turnValue += Time.deltaTime * (changingTrack == ChangeTrackType.left ? -1 : 1);
                    if (turnValue > 1) {
                        turnValue = 1;
                    } else if (turnValue < -1) {
                        turnValue = -1;
                    }
                    yield return new WaitForSeconds(0.001f);
                }
            }
            trafficTr.position = new Vector3(trafficTr.position.x, trafficTr.position.y, newPositionZ);
            turnBackTo0 = true;
            // The index changes by -1 for left and +1 for right here, and the other way round when
            // backward, matching the z directions of the loops.
            trackIndex += changingTrack == ChangeTrackType.left ? -1 : 1;
        } else if (backward) {
            if (changingTrack == ChangeTrackType.left) {
                while (trafficTr.position.z > newPositionZ) {
                    turnValue += Time.deltaTime * (changingTrack == ChangeTrackType.left ? -1 : 1);
                    if (turnValue > 1) {
                        turnValue = 1;
                    } else if (turnValue < -1) {
                        turnValue = -1;
                    }
                    yield return new WaitForSeconds(0.001f);
                }
            } else if (changingTrack == ChangeTrackType.right) {
                while (trafficTr.position.z < newPositionZ) {
                    turnValue += Time.deltaTime * (changingTrack == ChangeTrackType.left ? -1 : 1);
                    if (turnValue > 1) {
                        turnValue = 1;
                    } else if (turnValue < -1) {
                        turnValue = -1;
                    }
                    yield return new WaitForSeconds(0.001f);
                }
            }
            trafficTr.position = new Vector3(trafficTr.position.x, trafficTr.position.y, newPositionZ);
            turnBackTo0 = true;
            trackIndex += changingTrack == ChangeTrackType.left ? 1 : -1;
        }
        // ChangeTurnSpeed loops forever, so it must be stopped here. turnSpeed goes back to 8, the
        // value for the fastest speed band.
        StopCoroutine("ChangeTurnSpeed");
        turnSpeed = 8;
        yield return null;
    }

    /// <summary>
    /// Casts three parallel rays: one at the given point and two offset by 1.75 on either side in
    /// z, all masked to this object's own layer. It returns true if any of them hits a collider
    /// that is not Untagged. An Untagged hit on one ray does not stop the other rays from being
    /// tried.
    /// </summary>
    private bool CheckTrack(Vector3 position, Vector3 direction, float distance) {
        Ray ray = new Ray(position, direction);
        RaycastHit hit;
        Vector3 positionRight = position;
        Vector3 positionLeft = position;
        positionRight.z += 1.75f;
        positionLeft.z -= 1.75f;
        Ray rayRight = new Ray(positionRight, direction);
        Ray rayLeft = new Ray(positionLeft, direction);
        if (Physics.Raycast(ray, out hit, distance, 1 << gameObject.layer) && hit.collider.tag != "Untagged") {
            return true;
        } else if (Physics.Raycast(rayRight, out hit, distance, 1 << gameObject.layer) && hit.collider.tag != "Untagged") {
            return true;
        } else if (Physics.Raycast(rayLeft, out hit, distance, 1 << gameObject.layer) && hit.collider.tag != "Untagged") {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the first hit among the same three rays, in the order centre, right, left, without
    /// filtering by tag. When no ray hits, the result has no collider, so callers call it only
    /// after CheckTrack returned true.
    /// </summary>
    private RaycastHit CheckFront(Vector3 position, Vector3 direction, float distance) {
        Ray ray = new Ray(position, direction);
        RaycastHit hit;
        Vector3 positionRight = position;
        Vector3 positionLeft = position;
        positionRight.z += 1.75f;
        positionLeft.z -= 1.75f;
        Ray rayRight = new Ray(positionRight, direction);
        Ray rayLeft = new Ray(positionLeft, direction);
        if (Physics.Raycast(ray, out hit, distance, 1 << gameObject.layer)) {
            return hit;
        } else if (Physics.Raycast(rayRight, out hit, distance, 1 << gameObject.layer)) {
            return hit;
        } else if (Physics.Raycast(rayLeft, out hit, distance, 1 << gameObject.layer)) {
            return hit;
        }
        return hit;
    }

    /// <summary>
    /// Braking is the only one of the three speed states that lights the stop light at once.
    /// </summary>
    private void SlowDown() {
        slow = true;
        acc = false;
        noneAction = false;
        if (isCar) {
            StopLights(true);
        }
    }

    /// <summary>
    /// Clears both slow and acc, so Update leaves currentSpeed unchanged.
    /// </summary>
    private void KeepSpeed() {
        slow = false;
        acc = false;
        noneAction = true;
        if (isCar) {
            StopLights(false);
        }
    }

    private void Accelerate() {
        slow = false;
        acc = true;
        noneAction = false;
        if (isCar) {
            StopLights(false);
        }
    }

    /// <summary>
    /// Invoked 2 s after the car has straightened, which keeps a car from starting another lane
    /// change right away.
    /// </summary>
    private void EnableTurning() {
        turning = false;
    }

    /// <summary>
    /// Switching on is immediate and cancels any pending switch-off. Switching off is delayed by
    /// 0.5 s, so a brief accelerate between two brakes does not make the light flicker.
    /// </summary>
    private void StopLights(bool on) {
        if (on) {
            stopLight.SetActive(true);
            StopCoroutine("TurnOffStopLights");
        } else {
            StartCoroutine("TurnOffStopLights");
        }
    }

    IEnumerator TurnOffStopLights() {
        yield return new WaitForSeconds(0.5f);
        if (stopLight != null) {
            stopLight.SetActive(false);
        }
    }

    /// <summary>
    /// Toggles the indicators on the turning side every 0.7 s until the coroutine is stopped. The
    /// side is read from changingTrack once, when the coroutine starts.
    /// </summary>
    IEnumerator TurningLights() {
        if (changingTrack == ChangeTrackType.right) {
            while (true) {
                for (int i = 0; i < directionLightRight.Length; i++) {
                    directionLightRight[i].SetActive(!directionLightRight[i].activeSelf);
                }
                yield return new WaitForSeconds(0.7f);
            }
        } else if (changingTrack == ChangeTrackType.left) {
            while (true) {
                for (int i = 0; i < directionLightLeft.Length; i++) {
                    directionLightLeft[i].SetActive(!directionLightLeft[i].activeSelf);
                }
                yield return new WaitForSeconds(0.7f);
            }
        }
    }

    /// <summary>
    /// Toggles the headlight every 0.5 s until CheckFront stops it. blinkingLong stops a second
    /// flashing loop from being started.
    /// </summary>
    IEnumerator LongLight() {
        blinkingLong = true;
        while (true) {
            frontLight.SetActive(!frontLight.activeSelf);
            yield return new WaitForSeconds(0.5f);
        }
    }

    private void StopTurningLights() {
        for (int i = 0; i < directionLightRight.Length; i++) {
            directionLightRight[i].SetActive(false);
        }
        for (int i = 0; i < directionLightLeft.Length; i++) {
            directionLightLeft[i].SetActive(false);
        }
    }

    /// <summary>
    /// Disables collisions and then toggles every child's visibility every 0.2 s by re-invoking
    /// itself, until the object is destroyed. Its first run also cancels the emergency light
    /// toggling that RemoveCar started.
    /// </summary>
    private void Blink() {
        carCollider.enabled = false;
        CancelInvoke("ToggleEmergencyLights");
        show = !show;
        for (int i = 0; i < trafficTr.childCount; i++) {
            trafficTr.GetChild(i).gameObject.SetActive(show);
        }
        Invoke("Blink", 0.2f);
    }

    /// <summary>
    /// Marks the car for removal and starts braking. After 2 s NullVelocity makes the rigidbody
    /// kinematic, and Update clears blackOut after blackOutLength seconds.
    /// </summary>
    public void BlackOut() {
        if (isCar) {
            blackOut = true;
            carRemoving = true;
            slow = true;
            Invoke("NullVelocity", 2);
        }
    }

    /// <summary>
    /// Starts a vertical hop that Update integrates: speed decays by 10 per second and the car
    /// lands at y 0.
    /// </summary>
    public void Jump(float startSpeed) {
        if (isCar) {
            jumping = true;
            currentJumpSpeed = startSpeed;
        }
    }

    /// <summary>
    /// Takes the car out of play once. It stops the AI loop, brakes, toggles the emergency lights
    /// (until Blink's first run cancels the toggling), starts blinking after 0.2 s and destroys the
    /// object after 1.7 s. In the tutorial, the tutorial controller's PlayerCrash is invoked at
    /// once.
    /// </summary>
    public void RemoveCar(bool playSound) {
        if (!carRemoving) {
            carRemoving = true;
            StopCoroutine("CheckFront");
            SlowDown();
            if (playSound) {
                SoundManager.instance.PlayCollisionSound();
                SoundManager.instance.PlayDoubleHornSound();
            }
            InvokeRepeating("ToggleEmergencyLights", 0, 0.2f);
            Invoke("Blink", 0.2f);
            if (Global.tutorial) {
                if (TutorialController.instance.step == 4) {
                    TutorialController.instance.Invoke("PlayerCrash", 0);
                } else {
                    TutorialController.instance.Invoke("PlayerCrash", 0);
                }
            }
            Destroy(gameObject, 1.7f);
        }
    }

    void OnCollisionEnter(Collision collision) {
        // Two vehicles with the same tag collide. If either is younger than 2 s, this one is
        // destroyed on the spot; otherwise it goes through the removal sequence. The other object
        // must have a TrafficCar component for its timeLife to be read.
        if (collision.gameObject.tag == gameObject.tag && isCar && !Global.tutorial) {
            if (timeLife < 2.0f || collision.gameObject.GetComponent<TrafficCar>().timeLife < 2.0f) {
                Destroy(gameObject);
            } else if (isCar) {
                RemoveCar(false);
            }
        } else if (collision.gameObject.tag == "Shadow" && isCar) {
            onShadow = true;
            StopCoroutine("HideShadow");
            StartCoroutine("ShowShadow");
        }
    }

    void OnCollisionExit(Collision collision) {
        if (collision.gameObject.tag == "Shadow" && isCar) {
            onShadow = false;
            Invoke("ExitShadow", 0.1f);
        }
    }

    /// <summary>
    /// Starts the fade back only if no shadow collider has been entered again within the 0.1 s
    /// delay.
    /// </summary>
    private void ExitShadow() {
        if (!onShadow && isCar) {
            StopCoroutine("ShowShadow");
            StartCoroutine("HideShadow");
        }
    }

    /// <summary>
    /// Darkens the first two body materials by stepping each channel 0.05 every 0.01 s toward 0.25
    /// below its starting colour. Example: a red of 0.8 reaches its target of 0.55 in 5 steps. The
    /// loop ends on the first body's channels alone, so both bodies are then snapped exactly to
    /// their targets.
    /// </summary>
    IEnumerator ShowShadow() {
        Color shadowColor = new Color(startColor[0].r - 0.25f, startColor[0].g - 0.25f, startColor[0].b - 0.25f);
        Color shadowColor2 = new Color(0.0f, 0.0f, 0.0f);
        float tempR = carBodys[0].material.color.r;
        float tempG = carBodys[0].material.color.g;
        float tempB = carBodys[0].material.color.b;
        float tempR2 = 0f;
        float tempG2 = 0f;
        float tempB2 = 0f;
        if (carBodys.Length > 1) {
            shadowColor2 = new Color(startColor[1].r - 0.25f, startColor[1].g - 0.25f, startColor[1].b - 0.25f);
            tempR2 = carBodys[1].material.color.r;
            tempG2 = carBodys[1].material.color.g;
            tempB2 = carBodys[1].material.color.b;
        }
        while (carBodys[0].material.color.r > shadowColor.r || carBodys[0].material.color.g > shadowColor.g || carBodys[0].material.color.b > shadowColor.b) {
            if (carBodys[0].material.color.r > shadowColor.r) {
                tempR -= 0.05f;
            }
            if (carBodys[0].material.color.g > shadowColor.g) {
                tempG -= 0.05f;
            }
            if (carBodys[0].material.color.b > shadowColor.b) {
                tempB -= 0.05f;
            }
            if (carBodys.Length > 1) {
                if (carBodys[1].material.color.r > shadowColor2.r) {
                    tempR2 -= 0.05f;
                }
                if (carBodys[1].material.color.g > shadowColor2.g) {
                    tempG2 -= 0.05f;
                }
                if (carBodys[1].material.color.b > shadowColor2.b) {
                    tempB2 -= 0.05f;
                }
            }
            carBodys[0].material.color = new Color(tempR, tempG, tempB);
            if (carBodys.Length > 1) {
                carBodys[1].material.color = new Color(tempR2, tempG2, tempB2);
            }
            yield return new WaitForSeconds(0.01f);
        }
        carBodys[0].material.color = shadowColor;
        if (carBodys.Length > 1) {
            carBodys[1].material.color = shadowColor2;
        }
        yield return null;
    }

    /// <summary>
    /// Mirrors ShowShadow: each channel steps up by 0.05 until the first body reaches startColor,
    /// and then both bodies are set exactly to their recorded colours.
    /// </summary>
    IEnumerator HideShadow() {
        float tempR = carBodys[0].material.color.r;
        float tempG = carBodys[0].material.color.g;
        float tempB = carBodys[0].material.color.b;
        float tempR2 = 0;
        float tempG2 = 0;
        float tempB2 = 0;
        if (carBodys.Length > 1) {
            tempR2 = carBodys[1].material.color.r;
            tempG2 = carBodys[1].material.color.g;
            tempB2 = carBodys[1].material.color.b;
        }
        while (carBodys[0].material.color.r < startColor[0].r || carBodys[0].material.color.g < startColor[0].g || carBodys[0].material.color.b < startColor[0].b) {
            if (carBodys[0].material.color.r < startColor[0].r) {
                tempR += 0.05f;
            }
            if (carBodys[0].material.color.g < startColor[0].g) {
                tempG += 0.05f;
            }
            if (carBodys[0].material.color.b < startColor[0].b) {
                tempB += 0.05f;
            }
            if (carBodys.Length > 1) {
                if (carBodys[1].material.color.r < startColor[1].r) {
                    tempR2 += 0.05f;
                }
                if (carBodys[1].material.color.g < startColor[1].g) {
                    tempG2 += 0.05f;
                }
                if (carBodys[1].material.color.b < startColor[1].b) {
                    tempB2 += 0.05f;
                }
            }
            carBodys[0].material.color = new Color(tempR, tempG, tempB);
            if (carBodys.Length > 1) {
                carBodys[1].material.color = new Color(tempR2, tempG2, tempB2);
            }
            yield return new WaitForSeconds(0.01f);
        }
        carBodys[0].material.color = startColor[0];
        if (carBodys.Length > 1) {
            carBodys[1].material.color = startColor[1];
        }
        yield return null;
    }

    /// <summary>
    /// A slow collision with the player goes through the full removal sequence.
    /// </summary>
    public void PlayerCollisionSlow() {
        RemoveCar(false);
    }

    /// <summary>
    /// A fast collision only stops the AI and brakes. It schedules no destroy, so Update removes
    /// the car once GameController reports repaired.
    /// </summary>
    public void PlayerCollisionFast() {
        StopCoroutine("CheckFront");
        SlowDown();
        carRemoving = true;
    }

    public void NullVelocity() {
        rigidbody.isKinematic = true;
    }

    /// <summary>
    /// Runs each frame, in this order: it applies the speed flags, unwinds a finished lane change,
    /// centres the car in its lane, and removes cars that are far behind the player or marked for
    /// removal.
    /// </summary>
    void Update() {
        timeLife += Time.deltaTime;
        // The scrolling shader value is set to 0.5 only while the car moves during unpaused,
        // non-countdown play; otherwise it is 0.
        if (isCar && !GameController.instance.isPaused && currentSpeed != 0 && scrollSpeed != 0.5f && !GameInterface.instance.counting) {
            bodyMat.material.SetFloat("_Scroll", 0.5f);
            glassMat.material.SetFloat("_Scroll", 0.5f);
        } else if (isCar) {
            bodyMat.material.SetFloat("_Scroll", 0);
            glassMat.material.SetFloat("_Scroll", 0);
        }
        if (blackOut) {
            blackOutTime += Time.deltaTime;
            if (blackOutTime >= blackOutLength) {
                blackOut = false;
            }
        }
        if (jumping) {
            currentJumpSpeed -= Time.deltaTime * 10;
            // The vertical speed is applied at twice its value. Reaching or passing y 0 clamps the
            // car to the ground and ends the jump.
            yPos = trafficTr.position.y + currentJumpSpeed * Time.deltaTime * 2;
            if (yPos <= 0) {
                jumping = false;
                trafficTr.position = new Vector3(trafficTr.position.x, 0, trafficTr.position.z);
            } else {
                trafficTr.position = new Vector3(trafficTr.position.x, yPos, trafficTr.position.z);
            }
        }
        if (GameController.instance.playerObj != null) {
            // A car whose front bound is more than 16 units behind the player's rear bound is
            // destroyed. Example: player min x 120 and car max x 100 give xDelta 20, and 20 - 16 >
            // 0.
            xDelta = GameController.instance.playerObj.carCollider.bounds.min.x - carCollider.bounds.max.x;
            if (xDelta - 16 > 0) {
                Destroy(gameObject);
            }
        }
        if (slow) {
            // Braking and acceleration are linear per second and clamped to [0, maxSpeed].
            // Example: breakPower 20 at a 0.02 s frame removes 0.4.
            currentSpeed -= breakPower * Time.deltaTime;
            if (currentSpeed < 0) {
                currentSpeed = 0;
            }
        } else if (acc) {
            if (currentSpeed < maxSpeed) {
                currentSpeed += acceleration * Time.deltaTime;
                if (currentSpeed > maxSpeed) {
                    currentSpeed = maxSpeed;
                }
            }
        }
        // After Turn, turnValue returns to 0 at 1 per second while z stays pinned to the new lane.
        // When it reaches 0, the indicators are stopped and turning is cleared 2 s later.
        if (turnBackTo0) {
            if (turnValue > 0) {
                turnValue -= Time.deltaTime;
                trafficTr.position = new Vector3(trafficTr.position.x, trafficTr.position.y, newPositionZ);
                if (turnValue <= 0) {
                    turnValue = 0;
                    turnBackTo0 = false;
                    StopCoroutine("TurningLights");
                    StopTurningLights();
                    Invoke("EnableTurning", 2.0f);
                }
            } else if (turnValue < 0) {
                turnValue += Time.deltaTime;
                trafficTr.position = new Vector3(trafficTr.position.x, trafficTr.position.y, newPositionZ);
                if (turnValue >= 0) {
                    turnValue = 0;
                    turnBackTo0 = false;
                    StopCoroutine("TurningLights");
                    StopTurningLights();
                    Invoke("EnableTurning", 2.0f);
                }
            } else {
                trafficTr.position = new Vector3(trafficTr.position.x, trafficTr.position.y, newPositionZ);
                turnValue = 0;
                turnBackTo0 = false;
                StopCoroutine("TurningLights");
                StopTurningLights();
                Invoke("EnableTurning", 2.0f);
            }
        } else if (!turning && isCar && trackIndex >= 0 && trackIndex <= 3) {
            if (trafficTr.position.z > GameController.instance.tracks[trackIndex].GetCenter() + 0.1f) {
                trafficTr.position = new Vector3(trafficTr.position.x, trafficTr.position.y, trafficTr.position.z - 0.01f);
            } else if (trafficTr.position.z < GameController.instance.tracks[trackIndex].GetCenter() - 0.1f) {
                trafficTr.position = new Vector3(trafficTr.position.x, trafficTr.position.y, trafficTr.position.z + 0.01f);
            } else if (trafficTr.position.z != GameController.instance.tracks[trackIndex].GetCenter()) {
                trafficTr.position = new Vector3(trafficTr.position.x, trafficTr.position.y, GameController.instance.tracks[trackIndex].GetCenter());
            }
        }
        if (carRemoving && GameController.instance.repaired) {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Flips every indicator on both sides together, so the lights blink in unison.
    /// </summary>
    private void ToggleEmergencyLights() {
        for (int i = 0; i < directionLightLeft.Length; i++) {
            directionLightLeft[i].SetActive(!directionLightLeft[i].activeSelf);
        }
        for (int i = 0; i < directionLightRight.Length; i++) {
            directionLightRight[i].SetActive(!directionLightRight[i].activeSelf);
        }
    }

    /// <summary>
    /// Applies nightReflect to the reflection multiplier of every body material.
    /// </summary>
    public void SetNightReflect() {
        for (int i = 0; i < carBodys.Length; i++) {
            carBodys[i].material.SetFloat("_ReflectMult", nightReflect);
        }
    }

    /// <summary>
    /// Offsets of the collider's bounds from the car's position, filled in by SetBounds.
    /// </summary>
    public class ColliderBounds {
        public float maxX;
        public float minX;
        public float maxY;
        public float minY;
        public float maxZ;
        public float minZ;
    }
}
