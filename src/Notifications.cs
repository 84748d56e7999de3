/*
 * Schedules weekly repeating Android reminder notifications. Set restarts the native plugin and
 * clears what was scheduled, then books four weekdays at 17:00 with ids 0 to 3. Each date is the
 * next such weekday that is at least four hours away. Each notification gets one of two random
 * titles and repeats every seven days.
 */
using System;
using UnityEngine;

public static class Notifications
{
	/// <summary>
	/// Hour of day, on the device clock, at which every reminder fires.
	/// </summary>
	static readonly int targetHour = 17;
	private static readonly string[] defaultTitle = new string[]{"Are you bored? Hit the road!", "The race is on!"};
	private static readonly string defaultMessage = "Become Racing Legend";

	public static void Init()
	{
		NotificationsAndroid.Init ();
		
		NotificationsAndroid.ClearAll(true);
	}
	public static void Set()
	{
		// Clearing first means repeated calls replace ids 0-3 instead of piling up extra
		// notifications.
		Init ();
		Notifications.CreateNotificationNextWeekday(System.DayOfWeek.Friday, Notifications.targetHour,0);
		Notifications.CreateNotificationNextWeekday(System.DayOfWeek.Saturday, Notifications.targetHour,1);
		Notifications.CreateNotificationNextWeekday(System.DayOfWeek.Sunday, Notifications.targetHour,2);
		Notifications.CreateNotificationNextWeekday(System.DayOfWeek.Wednesday, Notifications.targetHour,3);
	}

	public static void NotificationsRegister()
	{
	}
	
	private static void CreateNotificationNextWeekday(DayOfWeek day, int hour,int id=0)
	{
		DateTime notificationDateTime = NearestDay(day, hour);

		// too close to now (or already passed), move to the following week
		if ((notificationDateTime - DateTime.Now).TotalHours < 4)
			notificationDateTime = notificationDateTime.AddDays(7);

		// Random.Range with int bounds excludes the upper bound, so this picks index 0 or 1.
		CreateNotification(notificationDateTime, defaultTitle[UnityEngine.Random.Range(0,2)], defaultMessage,id);
	}
	
	private static void CreateNotification(DateTime date, string title, string message,int id = 0)
	{
		
		// The repeat interval is 7 days, which is 604800000 ms.
		NotificationsAndroid.SetRepeatingNotification(id, date, (long)TimeSpan.FromDays(7.0).TotalMilliseconds ,"Highways Await!", title, message);
	}
	
	/// <summary>
	/// Returns the next date with that weekday at hour:00, counting today. From Wednesday (3) to
	/// Friday (5): (5-3+7)%7 = 2 days ahead. To Monday (1): (1-3+7)%7 = 5 days. When the weekday is
	/// today, the result may already be past, and the caller moves it.
	/// </summary>
	private static DateTime NearestDay(DayOfWeek dayOfWeek, int hour)
	{
		DateTime now = DateTime.Now;
		
		// days until the given week day (0 when it is today)
		DateTime targetDay = now.AddDays(((int)dayOfWeek - (int)now.DayOfWeek + 7) % 7);
		
		return new DateTime(targetDay.Year, targetDay.Month, targetDay.Day, hour, 0, 0, 0, targetDay.Kind);
	}
}
