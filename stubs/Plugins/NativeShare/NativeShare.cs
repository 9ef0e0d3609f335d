// Stand-in for the NativeShare plug-in: logs what would be shared.
using UnityEngine;

public static class NativeShare
{
    public static void ShareWithImage(string title, string imagePath, string url, string chooserTitle)
    {
        Debug.Log(string.Format("Share (stand-in): {0} {1} {2}", title, imagePath, url));
    }
}
