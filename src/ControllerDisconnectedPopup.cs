using UnityEngine;
using MIVEFEN.ExtendedInput;

/// <summary>
/// Polled every frame. Exactly one group is active, the connected one whenever at least one
/// controller is present.
/// </summary>
public class ControllerDisconnectedPopup : MonoBehaviour
{

	public GameObject connectedGroup;
	public GameObject disconnectedGroup;

	// Use this for initialization
	void Start ()
	{
		Refresh ();
	}
	
	// Update is called once per frame
	void Update ()
	{
		Refresh ();
	}

	void Refresh ()
	{
		bool controllerConnected = GameInput.ConnectedControllerCount > 0;

		connectedGroup.SetActive(controllerConnected);
		disconnectedGroup.SetActive(!controllerConnected);
	}
}
