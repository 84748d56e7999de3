/*
 * Drag handle of a vertical slider that follows the touch horizontally and updates the slider bar.
 */
using UnityEngine;

public class GameSliderButton : Multitouchable
{
	public SliderVert slider;

	public override void OnTouchDown(Vector3 position)
	{
		slider.dragging = true;
	}

	public override void OnTouchUp()
	{
		slider.SetNewValue();
	}

	public override void OnTouchDrag(Vector3 touchPosition)
	{
		// The screen touch is converted through the interface camera; only x follows the finger,
		// while y and z stay fixed.
		Vector3 pos = MultiTouchManager.instance.interfaceCamera.ScreenToWorldPoint(touchPosition);
		transform.position = new Vector3(pos.x, transform.position.y, transform.position.z);
		slider.UpdateBar();
	}
}
