/*
 * Fills the lobby's heart, coin and high-score texts from NetManager once in Start, and copies the
 * heart recharge time text every frame. The start button sets the game time and the starting UI
 * scene on NetManager before ScensLoad starts the mini-game.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 로비 상단 표시: 하트, 코인, 최고 점수, 하트 충전 시간
/// </summary>
public class GameMain : MonoBehaviour
{
	private static GameMain inst = null;

	public Text m_HeartText;
	public Text m_CoinText;
	public Text m_HScoreText;
	public Text m_TimeText;		// 하트 충전 시간

	NetManager pNetManager;
	ScensLoad pScensLoad;

	void Awake()
	{
		inst = this;
	}

	public static GameMain GetInst()
	{
		return inst;
	}

	void Start()
	{
		Display();
	}

	void Update()
	{
		pNetManager = NetManager.GetInst();
		// Assigns only on change, so an unchanged time is not rewritten every frame.
		if (m_TimeText.text != pNetManager.m_TimeText)
		{
			m_TimeText.text = pNetManager.m_TimeText;
		}
	}

	public void Display()
	{
		pNetManager = NetManager.GetInst();
		pScensLoad = ScensLoad.GetInst();

		m_HeartText.text = pNetManager.m_iHeart.ToString();
		m_CoinText.text = pScensLoad.Comma(pNetManager.m_iCoin);
		m_HScoreText.text = pScensLoad.Comma64(pNetManager.m_HScore);
	}

	public void Butten_GameStart()
	{
		pNetManager = NetManager.GetInst();
		pNetManager.m_iTimeCount = pNetManager.m_iHTimeSee;	// 게임 시간
		pNetManager.m_iiType_UIScene = 0;	// Ready/Go 부터 시작

		ScensLoad.GetInst().MiniGameStart();
	}
}
