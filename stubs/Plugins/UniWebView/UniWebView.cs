// Stand-in for the UniWebView plug-in: no page content; a loaded page reports started and finished (200) on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UniWebViewMessage
{
    public string RawMessage;
    public Dictionary<string, string> Args = new Dictionary<string, string>();
}

public class UniWebViewNativeResultPayload
{
    public string resultCode;
    public string data;
}

public class UniWebViewLogger
{
    public enum Level
    {
        Verbose
    }

    private static readonly UniWebViewLogger instance = new UniWebViewLogger();

    public static UniWebViewLogger Instance
    {
        get { return instance; }
    }

    public Level LogLevel { get; set; }
}

public class UniWebView : MonoBehaviour
{
    public delegate void PageStartedDelegate(UniWebView webView, string url);
    public delegate void PageFinishedDelegate(UniWebView webView, int statusCode, string url);
    public delegate void PageErrorReceivedDelegate(UniWebView webView, int errorCode, string errorMessage);
    public delegate bool ShouldCloseDelegate(UniWebView webView);
    public delegate void MessageReceivedDelegate(UniWebView webView, UniWebViewMessage message);

    public event PageStartedDelegate OnPageStarted;
    public event PageFinishedDelegate OnPageFinished;
    public event PageErrorReceivedDelegate OnPageErrorReceived;
    public event ShouldCloseDelegate OnShouldClose;
    public event MessageReceivedDelegate OnMessageReceived;

    private string loading;

    public RectTransform ReferenceRectTransform { get; set; }

    public void Load(string url)
    {
        Debug.Log("Web view (stand-in) loads " + url);
        loading = url;
    }

    /// <summary>
    /// Does nothing, while the plug-in displays the view on screen.
    /// </summary>
    public void Show()
    {
    }

    public void AddUrlScheme(string scheme)
    {
    }

    public void AddJavaScript(string jsString, Action<UniWebViewNativeResultPayload> completionHandler)
    {
        Complete(completionHandler);
    }

    public void EvaluateJavaScript(string jsString, Action<UniWebViewNativeResultPayload> completionHandler)
    {
        Complete(completionHandler);
    }

    /// <summary>
    /// The script never runs here: the handler gets result code "0" and empty data at once, while
    /// the plug-in runs the script in the page and answers later.
    /// </summary>
    private static void Complete(Action<UniWebViewNativeResultPayload> completionHandler)
    {
        if (completionHandler != null)
            completionHandler(new UniWebViewNativeResultPayload { resultCode = "0", data = string.Empty });
    }

    private void Update()
    {
        if (loading == null)
            return;
        string url = loading;
        loading = null;
        if (OnPageStarted != null)
            OnPageStarted(this, url);
        if (OnPageFinished != null)
            OnPageFinished(this, 200, url);
    }
}
