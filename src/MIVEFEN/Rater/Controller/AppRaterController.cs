/*
 * Decides whether to show an app rating prompt, and launches it through callbacks supplied by the
 * host. Init first loads the "apprater_" parameters, and the URL among them is used to download a
 * remote JSON config that replaces them when valid. The host must register the launch action and
 * the already-rated check before ShowAppRater, since both are invoked without null checks. A
 * readiness check and any number of conditions are optional. Conditions read their target values
 * from a shared table at evaluation time, so a later config changes thresholds without
 * re-registering.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MIVEFEN.LitJson;
using LitJson;
using MIVEFEN.ProjectPluginParameters;

namespace MIVEFEN.Rater.Controller
{
	//	======
	//	CONTROLLER CLASS - controller behaviour is here...
	//	======

	public class AppRaterController : MonoBehaviour
	{
		public static event Action RaterWillOpen;

		private const string Tag = "[AppRaterController] ";

		/// <summary>
		/// Built from "category|action" parameter values; each is null when its parameter is
		/// absent.
		/// </summary>
		static AnalyticsEvent analyticsEventLater, analyticsEventLow, analyticsEventHigh, analyticsEventCameBackAfterHigh;

		static string raterTrigger = string.Empty;
		static string jsonUrl = string.Empty;
		static string jsonUrlOverride = string.Empty;	// to be set via code, overrides json url from params if set by code
		static bool raterEnabled = true;

		static string currentConfigName = string.Empty;

		/// <summary>
		/// Static, so the rater is shown at most once per process run.
		/// </summary>
		private static bool ShownInSession = false;

		static Func<bool> isRaterWindowReady = null;

		static Action launchRaterWindow = null;

		static Func<bool> alreadyRated = null;

		/// <summary>
		/// conditions holds the host's checks by name. targetValues holds the parsed "_cond_"
		/// parameters they compare against, stored as bool, int or string.
		/// </summary>
		private static Dictionary<string, ICondition> conditions = new Dictionary<string, ICondition>();

		static Dictionary<string, System.IComparable> targetValues = new Dictionary<string, System.IComparable>();

		/// <summary>
		/// Every key that the downloaded config must contain with a non-empty value. LoadValues
		/// appends any further "_cond_" keys it meets.
		/// </summary>
		static List<string> requiredKeys = new List<string>()
		{
			"apprater_config_id",
			"apprater_cond_gamesession",
			"apprater_cond_game_counter",
			"apprater_cond_minimum_game_balance",
			"apprater_cond_minimum_win_in_row",
			"apprater_trigger",
			"apprater_enabled",
			"apprater_config_url",
			"apprater_link"
		};

		/// <summary>
		/// null before Init and while a download is pending. It becomes true once a response
		/// arrives, even an invalid one, and false after a download failure.
		/// </summary>
		static bool? configReceived;

		public static bool? ConfigReceived
		{
			get { return configReceived; }
		}

		public static bool? debugConfigValid = null;

		/// <summary>
		/// Order matters: DownloadConfig uses the URL loaded just before it.
		/// </summary>
		public static void Init()
		{
			LoadInitialValues();
			DownloadConfig();
		}

		public static void SetRaterLaunchAction( Action raterLaunchAction )
		{
			launchRaterWindow = raterLaunchAction;
		}

		public static void SetRaterHasRatedFunc( Func<bool> raterHasRatedFunc )
		{
			alreadyRated = raterHasRatedFunc;
		}

		public static void SetRaterWindowReadinessGetter( Func<bool> readyFunc )
		{
			isRaterWindowReady = readyFunc;
		}

		public static void SetConfigUrlOverride( string urlOverride )
		{
			jsonUrlOverride = urlOverride;
		}

		/// <summary>
		/// The target is looked up and cast on each evaluation. So conditionName must be a "_cond_"
		/// key whose value parsed as the matching type, or evaluation throws.
		/// </summary>
		public static void SetCondition(string conditionName, System.Func<bool> conditionValueGetter, ConditionOperator comparisonOperator = ConditionOperator.GEqualThan)
		{
			conditions[conditionName] = new Condition<bool>(() => (bool)targetValues[conditionName], conditionValueGetter, comparisonOperator);
		}

		public static void SetCondition(string conditionName, System.Func<int> conditionValueGetter, ConditionOperator comparisonOperator = ConditionOperator.GEqualThan)
		{
			conditions[conditionName] = new Condition<int>(() => (int)targetValues[conditionName], conditionValueGetter, comparisonOperator);
		}

		/// <summary>
		/// Unknown results fall back to the Later event; NotShown has no event.
		/// </summary>
		public static AnalyticsEvent GetAnalyticsEventFor( RaterResult result )
		{
			switch( result )
			{
				case RaterResult.NotShown:
					return null;
				case RaterResult.Later:
					return analyticsEventLater;
				case RaterResult.Low:
					return analyticsEventLow;
				case RaterResult.High:
					return analyticsEventHigh;
				case RaterResult.CameBackAfterHigh:
					return analyticsEventCameBackAfterHigh;
				default:
					return analyticsEventLater;
			}
		}


		/// <summary>
		/// Resetting configReceived makes CanShowRaterForTrigger report ConfigBeingDownloaded until
		/// one of the callbacks runs. A non-empty override URL wins over the parameter URL.
		/// </summary>
		private static void DownloadConfig()
		{
			configReceived = null;
			debugConfigValid = null;

			DownloadManager.GetText(
				new WWW( string.IsNullOrEmpty( jsonUrlOverride ) ? jsonUrl : jsonUrlOverride ),
				SetConfig,
				ConfigDownloadFailure
			);
		}

		private static void LoadInitialValues()
		{
			Dictionary< string, string > values = ParameterManager.Instance.GetAll( key => key.StartsWith("apprater_") );

			LoadValues( values );
		}

		/// <summary>
		/// Values are typed by content: "true" and "false" become bool, integers become int, and
		/// anything else stays a string, so "5" is stored as 5. Keys without "_cond_" are skipped
		/// for this table, but the four lookups below throw if their keys are absent. Existing
		/// targets are never cleared, only overwritten.
		/// </summary>
		private static void LoadValues( Dictionary < string, string > vals)
		{
			foreach( KeyValuePair<string,string> pair in vals )
			{
				if( !pair.Key.Contains("_cond_") )
				{
					continue;
				}

				if( !requiredKeys.Contains( pair.Key ) )
				{
					requiredKeys.Add( pair.Key );
				}

				if( pair.Value == "true" || pair.Value == "false" )
				{
					targetValues[pair.Key] = pair.Value == "true";
				}
				else
				{
					int intVal;
					if( int.TryParse( pair.Value, out intVal ) )
					{
						targetValues[pair.Key] = intVal;
					}
					else
					{
						targetValues[pair.Key] = pair.Value;
					}
				}
			}

			currentConfigName = vals[ "apprater_config_id" ];
			raterTrigger = vals[ "apprater_trigger" ];
			jsonUrl = vals[ "apprater_config_url"];

			string enabledString = vals[ "apprater_enabled" ];
			// Accepts only "true" or "YES", exactly.
			raterEnabled = enabledString == "true" || enabledString == "YES";


			LoadAnalyticsValues( vals );
		}

		private static void LoadAnalyticsValues(Dictionary<string, string> vals)
		{
			analyticsEventLater = vals.ContainsKey( "apprater_analytics_later" ) ? new AnalyticsEvent( vals["apprater_analytics_later"] ) : null;
			analyticsEventLow = 	vals.ContainsKey( "apprater_analytics_1-3" ) ? new AnalyticsEvent( vals["apprater_analytics_1-3"] ) : null;
			analyticsEventHigh = vals.ContainsKey( "apprater_analytics_4-5" ) ? new AnalyticsEvent( vals["apprater_analytics_4-5"] ) : null;
			analyticsEventCameBackAfterHigh = vals.ContainsKey( "apprater_analytics_back-4-5" ) ? new AnalyticsEvent( vals["apprater_analytics_back-4-5"] ) : null;
		}

		public class AnalyticsEvent
		{
			public string category;
			public string action;

			/// <summary>
			/// Splits on '|': "a|b" gives category "a" and action "b". Extra parts are ignored, and
			/// a string without '|' throws.
			/// </summary>
			public AnalyticsEvent( string joinedString )
			{
				string[] parts = joinedString.Split( '|' );

				category = parts[0];
				action = parts[1];
			}

			public AnalyticsEvent( string category, string action )
			{
				this.category = category;
				this.action = action;
			}
		}


		/// <summary>
		/// ShownInSession is set before the event and the launch, so a re-entrant call from a
		/// RaterWillOpen handler is refused.
		/// </summary>
		public static bool ShowAppRater( string trigger )
		{
			if( CanShowRaterForTrigger( trigger ) == RaterShowResult.Ok )
			{
				ShownInSession = true;

				if( RaterWillOpen != null )
				{
					RaterWillOpen();
				}

				LaunchRater();
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Checks run in order and the first failure is returned. A download failure
		/// (configReceived false) passes the first check and leaves the local parameter values in
		/// force. The trigger must match exactly.
		/// </summary>
		public static RaterShowResult CanShowRaterForTrigger( string trigger )
		{
			if( !configReceived.HasValue )
			{
				return RaterShowResult.ConfigBeingDownloaded;
			}

			if( ShownInSession )
			{
				return RaterShowResult.AlreadyShown;
			}

			if( !raterEnabled )
			{
				return RaterShowResult.IsNotEnabled;
			}

			if( trigger != raterTrigger )
			{
				return RaterShowResult.InactiveTrigger;
			}

			if (alreadyRated())
			{
				return RaterShowResult.AlreadyRated;
			}

			if (isRaterWindowReady != null && !isRaterWindowReady())
			{
				return RaterShowResult.WindowNotReady;
			}

			foreach (KeyValuePair<string, ICondition> pair in conditions)
			{
				if (!pair.Value.IsSatisfied())
				{
					return RaterShowResult.ConditionsNotSatisfied;
				}
			}
			return RaterShowResult.Ok;
		}

		//	Callbacks
		private static void SetConfig( string json )
		{
			// Marked as received before parsing, so even an invalid response ends the downloading
			// state.
			configReceived = true;

			try
			{
				Dictionary<string,string> parsed = JsonMapper.ToObject<Dictionary<string, string>>( json );

				// Validation runs before LoadValues, so a config missing any required key or value
				// is rejected as a whole, and the catch then restores the local values.
				foreach( string requiredKey in requiredKeys )
				{
					string val = null;
					if( !parsed.TryGetValue( requiredKey, out val ) )
					{
						throw new System.Exception("No required key in new config: " + requiredKey);
					}

					if( string.IsNullOrEmpty(val) )
					{
						throw new System.Exception("No value for required key in new config: " + requiredKey);
					}
				}

				LoadValues( parsed );


				debugConfigValid = true;
			}
			catch( System.Exception )
			{
				LoadInitialValues();

				debugConfigValid = false;
			}
		}

		/// <summary>
		/// Only marks the failure; later decisions keep using the values Init loaded.
		/// </summary>
		private static void ConfigDownloadFailure( string error )
		{
			configReceived = false;
		}

		private static void LaunchRater()
		{
			launchRaterWindow();
		}

		/// <summary>
		/// Prints one line per field, then each condition's own debug text. A nullable state with
		/// no value prints "-".
		/// </summary>
		public static string GetDebugString()
		{
			string result = string.Empty;

			result += "Received config: " + (ConfigReceived.HasValue ? ConfigReceived.ToString() : "-") + "\n";

			result += "Config valid: " + (debugConfigValid.HasValue ? debugConfigValid.ToString() : "-") + "\n";

			result += "Config name: " + currentConfigName + "\n";

			result += "Condition count: " + conditions.Count + "\n";
			result += "Trigger: " + raterTrigger + "\n";

			foreach( KeyValuePair<string, ICondition> pair in conditions )
			{
				result += pair.Key + " => " + pair.Value.GetDebugString() + "\n";
			}

			return result;
		}

	}
}
