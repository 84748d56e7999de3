using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Detects near misses: it marks one car or trap that the player is passing closely, and when the
/// player fully clears it sideways it scores the pass and extends the combo.
/// </summary>
public class OverTake : MonoBehaviour
{
	public static OverTake instance;
	
	public TrafficCar			overTakingCar; //this must be set to null every time it's no longer used - there's no reason to not to
		//because of 'null' check in the code
	public GameObject			overTakingTrap; //this must be set to null every time it's no longer used
	public Collider				overTakingTrapColldier;
	public float				overTakingDistance = 0.6f; //0.6f is perfect, half-width - this is in real car, tutsCar is a bit different. Let's keep this like this right now.
	
	public bool	overTaking = false;
		//if true - exactly one car was marked to be checked if we have near miss. We save this car as 'overTakingCar' and 'overTaking' is true.
		//When the player passed overTakingCar - checking is stopped. Therefore, if 'overTaking' is equal to true - we may skip comparing lane positions
		//to make the game quicker.
	
	public int overTakedCurrent; //numer of over taked in current combo
	public int overTaked; //total numer of over taked
	
	public int overTakedBasic; //number of overtaked on base continue
	public int overTakedVideo; //number of overtaked on video continue
	
	public float overTakedOver130; //number of overtaked over 130
	public float overTakedOver170; //number of overtaked over 170
	public float overTakedOver210; //number of overtaked over 210
	
	public float				overTakingTime;
	public float				overTakingTimePar;

	public float	maxCombo;
	public float	maxCombo2;
	public float	maxCombo3;
	float			comboStartMaxCombo; //best combo as it was when the current combo started
	
	/// <summary>
	/// The dictionary to track the last dictionary of all instantiate traffic
	/// </summary>
	public Dictionary<int, TrafficCar> trafficDict = new Dictionary<int, TrafficCar>();
	 
	/// <summary>
	/// The dictionary to track the dictionary of all instantiated road traps
	/// </summary>
	public Dictionary<int, RoadTrap> trapDict = new Dictionary<int, RoadTrap>();
	
	//These are local variables placed here instead of inside  methodsbecause of much better performance, since CheckCloseOverTake is executed every frame.
	GameObject[] 		cars;
	TrafficCar[]		carsT;
	
	float zDeltaAbsL;
	float zDeltaAbsR;
	float zDeltaAbs;
	
	GameObject[] 		traps;
	Collider[]			trapCollider;
	
	GameObject trapPar;
	
	void Awake()
	{	
		instance = this;
		if (GameParameters.instance != null)
		{
			overTakingDistance = GameParameters.instance.overtakeDistance;
			overTakingTimePar = GameParameters.instance.overTakingTime;
		}
	}
	
	/// <summary>
	/// Destroy instance of the class
	/// </summary>
	private void OnDestroy()
	{
		instance = null;
		
		Destroy(gameObject.rigidbody); //Remove rigidbody from the object
		Destroy(gameObject.collider); //Remove collider from the object
		Destroy (gameObject); // Destroy the object itself
		Destroy(this);	// Destroy script component
	}

	
	public void AddTraffic(int key, TrafficCar newTraffic)
	{
		trafficDict.Add(key, newTraffic);
	}
	
	public void EraseTraffic(int key)
	{
		trafficDict.Remove(key);
	}
	
	public void AddRoadTrap(int key, RoadTrap newRoadTrap)
	{
		trapDict.Add(key, newRoadTrap);
	}
	
	public void EraseRoadTrap(int key)
	{
		trapDict.Remove(key);
	}
	
	public void CheckCloseOverTake(Collider carCollider, float currentSpeed)
	{
		// The combo window has expired. Fold the finished combo into the top-three record and
		// reset it. overTakingTime is counted down outside this method.
		if (overTakingTime < 0 && overTakedCurrent > 0 )
		{
			// maxCombo itself was already raised while scoring, so here only the lower two places
			// shift down.
			if(overTakedCurrent >= maxCombo)
			{
				maxCombo3 = maxCombo2;
				maxCombo2 = comboStartMaxCombo;	
			}
			else if(overTakedCurrent >= maxCombo2)
			{
				maxCombo3 = maxCombo2;	
				maxCombo2 = overTakedCurrent;
			}
			else if(overTakedCurrent > maxCombo3)
			{
				maxCombo3 = overTakedCurrent;
			}
			GameController.instance.overTakeNum++;
			GameController.instance.overTakeSum+=overTakedCurrent;
			overTakedCurrent = 0;	
			SoundManager.instance.ResetComboPitch();
		}
		
		// Below 100 speed no new candidates are marked and pending passes are not scored, but
		// expiring a combo above still runs.
		if(currentSpeed < 100)
		return;
		
		if (!overTaking)
		{
			foreach(TrafficCar traffic in trafficDict.Values)
			{
				if (traffic != null)
				{
					// The player's right edge lies inside the other car's x span, meaning it is
					// alongside and partly overlapping in x.
					if (carCollider.bounds.max.x > traffic.carCollider.bounds.min.x)
					{
						if (carCollider.bounds.max.x < traffic.carCollider.bounds.max.x)
						{
							zDeltaAbsL = Mathf.Abs(carCollider.bounds.min.z - traffic.carCollider.bounds.max.z);
							zDeltaAbsR = Mathf.Abs(carCollider.bounds.max.z - traffic.carCollider.bounds.min.z);
							// The smaller of the two end-to-end z gaps, so the check works whether
							// the car is ahead or behind.
							zDeltaAbs = (zDeltaAbsL < zDeltaAbsR) ? zDeltaAbsL : zDeltaAbsR;
							if(GameController.instance.easyNearMiss != 0f)
							{
								// Threshold example: with overTakingDistance 0.6 and easyNearMiss
								// 1.5, a gap under 1.8 counts. With easyNearMiss 0, the gap must
								// be under 1.2.
								if (zDeltaAbs < 2.0f * overTakingDistance * GameController.instance.easyNearMiss)
								{
									// If several cars qualify in one frame, the last one in
									// dictionary order wins.
									overTakingCar = traffic;
									overTaking = true;
								}
							}
							else if (zDeltaAbs < 2.0f * overTakingDistance)
							{
								overTakingCar = traffic;
								overTaking = true;
							}
						}
					}
				}
			}
			
			foreach(RoadTrap roadTrap in trapDict.Values)
			{
				trapCollider = roadTrap.collider;
				if(trapCollider.Length > 0 && roadTrap.canNearMiss)
				{
					for(int n = 0; n < trapCollider.Length; n++)
					{
						if (trapCollider[n] != null)
						{
							if (carCollider.bounds.max.x > trapCollider[n].bounds.min.x)
							{
								if (carCollider.bounds.max.x < trapCollider[n].bounds.max.x)
								{
									zDeltaAbsL = Mathf.Abs(carCollider.bounds.min.z - trapCollider[n].bounds.max.z);
									zDeltaAbsR = Mathf.Abs(carCollider.bounds.max.z - trapCollider[n].bounds.min.z);
									zDeltaAbs = (zDeltaAbsL < zDeltaAbsR) ? zDeltaAbsL : zDeltaAbsR;
									if(GameController.instance.easyNearMiss != 0f)
									{
										if (zDeltaAbs < 2.0f * overTakingDistance * GameController.instance.easyNearMiss)
										{
											overTakingTrap = roadTrap.gameObject;
											overTakingTrapColldier = trapCollider[n];
											overTaking = true;
											// Disarm the trap so it can score only once, even if
											// the pass is never completed.
											roadTrap.canNearMiss = false;
										}
									}
									else if (zDeltaAbs < 2.0f * overTakingDistance)
									{
										overTakingTrap = roadTrap.gameObject;
										overTakingTrapColldier = trapCollider[n];
										overTaking = true;
										roadTrap.canNearMiss = false;
									}
								}
							}
						}
					}
				}
			}
		}
		else if(overTakingCar != null && carCollider.bounds.min.x > overTakingCar.carCollider.bounds.max.x ||
			overTakingTrap != null && carCollider.bounds.min.x > overTakingTrapColldier.bounds.max.x)
		{			
			// The pass counts once the player's left edge has moved past the right edge of the
			// marked car or trap collider.
			overTakedCurrent++;
			if(overTakedCurrent == 1)
				comboStartMaxCombo = maxCombo;
			AchievementsManager.instance.AddCombo(overTakedCurrent);
			
			if(overTakedCurrent>= maxCombo)
				maxCombo = overTakedCurrent;
				
			GameController.instance.AddNearMiss();
			overTaked ++;

			// Basic counts only runs before any continue. Video counts only runs that are in a
			// video continue.
			if(GameController.instance.continueCounter == 0) overTakedBasic++;
			else if(GameController.instance.videoContinue) overTakedVideo++;
			
			AchievementsManager.instance.SetNearMiss((int)currentSpeed);
			// The tiers are cumulative: a pass at 215 counts toward 210, 170 and 130.
			if((int)currentSpeed >= 210)
			{
				overTakedOver210++;
				overTakedOver170++;
				overTakedOver130++;
			}
			else if((int)currentSpeed >=170)
			{
				overTakedOver170++;
				overTakedOver130++;
			}
			else if((int)currentSpeed >=130)
			{
				overTakedOver130++;
			}
			
			SoundManager.instance.PlayOvertakeSound();

			SoundManager.instance.PlayCombo();
			int points = 0;
			int cash = 0;
			if(overTakingCar != null && overTakingCar.backward)
			{
				// The payout grows with the combo length. Example: 100 points × combo 3 ×
				// multiplier 2 gives 600. The parameters are truncated to int first, so fractional
				// values are lost.
				points = (int)GameParameters.instance.pointsForNearMissCombo * overTakedCurrent * (int)GameParameters.instance.pointsForNearMissComboWrongWayMultiplier;
				GameController.instance.scoreOverTake += points;
				
				GameController.instance.overTakeComboSum += overTakedCurrent;
				
				cash = (int)GameParameters.instance.cashForNearMissCombo * overTakedCurrent * (int)GameParameters.instance.cashForNearMissComboWrongWayMultiplier;
				GameController.instance.cashOverTake += cash;

				if(GameController.instance.continueCounter == 0)
				{
					GameController.instance.cashOverTakeBasic += cash;
				}
				else if(GameController.instance.videoContinue)
				{
					GameController.instance.cashOverTakeVideo += cash;
				}
			}
			else
			{
				points = (int)GameParameters.instance.pointsForNearMissCombo * overTakedCurrent;
				GameController.instance.scoreOverTake += points;
				
				GameController.instance.overTakeComboSum += overTakedCurrent;
				
				cash = (int)GameParameters.instance.cashForNearMissCombo * overTakedCurrent;
				GameController.instance.cashOverTake += cash;
				
				if(GameController.instance.continueCounter == 0)
				{
					GameController.instance.cashOverTakeBasic += cash;
				}
				else if(GameController.instance.videoContinue)
				{
					GameController.instance.cashOverTakeVideo += cash;
				}
			}
			GameInterface.instance.showFloatingCombo(points);
			overTaking = false;
			overTakingCar = null;
			overTakingTrap = null;
			// The combo window is overTakingTimePar, scaled by easyCombo when that value is
			// non-zero.
			if(GameController.instance.easyCombo != 0f)
			{
				overTakingTime = overTakingTimePar * GameController.instance.easyCombo;
			}
			else
			{
				overTakingTime = overTakingTimePar;
			}
		}
		else if (overTakingCar == null && overTakingTrap == null)
		{
			// Clears a stale flag when the marked car or trap was destroyed or nulled before it
			// was passed.
			overTaking = false;
		}
	}
}
