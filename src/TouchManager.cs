/*
 * Keeps a single-touch interface singleton and turns screen touches into Touchable callbacks. When
 * one finger touches down, it raycasts from this object's camera and remembers the Touchable that
 * was hit along with that finger. It then forwards that finger's drags and sends a touch-up once
 * every finger has lifted.
 */
using UnityEngine;

public class TouchManager : MonoBehaviour {
	public static TouchManager instance;	
	[System.NonSerialized]
	public Camera interfaceCamera;
	Touchable buttonPressed;
	int pressedFingerId;
	[System.NonSerialized]
	public Vector3 leftTop;
	[System.NonSerialized]
	public Vector3 rightBottom;
	[System.NonSerialized]
	public Vector3 center;

	void Awake () {
		instance = this;

		interfaceCamera = GetComponent<Camera>();

		// These are the world points of screen pixel (0,0) and (width,height). `center` is their
		// midpoint, so x values of -8.9 and 8.9 give a center x of 0.
		leftTop = interfaceCamera.ScreenToWorldPoint(Vector3.zero);
		rightBottom = interfaceCamera.ScreenToWorldPoint(new Vector3(Screen.width,Screen.height,0));
		center = new Vector3((rightBottom.x+leftTop.x)/2, (rightBottom.y+leftTop.y)/2, 0);
	}

	void OnDestroy () {
		instance = null;
		Destroy(gameObject.rigidbody);
		Destroy(gameObject.collider);
		Destroy(gameObject);
		Destroy(this);
	}

	Ray ray;
	RaycastHit hit;
	Touchable button;

	void Update () {
		// With two or more touches neither branch runs. A held button then gets no drag or release
		// until the count drops to one or zero.
		if (Input.touchCount == 1) {
			
			if (buttonPressed == null) {
				ray = interfaceCamera.ScreenPointToRay(Input.touches[0].position);
				// The mask `1 << layer` limits hits to colliders on this object's own layer,
				// within 300 units.
				if (Physics.Raycast( ray, out hit, 300, 1 << gameObject.layer )) {
					button = hit.collider.gameObject.GetComponent<Touchable>();
					
					if (button != null) {
						button.OnTouchDown(Input.touches[0].position);
						buttonPressed = button;
						pressedFingerId = Input.touches[0].fingerId;
					}
				}
			} else if (Input.touches[0].fingerId == pressedFingerId) {
				buttonPressed.OnTouchDrag(Input.touches[0].position);
			}
		} else if (Input.touchCount == 0 && buttonPressed!=null) {
			buttonPressed.OnTouchUp();
			buttonPressed = null;
		}
	}
}
