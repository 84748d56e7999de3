/*
 * Registers itself with NavigationManager while enabled and passes navigation select and deselect
 * on to the component in control, calling its methods by name.
 */
using UnityEngine;
using MIVEFEN.ExtendedInput.Navigation;

public class FlowSelectDispatcher : MonoBehaviour, INavigatable
{
	public MonoBehaviour control;
	public int priority = 1;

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
		// Invoke looks up the method by name, so control must have a method named OnFlowSelect
		// (and OnFlowDeselect below); the name is not checked at compile time.
		control.Invoke("OnFlowSelect", 0f);
	}
	
	public void NaviDeselect()
	{
		control.Invoke("OnFlowDeselect", 0f);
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
