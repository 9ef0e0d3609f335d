// Stand-in for the OneSignal push SDK: no service; the host delivers an opened push with Deliver.
using System.Collections.Generic;
using UnityEngine;

public static class OneSignal
{
    public delegate void NotificationOpened(Dictionary<string, object> data);

    private static bool initialised;
    private static bool subscribed = true;
    private static NotificationOpened onOpened;

    public static void StartInit(string appId, string googleProjectNumber, NotificationOpened onOpened = null)
    {
        initialised = true;
        OneSignal.onOpened = onOpened;
        Debug.Log("OneSignal init (stand-in)");
    }

    public static void SetSubscription(bool enable)
    {
        subscribed = enable;
        Debug.Log("OneSignal subscription " + (enable ? "on" : "off"));
    }

    /// <summary>
    /// Host hook: the player opens a push carrying data. Runs the opened handler when initialised
    /// and subscribed.
    /// </summary>
    public static void Deliver(Dictionary<string, object> data)
    {
        if (initialised && subscribed && onOpened != null)
            onOpened(data);
        else
            Debug.Log("OneSignal: push not delivered (not initialised, no handler or unsubscribed)");
    }
}
