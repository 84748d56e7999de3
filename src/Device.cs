/*
 * Static helpers that answer screen and hardware questions. The aspect ratio, its class and the UI
 * range are computed together on first read and then cached. The native resolution and the
 * low-fillrate check are cached the same way, so later changes to the screen size do not change
 * these values.
 */
using System;
using UnityEngine;

public static class Device
{
	static float screenAspectRaw = 0;
	public static ScreenRatio ScreenAspect
	{
		get
		{
			if (screenAspect == ScreenRatio.RatioUnset)
				RefreshAspectRatio();
			return screenAspect;
		}
	}
	public static float ScreenAspectRaw
	{
		get
		{
			if (screenAspect == ScreenRatio.RatioUnset)
				RefreshAspectRatio();
			return screenAspectRaw;
		}
	}
	/// <summary>
	/// Equals the aspect in landscape and its reciprocal in portrait, so 1080x1920 gives 0.5625.
	/// </summary>
	static float uiRange;
	public static float UIRange
	{
		get
		{
			if (screenAspect == ScreenRatio.RatioUnset)
				RefreshAspectRatio();
			return uiRange;
		}
	}

	static Resolution? nativeResolution = null;
	public static Resolution NativeResolution
	{
		get
		{ 
			if (!nativeResolution.HasValue)
				nativeResolution = Screen.currentResolution;
			return nativeResolution.Value; 
		}
	}
	
	/// <summary>
	/// Model identifiers matched as substrings of SystemInfo.deviceModel when the native height is
	/// above 720.
	/// </summary>
	private static string[] lowFillrateDevices =
	{
		"SCH-R970C",
		"SCH-R970X",
		"SGH-M919V",
		"SGH-I337M",
		"SGH-N045",
		"GT-I9502",
		"SCH-I959",
		"GT-I9508",
		"SCH-R970",
		"SPH-L720",
		"SCH-I545",
		"SGH-M919",
		"SGH-I337",
		"GT-I9505G",
		"GT-I9506",
		"GT-I9505",
		"SHV-E330K",
		"SHV-E330L",
		"SHV-E330S",
		"SHV-E300K",
		"SHV-E300L",
		"SHV-E300S",
		"GT-I9500",
	};

	static ScreenRatio screenAspect = ScreenRatio.RatioUnset;
	static bool? deviceHasLowFillrate = null;

	private static void RefreshAspectRatio()
	{
		// Long side over short side, so the value is at least 1 in either orientation.
		screenAspectRaw = (Screen.width > Screen.height) ? (float)Screen.width / (float)Screen.height : (float)Screen.height / (float)Screen.width;
		uiRange = (Screen.width > Screen.height) ? screenAspectRaw : 1f / screenAspectRaw;
		screenAspect = ScreenRatio.RatioUnset;
		// Sorts the ratio into bands: 1024x768 gives 1.33 (4:3), 960x640 gives 1.5 (3:2), 1280x800
		// gives 1.6 (16:10) and 1920x1080 gives 1.78 (16:9). Anything below 1.32 is treated as
		// 4:3.
		if (screenAspectRaw >= 1.32f && screenAspectRaw <= 1.49f)
			screenAspect = ScreenRatio.Ratio43;
		else if (screenAspectRaw > 1.49f && screenAspectRaw <= 1.59f)
			screenAspect = ScreenRatio.Ratio32;
		else if (screenAspectRaw > 1.59f && screenAspectRaw <= 1.74f)
			screenAspect = ScreenRatio.Ratio1610;
		else if (screenAspectRaw > 1.74f)
			screenAspect = ScreenRatio.Ratio169;
		else 
			screenAspect = ScreenRatio.Ratio43;
	}

	public static bool IsConnected()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	public static bool SupportsShadows()
	{
		return SystemInfo.supportsShadows;
	}

	public static bool IsHardwareDecent()
	{
		return !SystemInfo.deviceModel.Contains("iPhone2") && !SystemInfo.deviceModel.Contains("iPhone3");
	}

	public static bool HasLowFillrate()
	{
		if (deviceHasLowFillrate.HasValue)
			return deviceHasLowFillrate.Value;

		// A native height of 720 or less never counts as low fillrate, whatever the model.
		if (NativeResolution.height <= 720)
			deviceHasLowFillrate = false;
		else
		{
			string model = SystemInfo.deviceModel;
			bool found = false;
			for (int i = 0; i < lowFillrateDevices.Length; ++i)
			{
				if (model.Contains(lowFillrateDevices[i]))
				{
					found = true;
					break;
				}
			}
			deviceHasLowFillrate = found;
		}
		return deviceHasLowFillrate.Value;
	}

	public static void SetScreenHeight(int height)
	{
		// Uses the cached native size, so repeated calls scale from the first-seen resolution
		// rather than compounding.
		Resolution res = NativeResolution;
		// Scales the native size to the given height while keeping the aspect: with 720, 1920x1080 becomes 1280x720.
		float ratio = (float)height / (float)res.height;
		Screen.SetResolution(Mathf.RoundToInt(res.width * ratio), Mathf.RoundToInt(res.height * ratio), true);
	}
	
	public static float GetScreenInchSize()
	{		
		float _dpi = Screen.dpi;
		
		// A dpi of 0 falls back to 170. At 440 dpi, a 1920x1080 screen measures 4.36 by 2.45
		// inches, about 5.0 inches diagonally.
		if (Mathf.Approximately(_dpi, 0))
			_dpi = 170;
		
		float _height = Screen.height / _dpi;
		float _width = Screen.width / _dpi;
		return Mathf.Sqrt(Mathf.Pow(_height, 2) + Mathf.Pow(_width, 2) );
	}
}
