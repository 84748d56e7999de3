/*
 * Returns the native Android plugin's isMusicActive result, looking the class up on every call.
 */
using UnityEngine;

public class PlayerMusic : MonoBehaviour
{
	public static bool IsMusicActive()
	{
		AndroidJavaClass cls = new AndroidJavaClass("com.mivefen.ismusicactive.UnityPlugin");
		return cls.CallStatic<bool>("isMusicActive");
	}
}
