/*
 * Each LateUpdate moves the car along its local z axis at currentSpeed converted by
 * Global.GetUnitySpeed, sets its yaw from turnValue, clamps its world z between the outer lines of
 * the first and last track, and spins the wheel objects. All of this is skipped while isMoving is
 * false or the game is paused.
 */
using UnityEngine;

public class CarController : MonoBehaviour {
	[System.NonSerialized]
	public float currentSpeed; //прямо сейчас отображаемое пользователю значение скорости
	public float turnSpeed = 10.0f; //чувствительность машинки к повороту
	public float maxSpeed; //максимальное реальное значение скорости
	[System.NonSerialized]
	public bool backward; //движется задом наперёд
	[System.NonSerialized]
	public float turnValue; //расчётное значение, определяющее угол , на который нужно повернуть
	public Collider carCollider;
	public Transform[] wheelObjs;
	public float wheelSpeed;
	public bool wheelRotate;

	public bool isMoving = true;

	private Transform tr;
	private bool initialized;

	void Awake(){
	
	}
	
	public virtual void LateUpdate () {
		// Awake is empty, so the cached transform is only set here on the first LateUpdate.
		if (!initialized) {
			initialized = true;
			tr = transform;
		}
		if (isMoving) {
			if (GameController.instance.isPaused)
				return;
			tr.Translate (new Vector3(0.0f, 0.0f, Global.GetUnitySpeed(currentSpeed) * Time.deltaTime));
			// Yaw is turnValue times turnSpeed plus 90 (270 when backward): turnValue 0.5 with
			// turnSpeed 10 gives 95 degrees forward.
			tr.rotation = Quaternion.Euler (tr.rotation.x, turnValue * turnSpeed + (backward ? 270 : 90), tr.rotation.z);
			//коллайдинг:
			if (tr.position.z - carCollider.bounds.size.z / 2.0f > GameController.instance.tracks [0].leftLine.transform.position.z - 1.8f) {
				// When the collider passes the left line of tracks[0] (less a 1.8 margin), z is
				// reset from that line, half the collider depth and the same margin.
				Vector3 pos = tr.position;
				pos.z = GameController.instance.tracks [0].leftLine.transform.position.z + carCollider.bounds.size.z / 2.0f - 1.8f;
				tr.position = pos;
			}
			if (tr.position.z + carCollider.bounds.size.z / 2.0f < GameController.instance.tracks [GameController.instance.tracks.Length - 1].rightLine.transform.position.z + 1.8f) {
				Vector3 pos = transform.position;
				pos.z = GameController.instance.tracks [GameController.instance.tracks.Length - 1].rightLine.transform.position.z - carCollider.bounds.size.z / 2.0f + 1.8f;
				tr.position = pos;
			}

			// wheelRotate picks the spin axis (false is local x, true is local z) at wheelSpeed
			// degrees per second; null entries are skipped.
			for (int i = 0; i < wheelObjs.Length; i++) {
				if (wheelObjs [i] != null)
					if (!wheelRotate)
						wheelObjs [i].Rotate (wheelSpeed * Time.deltaTime, 0, 0);	
					else
						wheelObjs [i].Rotate (0, 0, wheelSpeed * Time.deltaTime);	
			}
		}
	}
}
