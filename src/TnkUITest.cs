/*
 * Initializes the Tnk ad plugin in Start with NetManager's login id, hides the video close button,
 * and shows a non-incentive interstitial on alternate Starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class TnkUITest : MonoBehaviour {
	public string m_szLoginId;
	public Text m_Text;
	NetManager pNetManager;

	// Use this for initialization
	void Start () {
		pNetManager = NetManager.GetInst();
		
		#region 테스트 광고
		m_szLoginId=pNetManager.m_szLoginId;
		TnkAd.Plugin.Instance.initInstance();
		TnkAd.Plugin.Instance.setUserName(m_szLoginId);

		// 비디오 광고 닫기버튼을 설정한다.
		TnkAd.Plugin.Instance.showVideoCloseButton(false);
		
		// The counter cycles between 1 and 2: at 1 the ad shows and the counter becomes 2; at 2
		// none shows and it wraps back to 1.
		if(pNetManager.m_iNonIncentiveAd==1)
		{
			NonIncentiveAd();
		}

		pNetManager.m_iNonIncentiveAd++;

		if(pNetManager.m_iNonIncentiveAd>=3) //2번에 한번씩 광고
		{
			pNetManager.m_iNonIncentiveAd=1;
		}
		#endregion
	}
	
	public void popupAdList () {
		
		TnkAd.Plugin.Instance.popupAdList("하트충전소","testhandler");
	}
	
	public void video () {
		
		TnkAd.Plugin.Instance.prepareVideoAdOnce("intro_video1","testhandler");
	}
	
	public void NonIncentiveAd () {
		
		TnkAd.Plugin.Instance.prepareInterstitialAdForCPC();
		TnkAd.Plugin.Instance.showInterstitialAd();
	}
}
