// Stand-in for the UniWebView plug-in: Load fetches the page (HTTP or file) at once and reports
// OnLoadComplete; a uniwebview:// address becomes OnReceivedMessage; Show/Hide/toolbar/insets are kept and logged.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using UnityEngine;

#pragma warning disable 67  // events the stand-in never raises

public enum UniWebViewTransitionEdge { None, Top, Left, Bottom, Right }
public enum UniWebViewOrientation { Portrait, LandScape }

public class UniWebViewEdgeInsets
{
    public int top, left, bottom, right;

    public UniWebViewEdgeInsets(int top, int left, int bottom, int right)
    {
        this.top = top; this.left = left; this.bottom = bottom; this.right = right;
    }

    public override string ToString() { return top + "," + left + "," + bottom + "," + right; }
}

public class UniWebViewMessage
{
    public string rawMessage;
    public string path;
    public Dictionary<string, string> args = new Dictionary<string, string>();

    // uniwebview://path?key=value&key=value
    public UniWebViewMessage(string raw)
    {
        rawMessage = raw;
        string rest = raw.Substring(raw.IndexOf("://") + 3);
        int q = rest.IndexOf('?');
        path = q < 0 ? rest : rest.Substring(0, q);
        if (q < 0) return;
        foreach (string pair in rest.Substring(q + 1).Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] kv = pair.Split('=', 2);
            args[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : string.Empty;
        }
    }
}

public class UniWebView : MonoBehaviour
{
    public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
    public delegate bool WebViewShouldCloseDelegate(UniWebView webView);
    public delegate void EvalJavaScriptFinishedDelegate(UniWebView webView, string result);
    public delegate UniWebViewEdgeInsets InsetsForScreenOreitationDelegate(UniWebView webView, UniWebViewOrientation orientation);

    public event ReceivedMessageDelegate OnReceivedMessage;
    public event LoadCompleteDelegate OnLoadComplete;
    public event WebViewShouldCloseDelegate OnWebViewShouldClose;
    public event EvalJavaScriptFinishedDelegate OnEvalJavaScriptFinished;
    public event InsetsForScreenOreitationDelegate InsetsForScreenOreitation;

    static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

    public string url;
    public string page;         // the last page loaded
    public bool shown;
    public bool toolBarShown;

    UniWebViewEdgeInsets _insets = new UniWebViewEdgeInsets(0, 0, 0, 0);
    public UniWebViewEdgeInsets insets
    {
        get { return _insets; }
        set { _insets = value; Debug.Log("UniWebView insets " + value); }
    }

    public void Load() { Load(url); }

    public void Load(string url)
    {
        this.url = url;
        if (url != null && url.StartsWith("uniwebview://"))
        {
            Debug.Log("UniWebView message " + url);
            if (OnReceivedMessage != null) OnReceivedMessage(this, new UniWebViewMessage(url));
            return;
        }

        bool success = false;
        string error = null;
        try
        {
            if (url.StartsWith("http://") || url.StartsWith("https://"))
                page = http.GetStringAsync(url).GetAwaiter().GetResult();
            else
                page = File.ReadAllText(url.StartsWith("file://") ? new Uri(url).LocalPath : url);
            success = true;
        }
        catch (Exception e)
        {
            error = e.Message;
        }
        Debug.Log("UniWebView load " + url + (success ? " ok" : " failed: " + error));
        if (OnLoadComplete != null) OnLoadComplete(this, success, error);
    }

    public void Show(bool fade, UniWebViewTransitionEdge direction, float duration, Action finishAction)
    {
        // Fade, direction and duration are ignored and finishAction runs at once, whereas
        // UniWebView animates the transition and calls it when done.
        shown = true;
        Debug.Log("UniWebView show " + url);
        if (finishAction != null) finishAction();
    }

    public void Hide(bool fade, UniWebViewTransitionEdge direction, float duration, Action finishAction)
    {
        // As in Show, the transition arguments are ignored and finishAction runs at once.
        shown = false;
        Debug.Log("UniWebView hide " + url);
        if (finishAction != null) finishAction();
    }

    public void ShowToolBar(bool animate)
    {
        toolBarShown = true;
        Debug.Log("UniWebView toolbar shown");
    }
}
