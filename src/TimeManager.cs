using System;
using UnityEngine;

/// <summary>
/// Game clock in Unix seconds: the device clock read at sync plus the game time passed since, so
/// it follows the frame loop. Timer handlers run once per second of that clock.
/// </summary>
public class TimeManager : SSingleton<TimeManager>
{
    public enum TimeFormat
    {
        MS,
    }

    public delegate void TimeHandler(long time);

    private static bool synced;
    private static long syncTime;
    private static float syncRealtime;

    private TimeHandler onSync;
    private TimeHandler onTimer;
    private long lastTime;

    public static long CurrentTime
    {
        get
        {
            if (!synced)
                return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            return syncTime + (long)(Time.realtimeSinceStartup - syncRealtime);
        }
    }

    public static int Now
    {
        get { return (int)CurrentTime; }
    }

    public bool IsSynced
    {
        get { return synced; }
    }

    private void Start()
    {
        syncTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        syncRealtime = Time.realtimeSinceStartup;
        synced = true;
        lastTime = CurrentTime;

        TimeHandler handler = onSync;
        onSync = null;
        if (handler != null)
            handler(lastTime);
    }

    private void Update()
    {
        long time = CurrentTime;
        if (!synced || time == lastTime)
            return;

        lastTime = time;
        if (onTimer != null)
            onTimer(time);
    }

    /// <summary>
    /// Runs the handler at once when synced, else once at sync.
    /// </summary>
    public void AfterSync(TimeHandler handler)
    {
        if (synced)
            handler(CurrentTime);
        else
            onSync += handler;
    }

    public void AddTimerHandler(TimeHandler handler)
    {
        onTimer += handler;
    }

    /// <summary>
    /// Drops every handler; the clock stays synced.
    /// </summary>
    public void Clear()
    {
        onSync = null;
        onTimer = null;
    }

    private static DateTime ToDateTime(long time, bool utc)
    {
        DateTimeOffset date = DateTimeOffset.FromUnixTimeSeconds(time);
        return utc ? date.UtcDateTime : date.LocalDateTime;
    }

    /// <summary>
    /// The date of a time as yyyyMMdd, e.g. 20240131.
    /// </summary>
    public static int GetDate(long time, bool utc)
    {
        DateTime date = ToDateTime(time, utc);
        return date.Year * 10000 + date.Month * 100 + date.Day;
    }

    public static int AddDate(long time, bool utc, int days)
    {
        return GetDate(time + days * 86400L, utc);
    }

    /// <summary>
    /// Whole minutes in a number of seconds, rounded up when roundUp.
    /// </summary>
    public static long GetMinute(long seconds, bool roundUp)
    {
        return roundUp ? (seconds + 59) / 60 : seconds / 60;
    }

    /// <summary>
    /// MS gives "mm:ss", e.g. 450 gives "07:30"; a negative span shows as "00:00".
    /// </summary>
    public static string ToString(long seconds, TimeFormat format)
    {
        seconds = Math.Max(0, seconds);
        return string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
    }
}
