/*
 * Starts an analytics session from a scene object and logs a "Loader" screen view. The extension
 * method supplies the tracker's four identifiers from the project parameter store.
 */
using UnityEngine;
using MIVEFEN.ProjectPluginParameters;

public class GoogleAnalyticsExample : MonoBehaviour
{
	void Start()
	{
		GoogleAnalyticsV3 googleAnalytics = GoogleAnalyticsV3.GetNewInstance();
		googleAnalytics.InitializeStandardTracker();

		googleAnalytics.StartSession();
		googleAnalytics.LogScreen("Loader");
	}
}

public static class GoogleAnalyticsExtensions
{
	public static void InitializeStandardTracker( this GoogleAnalyticsV3 googleAnalytics )
	{
		// Each lookup throws if its key is missing from the loaded parameter config.
		googleAnalytics.InitializeTracker(
			ParameterManager.Instance.Get("analytics_ga_app_id"),
			ParameterManager.Instance.Get("analytics_ga_app_name"),
			ParameterManager.Instance.Get("game_bundle"),
			ParameterManager.Instance.Get("game_version")
		);
	}
}
