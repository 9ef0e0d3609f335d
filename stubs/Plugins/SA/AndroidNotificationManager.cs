// Stand-in for the Android plug-in's local notifications: keeps the scheduled ones, nothing is shown.
using System.Collections.Generic;
using SA.Common.Pattern;
using UnityEngine;

public class AndroidNotificationManager : Singleton<AndroidNotificationManager>
{
    public class LocalNotification
    {
        public string Message;
        public int Seconds;
    }

    private readonly List<LocalNotification> scheduled = new List<LocalNotification>();
    private int lastId;

    /// <summary>
    /// The notifications scheduled and not cancelled, for the tests.
    /// </summary>
    public IReadOnlyList<LocalNotification> Scheduled
    {
        get { return scheduled; }
    }

    /// <summary>
    /// Ids count up from 1.
    /// </summary>
    public int ScheduleLocalNotification(string title, string message, int seconds)
    {
        scheduled.Add(new LocalNotification { Message = message, Seconds = seconds });
        Debug.Log(string.Format("Local notification {0} in {1} s: {2}", ++lastId, seconds, message));
        return lastId;
    }

    public void CancelAllLocalNotifications()
    {
        scheduled.Clear();
    }

    public void HideAllNotifications()
    {
    }
}
