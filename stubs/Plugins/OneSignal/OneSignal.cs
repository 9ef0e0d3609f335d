// Stand-in for the OneSignal push SDK: no service; the host delivers an opened push with Deliver.
using System.Collections.Generic;
using UnityEngine;

public static class OneSignal
{
    public delegate void NotificationOpened(Dictionary<string, object> data);

    private static bool subscribed = true;
    private static NotificationOpened onOpened;

    public static void StartInit(string appId, string googleProjectNumber, NotificationOpened onOpened = null)
    {
        OneSignal.onOpened = onOpened;
        Debug.Log("OneSignal init (stand-in)");
    }

    public static void SetSubscription(bool enable)
    {
        subscribed = enable;
        Debug.Log("OneSignal subscription " + (enable ? "on" : "off"));
    }

    /// <summary>
    /// Host hook: the player opens a push carrying data. Runs the opened handler given at init
    /// while subscribed.
    /// </summary>
    public static void Deliver(Dictionary<string, object> data)
    {
        if (subscribed && onOpened != null)
            onOpened(data);
        else
            Debug.Log("OneSignal: push not delivered (no handler or unsubscribed)");
    }
}
