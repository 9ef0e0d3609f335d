// Stand-in for the Android plug-in's Google Play sign-in and games services: Connect always succeeds with a stand-in player.
using System;
using System.Collections;
using SA.Common.Pattern;
using UnityEngine;

public class GooglePlayConnectionResult
{
    public bool IsSuccess { get; private set; }

    public GooglePlayConnectionResult(bool isSuccess)
    {
        IsSuccess = isSuccess;
    }
}

public class GooglePlayConnection : Singleton<GooglePlayConnection>
{
    public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;
    public static event Action ActionPlayerConnected;

    public bool IsConnected { get; private set; }

    /// <summary>
    /// Signs a new stand-in player in, then raises the result and the player events at once.
    /// </summary>
    public void Connect()
    {
        IsConnected = true;
        GooglePlayManager.Instance.SignIn();
        if (ActionConnectionResultReceived != null)
            ActionConnectionResultReceived(new GooglePlayConnectionResult(true));
        if (ActionPlayerConnected != null)
            ActionPlayerConnected();
    }

    public void Disconnect()
    {
        IsConnected = false;
    }
}

public class GooglePlayerTemplate
{
    public string playerId;
    public string name;
    public string iconImageUrl = string.Empty;
    public Texture2D image;

    public event Action<Texture2D> SmallPhotoLoaded;

    internal void PhotoLoaded(Texture2D photo)
    {
        image = photo;
        if (SmallPhotoLoaded != null)
            SmallPhotoLoaded(photo);
    }
}

public class GooglePlayManager : Singleton<GooglePlayManager>
{
    public GooglePlayerTemplate player { get; private set; }

    /// <summary>
    /// The device's player, whose (blank) small photo arrives on the next frame.
    /// </summary>
    internal void SignIn()
    {
        player = new GooglePlayerTemplate { playerId = "g" + SystemInfo.deviceUniqueIdentifier, name = "GPlayer" };
        StartCoroutine(LoadPhoto(player));
    }

    private IEnumerator LoadPhoto(GooglePlayerTemplate signedIn)
    {
        yield return null;
        signedIn.PhotoLoaded(new Texture2D(4, 4));
    }

    public void SubmitScoreById(string leaderboardId, long score)
    {
        Debug.Log(string.Format("Google Play: score {0} submitted to {1} (stand-in)", score, leaderboardId));
    }

    public void ShowLeaderBoardsUI()
    {
        Debug.Log("Google Play: leaderboards shown (stand-in)");
    }

    public void ShowAchievementsUI()
    {
        Debug.Log("Google Play: achievements shown (stand-in)");
    }
}
