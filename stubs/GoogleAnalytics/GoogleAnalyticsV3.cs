// Stand-in for the Google Analytics Plugin for Unity (GAv3): nothing is sent; each screen logged is one
// output line "[ga] screen NAME", also kept in GoogleAnalyticsV3.Screens.
using System;
using System.Collections.Generic;

public class GoogleAnalyticsV3
{
	public static List<string> Screens = new List<string>();

	public static GoogleAnalyticsV3 GetNewInstance()
	{
		return new GoogleAnalyticsV3();
	}

	public static void ResetState()
	{
		Screens.Clear();
	}

	public void InitializeTracker(string appId, string appName, string bundleId, string appVersion)
	{
	}

	public void StartSession()
	{
	}

	public void LogScreen(string title)
	{
		Screens.Add(title);
		Console.Out.WriteLine("[ga] screen " + title);
	}
}
