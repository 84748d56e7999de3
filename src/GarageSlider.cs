/*
 * Lets the player spin the garage camera by dragging on this object's collider. A press stops the
 * automatic rotation. While the button is held, each frame turns cameraRotator around Y by the
 * horizontal mouse movement divided by six. A release starts FinishMove, which coasts and then
 * resumes the automatic rotation.
 */
using UnityEngine;
using System.Collections;

public class GarageSlider : MonoBehaviour
{
	public Camera cam;
	public RotateGarageCam rotateGarageCam;
	private Vector3 touchVec;
	public bool move = false;
	private float lastMouseX;
	// Use this for initialization
	void Start ()
	{
	
	}
	
	void OnMouseDown ()
	{
		// Stops a coast left over from the last release so two movements never turn the camera at
		// once.
		StopCoroutine ("FinishMove");
		touchVec = Input.mousePosition;
		move = true;
		rotateGarageCam.stopRotating ();
		lastMouseX = Input.mousePosition.x;
	}

	void OnMouseUp ()
	{
		touchVec = Input.mousePosition;
		move = false;
		StartCoroutine ("FinishMove");
	}

	void Update ()
	{
		if (move) {
			touchVec = Input.mousePosition;
			rotateGarageCam.cameraRotator.transform.Rotate (new Vector3 (0, (Input.mousePosition.x-lastMouseX)/6, 0));
			lastMouseX = Input.mousePosition.x;
		}
	}

	IEnumerator FinishMove ()
	{
		// touchVec and lastMouseX both come from the release frame, so this is usually only the last
		// small movement, clamped to 5 degrees per step.
		float rotate = (touchVec.x - lastMouseX)/6;
		if (rotate>5)
			rotate = 5;
		if (rotate < -5)
			rotate = -5;
		// The loop stops at a fiftieth of the start speed. A 5 degree start stops near 0.1 after
		// about 38 steps of shrinking by 0.9.
		float rotateSlow = rotate / 50;
		if (rotate > 0) {
			while (rotate > rotateSlow) {
				rotateGarageCam.cameraRotator.transform.Rotate (new Vector3 (0, rotate, 0));
				rotate *= 0.9f;
				if (rotate < 0)
					rotate = 0;
				yield return new WaitForSeconds (0.001f);
			}
		}
		else if (rotate < 0) {
			while (rotate < rotateSlow) {
				rotateGarageCam.cameraRotator.transform.Rotate (new Vector3 (0, rotate, 0));
				rotate *= 0.9f;
				if (rotate > 0)
					rotate = 0;
				yield return new WaitForSeconds (0.001f);
			}
		}
		rotateGarageCam.startRotating ();
	}
}
