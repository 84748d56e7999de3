/*
 * Registers itself with NavigationManager while enabled as a navigation target at its transform
 * position with a set priority, and does nothing when selected, deselected or accepted.
 */
using UnityEngine;
using MIVEFEN.ExtendedInput.Navigation;

public class DummyFlowItem : MonoBehaviour, INavigatable
{
	public int priority = 0;

	void OnEnable()
	{
		NavigationManager.RegisterItem(this);
	}
	
	void OnDisable()
	{
		NavigationManager.DeregisterItem(this);
	}

	public void NaviSelect()
	{
		
	}
	
	public void NaviDeselect()
	{
		
	}
	
	public void NaviAccept()
	{

	}
	
	public bool IsNaviSelectable()
	{
		return true;
	}
	
	public Vector2 GetNaviPosition()
	{
		return transform.position;
	}
	
	public int GetNaviPriority()
	{
		return priority;
	}

}
