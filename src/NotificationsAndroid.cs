using System;
using UnityEngine;

// Helper static class for working with native android plugin
// Plugin name: NotificationUnityPlugin
// Plugin package: com.tb.notification
// Plugin class: NotificationUnityPlugin

public static class NotificationsAndroid 
{
	/// <summary>
	/// Null until Init runs; every call below dereferences it.
	/// </summary>
	static AndroidJavaClass pluginClass; // will hold reference to a native plugin class
	
	static DateTime startTime;
	
	static NotificationsAndroid()
	{
		DateTime unixEpoch = new DateTime(1970, 1, 1);
		// Unix epoch shifted by the local UTC offset, so subtracting it from a local DateTime
		// gives UTC epoch milliseconds. At UTC+2, local 12:00 minus 02:00 counts as 10:00 UTC. The
		// offset is read once, when the class is first used.
		NotificationsAndroid.startTime = unixEpoch.AddHours((DateTime.Now - DateTime.UtcNow).TotalHours);
	}
	
	// Must be called before using plugin
	// Every plugin call must be called after 'Init' method was called
	public static void Init() 
	{
		// plugin class will be used to call native plugin methods
		pluginClass = new AndroidJavaClass("com.tb.notification.NotificationUnityPlugin");
		// plugin must be initialized before using it
		pluginClass.CallStatic("_init");
	}
	
	// Demo:
	// NotificationsAndroid.SetDefaultStrings();
	// Default string will be used for notification fields
	// that were not set by one of the overloaded method forms
	public static void SetDefaultStrings()
	{
		pluginClass.CallStatic("_setDefaultStrings");
	}
	
	// Demo: 	
	// NotificationsAndroid.SetRepeatingNotification(id, timeToFire, millisToRepeat);
	// 
	// timeToFire - DateTime instance, you can use the methods:
	// .AddHours .AddMinutes .AddSeconds .AddDays
	// to configure the DateTime instance
	// 
	// millisToRepeat - The time in milliseconds to fire notification repeatedly
	public static void SetRepeatingNotification(int id, DateTime timeToFire, long millisToRepeat)
	{
		pluginClass.CallStatic("_scheduleRepeatingNotification", id, GetMillisFromDate(timeToFire), millisToRepeat);
	}
	
	// Demo:
	// NotificationsAndroid.SetRepeatingNotification(id, timeToFire, millisToRepeat, status, title, content);
	// 
	// timeToFire - DateTime instance, you can use the methods:
	// .AddHours .AddMinutes .AddSeconds .AddDays
	// to configure the DateTime instance
	// 
	// millisToRepeat - The time in milliseconds to fire notification repeatedly
	public static void SetRepeatingNotification(int id, DateTime timeToFire, long millisToRepeat, 
		string status, string title, string content)
	{
		pluginClass.CallStatic("_scheduleRepeatingNotification", id, GetMillisFromDate(timeToFire), millisToRepeat, status, title, content);
	}


	// Demo:	
	// NotificationsAndroid.SetNotification(id, timeToFire);
	// 
	// timeToFire - DateTime instance, you can use the methods:
	// .AddHours .AddMinutes .AddSeconds .AddDays
	// to configure the DateTime instance
	public static void SetNotification(int id, DateTime timeToFire)
	{
		pluginClass.CallStatic("_scheduleNotification", id, GetMillisFromDate(timeToFire));
	}

	// Demo:	
	// NotificationsAndroid.SetNotification(id, timeToFire, status, title, content);
	// 
	// timeToFire - DateTime instance, you can use the methods:
	// .AddHours .AddMinutes .AddSeconds .AddDays
	// to configure the DateTime instance
	public static void SetNotification(int id, DateTime timeToFire, string status, string title, string content)
	{
		pluginClass.CallStatic("_scheduleNotification", id, GetMillisFromDate(timeToFire), status, title, content);
	}
	
	// Demo: 
	// Sets notification to fire any time at that day, hour and minute
	// NotificationsAndroid.SetNotification(id, (int)DayOfWeek.Monday, 14, 0);
	public static void SetNotification(int id, int dayOfWeek, int hour, int minute)
	{
		pluginClass.CallStatic("_scheduleNotification", id, dayOfWeek, hour, minute);
	}

	public static void SetNotification(int id, int dayOfWeek, int hour, int minute,
		string status, string title, string content)
	{
		pluginClass.CallStatic("_scheduleNotification", id, dayOfWeek, hour, minute, status, title, content);
	}

	/// <summary>
	/// The id must match the one given when the notification was scheduled.
	/// </summary>
	public static void Clear(int id)
	{
		pluginClass.CallStatic("_clear", id);
	}

	/// <summary>
	/// Calls the same native method as ClearAll, with an extra count argument in front.
	/// </summary>
	public static void ClearFew(int count, bool clearExisting = true)
	{
		pluginClass.CallStatic("_clearAll", count, clearExisting);
	}
	
	public static void ClearAll(bool clearExisting = true)
	{
		pluginClass.CallStatic("_clearAll", clearExisting);
	}
	
	/// <summary>
	/// Expects a local-time DateTime such as one built from DateTime.Now. DateTime subtraction
	/// ignores Kind, so a Utc value would be treated as local.
	/// </summary>
	private static long GetMillisFromDate(DateTime date)
	{
		TimeSpan ts = date - NotificationsAndroid.startTime;
		return (long)ts.TotalMilliseconds;
	}
}
