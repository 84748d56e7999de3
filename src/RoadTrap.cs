/*
 * Obstacle that owns collider sets and front and back coin spawn points. Callers take random coin
 * spots, append colliders and snapshot their world bounds with SetBounds. Update retires the trap
 * once the player is more than 36 units past it in x: police trap types go back to
 * TrafficGenerator queues inactive for reuse, all others are destroyed, and GameController is told
 * a car was destroyed outside the tutorial.
 */
using UnityEngine;

public class RoadTrap : MonoBehaviour {
	
	/// <summary>
	/// Parallel to collider; entries stay null when SetBounds runs on a destroyed trap.
	/// </summary>
	public ColliderBounds[] bounds;
	public Transform[] coinSpotF;
	public Transform[] coinSpotB;
	public GameObject smoke;
	public TrafficGenerator.TrafficType trafficType;
	public Collider[] collider;
	public Collider[] collider2;
	public bool canNearMiss = true;
	public int key;
	public bool destroyed;
	private float xDelta;

	public class ColliderBounds {
		public float maxX;
		public float minX;
		public float maxY;
		public float minY;
		public float maxZ;
		public float minZ;
	}

	/// <summary>
	/// The chosen array must be non-empty: Range(0,0) returns 0 and indexing an empty array throws.
	/// </summary>
	public Transform GetCoinSpot(bool isFront) {
		int rnd;

		if(isFront) {
			rnd = UnityEngine.Random.Range(0, coinSpotF.Length);
			return coinSpotF[rnd];
		} else {
			rnd = UnityEngine.Random.Range(0, coinSpotB.Length);
			return coinSpotB[rnd];
		}
	}

	/// <summary>
	/// Grows the array by one, keeping order; call SetBounds afterwards so bounds matches the new
	/// length.
	/// </summary>
	public void AddCollider(Collider newCollider) {
		Collider[] tmp = collider;
		collider = new Collider[tmp.Length + 1];
		for(int i = 0; i < tmp.Length; i++) {
			collider[i] = tmp[i];
		}
		collider[collider.Length - 1] = newCollider;
	}

	public int CoinFNum() {
		return coinSpotF.Length;
	}

	public int CoinBNum() {
		return coinSpotB.Length;
	}

	void Start() {
		if(smoke != null && Global.lowMemory) {
			smoke.SetActive(false);
		}

		// Bonus mode turns off the second collider set.
		if(Global.playModeType == Global.PlayModeType.bonus) {
			for(int i = 0; i < collider2.Length; i++) {
				collider2[i].enabled = false;
			}
		}
	}

	public void SetBounds() {
		bounds = new ColliderBounds[collider.Length];
		for(int i = 0; i < bounds.Length; i++) {
			if(!destroyed) {
				bounds[i] = new ColliderBounds();
				bounds[i].maxX = collider[i].bounds.max.x;
				bounds[i].minX = collider[i].bounds.min.x;
				bounds[i].maxY = collider[i].bounds.max.y;
				bounds[i].minY = collider[i].bounds.min.y;
				bounds[i].maxZ = collider[i].bounds.max.z;
				bounds[i].minZ = collider[i].bounds.min.z;
			}
		}
	}

	/// <summary>
	/// Resets the flags so a trap taken back from a queue starts live again.
	/// </summary>
	void OnEnable() {
		destroyed = false;
		canNearMiss = true;
	}

	public void DestroyTrap() {
		destroyed = true;
		bool enqueued = false;
		if(trafficType == TrafficGenerator.TrafficType.policeTrap) {
			TrafficGenerator.instance.policeTrapQ.Enqueue(gameObject);
			enqueued = true;
		} else if(trafficType == TrafficGenerator.TrafficType.policeTrapLongL) {
			TrafficGenerator.instance.policeTrapLongLQ.Enqueue(gameObject);
			enqueued = true;
		} else if(trafficType == TrafficGenerator.TrafficType.policeTrapLongR) {
			TrafficGenerator.instance.policeTrapLongRQ.Enqueue(gameObject);
			enqueued = true;
		}

		if(enqueued) {
			gameObject.SetActive(false);
		} else {
			Destroy(gameObject);
		}

		if(GameController.instance && !Global.tutorial) {
			GameController.instance.CarDestroyed();
		}
	}

	/// <summary>
	/// Removes this trap from OverTake by key.
	/// </summary>
	void OnDestroy() {
		destroyed = true;

		if(OverTake.instance != null) {
			OverTake.instance.EraseRoadTrap(key);
		}

		Destroy(gameObject.rigidbody);
		Destroy(gameObject.collider);
		Destroy(gameObject);
		Destroy(this);
	}

	void Update() {
		if(GameController.instance != null && GameController.instance.playerObj != null) {
			xDelta = GameController.instance.playerObj.transform.position.x - transform.position.x;
			// Retires the trap once the player is more than 36 units ahead: player x 140 and trap
			// x 100 give 40-36=4 > 0.
			if (xDelta - 16 - 20 > 0) {
				DestroyTrap();
			}
		}
	}

}
