/*
 * Handles the player car's collisions, which come in three kinds: a glancing hit with a traffic
 * car, a fatal traffic crash, and a crash into a road trap or rocket. Each entry point writes
 * shared state on GameController.instance and its playerObj, such as gameOver, crashType,
 * carResetting, speed and steering. It also triggers sounds, an explosion and a camera shake, and
 * schedules follow-up calls with Invoke. The static instance is assigned in Start and cleared in
 * OnDestroy, so callers can only reach it between those two calls.
 */
using UnityEngine;

public class PlayerCarCollision : MonoBehaviour
{
    /// <summary>
    /// Static reference that other components use to reach this object; it is null before Start and
    /// after OnDestroy.
    /// </summary>
    public static PlayerCarCollision instance;

	void Start ()
    {
        instance = this;
	}

    void OnDestroy()
    {
        // The reference is cleared before anything else, so lookups during teardown get null
        // rather than a component being destroyed.
        instance = null;
        Destroy(gameObject.rigidbody);
        Destroy(gameObject.collider);
        Destroy(gameObject);
        Destroy(this);
    }

    /// <summary>
    /// Handles a non-fatal hit. Steering is blocked and the car is set to turn back to zero. On the
    /// first hit, CarResetting is scheduled 0.2 s later and RestartCar 1.8 s later. The
    /// removingTrafficCar flag stops a second hit in that window from scheduling them again.
    /// </summary>
    public void CarCollision(TrafficCar trafficCar)
    {
        if (trafficCar == null)
        {
            return;
        }
        // Drops the overtake target when it is the car being removed, so it is not left pointing
        // at that car.
        if (OverTake.instance.overTakingCar == trafficCar)
        {
            OverTake.instance.overTakingCar = null;
        }
        bool removeWithReset = true;
        GameController.instance.playerObj.canTurn = false;
        GameController.instance.playerObj.turnToZero = true;
        if (removeWithReset &&  !GameController.instance.playerObj.removingTrafficCar)
        {
            GameController.instance.playerObj.removingTrafficCar = true;
            Invoke("CarResetting", 0.2f);
            // Horizontal offset from the player to the traffic car along x: a traffic car at x=12
            // with the player at x=10 gives 2. It is stored on the player object together with the
            // car before the car is removed.
            GameController.instance.playerObj.dist = trafficCar.transform.position.x - GameController.instance.playerObj.playerTr.position.x;
            GameController.instance.playerObj.removingCar = trafficCar;
            GameController.instance.playerObj.Invoke("RestartCar", 1.8f);
            trafficCar.RemoveCar(true);
        }
        else
        {
            // A hit while a removal is already pending cuts speed to 70 percent (50 becomes 35),
            // and UpdateGear then recomputes the gear from the new speed.
            GameController.instance.playerObj.currentSpeed *= 0.7f;
            GameController.instance.playerObj.UpdateGear();
            trafficCar.RemoveCar(true);
        }
    }

    /// <summary>
    /// Fatal traffic crash. The gameOver flag makes the explosion, crash count, shake and crashType
    /// happen only once. Speed, steering, the crash sound, the engine and nitro are reset on every
    /// call.
    /// </summary>
    public void CarCrash(TrafficCar trafficCar, Vector3 contactPosition)
    {
        if (OverTake.instance.overTakingCar == trafficCar)
        {
            OverTake.instance.overTakingCar = null;
        }
        if (!GameController.instance.gameOver)
        {
            if (GameController.instance.policeMode)
            {
                GameController.instance.crashType = "police_traffic";
            }
            else
            {
                GameController.instance.crashType = "traffic";
            }
            GameController.instance.gameOver = true;
            SoundManager.instance.StopHornSound();
            // Persistent crash counter, incremented once for each game over.
            PlayerPrefs.SetInt("deadCount", PlayerPrefs.GetInt("deadCount", 0) + 1);
            GameObject expInstance = Instantiate(GameController.instance.playerObj.explosive) as GameObject;
            Vector3 expPos = GameController.instance.playerObj.playerTr.position;
            // Places the explosion at 75 percent of the collider's top in world y, shifted forward
            // by 40 percent of its x size. With bounds.max.y 2 and size.x 5, this gives y 1.5 and
            // x plus 2.
            expPos.y = GameController.instance.playerObj.carCollider.bounds.max.y * 0.75f;
            expPos.x += GameController.instance.playerObj.carCollider.bounds.size.x * 0.4f;
            expInstance.transform.position = expPos;
            trafficCar.BlackOut();
            trafficCar.Jump(3f);
            // Each crash adds a new Shake component to the camera and fixes the camera speed at
            // 30.
            Shake playerShake = GameController.instance.carCamera.gameObject.AddComponent<Shake>();
            playerShake.StartShake(0.013f, 0.0f, 0.0f, false);
            GameController.instance.carCamera.speed = 30f;
        }
        GameController.instance.playerObj.turnValue = 0f;
        GameController.instance.playerObj.currentSpeed = 0f;
        SoundManager.instance.PlayCrashSound();
        EngineSoundController.instance.StopEngine();
        // Nitro is switched off through GameController, so its nitro and nitroReady flags are
        // cleared along with the effect.
        if (GameController.instance.playerObj.nitro)
        {
            GameController.instance.nitro = false;
            GameController.instance.nitroReady = false;
            GameController.instance.NitroOff();
        }
    }

    /// <summary>
    /// Crash into a road trap or rocket. The first crash ends the game and picks a crashType. A
    /// crash after game over schedules one RestartCar, guarded by carResetting.
    /// </summary>
    public void CarCrash(GameObject roadtrap)
    {
        PoliceCar.instance.SetCam();
        if (!GameController.instance.gameOver)
        {
            GameController.instance.playerObj.repairing = true;
            GameController.instance.gameOver = true;
            if (GameController.instance.policeMode)
            {
                PoliceCar.instance.StartCoroutine("PoliceCamera");
            }
            SoundManager.instance.StopHornSound();
            PlayerPrefs.SetInt("deadCount", PlayerPrefs.GetInt("deadCount", 0) + 1);
            GameObject expInstance = Instantiate(GameController.instance.playerObj.explosive) as GameObject;
            Vector3 expPos = GameController.instance.playerObj.playerTr.position;
            expPos.y = GameController.instance.playerObj.carCollider.bounds.max.y * 0.75f;
            expPos.x += GameController.instance.playerObj.carCollider.bounds.size.x * 0.4f;
            expInstance.transform.position = expPos;
            Shake playerShake = GameController.instance.carCamera.gameObject.AddComponent<Shake>();
            playerShake.StartShake(0.013f, 0.0f, 0.0f, false);
            GameController.instance.carCamera.speed = 30f;
            // The blockade name is checked first, so it wins over police mode.
            if (roadtrap.name == "Police_car")
            {
                GameController.instance.crashType = "police_blockade";
            }
            else if (GameController.instance.policeMode)
            {
                GameController.instance.crashType = "police_roadwork";
            }
            else
            {
                GameController.instance.crashType = "roadwork";
            }
            // For anything except a rocket, the code climbs to the root object so the whole trap
            // is removed. A rocket keeps its object and is reset through Rocket.instance instead.
            if (roadtrap.name != "Rocket")
            {
                while (roadtrap.transform.parent != null)
                {
                    roadtrap = roadtrap.transform.parent.gameObject;
                }
            }
            if (roadtrap.name == "Rocket")
            {
                Rocket.instance.ResetRocket();
            }
            else if (roadtrap != gameObject)
            {
                Destroy(roadtrap.gameObject, 1f);
            }
        }
        else if (!GameController.instance.carResetting)
        {
            // Reached when the game is already over and no reset is pending. The flag is set first
            // so further hits skip this branch.
            GameController.instance.carResetting = true;
            GameController.instance.playerObj.Invoke("RestartCar", 1f);
            if (roadtrap.name != "Rocket")
            {
                while (roadtrap.transform.parent != null)
                {
                    roadtrap = roadtrap.transform.parent.gameObject;
                }
            }
            if (roadtrap.name == "Rocket")
            {
                Rocket.instance.ResetRocket();
            }
            else
            {
                Destroy(roadtrap.gameObject, 1f);
            }
            // The camera takes the player's speed here, before that speed is zeroed below.
            GameController.instance.carCamera.speed = GameController.instance.playerObj.currentSpeed;
        }
        GameController.instance.playerObj.turnValue = 0f;
        GameController.instance.playerObj.currentSpeed = 0f;
        SoundManager.instance.PlayCrashSound();
        EngineSoundController.instance.StopEngine();
        if (GameController.instance.playerObj.nitro)
        {
            GameController.instance.nitro = false;
            GameController.instance.nitroReady = false;
            GameController.instance.NitroOff();
        }
    }

    /// <summary>
    /// Runs 0.2 s after the first hit in CarCollision.
    /// </summary>
    void CarResetting()
    {
        GameController.instance.carResetting = true;
    }

}
