using UnityEngine;

/// <summary>
/// Scene-side data for a car shown in the garage.
/// </summary>
public class GarageCar : MonoBehaviour {
	public Renderer carRenderer; //корпус машинки
	public GameObject[] tears; //насадки, шины
	public bool special; //особая машинка
}
