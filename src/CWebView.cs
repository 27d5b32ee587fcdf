/*
 * Hosts one UniWebView on a GameObject named "WebView", loading the URL in m_szWebView with edge
 * insets taken from the top, left, bottom and right fields. Start builds the view through
 * CreateWebView and applies the insets. WebViewCreate, ShowOrHide and ShowClicked call Start again
 * whenever the reference is null, which happens after OnWebViewShouldClose accepts a close. On a
 * successful load, OnLoadComplete marks the view ready and shows it, and until then ShowClicked
 * reloads instead of showing.
 */
using UnityEngine;

public class CWebView : MonoBehaviour {
	
	private UniWebView _webView;
	
	/// <summary>
	/// Set only by a successful load and never cleared, so it stays true after the view is closed
	/// and rebuilt.
	/// </summary>
	private bool _webViewReady;
	public int top = 70;
	//=======
	public string m_szWebView;

	//=================
	public int left;
	public int bottom;
	public int right;

	public int x;
	public int y;
	public int width;
	public int height;
	//==========

	//===========================================================
	private void Start() {

		_webView = CreateWebView();

		SetInsetsClicked();
	}

	//========================
	public void WebViewCreate() {
		// Builds only when the view was closed; otherwise this just reapplies the current inset
		// fields.
		if (_webView == null) Start();
		SetInsetsClicked();
	}

	public void ShowOrHide(bool flag){
		if (_webView == null) Start();	// closed by the user: built again
		if (flag) {
			_webView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
		}else{
			_webView.Hide(false,UniWebViewTransitionEdge.None,0.4f,null);
		}
	}

	public void WebViewExit()
	{
	}
	
	public bool fade { get; set; }
	public int transitionEdge { get; set; }
	
	public void ShowClicked() {
		if (_webView == null) Start();
		// Before the first successful load, reload the URL; OnLoadComplete then shows the view
		// itself.
		if (_webViewReady) {
			_webView.Show(fade, (UniWebViewTransitionEdge)transitionEdge, 0.01f, () => {
				// Action when web view shows.
			});
			_webView.ShowToolBar(true);
		} else {
			Debug.Log("Web view is not prepared yet. Trying to reload.");
			_webView.Load(m_szWebView);
		}
	}
	//
	public void SetInsetsClicked() {
		
		// The insets are read from the fields at call time, so later field changes take effect on
		// the next call or orientation change.
		int _top = top;
		int _left = left;
		int _bottom = bottom;
		int _right = right;
		
		// Set insets for current web view with insets values above.
		_webView.insets = new UniWebViewEdgeInsets(_top, _left, _bottom, _right);
	}
	
	private UniWebView CreateWebView() {

		// An existing object named "WebView" is reused, and each call adds a new UniWebView
		// component to it.
		GameObject go = GameObject.Find("WebView");
		
		if (go == null) {
			go = new GameObject("WebView");
		}

		UniWebView webView = go.AddComponent<UniWebView>();

		// Add some listeners.
		webView.OnReceivedMessage += OnReceivedMessage;
		webView.OnLoadComplete += OnLoadComplete;
		webView.OnWebViewShouldClose += OnWebViewShouldClose;
		webView.OnEvalJavaScriptFinished += OnEvalJavaScriptFinished;
		webView.InsetsForScreenOreitation += InsetsForScreenOreitation;
		
		// The url is set before the parameterless Load; the view is shown now and shown again when
		// loading succeeds.
		webView.url = m_szWebView;
		webView.Load();
		webView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
		
		return webView;
	}
	
	////////////////////////////////////////////////////////////
	// UniWebView delegates.
	
	private bool OnWebViewShouldClose(UniWebView webView) {
		// Only the view this component owns may close, and its reference is cleared so the next
		// public call rebuilds it.
		if (webView == _webView) {
			_webView = null;
			return true;
		}
		return false;
	}
	
	private void OnLoadComplete(UniWebView webView, bool success, string errorMessage) {
		if (success) {
			_webViewReady = true;
			webView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
		} else {
			Debug.Log("Something wrong in webview loading: " + errorMessage );
		}
	}
	
	private void OnReceivedMessage(UniWebView webView, UniWebViewMessage message) {
		// Simply logging now.
		Debug.Log(message.rawMessage);
		
		Debug.Log(message.path);
		Debug.Log(message.args["foo"]);
		Debug.Log(message.args["bar"]);
		Debug.Log(message.args["num"]);
	}
	
	private void OnEvalJavaScriptFinished(UniWebView webView, string result) {
		Debug.Log("js result: " + result);
	}
	
	private UniWebViewEdgeInsets InsetsForScreenOreitation(UniWebView webView, UniWebViewOrientation orientation) {
		// Make the web view not cover the toolbar area in all orientation. This value is set in inpector 
		// panel so you can change by your request.
		return new UniWebViewEdgeInsets(top, left, bottom, right);
	}
}
