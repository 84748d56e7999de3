/*
 * Keeps a chain of four road blocks laid end to end along x, drawn from a fixed pool. Start sums
 * the pool weights and lays out the first four; each time the player triggers block1, the lowest-x
 * block, SwitchRoadBlocks draws a weighted random pool block, places it after block4 and shifts
 * the chain forward. The same swap may enable a speed camera on the new block, either at once or,
 * when the player is fast, one or two swaps later through lateRadar and radarDelay.
 */
using UnityEngine;

public class RoadGenerator : MonoBehaviour {

	public RoadBlock[] roadBlocks;
	/// <summary>
	/// When set, every swap lifts radarLimit to int.MaxValue and makes radarWait restart at 30
	/// swaps.
	/// </summary>
	public static bool endless;
	public RoadBlock block1;
	public RoadBlock block2;
	public RoadBlock block3;
	public RoadBlock block4;

	/// <summary>
	/// Set when a camera was rolled but deferred; radarDelay counts the swaps still to skip before
	/// placing it.
	/// </summary>
	private bool lateRadar;
	private int radarDelay;
	private int radarSpawned;
	private int allWeights;
	private float radarChance = 20;
	public static int radarLimit = 2;
	private float farRadarSpeed = 150f;
	private float farRadarSpeed2 = 250f;
	/// <summary>
	/// Counts down once per swap outside police mode; a camera may only be rolled at zero or below,
	/// and each spawn restarts it at radarWaitVal.
	/// </summary>
	private int radarWait = 10;
	private int radarWaitVal = 10;

	void Start() {
		for(int i = 0; i < roadBlocks.Length; i++) {
			allWeights += roadBlocks[i].weight;
		}
		
		SetStartBlocks();

		// Global values replace the field defaults for radar tuning.
		radarChance = Global.radarChance;
		radarLimit = Global.radarLimit;
		farRadarSpeed = Global.farRadarSpeed;
		farRadarSpeed2 = Global.farRadarSpeed2;
	}

	public void SwitchRoadBlocks(RoadBlock roadBlock) {
		// Triggers from other blocks are ignored, but that block has still set its switching flag,
		// so it stays inert until it is recycled and reset below.
		if(roadBlock != block1) {
			return;
		}

		int blockIndex = CheckBlockNum(UnityEngine.Random.Range(0, allWeights));
		RoadBlock nextBlock = roadBlocks[blockIndex];

		// Rejects blocks already in the chain and a cross road right after another; the pool needs
		// a fifth usable block or this never ends.
		while(block1 == nextBlock || block2 == nextBlock || block3 == nextBlock || block4 == nextBlock || (block4.crossRoad && nextBlock.crossRoad)) {
			blockIndex = CheckBlockNum(UnityEngine.Random.Range(0, allWeights));
			nextBlock = roadBlocks[blockIndex];
		}

		nextBlock.ResetSwitching();

		if(!GameController.instance.policeMode) {
			radarWait--;
		}

		Vector3 pos = block4.transform.position;
		// Centre-to-centre spacing: block4 at x=100 with size 40 and a new block of size 60 gives
		// 100+20+30=150, so the edges meet at 120.
		pos.x += block4.GetSize() / 2 + nextBlock.GetSize() / 2;
		nextBlock.transform.position = pos;
		block1 = block2;
		block2 = block3;
		block3 = block4;
		block4 = nextBlock;

		if(endless) {
			radarLimit = int.MaxValue;
			radarWaitVal = 30;
		}

		if(!GameController.instance.isRadarOnTrack && !GameController.instance.policeMode &&
		   GameController.instance.distanceTravelled > 100f && !lateRadar && radarWait <= 0) {
			// Range(0,100) yields 0 to 99, so radarChance 20 passes on 20 of 100 values.
			if(UnityEngine.Random.Range(0, 100) < radarChance && radarSpawned < radarLimit) {
				radarSpawned++;

				if(radarSpawned >= radarLimit && !GameController.instance.radarLimitReached) {
					GameController.instance.radarLimitReached = true;
				}

				radarWait = radarWaitVal;

				// At or above farRadarSpeed2 the camera waits two extra swaps, at or above
				// farRadarSpeed one; otherwise it goes on this block if it has one, and if not the
				// spawn count and wait are spent without a camera.
				if(GameController.instance.playerObj.currentSpeed >= farRadarSpeed2) {
					lateRadar = true;
					radarDelay = 2;
					GameInterface.instance.PoliceRadar();
				} else if(GameController.instance.playerObj.currentSpeed >= farRadarSpeed) {
					lateRadar = true;
					radarDelay = 1;
					GameInterface.instance.PoliceRadar();
				} else if(nextBlock.fotoradar != null) {
					nextBlock.fotoradar.SetActive(true);
					GameController.instance.isRadarOnTrack = true;
					GameController.instance.policeRadar = nextBlock.fotoradar;

					GameInterface.instance.PoliceRadar();

					if(PrefsManager.prefsContainer.policeTutorial == 0) {
						PrefsManager.prefsContainer.policeTutorial = 1;
						PrefsManager.instance.SavePrefs();

						TutorialController.instance.ShowRadarHint();
					}
				}
			}
		} else if(lateRadar) {
			if(radarDelay > 0) {
				radarDelay--;
			} else if(nextBlock.fotoradar != null) {
				lateRadar = false;

				nextBlock.fotoradar.SetActive(true);
				GameController.instance.isRadarOnTrack = true;
				GameController.instance.policeRadar = nextBlock.fotoradar;

				// Marks the tutorial done without a hint unless tutorialRadar is set, so the hint
				// below only shows when tutorialRadar is set.
				if(PrefsManager.prefsContainer.policeTutorial == 0 && !GameParameters.instance.tutorialRadar) {
					PrefsManager.prefsContainer.policeTutorial = 1;
					PrefsManager.instance.SavePrefs();
				}

				if(PrefsManager.prefsContainer.policeTutorial == 0) {
					PrefsManager.prefsContainer.policeTutorial = 1;
					PrefsManager.instance.SavePrefs();

					TutorialController.instance.ShowRadarHint();
				}
			}
		}
	}

	/// <summary>
	/// Maps rnd onto cumulative weights and keeps the first index whose running sum exceeds it:
	/// weights 10, 5, 20 and rnd 12 give sums 10, 15, so index 1. An rnd at or above the total
	/// returns 0.
	/// </summary>
	public int CheckBlockNum(int rnd) {
		int weight = 0;
		int num = 0;
		bool numFound = false;

		for(int i = 0; i < roadBlocks.Length; i++) {
			weight += roadBlocks[i].weight;
			if(rnd < weight && !numFound) {
				numFound = true;
				num = i;
			}
		}

		return num;
	}

	/// <summary>
	/// Start picks are uniform, not weighted; in postapo scenes block1 is never roadBlocks[3], and
	/// each later pick rejects earlier ones and adjacent cross roads.
	/// </summary>
	void SetStartBlocks() {
		block1 = roadBlocks[UnityEngine.Random.Range(0, roadBlocks.Length)];
		if(Global.sceneType == Global.SceneType.postapoDay || Global.sceneType == Global.SceneType.postapoNight) {
			while(block1 == roadBlocks[3]) {
				block1 = roadBlocks[UnityEngine.Random.Range(0, roadBlocks.Length)];
			}
		}

		block2 = roadBlocks[UnityEngine.Random.Range(0, roadBlocks.Length)];
		while(block1 == block2 || (block1.crossRoad && block2.crossRoad)) {
			block2 = roadBlocks[UnityEngine.Random.Range(0, roadBlocks.Length)];
		}

		block3 = roadBlocks[UnityEngine.Random.Range(0, roadBlocks.Length)];
		while(block1 == block3 || block2 == block3 || (block2.crossRoad && block3.crossRoad)) {
			block3 = roadBlocks[UnityEngine.Random.Range(0, roadBlocks.Length)];
		}

		block4 = roadBlocks[UnityEngine.Random.Range(0, roadBlocks.Length)];
		while(block1 == block4 || block2 == block4 || block3 == block4 || (block3.crossRoad && block4.crossRoad)) {
			block4 = roadBlocks[UnityEngine.Random.Range(0, roadBlocks.Length)];
		}
		
		block1.transform.position = Vector3.zero;
		
		Vector3 pos = Vector3.zero;
		pos.x = block1.GetSize() / 2 + block2.GetSize() / 2;
		block2.transform.position = pos;
		
		pos.x += block2.GetSize() / 2 + block3.GetSize() / 2;
		block3.transform.position = pos;
		
		pos.x += block3.GetSize() / 2 + block4.GetSize() / 2;
		block4.transform.position = pos;
	}

}
