// Stand-in for the Prime31 Play Game Services plugin (sign-in, leaderboards): there is no Play Games here,
// so the player stays signed out. Global namespace: the game calls it from files without `using Prime31`.
using System;

public static class PlayGameServices
{
	public static void authenticate()
	{
		Console.Out.WriteLine("[playgames] authenticate: no Play Games service, still signed out");
	}

	public static bool isSignedIn()
	{
		return false;
	}

	public static void showLeaderboards()
	{
		Console.Out.WriteLine("[playgames] showLeaderboards: not signed in, nothing shown");
	}
}
