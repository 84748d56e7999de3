/*
 * Mirrors Swrve user properties in memory and PlayerPrefs so that unchanged values are usually not
 * sent again. Start loads 32 float properties, a steering string and five 20-slot per-car grind
 * arrays. GetPropertiesId maps each property name to its slot and to its PlayerPrefs key suffix.
 * Sends happen only when the device reports reachability; offline calls leave the cache unchanged.
 * OnApplicationQuit sets Global.isClosing, which stops float property writes to PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UserProperties : MonoBehaviour
{
	public static UserProperties instance;

	/// <summary>
	/// Slot i is persisted under "userPropertie" + i and matches the id GetPropertiesId returns, 0
	/// to 31.
	/// </summary>
	[NonSerialized]
	public float[] propertieValue = new float[32];

	[NonSerialized]
	public string propertieSteering;

	/// <summary>
	/// Indexed by lockNum in SendCarGrind; any lockNum outside 0 to 19 throws
	/// IndexOutOfRangeException. The same holds for the four grind arrays below.
	/// </summary>
	[NonSerialized]
	public int[] car_grind_count = new int[20];

	[NonSerialized]
	public int[] car_grind_time =  new int[20];

	/// <summary>
	/// Unlike the other grind arrays, slots default to -1 when nothing is stored.
	/// </summary>
	[NonSerialized]
	public int[] car_grind_optimal =  new int[20];

	[NonSerialized]
	public int[] car_grind_daily_count =  new int[20];

	[NonSerialized]
	public int[] car_grind_daily_time =  new int[20];

	/// <summary>
	/// instance is set here, in Start rather than Awake, so scripts reading it in their own Awake
	/// or Start may find it null.
	/// </summary>
	void Start () {
		instance = this;
		for (int i = 0; i < propertieValue.Length; i++) {
			// Default values apply only when no value is stored: slots 12 and 13 start at -1, slot
			// 9 at 1, and all others at 0. On a first launch, sending 1 for "highest_car_unlocked"
			// is skipped because it equals the default.
			if (i == 12 || i ==13) {
				propertieValue [i] = PlayerPrefs.GetFloat ("userPropertie" + i, -1);
			} else {
				if (i == 9) {
					propertieValue [i] = PlayerPrefs.GetFloat ("userPropertie" + i, 1);
				} else {
					propertieValue [i] = PlayerPrefs.GetFloat ("userPropertie" + i, 0);
				}
			}
		}

		// Keys run from "car_grind_count0" to "car_grind_count19"; the loops below follow the same
		// pattern.
		for (int i = 0; i < car_grind_count.Length; i++) {
			car_grind_count[i] = PlayerPrefs.GetInt ("car_grind_count" + i, 0);
		}

		for (int i = 0; i < car_grind_time.Length; i++) {
			car_grind_time[i] = PlayerPrefs.GetInt ("car_grind_time" + i, 0);
		}

		for (int i = 0; i < car_grind_optimal.Length; i++) {
			car_grind_optimal[i] = PlayerPrefs.GetInt ("car_grind_optimal" + i, -1);
		}

		for (int i = 0; i < car_grind_daily_count.Length; i++) {
			car_grind_daily_count[i] = PlayerPrefs.GetInt ("car_grind_daily_count" + i, 0);
		}

		for (int i = 0; i < car_grind_daily_time.Length; i++) {
			car_grind_daily_time[i] = PlayerPrefs.GetInt ("car_grind_daily_time" + i, 0);
		}

		propertieSteering = PlayerPrefs.GetString ("userPropertieSteering", string.Empty);
	}

	/// <summary>
	/// Read as (!onlyHigher &amp;&amp; changed) || (onlyHigher &amp;&amp; larger). With cached 5
	/// and onlyHigher set, sending 3 is skipped and 7 is sent and cached. Without onlyHigher, any
	/// different value is sent. An offline call changes nothing, so the next call compares against
	/// the old value.
	/// </summary>
	public void SendUserProperties(string name, float value, bool onlyHigher){
		if (Application.internetReachability != NetworkReachability.NotReachable){
			if(!onlyHigher && propertieValue[GetPropertiesId(name)] != value || onlyHigher && value>propertieValue[GetPropertiesId(name)]){
				Dictionary<string, string> userProperties = new Dictionary<string, string>();
				userProperties.Add(name, value.ToString());
				SwrveComponent.Instance.SDK.UserUpdate(userProperties);
				propertieValue[GetPropertiesId(name)] = value;
				// Once quitting has begun, the memory cache is still updated but PlayerPrefs is
				// not.
				if(Global.isClosing == false)
					PlayerPrefs.SetFloat ("userPropertie"+GetPropertiesId(name), value);
			} else {}
		} else {}
	}

	/// <summary>
	/// Only "steerings" is cached and deduplicated, saved to PlayerPrefs before it is sent. Any
	/// other name is sent on every call with nothing stored.
	/// </summary>
	public void SendUserProperties(string name, string value){
		if (Application.internetReachability != NetworkReachability.NotReachable){
			if(name == "steerings" && propertieSteering != value){
				propertieSteering = value;
				PlayerPrefs.SetString ("userPropertieSteering", value);
				Dictionary<string, string> userProperties = new Dictionary<string, string>();
				userProperties.Add(name, value.ToString());
				SwrveComponent.Instance.SDK.UserUpdate(userProperties);
			} else if(name != "steerings"){
				Dictionary<string, string> userProperties = new Dictionary<string, string>();
				userProperties.Add(name, value.ToString());
				SwrveComponent.Instance.SDK.UserUpdate(userProperties);
			}else {}
		} else {}
	}

	/// <summary>
	/// The int is converted to float, so values above 2^24 lose precision; 16777217 is stored and
	/// sent as 16777216.
	/// </summary>
	public void SendUserProperties(string name, int value, bool onlyHigher = false){
		SendUserProperties(name, System.Convert.ToSingle(value), onlyHigher);
	}
		
	/// <summary>
	/// lockNum chooses the array slot and the PlayerPrefs key. The property name sent is built from
	/// PrefsManager.prefsContainer.lockSwrveId, so "carX_grind_time" goes out as "car" + that id +
	/// "_grind_time". A name not matched by the switch does nothing.
	/// </summary>
	public void SendCarGrind(string name, int value, int lockNum){
		if (Application.internetReachability != NetworkReachability.NotReachable){
			switch (name) {
			case "carX_grind_count":

				// A zero count is written only if the stored count is also 0: stored 3 with value
				// 0 is skipped, and stored 0 with value 0 is sent. Any nonzero value is always
				// written and sent.
				if((value == 0 && PlayerPrefs.GetInt ("car_grind_count" + lockNum, 0)==0) || value != 0){
					car_grind_count [lockNum] = value;
					PlayerPrefs.SetInt("car_grind_count"+lockNum, value);
					Dictionary<string, string> userProperties = new Dictionary<string, string>();
					userProperties.Add("car"+PrefsManager.prefsContainer.lockSwrveId+"_grind_count", value.ToString());
					SwrveComponent.Instance.SDK.UserUpdate(userProperties);
				}
				break;

			case "carX_grind_time":
				// This case and the three after it write and send every time, even when the value
				// has not changed.
				car_grind_time [lockNum] = value;
				PlayerPrefs.SetInt("car_grind_time"+lockNum, value);
				Dictionary<string, string> userProperties2 = new Dictionary<string, string>();
				userProperties2.Add("car"+PrefsManager.prefsContainer.lockSwrveId+"_grind_time", value.ToString());
				SwrveComponent.Instance.SDK.UserUpdate(userProperties2);
				break;

			case "carX_grind_optimal":
				car_grind_optimal [lockNum] = value;
				PlayerPrefs.SetInt("car_grind_optimal"+lockNum, value);
				Dictionary<string, string> userProperties3 = new Dictionary<string, string>();
				userProperties3.Add("car"+PrefsManager.prefsContainer.lockSwrveId+"_grind_optimal", value.ToString());
				SwrveComponent.Instance.SDK.UserUpdate(userProperties3);
				break;

			case "carX_grind_daily_count":
				car_grind_daily_count [lockNum] = value;
				PlayerPrefs.SetInt("car_grind_daily_count"+lockNum, value);
				Dictionary<string, string> userProperties4 = new Dictionary<string, string>();
				userProperties4.Add("car"+PrefsManager.prefsContainer.lockSwrveId+"_grind_daily_count", value.ToString());
				SwrveComponent.Instance.SDK.UserUpdate(userProperties4);
				break;

			case "carX_grind_daily_time":
				car_grind_daily_time [lockNum] = value;
				PlayerPrefs.SetInt("car_grind_daily_time"+lockNum, value);
				Dictionary<string, string> userProperties5 = new Dictionary<string, string>();
				userProperties5.Add("car"+PrefsManager.prefsContainer.lockSwrveId+"_grind_daily_time", value.ToString());
				SwrveComponent.Instance.SDK.UserUpdate(userProperties5);
				break;
			}
		} else {}
	}

	/// <summary>
	/// Any name not listed returns 0, so it shares the slot and the PlayerPrefs key of
	/// "monetization_soft_balance".
	/// </summary>
	public int GetPropertiesId(string name){
		int id = 0;
		switch (name) {
		case "monetization_soft_balance":
			id = 0;
			break;
		case "monetization_hard_balance":
			id = 1;
			break;
		case "stars_achieved":
			id = 2;
			break;
		case "highest_tier_unlocked":
			id = 3;
			break;
		case "highest_race_unlocked":
			id = 4;
			break;
		case "highest_race_maxed":
			id = 5;
			break;
		case "selected_car":
			id = 6;
			break;
		case "player_level":
			id = 7;
			break;
		case "highest_car_bought":
			id = 8;
			break;
		case "highest_car_unlocked":
			id = 9;
			break;
		case "race_finish_rate":
			id = 10;
			break;
		case "daily_race_finish_rate":
			id = 11;
			break;
		case "can_afford_next_car":
			id = 12;
			break;
		case "can_afford_next_premium_car":
			id = 13;
			break;
		case "missing_X_soft_for_next_unlocked_car":
			id = 14;
			break;
		case "missing_X_premium_for_next_premium_car":
			id = 15;
			break;
		case "most_popular_car_simple":
			id = 16;
			break;
		case "most_popular_car_advanced":
			id = 17;
			break;
		case "nr_of_boosts_bought_session":
			id = 18;
			break;
		case "races_played":
			id = 19;
			break;
		case "races_before_last_car":
			id = 20;
			break;
		case "highest_non_premium_car_bought":
			id = 21;
			break;
		case "race_finish_rate_session":
			id = 22;
			break;
		case "race_finish_rate_last_10_race":
			id = 23;
			break;
		case "last_race_finish":
			id = 24;
			break;
		case "stars_ratio":
			id = 25;
			break;
		case "sensitivity":
			id = 26;
			break;
		case "chosen_avatar":
			id = 27;
			break;
		case "current_car_upgrade_count":
			id = 28;
			break;
		case "car_bought_and_unlocked":
			id = 29;
			break;
		case "missing_X_premium_for_next_unlocked_car":
			id = 30;
			break;
		case "decal_selected":
			id = 31;
			break;
		}
		return id;
	}
		

	static Dictionary<string, int> ls;
	static Dictionary<string, int> lt;

	/// <summary>
	/// Setting Global.isClosing here stops SendUserProperties from writing float values to
	/// PlayerPrefs during shutdown.
	/// </summary>
	void OnApplicationQuit()
	{
		Global.isClosing = true;
	}
}
