/*
 * Sends the event named in a push payload's "event" entry to SwrveEvents when the app is opened
 * from a notification.
 */
using System.Collections.Generic;

public class CustomPushNotificationListener : Swrve.ISwrvePushNotificationListener
{
    private string pushEventId;
    private bool sended = false;

    public void OnNotificationReceived(Dictionary<string,object> notificationJson)
    {
    }

    public void OnOpenedFromPushNotification(Dictionary<string,object> notificationJson)
    {
        // Only the first open handled by this listener instance sends an event.
        if (!sended)
        {
            sended = true;
            pushEventId = notificationJson["event"].ToString();
            SwrveEvents.instance.SendEvent(pushEventId);
        }
    }
}
