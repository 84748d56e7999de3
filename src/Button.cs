/*
 * Turns a touch release into a call to the method named by methodName on control, with an optional
 * press animation. The object shrinks to 90 percent; iTween's completion then calls SilverBtn,
 * which restores the size and schedules ClickAction. whileClicking blocks repeats until
 * ClickAction runs, and ButtonController's 0.5 second lock is taken at the start. While enabled,
 * the button is also registered with NavigationManager.
 */
using UnityEngine;
using System.Collections;
using MIVEFEN.ExtendedInput.Navigation;

/// <summary>
/// Button.
/// </summary>
public class Button : Touchable, INavigatable
{
	public MonoBehaviour control;
	public string methodName;
	public bool showClick;
	public bool showScale = true;
	public int priority = 1;
	public SpriteRenderer activeMat;
	public GameObject activeObject;
	
	private bool whileClicking;
	
	private float startScaleX;
	private float startScaleY;
	private float startScaleZ;
	
	public override void OnTouchUp ()
	{
		if (ButtonController.instance.btnEnabled && !whileClicking && gameObject.activeSelf)
		{
			// Calls ButtonController's lock for 0.5 seconds before any animation starts.
			ButtonController.instance.BtnLock(0.5f);
			if (activeObject == null)
				activeObject = gameObject;
			
			// The scale is saved so SilverBtn can restore it; only x and y shrink, while z keeps
			// its value.
			startScaleX = activeObject.transform.localScale.x;
			startScaleY = activeObject.transform.localScale.y;
			startScaleZ = activeObject.transform.localScale.z;
			
			// With showClick, the activeMat sprite is also tinted grey for 0.15 seconds. Without
			// showScale, no animation runs and the method is called at once.
			if (showClick && !whileClicking && showScale)
			{
				whileClicking = true;
				StartCoroutine(ShowButton());
				iTween.ScaleTo(activeObject, iTween.Hash("time", 0.05f, "easetype", "easeOutBack", "scale", new Vector3(startScaleX*0.9f, startScaleY*0.9f, startScaleZ), "oncomplete", "SilverBtn", "oncompletetarget", gameObject));
			}
			else if (!whileClicking && showScale)
			{
				whileClicking = true;
				iTween.ScaleTo(activeObject, iTween.Hash("time", 0.05f, "easetype", "easeOutBack", "scale", new Vector3(startScaleX*0.9f, startScaleY*0.9f, startScaleZ), "oncomplete", "SilverBtn", "oncompletetarget", gameObject));
			}
			else
			{
				ClickAction();
			}
		}
	}
	
	void SilverBtn ()
	{
		iTween.ScaleTo(activeObject, iTween.Hash("time", 0.2f, "easetype", "easeOutBack", "scale", new Vector3(startScaleX, startScaleY, startScaleZ)));
		// ClickAction runs after the 0.2 second restore, so the callback fires about 0.25 seconds
		// after release.
		Invoke("ClickAction", 0.2f);
	}
	
	void ClickAction ()
	{
		// A zero-delay Invoke calls the method by name on control, so methodName has to match a
		// method on that component.
		control.Invoke(methodName, 0);
		whileClicking = false;
	}
	
	IEnumerator ShowButton()
	{
		activeMat.color = new Color(0.7f, 0.7f, 0.7f);
		yield return new WaitForSeconds(0.15f);
		activeMat.color = new Color(1f, 1f, 1f);
	}
	
	#region INavigatable implementation
	
	void OnEnable ()
	{
		NavigationManager.RegisterItem(this);
	}
	
	void OnDisable ()
	{
		NavigationManager.DeregisterItem(this);
	}
	
	public virtual void NaviSelect ()
	{
	}
	
	public void NaviDeselect ()
	{
	}
	
	public void NaviAccept ()
	{
		// Navigation accept calls the method directly, without the animation or the lock.
		ClickAction();
	}
	
	public bool IsNaviSelectable ()
	{
		// This is the same test OnTouchUp uses, so a button in the middle of a click cannot be
		// picked.
		return ButtonController.instance.btnEnabled && !whileClicking && gameObject.activeSelf;
	}
	
	public Vector2 GetNaviPosition ()
	{
		return transform.position;
	}
	
	public int GetNaviPriority ()
	{
		return priority;
	}
	
	#endregion
}
