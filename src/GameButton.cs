/*
 * Calls methodName on control after a press animation whose tweens ignore time scale, so they run
 * while the game is paused. It plays the button sound, and touchOnly keeps it out of navigation.
 * Zero-distance MoveBy and RotateBy tweens on the object serve only as timers, whose completion
 * callbacks chain SilverBtn, ClickAction and the colour reset.
 */
using UnityEngine;
using MIVEFEN.ExtendedInput.Navigation;

/// <summary>
/// Game button.
/// </summary>
public class GameButton : Multitouchable, INavigatable
{
	public MonoBehaviour control;
	public string methodName;
	public bool showClick;
	public bool scale = true;
	public int priority = 1;
	public bool selectable = true;
	public SpriteRenderer activeMat;
	public GameObject activeObject;
	
	private GameObject fakeObject;
	
	private bool whileClicking;
	public bool touchOnly;
	
	public override void OnTouchUp()
	{
		if (!whileClicking && ButtonController.instance.btnEnabled)
		{
			ButtonController.instance.BtnLock(0.5f);
			fakeObject = gameObject;
			
			if (activeObject == null)
				activeObject = gameObject;
			
			// With scale on, the object shrinks to 0.9 and a timed callback calls SilverBtn; with
			// scale off, ClickAction runs at once. The button sound plays in every case that
			// passes the first check.
			if (showClick && !whileClicking && scale)
			{
				whileClicking = true;
				ShowButton();
				iTween.ScaleTo(activeObject, iTween.Hash("time", 0.05f, "easetype", "easeOutBack", "scale", new Vector3(0.9f, 0.9f, 0.9f), "oncomplete", "SilverBtn", "ignoretimescale", true, "oncompletetarget", gameObject));
			}
			else if (!whileClicking && scale)
			{
				whileClicking = true;
				iTween.ScaleTo(activeObject, iTween.Hash("time", 0.05f, "easetype", "easeOutBack", "scale", new Vector3(0.9f, 0.9f, 0.9f), "ignoretimescale", true, "oncompletetarget", gameObject));
				iTween.MoveBy (fakeObject, iTween.Hash("time", 0.15f, "easetype", "easeOutBack", "x", 0f, "ignoretimescale", true, "oncomplete", "SilverBtn"));
			}
			else if (!scale)
			{
				ClickAction();
			}
			
			if (SoundManager.instance != null)
			{
				SoundManager.instance.PlayButtonSound();
			}
			
		}
	}
	
	void SilverBtn ()
	{
		iTween.ScaleTo(activeObject, iTween.Hash("time", 0.2f, "easetype", "easeOutBack", "ignoretimescale", true, "scale", new Vector3(1f, 1f, 1f)));
		// Restores full size, then a 0.15 second zero move calls ClickAction, which clears
		// whileClicking.
		iTween.MoveBy (fakeObject, iTween.Hash("time", 0.15f, "easetype", "easeOutBack", "x", 0f, "ignoretimescale", true, "oncomplete", "ClickAction"));
	}
	
	public void ClickAction ()
	{
		control.Invoke(methodName, 0);
		whileClicking = false;
	}
	
	void ShowButton()
	{
		activeMat.color = new Color(0.7f, 0.7f, 0.7f);
		iTween.RotateBy (fakeObject, iTween.Hash("time", 0.15f, "easetype", "easeOutBack", "x", 0f, "ignoretimescale", true, "oncomplete", "ShowButton2"));
	}
	
	void ShowButton2()
	{
		activeMat.color = new Color(1f, 1f, 1f);
	}
	
	#region INavigatable implementation
	
	void OnEnable ()
	{
		if (!touchOnly)
		{
			NavigationManager.RegisterItem(this);
		}
	}
	
	void OnDisable ()
	{
		if (!touchOnly)
		{
			NavigationManager.DeregisterItem(this);
		}
	}
	
	public virtual void NaviSelect ()
	{
	}
	
	public void NaviDeselect ()
	{
	}
	
	 public void NaviAccept ()
	{
		// Navigation goes through OnTouchUp, so it gets the same lock, animation and sound as a
		// touch.
		OnTouchUp();
	}
	
	
	public bool IsNaviSelectable ()
	{
		return ButtonController.instance.btnEnabled && selectable;
	}
	
	 public Vector2 GetNaviPosition ()
	{
		// The position is taken relative to GameInterface, so navigation compares items in that
		// object's frame.
		return transform.position - GameInterface.instance.transform.position;
	}
	
	public int GetNaviPriority ()
	{
		return priority;
	}
	
	#endregion
}
