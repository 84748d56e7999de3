/*
 * Animates a tap on a sprite button and then calls a named method on the control component. The
 * button also joins keyboard or controller navigation while it is enabled. A press shrinks the
 * target, restores it, and fires the action 0.2 seconds later. whileClicking blocks further
 * presses until that action has run.
 */
using System.Collections;
using UnityEngine;
using MIVEFEN.ExtendedInput.Navigation;

public class RaterButton : MonoBehaviour, INavigatable
{
	public MonoBehaviour control;
	public string methodName;
	public bool showClick = false;
	public SpriteRenderer activeMat;
	public GameObject activeObject;
	bool whileClicking = false;
	public int priority = 1;
	float startScaleX = 1;
	float startScaleY = 1;
	float startScaleZ = 1;

	void OnMouseDown()
	{

		// With no separate target assigned, the button scales itself.
		if(activeObject == null)
		{
			activeObject = gameObject;
		}

		startScaleX = activeObject.transform.localScale.x;
		startScaleY = activeObject.transform.localScale.y;
		startScaleZ = activeObject.transform.localScale.z;

		if (showClick && !whileClicking)
		{
			whileClicking = true;
			StartCoroutine(ShowButton());
			// The target shrinks to 90% of its current scale over 0.05 seconds. iTween then calls
			// SilverBtn on this object.
			iTween.ScaleTo(activeObject, iTween.Hash("time", .05f, "easetype", "easeOutBack", "scale", new Vector3(startScaleX*0.9f,startScaleY*0.9f, startScaleZ*0.9f), "oncomplete", "SilverBtn", "oncompletetarget", gameObject));
		}
		else if(!whileClicking)
		{
			whileClicking = true;
			iTween.ScaleTo(activeObject, iTween.Hash("time", .05f, "easetype", "easeOutBack", "scale", new Vector3(startScaleX*0.9f,startScaleY*0.9f, startScaleZ*0.9f), "oncomplete", "SilverBtn", "oncompletetarget", gameObject));
		}
	}

	void SilverBtn()
	{

		iTween.ScaleTo(activeObject, iTween.Hash("time", .2f, "easetype", "easeOutBack", "scale", new Vector3(startScaleX, startScaleY, startScaleZ)));

		// This delay matches the 0.2-second restore tween, so the action fires as the button
		// regains its size.
		Invoke("ClickAction", 0.2f);
	}

	void ClickAction()
	{
		// MonoBehaviour.Invoke looks up methodName by name on control. Clearing whileClicking
		// afterwards lets the next press through.
		control.Invoke(methodName, 0);
		whileClicking = false;
	}

	IEnumerator ShowButton()
	{
		activeMat.color = new Color(0.7f, 0.7f, 0.7f);
		yield return new WaitForSeconds(0.15f);
		activeMat.color = new Color(1f, 1f, 1f);
	}

	#region INavigatable
	
	void OnEnable()
	{
		NavigationManager.RegisterItem(this);	
	}
	
	void OnDisable()
	{
		NavigationManager.DeregisterItem(this);
	}
	
	public virtual void NaviSelect()
	{
	}
	
	public void NaviDeselect()
	{
	}
	
	public void NaviAccept()
	{
		// Navigation accept skips the press animation and runs the action at once.
		ClickAction();
	}

	public bool IsNaviSelectable()
	{
		return ButtonController.instance.btnEnabled && !whileClicking && gameObject.activeSelf;
	}
	
	public Vector2 GetNaviPosition()
	{
		return transform.position;
	}

	public int GetNaviPriority()
	{
		return priority;
	}
#endregion
}
