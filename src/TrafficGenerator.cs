/*
 * Spawns road traffic ahead of the player: cars and trucks, oil, road works with barrier rows,
 * police traps and coins. Start copies every tuning value from Global, and in bonus mode it also
 * fills the police-trap queues with inactive instances. Each call to GenerateTrafficCars rolls a
 * category and picks a prefab. It asks GetTrack for a lane and probes lanes with raycasts ahead of
 * the player. Only if the probes pass does it position the object and register it with OverTake
 * through AddTrafficCar or AddRoadTrap, updating counters on GameController. Calls share state
 * through lastTrackIndex, truckCounter, the coin counts and the currentRoadTrap/currentTrafficCar
 * fields, so one spawn's choices shape the next.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Other code reaches the live generator through the static instance, which Start sets and
/// OnDestroy clears. The public prefab arrays are filled outside this class.
/// </summary>
public class TrafficGenerator : MonoBehaviour {

	#region Private vars
	/// <summary>
	/// Lane of the last object actually placed. It is -1 until the first placement, and it is
	/// updated only when a spawn passes its raycast checks, never when one is rejected.
	/// </summary>
	private int lastTrackIndex = -1;
	#endregion
	
	#region Public vars
	/// <summary>
	/// Set in Start, so it is null until this component has started.
	/// </summary>
	public static TrafficGenerator instance;
	/// <summary>
	/// Index layout relied on by GenerateTrafficCars: the last element is the oil prefab and the
	/// second to last is the truck. Everything before those is an ordinary car.
	/// </summary>
	public GameObject[] trafficCars;
	public GameObject[] roadWorksOld;
	/// <summary>
	/// These arrays are indexed with Random.Range(0, Length), so each must hold at least one prefab
	/// whenever its category can be rolled.
	/// </summary>
	public GameObject[] oneLaneBlockLong;
	public GameObject[] oneLaneBlockLongMidL;
	public GameObject[] oneLaneBlockLongMidR;
	public GameObject[] oneLaneBlockShort;
	public GameObject[] twoLanes;
	public GameObject[] twoLanesS;
	public GameObject[] twoLanesShort;
	public GameObject[] roadWorkL;
	/// <summary>
	/// SetBarriers splits this array: all but the last three entries are long barriers, and the
	/// last three are short ones, so it needs at least four entries.
	/// </summary>
	public GameObject[] roadWorkM;
	public GameObject[] roadWorkR;
	/// <summary>
	/// Instantiated by SetBarriers at one chosen slot along a barrier row.
	/// </summary>
	public GameObject roller;
	public GameObject[] policeTrap;
	/// <summary>
	/// Index 1 is spawned and tagged as the left variant (policeTrapLongL) and index 0 as the right
	/// variant (policeTrapLongR).
	/// </summary>
	public GameObject[] policeTrapLong;
	/// <summary>
	/// Used like trafficCars in police mode: the last entry is oil and the second to last is the
	/// truck.
	/// </summary>
	public GameObject[] policeTraffic;
	public GameObject coin2;
	public GameObject coin3;
	
	/// <summary>
	/// Multiplied by player speed to push the spawn point farther ahead at higher speed.
	/// </summary>
	public float timeToCar = 3.5f;
	public float minAddCarSpawnDistance = 30f;
	public float maxAddCarSpawnDistance = 70f;
	
	/// <summary>
	/// Keys handed to each registered car and road trap. They only ever grow, so keys are unique
	/// within one generator's lifetime.
	/// </summary>
	public int trafficCarCounter = 0;
	public int roadTrapCounter = 0;
	
	/// <summary>
	/// The percent chances here are compared against Random.Range(0, 100), which returns 0..99. A
	/// value of 15 therefore means 15 out of 100 rolls.
	/// </summary>
	private float roadWorksChance = 15f;
	private float oilChance = 10f;
	private float startChance = 50f;
	/// <summary>
	/// Percent chance that GetTrack puts a non-police object on the player's lane. Start overwrites
	/// it with startChance.
	/// </summary>
	public float carOnPlayersTrackChance = 50f;
	/// <summary>
	/// After a truck is picked, this is set to 4, and the next four car picks exclude the truck
	/// prefab.
	/// </summary>
	private int truckCounter = 0;
	/// <summary>
	/// When 0, GetTrack applies the player's-lane bias on every spawn. Otherwise it applies it only
	/// after the player has changed lane.
	/// </summary>
	public int spawnType = 0;
	
	/// <summary>
	/// Inclusive bounds on the row length that SetBarriers draws.
	/// </summary>
	private int roadWorkSideMin;
	private int roadWorkSideMax;

	//probability of spawning with new settings
	private float oldRoadWorksChance;
	/// <summary>
	/// Relative weights, not percents: GenerateTrafficCars sums them and draws one integer below
	/// the sum, so only their ratios matter.
	/// </summary>
	private float oneLaneBlockLongChance;
	private float oneLaneBlockLongMidChance;
	private float oneLaneBlockShortChance;
	private float twoLanesChance;
	private float twoLanesSChance;
	private float twoLanesShortChance;
	private float policeTrapChance;
	private float policeTrapLongChance;
	/// <summary>
	/// Percent chance that a mid-lane police object stays on the last mid lane instead of
	/// alternating.
	/// </summary>
	private float policeTrapSameLaneChance;
	
	
	public float timeToNewCar;
	
	//police mode
	private int policeTrafficMax;
	/// <summary>
	/// Police-mode counterparts of the normal settings. They are ints, so the weight sum in police
	/// mode needs no cast.
	/// </summary>
	private int policeRoadWorksChance;
	private int policeOilChance;
	private int policeCarOnPlayersTrackChance;
	private int policeOldRoadWorkChance;
	private int policeOneLaneBlockLongChance;
	private int policeOneLaneBlockLongMidChance;
	private int policeOneLaneBlockShortChance;
	private int policeTwoLanesChance;
	private int policeTwoLanesSChance;
	private int policeTwoLanesShortChance;
	
	//coins
	public float coin2Chance = 100f;
	/// <summary>
	/// Percent chance that a single coin goes to the front spot rather than the back spot.
	/// </summary>
	private int coin2FrontChance = 50;
	/// <summary>
	/// Distances along x: front coins move back by coin2FrontDif and back coins move forward by
	/// coin2BackDif.
	/// </summary>
	private int coin2BackDif = 10;
	private int coin2FrontDif = 10;
	/// <summary>
	/// Caps on coin2Num and coin3Num. Nothing in this class resets the counts, so once both caps
	/// are reached no more coins spawn.
	/// </summary>
	private float coin2Limit = 20f;
	private float coin3Limit = 20f;
	/// <summary>
	/// Percent chance of placing two coins at one road work.
	/// </summary>
	private int coin2DoubleChance = 20;
	/// <summary>
	/// Percent chance of choosing coin3 over coin2 when neither has hit its cap.
	/// </summary>
	private float coin3Chance = 50f;
	private int coin2Num =  0;
	private int coin3Num =  0;
	
	//bonus level
	private RoadTrap currentRoadTrap;
	
	//raycasts
	private float rayDistance = 20f;
	
	#endregion

	/// <summary>
	/// Reused on every spawn, first as a category code and then as a prefab index.
	/// </summary>
	private int randomNumber;
	/// <summary>
	/// The TrafficCar of the object being spawned. It can be null when the spawned object is oil.
	/// </summary>
	private TrafficCar currentTrafficCar;
	
	//queues
	public Queue<GameObject> trafficCarsQ = new Queue<GameObject>();
	public Queue<GameObject> roadWorksOldQ = new Queue<GameObject>();
	public Queue<GameObject> oneLaneBlockLongQ = new Queue<GameObject>();
	public Queue<GameObject> oneLaneBlockLongMidLQ = new Queue<GameObject>();
	public Queue<GameObject> oneLaneBlockLongMidRQ = new Queue<GameObject>();
	public Queue<GameObject> oneLaneBlockShortQ = new Queue<GameObject>();
	public Queue<GameObject> twoLanesQ = new Queue<GameObject>();
	public Queue<GameObject> twoLanesSQ = new Queue<GameObject>();
	public Queue<GameObject> twoLanesShortQ = new Queue<GameObject>();
	public Queue<GameObject> roadWorkLQ = new Queue<GameObject>();
	public Queue<GameObject> roadWorkMQ = new Queue<GameObject>();
	public Queue<GameObject> roadWorkRQ = new Queue<GameObject>();
	public Queue<GameObject> rollerQ = new Queue<GameObject>();
	/// <summary>
	/// Within this class only the three police-trap queues are read. Start pre-fills them in bonus
	/// mode, and GenerateTrafficCars dequeues from them before instantiating.
	/// </summary>
	public Queue<GameObject> policeTrapQ = new Queue<GameObject>();
	public Queue<GameObject> policeTrapLongLQ = new Queue<GameObject>();
	public Queue<GameObject> policeTrapLongRQ = new Queue<GameObject>();
	public Queue<GameObject> policeTrafficQ = new Queue<GameObject>();
	public Queue<GameObject> coin2Q = new Queue<GameObject>();
	public Queue<GameObject> coin3Q = new Queue<GameObject>();

	//----------------------------------------------------------------------------------------------------------------------

	//------------ MAIN METHODS BELOW -------------

	void Start () {
		// Must happen before any other code calls instance.AddTrafficCar or AddRoadTrap.
		instance = this;
		
		//set settings
		timeToCar = Global.timeToCar;
		minAddCarSpawnDistance = Global.minAddCarSpawnDistance;
		maxAddCarSpawnDistance = Global.maxAddCarSpawnDistance;
		
		spawnType = Global.spawnType;
		roadWorkSideMin = Global.roadWorkSideMin;
		roadWorkSideMax = Global.roadWorkSideMax;
		
		// Values are copied once here, so changes to Global after Start have no effect on this
		// generator.
		roadWorksChance = Global.roadWorksChance;
		
		oldRoadWorksChance = Global.oldRoadWorksChance;
		oneLaneBlockLongChance = Global.oneLaneBlockLongChance;
		oneLaneBlockLongMidChance = Global.oneLaneBlockLongMidChance;
		oneLaneBlockShortChance = Global.oneLaneBlockShortChance;
		twoLanesChance = Global.twoLanesChance;
		twoLanesSChance = Global.twoLanesSChance;
		twoLanesShortChance = Global.twoLanesShortChance;
		policeTrapChance = Global.policeTrapChance;
		policeTrapLongChance = Global.policeTrapLongChance;
		policeTrapSameLaneChance = Global.policeTrapSameLaneChance;
	
		policeRoadWorksChance = Global.policeRoadWorksChance;
		policeTrafficMax = Global.policeTrafficLimit;
		policeOilChance = Global.policeOilChance;
		policeCarOnPlayersTrackChance = Global.policeCarOnPlayersTrackChance;
		policeOldRoadWorkChance = Global.policeOldRoadWorkChance;
		policeOneLaneBlockLongChance = Global.policeOneLaneBlockLongChance;
		policeOneLaneBlockLongMidChance = Global.policeOneLaneBlockLongMidChance;
		policeOneLaneBlockShortChance = Global.policeOneLaneBlockShortChance;
		policeTwoLanesChance = Global.policeTwoLanesChance;
		policeTwoLanesSChance = Global.policeTwoLanesSChance;
		policeTwoLanesShortChance = Global.policeTwoLanesShortChance;
		
		oilChance = Global.oilChance;
		timeToNewCar = Global.timeToNewCar;
		
		startChance = Global.startChance;
		// The player's-lane bias begins at startChance; Start sets it here.
		carOnPlayersTrackChance = startChance;
		
		coin2Chance = Global.coin2Chance;
		coin2FrontChance = Global.coin2FrontChance;
		coin2BackDif = Global.coin2BackDif;
		coin2FrontDif = Global.coin2FrontDif;
		coin2Limit = Global.coin2Limit;
		coin3Limit = Global.coin3Limit;
		coin2DoubleChance = Global.coin2DoubleChance;
		coin3Chance = Global.coin3Chance;
		
		rayDistance = Global.rayDistance;
		
		// Bonus mode pre-creates 10 of each police trap kind. Each is tagged with its TrafficType
		// and deactivated, so GenerateTrafficCars can later dequeue and reactivate it instead of
		// instantiating.
		if(Global.playModeType == Global.PlayModeType.bonus){
			for(int i = 0; i < 10; i++){
				// Index 1 of policeTrapLong is always the left variant and index 0 the right,
				// matching the tags assigned here.
				GameObject ins0 = Instantiate(policeTrapLong[1]) as GameObject;
				currentRoadTrap = ins0.GetComponent<RoadTrap>();
				currentRoadTrap.trafficType = TrafficType.policeTrapLongL;
				ins0.SetActive(false);
				policeTrapLongLQ.Enqueue(ins0);
				ins0 = Instantiate(policeTrapLong[0]) as GameObject;
				currentRoadTrap = ins0.GetComponent<RoadTrap>();
				currentRoadTrap.trafficType = TrafficType.policeTrapLongR;
				ins0.SetActive(false);
				policeTrapLongRQ.Enqueue(ins0);
				// Ordinary police traps get a random prefab each, so the pool mixes the variants.
				ins0 = Instantiate(policeTrap[Random.Range(0,policeTrap.Length)]) as GameObject;
				currentRoadTrap = ins0.GetComponent<RoadTrap>();
				currentRoadTrap.trafficType = TrafficType.policeTrap;
				ins0.SetActive(false);
				policeTrapQ.Enqueue(ins0);

			}
		}
		
	}

	/// <summary>
	/// A null trap is ignored and consumes no key. Otherwise the trap gets the current counter as
	/// its key, is registered with OverTake under the same key, and the counter then advances,
	/// giving keys 0, 1, 2 and so on.
	/// </summary>
	public void AddRoadTrap(RoadTrap newRoadTrap){
		if(newRoadTrap != null){
			newRoadTrap.key = this.roadTrapCounter;
			OverTake.instance.AddRoadTrap(this.roadTrapCounter,newRoadTrap);
			this.roadTrapCounter += 1;
		}

	}

	/// <summary>
	/// Same keying as AddRoadTrap, but with no null check, so callers must pass a real TrafficCar.
	/// </summary>
	public void AddTrafficCar(TrafficCar newTrafficCar){
		newTrafficCar.key = this.trafficCarCounter;
		OverTake.instance.AddTraffic(this.trafficCarCounter,newTrafficCar);
		this.trafficCarCounter += 1;
	}
	
	/// <summary>
	/// Called weh playscene is reset or menuscene is loaded
	/// clear all the shit and destroy itself (self-destruction)
	/// </summary>
	void OnDestroy() {
	
		// Clearing the static reference keeps later callers of instance from reaching a destroyed
		// generator.
		instance = null;

		Destroy(gameObject.rigidbody);
		Destroy(gameObject.collider);
		Destroy(gameObject);
		Destroy(this);
	}
	
	//get a number of track where the car will be spawned, depend on the spawn mode
	public int GetTrack(bool isDouble, bool canSides, bool canMid, bool police){
		// Stays 0 when both canSides and canMid are false, since no branch below handles that
		// case.
		int track = 0;
		
		
		//get player's track index
		int playerTrackIndex = GameController.instance.GetPlayerTrack();
		
		//get chance of car on player's track
		float chance;
		// Police spawns use the police-mode bias instead of the current normal-mode value.
		if(police){
			chance = policeCarOnPlayersTrackChance;
		}else{
			chance = carOnPlayersTrackChance;
		}
		
		// Double objects cover track and track+1, so drawing from 0..2 keeps the second lane
		// within 0..3.
		if(isDouble){
			//get a random track
			track = Random.Range(0,3);
		}else if(canSides && canMid){
			// The player's-lane bias applies when the player has left the lane of the last spawn,
			// or always when spawnType is 0. Example: chance 50, player on lane 2, last spawn on
			// lane 1. Half the rolls give lane 2, and the rest reroll until they hit neither 2 nor
			// 1.
			if(playerTrackIndex != lastTrackIndex || spawnType == 0){
				//it spawns on player's track
				if(Random.Range(0, 100) < chance){
					track = playerTrackIndex;
				}else{
					//get a random track
					track = Random.Range(0,GameController.instance.tracks.Length);
					//avoid same tracks
					while(track == playerTrackIndex || track == lastTrackIndex){
						// With lastTrackIndex at -1, only the player's lane is excluded. If the
						// player's lane equals lastTrackIndex, just that one lane is excluded.
						track = Random.Range(0,GameController.instance.tracks.Length);
					}
				}
			}else{
				// Player still on the last spawn's lane: pick any lane except that one, so two
				// consecutive spawns never share a lane here.
				track = Random.Range(0,GameController.instance.tracks.Length);
				while (track == lastTrackIndex){
					track = Random.Range(0,GameController.instance.tracks.Length);
				}
			}
		}else if(canSides && !canMid){
			//get a sided track
			if(lastTrackIndex == 0){
				// Side objects alternate between lanes 0 and 3. After neither side lane, a coin
				// flip decides.
				track = 3;
			}else if(lastTrackIndex == 3){
				track = 0;
			}else if(Random.Range(0, 100) < 50){
				track = 0;
			}else{
				track = 3;
			}
			
		}else if(!canSides && canMid){
			//get a track from 1 to 2
			if(Random.Range(0, 100) < policeTrapSameLaneChance){
				// The same-lane roll keeps the object on the last mid lane when there is one.
				// Otherwise it alternates 1 and 2, falling back to a coin flip when the last lane
				// was 0, 3 or -1.
				if(lastTrackIndex == 1 || lastTrackIndex == 2){
					track = lastTrackIndex;
				}else if(Random.Range(0, 100) < 50){
					track = 1;
				}else{
					track = 2;
				}
			}else{
				// Alternation branch: the opposite mid lane from the last spawn.
				if(lastTrackIndex == 1){
					track = 2;
				}else if(lastTrackIndex == 2){
					track = 1;
				}else if(Random.Range(0, 100) < 50){
					track = 1;
				}else{
					track = 2;
				}
			}
			
		}
		
		return track;
	}
	
	/// <summary>
	/// Sets the barriers amount and position for road with destroyed site
	/// </summary>
	/// <param name="left">If set to <c>true</c> left side of road is broken</param>
	public void SetBarriers(bool left, GameObject trafficObj){
		
		// The +1 makes roadWorkSideMax reachable, since the int Random.Range excludes its upper
		// bound.
		int trafficLength = Random.Range(roadWorkSideMin,roadWorkSideMax+1);
		
		// Splits the row length into long pieces (length / 3, truncated) and short pieces (the
		// remainder). Example: length 8 gives 2 long and 2 short, and length 10 gives 3 long and 1
		// short.
		int[] barriersAmount = {(int)(trafficLength/3.0f),0,0};
		barriersAmount[1] = trafficLength - barriersAmount[0]*3;
		
		//6m per 1 barrier
		float barrierWidth = 6f;
		//set a roller position
		int setRollerPos = 0;
		//barrier offset (not the same as roller offset)
		float barrierOffset = 0f;
		//if barriers are set
		bool isRollerSet = false;
		//should spawn roller opposite to road
		bool opposite;
		// Decides whether the roller also appears at a slot that gets a barrier.
		if (Random.Range(0, 100) < 50){
			opposite = true;
		}else{
			opposite = false;			
		}
		
		//get random pos for roller
		int rollerPos = Random.Range(1,barriersAmount[0] + barriersAmount[1]);
		
		// Together with opposite, this picks the row's content. When true, barriers are placed,
		// and the roller is added only if opposite is also true. When false, no barriers are
		// placed, and the roller alone sits at rollerPos. rollerPos is drawn from 1 up to one less
		// than the piece count, since the upper bound is excluded.
		if(Random.Range(0,100) < 50){
			isRollerSet = true;
		}else{
			isRollerSet = false;
		}
		
		// Placeholder so the roller's flip can read a scale before any barrier exists.
		GameObject barrierUsed = new GameObject();
		GameObject rollerUsed = new GameObject();
		
		// A mirrored copy of trafficObj becomes the row's end piece. Its colliders are added to
		// trafficObj's RoadTrap, and its own RoadTrap is removed at the end, so only the original
		// is a trap.
		GameObject a0 = Instantiate(trafficObj) as GameObject;
		RoadTrap curRo = trafficObj.GetComponent<RoadTrap>();
		curRo.AddCollider(a0.collider);
		// Negating x mirrors the copy so it faces the other way from the original.
		a0.transform.localScale = new Vector3(-a0.transform.localScale.x,a0.transform.localScale.y,a0.transform.localScale.z);
		
		//first 6m type
		for(;barriersAmount[0] > 0;barriersAmount[0]--){
			
			//increase a counter
			setRollerPos++;

				//increase x-pos
				barrierOffset += barrierWidth*1;
				
				//if it's time to set roller
				if(setRollerPos == rollerPos){
					//if no barriers are set or roller is opposite
					if(!isRollerSet || opposite){
						// The roller is placed at the current offset along x from trafficObj.
						rollerUsed = Instantiate(roller) as GameObject;
						curRo.AddCollider(roller.collider);

						if(left){
							rollerUsed.transform.localScale = new Vector3(-barrierUsed.transform.localScale.x,barrierUsed.transform.localScale.y,barrierUsed.transform.localScale.z);
						}
						
						// Only x changes, so the roller stays at trafficObj's height and lane.
						rollerUsed.transform.position = new Vector3(trafficObj.transform.position.x + barrierOffset,trafficObj.transform.position.y,trafficObj.transform.position.z);
						
						// Parenting makes the roller move and be destroyed with the road work
						// object.
						rollerUsed.transform.parent = trafficObj.transform;
					}
				}
			
			// Long barriers come from all but the last three roadWorkM entries.
			if(isRollerSet){
				//get a barrier type
				randomNumber = Random.Range(0,roadWorkM.Length-3);
				
				//Instantiate a barrier
				barrierUsed = Instantiate(roadWorkM[randomNumber]) as GameObject;

				// Every barrier collider is collected on the one RoadTrap, so hitting any piece
				// counts as hitting this road work.
				curRo.AddCollider(barrierUsed.collider);
				
				//flip a barrier if left road destroyed
				if(left){
					// Left-side rows are mirrored on z.
					barrierUsed.transform.localScale = new Vector3(barrierUsed.transform.localScale.x,barrierUsed.transform.localScale.y,-barrierUsed.transform.localScale.z);
				}
				
				//change a position
				barrierUsed.transform.position = new Vector3(trafficObj.transform.position.x + barrierOffset, trafficObj.transform.position.y,trafficObj.transform.position.z);
				
				//apply a parent
				barrierUsed.transform.parent = trafficObj.transform;
			}
		}
		
		// Leaves a 4-unit gap between the long section and the short section.
		barrierOffset += 4f;
		
		// Short section: same roller handling as above, but a barrier advances the offset by 2
		// after it is placed instead of 6 before. Example with 2 long and 2 short and barriers on:
		// long pieces sit at 6 and 12, the gap moves to 16, short pieces sit at 16 and 18, and the
		// end piece lands at 22.
		for(;barriersAmount[1] > 0;barriersAmount[1]--){
			setRollerPos++;
				if(setRollerPos == rollerPos){
					//if no barriers are set or roller is opposite
					if(!isRollerSet || opposite){
						rollerUsed = Instantiate(roller) as GameObject;
						curRo.AddCollider(rollerUsed.collider);

						if(left){
							rollerUsed.transform.localScale = new Vector3(-barrierUsed.transform.localScale.x,barrierUsed.transform.localScale.y,barrierUsed.transform.localScale.z);
						}
						//change pos
						rollerUsed.transform.position = new Vector3(trafficObj.transform.position.x + barrierOffset,trafficObj.transform.position.y,trafficObj.transform.position.z);
						//apply parent
						rollerUsed.transform.parent = trafficObj.transform;
					}
				}
			
			//do the same things
			if(isRollerSet){
				// Draws only from the last three roadWorkM entries.
				randomNumber = Random.Range(roadWorkM.Length-3,roadWorkM.Length);
				barrierUsed = Instantiate(roadWorkM[randomNumber]) as GameObject;
				curRo.AddCollider(barrierUsed.collider);
				if(left){
					barrierUsed.transform.localScale = new Vector3(barrierUsed.transform.localScale.x,barrierUsed.transform.localScale.y,-barrierUsed.transform.localScale.z);
				}
				barrierUsed.transform.position = new Vector3(trafficObj.transform.position.x + barrierOffset, trafficObj.transform.position.y,trafficObj.transform.position.z);
				//offset
				barrierOffset += 2f;
				barrierUsed.transform.parent = trafficObj.transform;
			}
		}
		
		// Final 2-unit step before the end piece.
		barrierOffset += 2f;
		
		// The end piece closes the row at the last offset.
		a0.transform.position = new Vector3(trafficObj.transform.position.x + barrierOffset, trafficObj.transform.position.y,trafficObj.transform.position.z);
		
		a0.transform.parent = trafficObj.transform;
		// Removing the copy's RoadTrap leaves it as scenery parented to trafficObj.
		Destroy(a0.GetComponent<RoadTrap>());
		
	}
	
	//generate new traffic cars
	//it's called every (prop)timeToNewCar seconds
	public void GenerateTrafficCars(){
		// Nothing spawns while traffic is at the cap, while the player's speed is below 40, or
		// during the tutorial.
		if( GameController.instance.carCount >= GameController.instance.trafficCarLimit ||
		    GameController.instance.playerObj.currentSpeed < 40f || Global.tutorial){
			return; 
		}
		
		
		// Per-call flags. They select the lane choice and probe pattern below, and whether to
		// register a car or a road trap.
		bool isDouble = false;
		bool isRoadwork = false;
		bool isOil = false;
		bool isPolice = false;
		bool isPoliceTrapLong = false;
		int track = 0;
		

		// Normal mode. The police branch below repeats this flow with police weights and traps.
		if( !GameController.instance.policeMode ){
			//set an object to instantiate / take from queue

			randomNumber = UnityEngine.Random.Range(0,100);
			
			// One roll from 0 to 99 picks the category, and trafficCars.Length serves as the
			// road-work marker since no real index equals it. Example: roadWorksChance 15 and
			// oilChance 10 give road work for 0 to 14, oil for 15 to 24 and a car or truck for 25
			// to 99.
			if(randomNumber < roadWorksChance){
				//it means we will instantiate a roadwork
				randomNumber = trafficCars.Length;
			}else if(randomNumber >= roadWorksChance && randomNumber < oilChance + roadWorksChance){
				//it means we will instantiate an oil
				randomNumber = trafficCars.Length - 1;
				// Oil uses the last trafficCars prefab and is spawned through the car path at
				// trafficCars[randomNumber].
				isOil = true;
			}else{
				// With no pending count, the truck (second to last) is eligible. Otherwise the
				// pick excludes both oil and truck.
				if(truckCounter <= 0){
					//it means we will instantiate a car / truck
					randomNumber = Random.Range(0,trafficCars.Length-1);
					//check for truck
					if(randomNumber == trafficCars.Length-2){
						//each truck adds 4 new cars after
						truckCounter = 4;
					}else{
						// Any non-truck pick clears the counter.
						truckCounter = 0;
					}
					
					//change count of cars generated
					GameController.instance.currentTraffic += 1;
					
				}else{
					//it means we will instantiate a car
					randomNumber = Random.Range(0,trafficCars.Length-2);
					//change count of cars generated
					GameController.instance.currentTraffic += 1;
					// Counts down the four car-only picks that follow a truck.
					truckCounter--;
				}
			}
			

			
			
			//set length of the spawning area
			float spawnDistance = GameController.instance.playerObj.currentSpeed * 0.277777f * timeToCar + Random.Range(minAddCarSpawnDistance,maxAddCarSpawnDistance);
			// Enforces a 90-unit minimum. Example: speed 100 and timeToCar 3.5 give 100 × 0.277777
			// × 3.5 ≈ 97.2, plus a random 30 to 70 from the defaults, so 127 to 167. The object is
			// placed at twice this ahead of the player.
			if(spawnDistance < 90){
				spawnDistance = 90f;
			}
			
			//initialize a object
			GameObject ins;
			
			// Road work: one integer draw below the weight sum picks a subtype by cumulative
			// thresholds. Example: seven weights of 10 give a sum of 70, and a draw of 25 lands in
			// the third band, the mid-lane long block.
			if(randomNumber == trafficCars.Length){
				//if roadwork
				int chance = Random.Range(0,(int)(oldRoadWorksChance + oneLaneBlockLongChance + oneLaneBlockLongMidChance
                                                  + oneLaneBlockShortChance + twoLanesChance + twoLanesSChance + twoLanesShortChance));
				// Bands are tested in order, so each subtype's share equals its weight divided by
				// the sum.
				if(chance < oldRoadWorksChance){
					randomNumber = Random.Range(0, roadWorksOld.Length);
					ins = Instantiate(roadWorksOld[randomNumber]) as GameObject;
					track = GetTrack(false, true, true,false);
				}else if(chance < oldRoadWorksChance + oneLaneBlockLongChance){
					randomNumber = Random.Range(0, oneLaneBlockLong.Length);
					ins = Instantiate(oneLaneBlockLong[randomNumber]) as GameObject;
					track = GetTrack(false, true, true,false);
				}else if(chance < oldRoadWorksChance + oneLaneBlockLongChance + oneLaneBlockLongMidChance){
					// Mid-lane long blocks take the opposite mid lane from the last spawn: after
					// lane 1 the right variant goes on lane 2, and after lane 2 the left variant
					// goes on lane 1.
					if(lastTrackIndex == 1){
						randomNumber = Random.Range(0, oneLaneBlockLongMidR.Length);
						ins = Instantiate(oneLaneBlockLongMidR[randomNumber]) as GameObject;
						track = 2;
					}else if(lastTrackIndex == 2){
						randomNumber = Random.Range(0, oneLaneBlockLongMidL.Length);
						ins = Instantiate(oneLaneBlockLongMidL[randomNumber]) as GameObject;
						track = 1;
					}else{
						if(Random.Range(0,100) < 50){
							randomNumber = Random.Range(0, oneLaneBlockLongMidL.Length);
							ins = Instantiate(oneLaneBlockLongMidL[randomNumber]) as GameObject;
							track = 1;
						}else{
							randomNumber = Random.Range(0, oneLaneBlockLongMidR.Length);
							ins = Instantiate(oneLaneBlockLongMidR[randomNumber]) as GameObject;
							track = 2;
						}
					}
				}else if(chance < oldRoadWorksChance + oneLaneBlockLongChance + oneLaneBlockLongMidChance + oneLaneBlockShortChance){
					randomNumber = Random.Range(0, oneLaneBlockShort.Length);
					ins = Instantiate(oneLaneBlockShort[randomNumber]) as GameObject;
					track = GetTrack(false,true,true,false);
				}else if(chance < oldRoadWorksChance + oneLaneBlockLongChance + oneLaneBlockLongMidChance
				         + oneLaneBlockShortChance + twoLanesChance){
					// Two-lane objects take a double track, and isDouble makes the probes skip
					// both of their lanes.
					randomNumber = Random.Range(0, twoLanes.Length);
					ins = Instantiate(twoLanes[randomNumber]) as GameObject;
					track = GetTrack(true,true,true,false);
					isDouble = true;
				}else if(chance < oldRoadWorksChance + oneLaneBlockLongChance + oneLaneBlockLongMidChance
				         + oneLaneBlockShortChance + twoLanesChance + twoLanesSChance){
					randomNumber = Random.Range(0, twoLanesS.Length);
					ins = Instantiate(twoLanesS[randomNumber]) as GameObject;
					track = GetTrack(true,true,true,false);
					isDouble = true;
				}else if(chance < oldRoadWorksChance + oneLaneBlockLongChance + oneLaneBlockLongMidChance
				         + oneLaneBlockShortChance + twoLanesChance + twoLanesSChance + twoLanesShortChance){
					randomNumber = Random.Range(0, twoLanesShort.Length);
					ins = Instantiate(twoLanesShort[randomNumber]) as GameObject;
					track = GetTrack(true,true,true,false);
					isDouble = true;
				}else{
					//set type of roadwork (L/M/R)
					if(lastTrackIndex == 0){
						// Side road works take the side lane opposite the last spawn. SetBarriers
						// gets left = true for lane 0 and false for lane 3.
						randomNumber = Random.Range(0, roadWorkR.Length);
						ins = Instantiate(roadWorkR[randomNumber]) as GameObject;
						//get track
						track = 3;
						SetBarriers(false, ins);
					}else if (lastTrackIndex == 3){
						randomNumber = Random.Range(0, roadWorkL.Length);
						ins = Instantiate(roadWorkL[randomNumber]) as GameObject;
						//get track
						track = 0;
						SetBarriers(true, ins);
					}else{
						if(Random.Range(0,100) < 50){
							randomNumber = Random.Range(0, roadWorkL.Length);
							ins = Instantiate(roadWorkL[randomNumber]) as GameObject;
							//get track
							track = 0;
							SetBarriers(true, ins);
						}else{
							randomNumber = Random.Range(0, roadWorkR.Length);
							ins = Instantiate(roadWorkR[randomNumber]) as GameObject;
							//get track
							track = 3;
							SetBarriers(false, ins);
						}
					}
				}
				
				// Every branch above yields a road work, so trap handling and coins apply below.
				isRoadwork = true;
				
			}else{
				// Covers both ordinary cars and oil, since oil left randomNumber at the last
				// index.
				ins = Instantiate(trafficCars[randomNumber]) as GameObject;
				track = GetTrack(false, true, true,false);
			}
			
			
			float curRayDistance;
			
			// Road works probe over twice the normal ray distance.
			if(isRoadwork){
				curRayDistance = rayDistance*2;
				currentRoadTrap = ins.GetComponent<RoadTrap>();
			}else{
				curRayDistance = rayDistance;		
				currentTrafficCar = ins.GetComponent<TrafficCar>();
			}
			
			//get choosen track
			int trackFinal = track;
			
			// Each probe starts ahead of the spawn x (player x + 2*spawnDistance) and casts back
			// toward the player (Vector3.left) over twice its distance. Layer mask 512 selects
			// layer 9 only. The object is placed only if its own lane is clear.
			Vector3 fwd = new Vector3(GameController.instance.playerObj.transform.position.x + 2*spawnDistance + rayDistance,
			                          0.5f, 
			                          GameController.instance.tracks[trackFinal].GetCenter());
			// Cast toward the player from ahead of the spawn point. If the spawn lane itself is
			// hit, the object is not placed this call.
			Ray ray = new Ray(fwd, Vector3.left);
			RaycastHit hit;
			bool set0 = false;
			
			//check raycasts for initial track (car/player/roadwork)
			if(!Physics.Raycast(ray, out hit, curRayDistance*2, 512)){
			
				//check the other tracks
				for(int i=0;i<GameController.instance.tracks.Length; i++){
						//use the same raycasts logic for double cars or single cars and roadworks
						if(isDouble){
							//skip both tracks of the double object
							if(i != trackFinal && i != trackFinal+1){
								// Every other lane is probed, and set0 turns true if at least one
								// of them has no hit. Placement then needs the spawn lane clear
								// and at least one other lane open.
								fwd = new Vector3(GameController.instance.playerObj.transform.position.x + 2*spawnDistance + curRayDistance,
				                  0.5f, 
				                  GameController.instance.tracks[i].GetCenter());
								ray = new Ray(fwd, Vector3.left);
								if(!Physics.Raycast(ray, out hit, curRayDistance*2, 512)){
									set0 = true;
								}
							}
							
						}else{
							//if not double check every track
							if(i != trackFinal){
								fwd = new Vector3(GameController.instance.playerObj.transform.position.x + 2*spawnDistance + curRayDistance,
				                  0.5f, 
				                  GameController.instance.tracks[i].GetCenter());
								ray = new Ray(fwd, Vector3.left);
								if(!Physics.Raycast(ray, out hit, curRayDistance*2, 512)){
									set0 = true;
								}
							}
						}
					
				}
				
				//if checking passed
				if(set0){
					//backward tracks for reverse cars
					if(GameController.instance.tracks[trackFinal].backward && !isRoadwork && !isOil){
						// Cars on lanes flagged backward are marked to drive in reverse. Road
						// works and oil never get the flag.
						currentTrafficCar.backward = true;
					}
					//set pos
					ins.transform.position = new Vector3(GameController.instance.playerObj.transform.position.x + 2*spawnDistance,
					                                     ins.transform.position.y, 
					                                     GameController.instance.tracks[trackFinal].GetCenter());
					// Only placed objects update lastTrackIndex, which steers the next GetTrack
					// and side and mid choices.
					lastTrackIndex = trackFinal;
					
					// Oil falls to the road-trap branch even though its TrafficCar lookup ran
					// above.
					if(!isRoadwork && !isOil && currentTrafficCar != null){
						//apply some cars specific variables
						currentTrafficCar.trackIndex = trackFinal;
						
						//add car to lists
						GameController.instance.carsGenerated++;
						// Registering assigns the car's key, and it happens before SetBounds.
						AddTrafficCar(currentTrafficCar);
						currentTrafficCar.SetBounds();
						
					}else{
						//apply some road trap specific variables


						if(isOil){
							GameController.instance.oilGenerated++;
							// The earlier lookup took the TrafficCar for oil, so its RoadTrap is
							// fetched here.
							currentRoadTrap = ins.GetComponent<RoadTrap>();
						} else {
							GameController.instance.roadWorkGenerated++;
						}
						
						// A spawned object lacking a RoadTrap is simply not registered.
						if(currentRoadTrap != null){
							AddRoadTrap(currentRoadTrap);
						}
					}
					
					//increase count of cars in traffic
					GameController.instance.carCount += 1;
					
					//add some coins to slide
					if(isRoadwork){
						// Coins go only with road works, and only while at least one coin type is
						// under its cap.
						if(coin2Num < coin2Limit ||  coin3Num < coin3Limit){
							//set a chance of spawning coins
							if(Random.Range(0, 100) < coin2Chance){
								//if 2 coins can be spawned
								if(Random.Range(0, 100) < coin2DoubleChance &&
								   (coin2Num < (coin2Limit - 1) ||  coin3Num < (coin3Limit - 1)) &&
								   currentRoadTrap.CoinFNum() > 0 && currentRoadTrap.CoinBNum() > 0){
									//instantiate 2 coins
									GameObject b0, b1;
									//code repeats for 2 coins
									if(coin2Num >= coin2Limit){
										// Type choice: once coin2 is capped, coin3 is forced. Once
										// coin3 is capped, coin2 is forced. Otherwise coin3Chance
										// decides. The double-coin case requires both a front and
										// a back spot on the trap.
										b0 = Instantiate(coin3) as GameObject;
										coin3Num++;
									}else if(coin3Num >= coin3Limit){
										b0 = Instantiate(coin2) as GameObject;
										coin2Num++;
									}else if(Random.Range(0, 100) < coin3Chance){
										b0 = Instantiate(coin3) as GameObject;
										coin3Num++;
									}else{
										b0 = Instantiate(coin2) as GameObject;
										coin2Num++;
									}
									// The front coin moves back along x by coin2FrontDif from the
									// trap's front spot.
									Transform currentCoinSpot = currentRoadTrap.GetCoinSpot(true);
									//set its pos
									b0.transform.position = new Vector3(currentCoinSpot.position.x-coin2FrontDif,
									                                    b0.transform.position.y,currentCoinSpot.position.z);
									
									//repeat all these stuff for 2
									if(coin2Num >= coin2Limit){
										b1 = Instantiate(coin3) as GameObject;
										coin3Num++;
									}else if(coin3Num >= coin3Limit){
										b1 = Instantiate(coin2) as GameObject;
										coin2Num++;
									}else if(Random.Range(0, 100) < coin3Chance){
										b1 = Instantiate(coin3) as GameObject;
										coin3Num++;
									}else{
										b1 = Instantiate(coin2) as GameObject;
										coin2Num++;
									}
									
									currentCoinSpot = currentRoadTrap.GetCoinSpot(false);
									// The second coin moves forward along x by coin2BackDif from
									// the back spot.
									b1.transform.position = new Vector3(currentCoinSpot.position.x+coin2BackDif,
									                                    b1.transform.position.y,currentCoinSpot.position.z);
									
								}else{
									//only 1 coin
									if(currentRoadTrap.CoinFNum() > 0 || currentRoadTrap.CoinBNum() > 0){
										GameObject b0;
										if(coin2Num >= coin2Limit){
											b0 = Instantiate(coin3) as GameObject;
											coin3Num++;
										}else if(coin3Num >= coin3Limit){
											b0 = Instantiate(coin2) as GameObject;
											coin2Num++;
										}else if(Random.Range(0, 100) < coin3Chance){
											b0 = Instantiate(coin3) as GameObject;
											coin3Num++;
										}else{
											b0 = Instantiate(coin2) as GameObject;
											coin2Num++;
										}
										// Because && binds before ||, the front spot is used when
										// the roll passes and front spots exist, or whenever there
										// are no back spots. The back spot is used otherwise.
										if(Random.Range(0, 100) < coin2FrontChance && currentRoadTrap.CoinFNum() > 0 ||
												currentRoadTrap.CoinBNum() == 0){
											
											Transform currentCoinSpot = currentRoadTrap.GetCoinSpot(true);
											b0.transform.position = new Vector3(currentCoinSpot.position.x-coin2FrontDif,
											                                    b0.transform.position.y,currentCoinSpot.position.z);
										}else{
											Transform currentCoinSpot = currentRoadTrap.GetCoinSpot(false);
											b0.transform.position = new Vector3(currentCoinSpot.position.x+coin2BackDif,
											                                    b0.transform.position.y,currentCoinSpot.position.z);
										}
									}
								}
							}
						}
					}
				}
			}
			

			
		} else{
			//do the same thing for police traffic
			
			//SAME AS ABOVE CONDITION! COMMENTS ARE ONLY ABOUT NEW THINGS

			randomNumber = UnityEngine.Random.Range(0,100);
			
			// Police mode: same banding, but police weights apply and extra cars beyond
			// policeTrafficMax are turned into road works.
			if(randomNumber < policeRoadWorksChance){
				randomNumber = trafficCars.Length;
				isRoadwork = true;
			}else if(randomNumber >= policeRoadWorksChance && randomNumber < policeOilChance + policeRoadWorksChance){
				// Police oil uses the last policeTraffic prefab and spawns through the car path.
				randomNumber = policeTraffic.Length - 1;
				isOil = true;
			}else if(GameController.instance.currentTraffic < policeTrafficMax){
				// Same truck rule as normal mode, drawn from policeTraffic.
				if(truckCounter <= 0){
					randomNumber = Random.Range(0,policeTraffic.Length-1);

					if(randomNumber == policeTraffic.Length-2){
						truckCounter = 4;
					}else{
						truckCounter = 0;
					}
					
					GameController.instance.currentTraffic += 1;
					
				}else{
					randomNumber = Random.Range(0,policeTraffic.Length-2);
					GameController.instance.currentTraffic += 1;
					truckCounter--;
				}
				isRoadwork = false;
			}else{
				// At the police traffic cap, a would-be car becomes a road-work roll instead.
				randomNumber = trafficCars.Length;
				isRoadwork = true;
			}
			
			float spawnDistance = GameController.instance.playerObj.currentSpeed * 0.277777f * timeToCar + Random.Range(minAddCarSpawnDistance,maxAddCarSpawnDistance);
			if(spawnDistance < 90){
				spawnDistance = 90f;
			}
			
			GameObject ins;
			
			if(randomNumber == trafficCars.Length){
				
				// The police weight sum adds policeTrapChance, giving traps their own band.
				int chance = Random.Range(0,(int)(policeOldRoadWorkChance + policeOneLaneBlockLongChance + policeOneLaneBlockLongMidChance
                                                 + policeOneLaneBlockShortChance + policeTwoLanesChance + policeTwoLanesSChance
                                                 + policeTwoLanesShortChance + policeTrapChance));
				if(chance < policeOldRoadWorkChance){
					randomNumber = Random.Range(0, roadWorksOld.Length);
					ins = Instantiate(roadWorksOld[randomNumber]) as GameObject;
					track = GetTrack(false, true, true,true);
				}else if(chance < policeOldRoadWorkChance + policeOneLaneBlockLongChance){
					randomNumber = Random.Range(0, oneLaneBlockLong.Length);
					ins = Instantiate(oneLaneBlockLong[randomNumber]) as GameObject;
					track = GetTrack(false, true, true,true);
				}else if(chance < policeOldRoadWorkChance + policeOneLaneBlockLongChance + policeOneLaneBlockLongMidChance){
					if(lastTrackIndex == 1){
						randomNumber = Random.Range(0, oneLaneBlockLongMidR.Length);
						ins = Instantiate(oneLaneBlockLongMidR[randomNumber]) as GameObject;
						track = 2;
					}else if(lastTrackIndex == 2){
						randomNumber = Random.Range(0, oneLaneBlockLongMidL.Length);
						ins = Instantiate(oneLaneBlockLongMidL[randomNumber]) as GameObject;
						track = 1;
					}else{
						if(Random.Range(0,100) < 50){
							randomNumber = Random.Range(0, oneLaneBlockLongMidL.Length);
							ins = Instantiate(oneLaneBlockLongMidL[randomNumber]) as GameObject;
							track = 1;
						}else{
							randomNumber = Random.Range(0, oneLaneBlockLongMidR.Length);
							ins = Instantiate(oneLaneBlockLongMidR[randomNumber]) as GameObject;
							track = 2;
						}
					}
				}else if(chance < policeOldRoadWorkChance + policeOneLaneBlockLongChance + policeOneLaneBlockLongMidChance + policeOneLaneBlockShortChance){
					randomNumber = Random.Range(0, oneLaneBlockShort.Length);
					ins = Instantiate(oneLaneBlockShort[randomNumber]) as GameObject;
					track = GetTrack(false,true,true,true);
				}else if(chance < policeOldRoadWorkChance + policeOneLaneBlockLongChance + policeOneLaneBlockLongMidChance
				         + policeOneLaneBlockShortChance + policeTwoLanesChance){
					randomNumber = Random.Range(0, twoLanes.Length);
					ins = Instantiate(twoLanes[randomNumber]) as GameObject;
					track = GetTrack(true,true,true,true);
					isDouble = true;
				}else if(chance < policeOldRoadWorkChance + policeOneLaneBlockLongChance + policeOneLaneBlockLongMidChance
				         + policeOneLaneBlockShortChance + policeTwoLanesChance + policeTwoLanesSChance){
					randomNumber = Random.Range(0, twoLanesS.Length);
					ins = Instantiate(twoLanesS[randomNumber]) as GameObject;
					track = GetTrack(true,true,true,true);
					isDouble = true;
				}else if(chance < policeOldRoadWorkChance + policeOneLaneBlockLongChance + policeOneLaneBlockLongMidChance
				         + policeOneLaneBlockShortChance + policeTwoLanesChance + policeTwoLanesSChance + policeTwoLanesShortChance){
					randomNumber = Random.Range(0, twoLanesShort.Length);
					ins = Instantiate(twoLanesShort[randomNumber]) as GameObject;
					track = GetTrack(true,true,true,true);
					isDouble = true;
				}else if(chance < policeOldRoadWorkChance + policeOneLaneBlockLongChance + policeOneLaneBlockLongMidChance
				         + policeOneLaneBlockShortChance + policeTwoLanesChance + policeTwoLanesSChance + policeTwoLanesShortChance+policeTrapChance){
					// Traps take a mid lane (1 or 2), using policeTrapSameLaneChance in GetTrack.
					track = GetTrack(false,false,true,true);
					// Long traps pick the left variant on lane 1 and the right variant otherwise.
					// Each comes from its queue when one is pooled and is re-activated; otherwise
					// it is instantiated and tagged.
					if(Random.Range(0,100) < policeTrapLongChance){
						if(track == 1){
							if(policeTrapLongLQ.Count > 0){
								ins = policeTrapLongLQ.Peek();
								policeTrapLongLQ.Dequeue();
								ins.SetActive(true);
							}else{
								ins = Instantiate(policeTrapLong[1]) as GameObject;
								ins.GetComponent<RoadTrap>().trafficType = TrafficType.policeTrapLongL;
							}
						}else{
							if(policeTrapLongRQ.Count > 0){
								ins = policeTrapLongRQ.Peek();
								policeTrapLongRQ.Dequeue();
								ins.SetActive(true);
							}else{
								ins = Instantiate(policeTrapLong[0]) as GameObject;
								ins.GetComponent<RoadTrap>().trafficType = TrafficType.policeTrapLongR;
							}
						}
						// Selects the all-lanes probe below.
						isPoliceTrapLong = true;
					}else{
						if(policeTrapQ.Count > 0){
							ins = policeTrapQ.Peek();
							policeTrapQ.Dequeue();
							ins.SetActive(true);
						}else{
							randomNumber = Random.Range(0, policeTrap.Length);
							ins = Instantiate(policeTrap[randomNumber]) as GameObject;
							ins.GetComponent<RoadTrap>().trafficType = TrafficType.policeTrap;
						}

					}
					// Selects the side-lanes probe for single traps.
					isPolice = true;
				}else{
					
					if(lastTrackIndex == 0){
						randomNumber = Random.Range(0, roadWorkR.Length);
						ins = Instantiate(roadWorkR[randomNumber]) as GameObject;
						
						track = 3;
						
						SetBarriers(false, ins);
						
					}else if (lastTrackIndex == 3){
						randomNumber = Random.Range(0, roadWorkL.Length);
						ins = Instantiate(roadWorkL[randomNumber]) as GameObject;
						
						track = 0;
	
						SetBarriers(true, ins);
						
					}else{
						if(Random.Range(0,100) < 50){
							randomNumber = Random.Range(0, roadWorkL.Length);
							ins = Instantiate(roadWorkL[randomNumber]) as GameObject;
							
							track = 0;

							SetBarriers(true, ins);
							
						}else{
							randomNumber = Random.Range(0, roadWorkR.Length);
							ins = Instantiate(roadWorkR[randomNumber]) as GameObject;

							track = 3;

							SetBarriers(false, ins);
						}
					}
					
				}
				
				isRoadwork = true;
				
			}else{
				
				// Police-mode car or oil.
				ins = Instantiate(policeTraffic[randomNumber]) as GameObject;
				isRoadwork = false;
				track = GetTrack(false, true, true,true);
				
			}
			
			float curRayDistance;
			
			if(isRoadwork){
				curRayDistance = rayDistance*2;
				currentRoadTrap = ins.GetComponent<RoadTrap>();
			}else{
				curRayDistance = rayDistance;		
				currentTrafficCar = ins.GetComponent<TrafficCar>();
			}
			
			int trackFinal = track;
			// Unlike normal mode, the first probe here starts at curRayDistance ahead.
			Vector3 fwd = new Vector3(GameController.instance.playerObj.transform.position.x + 2*spawnDistance + curRayDistance,
			                          0.5f, 
			                          GameController.instance.tracks[trackFinal].GetCenter());
			Ray ray = new Ray(fwd, Vector3.left);
			RaycastHit hit;
			bool set0 = false;
			if(!Physics.Raycast(ray, out hit, curRayDistance*2, 512)){
			
				//if trap double (2-lane long trap)
				if(isPoliceTrapLong){
					// Long traps need lanes 0 to 3 each clear. From lane 1 the probes check 1,
					// then 2, 0 and 3, and any hit cancels placement.
					if(trackFinal == 1){
						fwd = new Vector3(GameController.instance.playerObj.transform.position.x + 2*spawnDistance + curRayDistance,
			                              0.5f, 
			                              GameController.instance.tracks[trackFinal+1].GetCenter());
						ray = new Ray(fwd, Vector3.left);
						if(!Physics.Raycast(ray, out hit, curRayDistance*2, 512)){
							//check both/2 lane long trap as usual
							fwd = new Vector3(GameController.instance.playerObj.transform.position.x + 2*spawnDistance + curRayDistance,
			                              0.5f, 
			                              GameController.instance.tracks[trackFinal-1].GetCenter());
							ray = new Ray(fwd, Vector3.left);
							if(!Physics.Raycast(ray, out hit, curRayDistance*2, 512)){
								
								fwd = new Vector3(GameController.instance.playerObj.transform.position.x + 2*spawnDistance + curRayDistance,
			                              0.5f, 
			                              GameController.instance.tracks[trackFinal+2].GetCenter());
								ray = new Ray(fwd, Vector3.left);
								if(!Physics.Raycast(ray, out hit, curRayDistance*2, 512)){
									set0 = true;
								}
							}
						}
					}else{
						//do the same for the other lane
						fwd = new Vector3(GameController.instance.playerObj.transform.position.x + 2*spawnDistance + curRayDistance,
			                              0.5f, 
			                              GameController.instance.tracks[trackFinal+1].GetCenter());
						// From lane 2 the probes check 2, then 3, 1 and 0.
						ray = new Ray(fwd, Vector3.left);
						if(!Physics.Raycast(ray, out hit, curRayDistance*2, 512)){
							fwd = new Vector3(GameController.instance.playerObj.transform.position.x + 2*spawnDistance + curRayDistance,
			                              0.5f, 
			                              GameController.instance.tracks[trackFinal-1].GetCenter());
							ray = new Ray(fwd, Vector3.left);
							if(!Physics.Raycast(ray, out hit, curRayDistance*2, 512)){
								fwd = new Vector3(GameController.instance.playerObj.transform.position.x + 2*spawnDistance + curRayDistance,
				                              0.5f, 
				                              GameController.instance.tracks[trackFinal-2].GetCenter());
								ray = new Ray(fwd, Vector3.left);
								if(!Physics.Raycast(ray, out hit, curRayDistance*2, 512)){
									set0 = true;
								}
							}
						}
					}
				}else{
					//single police trap
					if(isPolice){
						//check for right/left
						fwd = new Vector3(GameController.instance.playerObj.transform.position.x + 2*spawnDistance + curRayDistance,
				                              0.5f, 
				                              GameController.instance.tracks[trackFinal+1].GetCenter());
						// A single trap on a mid lane needs both neighbouring lanes clear.
						ray = new Ray(fwd, Vector3.left);
						if(!Physics.Raycast(ray, out hit, curRayDistance*2, 512)){
							
							fwd = new Vector3(GameController.instance.playerObj.transform.position.x + 2*spawnDistance + curRayDistance,
			                              0.5f, 
			                              GameController.instance.tracks[trackFinal-1].GetCenter());
							ray = new Ray(fwd, Vector3.left);
							if(!Physics.Raycast(ray, out hit, curRayDistance*2, 512)){
								
								set0 = true;
							}
						}
					}else{
						//not a trap - police car, roadwork or double object
						for(int i=0;i<GameController.instance.tracks.Length; i++){
							
							// Other police-mode objects use the normal rule: set0 is true if any
							// lane outside the object is clear.
							if(isDouble){
								
								if(i != trackFinal && i != trackFinal+1){
									
									fwd = new Vector3(GameController.instance.playerObj.transform.position.x + 2*spawnDistance + curRayDistance,
					                  0.5f, 
					                  GameController.instance.tracks[i].GetCenter());
									ray = new Ray(fwd, Vector3.left);
									if(!Physics.Raycast(ray, out hit, curRayDistance*2, 512)){
										set0 = true;
									}
								}
							}else{
								
								if(i != trackFinal){
									fwd = new Vector3(GameController.instance.playerObj.transform.position.x + 2*spawnDistance + curRayDistance,
					                  0.5f, 
					                  GameController.instance.tracks[i].GetCenter());
									ray = new Ray(fwd, Vector3.left);
									if(!Physics.Raycast(ray, out hit, rayDistance*2, 512)){
										set0 = true;
									}
								}
							}
						}
					}
				}
				
				// Same placement as normal mode, but police-mode cars do not bump carsGenerated
				// and no coins are spawned.
				if(set0){
					if(GameController.instance.tracks[trackFinal].backward && !isRoadwork && !isOil){
						currentTrafficCar.backward = true;
					}
					ins.transform.position = new Vector3(GameController.instance.playerObj.transform.position.x + 2*spawnDistance,
					                                     ins.transform.position.y,GameController.instance.tracks[trackFinal].GetCenter());
					lastTrackIndex = trackFinal;
					
					if(!isRoadwork && !isOil){
						
						//apply car properties
						currentTrafficCar.trackIndex = trackFinal;
						
						// Unlike normal mode, no null check guards the car registration here.
						AddTrafficCar(currentTrafficCar);
						currentTrafficCar.SetBounds();
						
					}else{
						
						if(isOil){
							GameController.instance.oilGenerated += 1;
							currentRoadTrap = ins.GetComponent<RoadTrap>();
						}else{
							GameController.instance.roadWorkGenerated += 1;
						}
						// Road traps here are registered whenever placed. AddRoadTrap itself
						// ignores a null.
						AddRoadTrap(currentRoadTrap);
					}
					
					//set count of cars
					GameController.instance.carCount += 1;
				}
			}
			
		}
		
	}

	//enum of traffic types
	public enum TrafficType
	{
		/// <summary>
		/// Values match the prefab arrays and queues. They are assigned to RoadTrap.trafficType, as
		/// Start and the police-trap branch do.
		/// </summary>
		trafficCars,roadWorksOld,oneLaneBlockLong,oneLaneBlockLongMidL,oneLaneBlockLongMidR,oneLaneBlockShort,twoLanes,
		twoLanesS,twoLanesShort,roadWorkL,roadWorkM,roadWorkR,roller,policeTrap,policeTrapLongL,policeTrapLongR,
		policeTraffic,coin2,coin3
	};
	
	
}
