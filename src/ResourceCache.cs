using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Downloads images once per URL and keeps them; the callback gets null when a download fails.
/// </summary>
public class ResourceCache : SSingleton<ResourceCache>
{
    private static Dictionary<string, Texture2D> images = new Dictionary<string, Texture2D>();
    private static Dictionary<string, Action<Texture2D>> loading = new Dictionary<string, Action<Texture2D>>();

    private void Awake()
    {
        // Kept across scenes so a download is never cut off by a scene switch.
        DontDestroyOnLoad(gameObject);
    }

    public static void DownloadImage(string url, Action<Texture2D> callback)
    {
        Texture2D image;
        if (images.TryGetValue(url, out image))
        {
            callback(image);
            return;
        }

        // A URL already downloading only adds the callback.
        Action<Texture2D> callbacks;
        bool started = loading.TryGetValue(url, out callbacks);
        loading[url] = callbacks + callback;
        if (!started)
            Instance.StartCoroutine(Download(url));
    }

    private static IEnumerator Download(string url)
    {
        WWW www = new WWW(url);
        yield return www;

        Texture2D image = null;
        if (string.IsNullOrEmpty(www.error))
        {
            image = new Texture2D(4, 4, TextureFormat.RGBA32, false);
            www.LoadImageIntoTexture(image);
            images[url] = image;
        }

        Action<Texture2D> callbacks = loading[url];
        loading.Remove(url);
        if (callbacks != null)
            callbacks(image);
    }
}
