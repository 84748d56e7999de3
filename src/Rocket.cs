/*
 * Single rocket, reached through a static instance, that either homes onto the player's EmpSpot or
 * flies past. FlyToPlayer and FlyMiss only set flags that LateUpdate acts on each frame. A hit
 * parents the rocket to the player, starts its effects and calls the player's EmpHit two seconds
 * later; a miss returns it to its start pose and lets the police car escape. ResetRocket cancels a
 * pending hit and restores the start parent and pose.
 */
using UnityEngine;
using System.Collections;

public class Rocket : MonoBehaviour {

	public static Rocket instance;
	public GameObject particles;
	public GameObject particles2;
	private Transform tr;
	private bool flyPlayer;
	private bool flyMiss;
	private Vector3 playerPos;
	private Vector3 destination;
	private Transform startParent;

	/// <summary>
	/// Local offset from the rocket's parent, reapplied on every reset.
	/// </summary>
	private Vector3 startPos = new Vector3(-28f, 13f, -1.5f);

	void Start () {
		instance = this;
		tr = transform;
		tr.localPosition = startPos;
		tr.localRotation = Quaternion.Euler(new Vector3(0f, 90f, 0f));
		// Kept so ResetRocket can undo the reparenting done on a hit.
		startParent = tr.parent;
	}

	void OnDestroy() {
		instance = null;
		Destroy(gameObject.rigidbody);
		Destroy(gameObject.collider);
		Destroy(gameObject);
		Destroy(this);
	}

	public void FlyToPlayer() {
		flyPlayer = true;
	}

	public void FlyMiss() {
		tr.localPosition = startPos;
		flyMiss = true;
	}

	public void ResetRocket() {
		StopEmpHit();

		flyPlayer = false;
		flyMiss = false;
		tr.parent = startParent;
		tr.localPosition = startPos;
		tr.localRotation = Quaternion.Euler(new Vector3(0f, 90f, 0f));
	}

	public void StopEmpHit() {
		// Stopping by name only affects coroutines started by name, matching the hit path below.
		StopCoroutine("EmpHit");
	}

	IEnumerator EmpHit() {
		yield return new WaitForSeconds(2f);
		GameController.instance.playerObj.EmpHit();
	}

	void LateParticles() {
		particles2.SetActive(true);
	}
	
	void LateUpdate() {
		if(!flyMiss && !flyPlayer) {
			return;
		}

		// Read every frame because the player keeps moving.
		playerPos = GameController.instance.playerObj.EmpSpot.position;

		if(flyPlayer) {
			destination = playerPos;
			tr.LookAt(destination);
			tr.position = Vector3.MoveTowards(tr.position, destination, Time.deltaTime * 40f);
			// Arrival is detected when one more step would reach the target; MoveTowards returns
			// the target exactly when within the step, so equality holds.
			if(Vector3.MoveTowards(tr.position, destination, Time.deltaTime * 40f) == destination) {
				tr.parent = GameController.instance.playerObj.EmpSpot;
				flyPlayer = false;

				if(particles != null) {
					particles.SetActive(true);
				}

				Invoke("LateParticles", 0.5f);
				StartCoroutine("EmpHit");
				SoundManager.instance.PlayEmpHit();

				if(TutorialController.instance.lateEmpTutorial) {
					TutorialController.instance.lateEmpTutorial = false;
					SwrveEvents.instance.SendEvent("tutorial.gameplay.emp.finished", "avoided", "0");
				}
			}
		}

		if(flyMiss) {
			// Aims 150 units ahead of the player's current x at height 5, so the target moves with
			// the player.
			destination = new Vector3(playerPos.x + 150f, 5f, 0f);
			tr.LookAt(destination);
			tr.position = Vector3.MoveTowards(tr.position, destination, Time.deltaTime * 60f);
			if(Vector3.MoveTowards(tr.position, destination, Time.deltaTime * 60f) == destination) {
				// The parent is not restored here, since a miss never reparents the rocket.
				tr.localPosition = startPos;
				tr.localRotation = Quaternion.Euler(new Vector3(0f, 90f, 0f));

				PoliceCar.instance.canEscape = true;
				flyMiss = false;
			}
		}
	}

}
