using UnityEngine;
using System.Collections;

/// <summary>
/// A horizontal strip that follows the pointer, keeps moving with inertia after release, springs
/// back inside its limits, and turns short taps into button presses.
/// </summary>
public class ShopSwipe : MonoBehaviour 
{
	public float autoSwipeSpeed = 10f;
	public float minX = -8020f;
	public float maxX = 300f;
	public float border = 10f;
	public float precise = 1f;
	public Camera swipeCamera;
	public LayerMask lm;
	
	public GameObject lMinBorder;
	public GameObject rMaxBorder;
	
	private bool move = false;
	private bool checkDif = false;
	private Vector3 touchVec;
	private Transform tr;
	private float firstX = 0f; // Первое значение
	private float secondX = 0f; // Второе значение
	private float differenceX = 0f; // Разница
	private float timeDif = 0f; //время нажатия
	private RaycastHit hit;
	private int layerMask;

	public Vector3 startPosOffset;
	
	private void Start()
	{
		tr = transform;
		layerMask = lm.value;
		
		// The inspector values of minX and maxX are replaced here by the positions of the border
		// markers.
		minX = lMinBorder.transform.localPosition.x;
		maxX = rMaxBorder.transform.localPosition.x;
	}
	
	// Set start position according to selected item
	public void SetStartPos(float startPosX)
	{
		transform.position = new Vector3(startPosX, transform.position.y, transform.position.z) + startPosOffset;
	}
	
	private void Update()
	{	
		if(move)
		{
			touchVec = swipeCamera.ScreenToWorldPoint(Input.mousePosition); // Вектор нажатия
			// differenceX keeps the offset between the grab point and the strip, so the strip does
			// not jump to put its origin under the finger.
			touchVec.x = touchVec.x - differenceX; // Корекция на место нажатия
			touchVec.y = tr.position.y; // Оставляем компонент на место
			touchVec.z = tr.position.z; // Оставляем компонент на место
			tr.position = touchVec; // Присваиваем позицию объекту
		}
	}
	
	private IEnumerator MoveLeft()
	{		
		while(tr.position.x < minX)
		{
			// -Vector3.left is +x. The strip moves right until it reaches minX and is then snapped
			// exactly onto it.
			tr.position += -Vector3.left * autoSwipeSpeed * Time.deltaTime * 150f;
			yield return new WaitForSeconds(0.01f);
		}				

		tr.position = new Vector3(minX, tr.position.y, tr.position.z);
		
		yield return null;
	}
	
	private IEnumerator MoveRight()
	{					
		while(tr.position.x > maxX)
		{
			tr.position += Vector3.left * autoSwipeSpeed * Time.deltaTime * 150f;
			yield return new WaitForSeconds(0.01f);
		}	

		tr.position = new Vector3(maxX, tr.position.y, tr.position.z);
		
		yield return null;
	}

	private IEnumerator CheckDifference()
	{
		float lastX = 0f;
		float previousX = 0f;
		float flingSpeed = 0f;
		float dragDistance = 0f;
		float startSwipeX = 0f;
		
		lastX = tr.position.x;
		startSwipeX = lastX;

		while (checkDif)
		{
			// previousX trails lastX by one sample, so after release previousX - lastX is the last
			// per-sample movement. That value becomes the fling speed.
			previousX = lastX;
			lastX = tr.position.x;

			yield return new WaitForSeconds(0.001f);
		}
		
		flingSpeed = previousX - lastX;
		dragDistance = startSwipeX - lastX; // компонуем дистанцию по мирку
		
		if(dragDistance < 0f)
		{
			dragDistance = -dragDistance;
		}

		bool movingRight;
		
		if(flingSpeed > 0f)
		{
			movingRight = false;
		}
		else
		{
			movingRight = true;
			flingSpeed = -flingSpeed;
		}

		// timeDif switches from the press time to the press duration here.
		timeDif = Time.time - timeDif;
		
		// A release within 1 second that moved less than 5 units counts as a tap. The tap is
		// passed on to whatever button is under the pointer, not treated as a swipe.
		if (timeDif < 1f && 
		    dragDistance < 5f)
		{			  
			// If we click
			Ray ray = swipeCamera.ScreenPointToRay(Input.mousePosition);
			if (Physics.Raycast (ray, out hit, 500f, layerMask))
			{
 				Button currentBtn = hit.transform.gameObject.GetComponent<Button>();
				GameButton currentBtnGame = hit.transform.gameObject.GetComponent<GameButton>();

				if(currentBtn != null)
				{
					currentBtn.OnTouchUp();
				}

				if(currentBtnGame != null)
				{
					currentBtnGame.OnTouchUp();
				}
			}
		}
		else if(lastX > minX &&
		        lastX < maxX)
		{
			// The fling decays by 1000 units per second and can overshoot the limits by up to
			// border. For example, a flingSpeed of 20 becomes 40 and stops after about 0.04
			// seconds.
			flingSpeed *= 2f;
			
			while(flingSpeed > precise)
			{
				if(movingRight)
				{
					if(tr.position.x < maxX + border)
					{
						tr.position += -Vector3.left * autoSwipeSpeed * Time.deltaTime * flingSpeed;
					}
					else
					{
						flingSpeed = 0;
					}
				}

				if(!movingRight)
				{
					if(tr.position.x > minX - border)
					{
						tr.position += Vector3.left * autoSwipeSpeed * Time.deltaTime * flingSpeed;
					}
					else
					{
						flingSpeed = 0;
					}
				}
			    	
				flingSpeed -= Time.deltaTime * 1000;
				
				if(flingSpeed < 0)
				{
					flingSpeed = 0;
				}
				
				yield return new WaitForSeconds(0.01f);
			}
						
			// After the fling, a strip left outside its limits is eased back onto the nearest one.
			if(tr.position.x < minX)
			{
				StartCoroutine(MoveLeft());
			}
			else if(tr.position.x > maxX)
			{
				StartCoroutine(MoveRight());
			}
		}

		yield return null;
	}
	
	private void OnMouseDown()
	{
		move = true;
		checkDif = true;
		// A new press cancels any running fling so it cannot fight the drag.
		StopCoroutine("CheckDifference");
		StopCoroutine("MoveTop");
		StopCoroutine("MoveBot");
		
		touchVec = swipeCamera.ScreenToWorldPoint(Input.mousePosition); // Вектор нажатия
		differenceX = touchVec.x - tr.position.x; // Разница мирового и локального расположения нажатия
		
		StartCoroutine("CheckDifference");
		
		timeDif = Time.time;
	}
		
	private void OnMouseUp()
	{
		move = false; // Действие выполнено
		checkDif = false;
			
		if(tr.position.x < minX)
		{
			StartCoroutine("MoveLeft");
		}
		else if(tr.position.x - maxX > 44)
		{
			StartCoroutine("MoveRight");		
		}
	}
}
