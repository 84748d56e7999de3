/*
 * Forwards a mouse click or a navigation accept to the method named by methodToCall on control,
 * using Invoke with zero delay, and joins or leaves the navigation list when asked.
 */
using UnityEngine;
using MIVEFEN.ExtendedInput.Navigation;

public class ButtonNew : MonoBehaviour, INavigatable {

	void OnMouseDown () {
		control.Invoke(methodToCall, 0 );
	}

	public MonoBehaviour control;
	public string methodToCall;

	public void SetActiveForNavigation(bool active) {
		if (active) {
			NavigationManager.RegisterItem(this);
		} else {
			NavigationManager.DeregisterItem(this);
		}
	}

	//INavigatable implementation
	public void NaviSelect() {
	}

	public void NaviDeselect() {
	}

	public void NaviAccept() {
		control.Invoke(methodToCall, 0 );
	}

	public bool IsNaviSelectable() {
		// Selectable only while the global button flag is on and this object itself is active.
		return ButtonController.instance.btnEnabled && gameObject.activeSelf;
	}

	public Vector2 GetNaviPosition() {
		return transform.position;
	}

	public int priority = 1;

	public int GetNaviPriority() {
		return priority;
	}
}
