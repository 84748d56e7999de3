/*
 * Plays the arrest cutscene when the player is busted. ShowPoliceCatch clears traffic and road
 * traps, stops nitro and the engine and radio sounds, and moves the animation rig 31 units ahead
 * of the player on track 2's center. It parents the player and police car into the rig, turns off
 * the gameplay cameras, plays the three animations and suppresses navigation input. After 4 s
 * ShowCameras undoes this through Reset, and LateStart must run before a catch so the player car's
 * Animation is set.
 */
using UnityEngine;

public class PoliceCatch : MonoBehaviour
{
    public GameObject anim;
    
    public GameObject playerObj;
    public GameObject policeObj;
    
    public Animation animation;
    public Animation animationCam;
    public Animation animationCar;
    
    public Camera[] cams;

    public MeshRenderer mr;

    void Start()
    {
        GameObject bg = GameObject.FindGameObjectWithTag("Background");
        
        if (bg != null)
        {
            // Copies the scene background's material so the cutscene backdrop matches the level.
            mr.material = bg.GetComponent<MeshRenderer>().material;
        }
    }
    
    public void LateStart()
    {
        animationCar = GameController.instance.playerObj.carAll.gameObject.GetComponent<Animation>();
    }
    
    public void ShowPoliceCatch()
    {
        GameObject[] trafficCars = GameObject.FindGameObjectsWithTag("TrafficCar");
        
        for (int i = 0; i < trafficCars.Length; i++)
        {
            // Objects named CoinCollider share these tags but are kept.
            if (trafficCars[i].name != "CoinCollider")
            {
                Destroy(trafficCars[i]);
            }
        }
        
        trafficCars = GameObject.FindGameObjectsWithTag("RoadTrap");
        
        for (int i = 0; i < trafficCars.Length; i++)
        {
            if (trafficCars[i].name != "CoinCollider")
            {
                Destroy(trafficCars[i]);
            }
        }
        
        if (GameController.instance.nitro)
        {
            GameController.instance.playerObj.StopNitro();
        }

        EngineSoundController.instance.StopEngine();
        SoundManager.instance.StopPoliceRadio();

        anim.transform.position = new Vector3(GameController.instance.playerObj.transform.position.x + 31.0f, GameController.instance.playerObj.transform.position.y, GameController.instance.tracks[2].GetCenter());
        
        GameController.instance.playerObj.transform.parent = playerObj.transform;
        GameController.instance.playerObj.transform.localPosition = new Vector3(0f, 0f, 0f);
        // Zero local position with a 90° x rotation seats each car on its animated rig slot.
        GameController.instance.playerObj.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
        
        PoliceCar.instance.transform.parent = policeObj.transform;
        PoliceCar.instance.transform.localPosition = new Vector3(0f, 0f, 0f);
        PoliceCar.instance.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
        
        for (int i = 0; i < cams.Length; i++)
        {
            cams[i].enabled = false;
        }

        anim.SetActive(true);
        animation.Play();
        animationCam.Play();
        animationCar.Play();
        SoundManager.instance.PlayPoliceChase();

        // Four seconds later ShowCameras brings back the cameras and input.
        this.Invoke("ShowCameras", 4f);

        MIVEFEN.ExtendedInput.Navigation.NavigationManager.SuppressedByGame = true;
    }
    
    public void ShowCameras()
    {
        GameController.instance.playerObj.HideOil();
        
        Reset();
        
        for (int i = 0; i < cams.Length; i++)
        {
            cams[i].enabled = true;
        }

        SoundManager.instance.StopPoliceSiren(false);

        MIVEFEN.ExtendedInput.Navigation.NavigationManager.SuppressedByGame = false;
    }
    
    /// <summary>
    /// Plays the clip, jumps to the normalized time, samples that pose and stops. A time of 0
    /// leaves the object posed at the clip's first frame.
    /// </summary>
    public void RewindTo(Animation animation, string animName, float normalizedTime)
    {
        animation.Play(animName);
        animation[animName].wrapMode = WrapMode.Once;
        animation[animName].time = animation[animName].length * normalizedTime;
        animation.Sample();
        animation.Stop();
    }
    
    public void Reset()
    {
        // Moves the police car 100 units back on x before it is unparented from the rig.
        PoliceCar.instance.transform.position = new Vector3(PoliceCar.instance.transform.position.x - 100.0f, PoliceCar.instance.transform.position.y, PoliceCar.instance.transform.position.z);
        GameController.instance.playerObj.transform.parent = null;
        PoliceCar.instance.transform.parent = null;
        anim.SetActive(false);
        // Rewinding all three clips to 0 leaves the rig ready for the next catch.
        RewindTo(animation, "police_arest", 0f);
        RewindTo(animationCam, "Scene", 0f);
        RewindTo(animationCar, "player_act", 0f);
    }
}
