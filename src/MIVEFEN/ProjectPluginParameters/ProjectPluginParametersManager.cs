/*
 * Loads key–value plugin parameters from a JSON text asset chosen by platform, and serves them
 * through a lazily created singleton. LoadConfig reads the platform name from one Resources text
 * asset and appends it to a fixed prefix to find the config asset. It deserializes that asset with
 * LitJson, and ParameterManager's getters then convert the raw strings. Both assets are unloaded
 * after reading.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MIVEFEN.LitJson;
using LitJson;
using UnityEngine;

namespace MIVEFEN.ProjectPluginParameters
{
	[Serializable]
	public class ParameterConfig
	{
		public Dictionary<string, string> parameters = new Dictionary<string, string>();

		public ParameterConfig()
		{

		}
		/// <summary>
		/// A missing key throws from the dictionary indexer instead of returning null.
		/// </summary>
		public string Get( string key )
		{
			return parameters[key];
		}
		/// <summary>
		/// A null predicate returns an empty dictionary, not all parameters.
		/// </summary>
		public Dictionary<string, string> GetAll( Predicate<string> predicate )
		{
			Dictionary<string, string> result = new Dictionary<string, string>();

			if( predicate != null )
			{
				foreach( KeyValuePair<string,string> pair in parameters )
				{
					if( predicate( pair.Key ) )
					{
						result[ pair.Key ] = pair.Value;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Stores the given dictionary itself in place of the old one; nothing is merged.
		/// </summary>
		public void SetParams(Dictionary<string,string> parameters)
		{
			this.parameters = parameters;
		}

		public string GetDebugString()
		{
			StringBuilder sb = new StringBuilder();
            
			foreach( var pair in parameters )
			{
				sb
					.Append("\t")
					.Append(pair.Key)
					.Append(": ")
					.Append(pair.Value)
					.AppendLine();
			}
            
			return sb.ToString();
		}

		public static ParameterConfig FromJson( string text )
		{
			return JsonMapper.ToObject<ParameterConfig>(text);
		}

		public string ToJson()
		{
			var sb = new StringBuilder();

			var jw = new JsonWriter(sb);
			jw.PrettyPrint = true;

			JsonMapper.ToJson(this, jw);

			return sb.ToString();
		}
	}


	public class ParameterManager
	{
		public const string ResourceConfigPath = "project-plugin-params-config-";

		public const string ResourceCurrentPlatformPath = "project-plugin-params-current";


		static ParameterManager instance;

		public ParameterConfig currentConfig;

		/// <summary>
		/// The constructor performs the load, so the first Instance access reads from Resources. If
		/// the config asset is missing, currentConfig is null and every getter fails.
		/// </summary>
		public ParameterManager()
		{
			currentConfig = LoadConfig();
		}

		public static ParameterManager Instance
		{
			get
			{
				EnsureInstance();
				return instance;
			}
		}
		public static void EnsureInstance()
		{
			if( instance == null )
			{
				instance = new ParameterManager();
			}
		}


		public string Get( string key )
		{
			return currentConfig.Get( key );
		}

		/// <summary>
		/// Only the exact, case-sensitive strings "YES" and "true" read as true.
		/// </summary>
		public bool GetBool( string key )
		{
			string val = Get( key );
			return val == "YES" || val == "true";
		}

		/// <summary>
		/// An unparseable value gives 0; a missing key still throws from Get.
		/// </summary>
		public int GetInt( string key )
		{
			string val = Get( key );
			int result = 0;
            
			int.TryParse( val, out result );
            
			return result;
		}

		public Dictionary< string, string > GetAll( Predicate<string> predicate )
		{
			return currentConfig.GetAll( predicate );
		}

		static string GetCurrentPlatformString()
		{
			TextAsset currentSettings = Resources.Load<TextAsset>( ResourceCurrentPlatformPath );

			string result = string.Empty;
            
			if( currentSettings )
			{
				result = currentSettings.text;
			
				Resources.UnloadAsset( currentSettings );
			}

			return result;
		}

		/// <summary>
		/// Example: if the platform asset's text is "x", the config is loaded from
		/// "project-plugin-params-config-x". The text is used untrimmed, and a missing platform
		/// asset leaves just the bare prefix.
		/// </summary>
		public static ParameterConfig LoadConfig()
		{
			string currentPlatform = GetCurrentPlatformString();

			TextAsset currentSettings = Resources.Load< TextAsset >(ResourceConfigPath + currentPlatform);

			if( !currentSettings )
			{
				return null;
			}

			ParameterConfig config = ParameterConfig.FromJson( currentSettings.text );

			Resources.UnloadAsset( currentSettings );

			return config;
		}
	}
}
