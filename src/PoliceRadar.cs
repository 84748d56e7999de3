/*
 * A speed-trap object on the road. When enabled it clears any road trap in the four lanes just
 * ahead of it. A player touching it above the start speed starts police mode, and it hides itself
 * and tells the interface once the player is 4 units past it.
 */
using UnityEngine;

public class PoliceRadar : MonoBehaviour
{
    private float xDelta;
    private float startSpeed = 60f;

    void Start()
    {
        startSpeed = Global.policeStartSpeed;
    }
    
    void OnEnable()
    {
        ClearSpot();
    }

    public void ClearSpot()
    {
        Vector3 dir;
        Ray ray;
        RaycastHit hit;
        float rayDis = 10.0f;
        RoadTrap roadTrap;
        GameObject hitObj;
        bool notFound = false;

        if (transform.localScale.x > 0.0f)
        {
            if (Global.sceneType == Global.SceneType.snowNight)
            {
                dir = Vector3.right;
            }
            else
            {
                dir = Vector3.right;
            }
        }
        else
        {
            if (Global.sceneType == Global.SceneType.snowNight)
            {
                dir = Vector3.right;
            }
            else
            {
                dir = Vector3.right;
            }
        }
            
        // Casts one ray per lane along +x from the radar's x at height 0.5, up to 20 units and
        // only against the given layer mask.
        for (int i = 0; i < 4; i++)
        {
            Vector3 origin = new Vector3(transform.position.x, 0.5f, GameController.instance.tracks[i].GetCenter());
            ray = new Ray(origin, dir);

            if (Physics.Raycast(ray, out hit, rayDis * 2.0f, 512))
            {
                notFound = false;
                hitObj = hit.transform.gameObject;
                roadTrap = hitObj.GetComponent<RoadTrap>();
                
                // The hit collider may sit on a child, so the search climbs parents until it finds
                // a RoadTrap or reaches the root.
                while (roadTrap == null && notFound == false)
                {
                    if (hitObj.transform.parent != null)
                    {
                        hitObj = hitObj.transform.parent.gameObject;
                        roadTrap = hitObj.GetComponent<RoadTrap>();
                    }
                    else
                    {
                        notFound = true;
                    }
                }
            
                if (roadTrap != null)
                {
                    roadTrap.DestroyTrap();
                }
            }
        }
    }

    void Update()
    {
        if (GameController.instance.playerObj != null)
        {
            xDelta = GameController.instance.playerObj.carCollider.bounds.min.x - gameObject.transform.position.x;          
            
            // Triggers once the back of the player's collider is more than 4 units past the radar.
            if (xDelta - 4.0f > 0.0f)
            {
                GameController.instance.isRadarOnTrack = false;
                GameInterface.instance.PoliceRadar();
                gameObject.SetActive(false);
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Player"
            && !GameController.instance.policeMode)
        {
            // Speeds are rounded to whole numbers before comparing: 60.4 rounds to 60 and does not
            // beat a start speed of 60, while 60.6 rounds to 61 and does.
            if (System.Convert.ToInt32(GameController.instance.playerObj.currentSpeed) > System.Convert.ToInt32(startSpeed))
            {
                SoundManager.instance.PlaySpeedCamera();
                GameController.instance.StartPoliceMode();

                if (TutorialController.instance.lateRadarTutorial)
                {
                    TutorialController.instance.lateRadarTutorial = false;
                    // The tutorial event reports "0" for slowedDown when the player was caught
                    // speeding and "1" when they passed slowly enough.
                    SwrveEvents.instance.SendEvent("tutorial.gameplay.radar.finished", "slowedDown", "0");
                }
            }
            else
            {
                if (TutorialController.instance.lateRadarTutorial)
                {
                    TutorialController.instance.lateRadarTutorial = false;
                    SwrveEvents.instance.SendEvent("tutorial.gameplay.radar.finished", "slowedDown", "1");
                }
            }
        }
    }
}
