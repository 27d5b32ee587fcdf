/*
 * The first WebViewCreate only activates m_oWebView; later calls show the view through m_WebView,
 * and WebViewExit hides it.
 */
using UnityEngine;

public class CreateUniWebView : MonoBehaviour {

	[SerializeField]
	public GameObject m_oWebView;
	
	public CWebView m_WebView;
	
	//웹뷰켜기
	int On;

	// Use this for initialization
	//==========================================================
	void Start () {
		On = 0;
	}
	
	public void WebViewCreate () {

		if(On == 0)
		{
			m_oWebView.SetActive(true);
			On =1;
		}
		else
		{
			m_WebView.ShowOrHide(true);
		}
	}

	public void WebViewExit()
	{
		m_WebView.ShowOrHide(false);
	}
}
