/*
 * Holds a pressed state that is true while a touch is down or the controller flag is set; the two
 * sources are tracked separately, so releasing one leaves the other.
 */
using UnityEngine;

public class GameBoolButton : Multitouchable
{
	private bool buttonPressedByTouch;
	private bool buttonPressedByController;
	
	public bool IsPressed { get { return buttonPressedByTouch || buttonPressedByController; } }
	
	public override void OnTouchDown (Vector3 touchPos)
	{
		buttonPressedByTouch = true;
	}
	
	public override void OnTouchUp ()
	{
		buttonPressedByTouch = false;
	}
	
	public void SetControllerPressed(bool pressed)
	{
		buttonPressedByController = pressed;
	}
	
}
