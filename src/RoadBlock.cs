/*
 * Road segment that, on its first trigger contact with a Player-tagged collider, asks the
 * generator to recycle blocks; ResetSwitching re-arms it.
 */
using UnityEngine;

public class RoadBlock : MonoBehaviour {
	public RoadGenerator roadGenerator;
	public Renderer road;
	public bool crossRoad;
	public GameObject fotoradar;

	public int weight = 10;
	private bool switching;

	public float GetSize() {
		return road.bounds.max.x - road.bounds.min.x;
	}

	void OnTriggerEnter(Collider inc) {
		if(inc.tag.Contains("Player") && !switching) {
			roadGenerator.SwitchRoadBlocks(this);
			switching = true;
		}
	}

	public void ResetSwitching() {
		switching = false;
	}

}
