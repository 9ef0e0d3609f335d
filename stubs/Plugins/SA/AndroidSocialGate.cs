// Stand-in for the Android plug-in's share sheet: logs what would be shared.
using UnityEngine;

public static class AndroidSocialGate
{
    public static void StartShareIntent(string caption, string message, string imagePath)
    {
        Debug.Log(string.Format("Share (stand-in): {0}: {1} {2}", caption, message, imagePath));
    }
}
