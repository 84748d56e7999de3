/*
 * Spins the garage camera rig around its vertical axis with a coroutine. Every 0.1 seconds, while
 * the garage slider is not moving, it starts the coroutine again if the rig's rotation y component
 * has not changed since the last check.
 */
using UnityEngine;
using System.Collections;

public class RotateGarageCam : MonoBehaviour
{
    public GameObject cameraRotator;
    public GarageSlider garageSlider;
    public float speed = 10f;

    float timeSinceCheck;
    float lastRotationY;

    void Start()
    {
        StartCoroutine("RotateCam");
        lastRotationY = cameraRotator.transform.rotation.y;
    }

    public void startRotating()
    {
        StartCoroutine("RotateCam");
    }

    public void stopRotating()
    {
        StopCoroutine("RotateCam");
    }

    void Update()
    {
        if (garageSlider.move)
            return;


        timeSinceCheck += Time.deltaTime;
        if (timeSinceCheck > 0.1F)
        {
            timeSinceCheck = 0;
            // An equal quaternion y component means the rig did not turn during the last interval.
            if (lastRotationY == cameraRotator.transform.rotation.y)
            {
                StartCoroutine("RotateCam");
            }
            else
            {
                lastRotationY = cameraRotator.transform.rotation.y;
            }
        }
    }

    IEnumerator RotateCam()
    {
        while (true)
        {
            cameraRotator.transform.Rotate(0, speed, 0);
            // A wait this short resumes on a later frame, so the rig turns by speed degrees about
            // once per frame.
            yield return new WaitForSeconds(0.001F);
        }
    }
}
