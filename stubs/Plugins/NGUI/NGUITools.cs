// Stand-in for NGUI's NGUITools sound helpers: a global volume, and PlaySound logs the clip when audible.
using UnityEngine;

public static class NGUITools
{
    public static float soundVolume = 1f;

    public static void PlaySound(AudioClip clip)
    {
        if (clip != null && soundVolume > 0.01f)
            Debug.Log("Sound: " + clip.name);
    }
}
