// Stand-in for the OneWay video ad SDK: ready once initialised; a shown placement plays through to COMPLETED.
using System;
using UnityEngine;

public static class OneWaySDK
{
    private static bool ready;
    private static Action<string> onReady;

    /// <summary>
    /// Raised by init; a handler added after init is told at once, since the game subscribes
    /// after calling init.
    /// </summary>
    public static event Action<string> onOneWaySDKReadyEvent
    {
        add
        {
            onReady += value;
            if (ready)
                value(string.Empty);
        }
        remove
        {
            onReady -= value;
        }
    }

    public static event Action<string> onOneWaySDKDidStartEvent;
    public static event Action<string, string> onOneWaySDKDidFinishEvent;
    public static event Action<string, string> onOneWaySDKDidErrorEvent;

    public static void init(string publishId, string publishId2, bool testMode)
    {
        Debug.Log("OneWaySDK init (stand-in)");
        ready = true;
        if (onReady != null)
            onReady(string.Empty);
    }

    public static bool IsReady()
    {
        return ready;
    }

    public static void showPlacementID(string placementId)
    {
        if (onOneWaySDKDidStartEvent != null)
            onOneWaySDKDidStartEvent(placementId);
        if (onOneWaySDKDidFinishEvent != null)
            onOneWaySDKDidFinishEvent(placementId, "COMPLETED");
    }
}
