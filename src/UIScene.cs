/*
 * Runs the UI of a timed round. A once-per-second tick counts down the remaining seconds, sets
 * Time.timeScale and, on timeout, either opens the continue menu or ends the game. Remaining time,
 * round type and scores live on NetManager: Start reads them, and a continue paid with two hearts
 * or two coins writes them back before calling ScensLoad.MiniGameStart when m_iScenesType is 1.
 * Both end paths send a result packet and, if a new high score was flagged, a score packet plus a
 * PlayerPrefs entry. Awake sets the static instance that GetInst returns.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Netdll;
using TapjoyUnity;
using System;

public class UIScene : MonoBehaviour {

	// 싱글톤 객체
	static protected UIScene instance = null;
	
	public GameObject oGameUi;
	public Text m_TimeText;
	public Text m_HScoreText;
	
	public GameObject oHomeGameStop;		// 홈버튼 정지

	NetManager pNetManager;
	ScensLoad pScensLoad;
	MessageBox pMessageBox;
	
	private int iGameStop; 
	/// <summary>
	/// Minutes in [0] and seconds in [1], split from m_iTimeCount; 125 seconds gives 2 and 5, shown
	/// as "02:05".
	/// </summary>
	public int[] m_iTime = new int[2];
	/// <summary>
	/// When 0, each tick freezes time and skips the countdown and display; set through Count_Type.
	/// </summary>
	private int m_iCount = 1;
	int iType; //0 일시정지 //1 종료
	int iHScore; //신기록

	/// <summary>
	/// When 0, each tick sets the time scale to 0 after m_iCount has been checked.
	/// </summary>
	public int m_iExit=1;

	public RectTransform oReady;
	public RectTransform oGo;
	int m_iTimeCount;

	//=============================================================================
	void Awake()
	{
		instance = this;
	}
	
	// Use this for initialization
	void Start () {
		pNetManager = NetManager.GetInst();
		pScensLoad = ScensLoad.GetInst();
		pMessageBox = MessageBox.GetInst();

		oGameUi.SetActive(false);
		
		// The first tick runs after one second; until then the time text stays empty.
		InvokeRepeating("Thread_Tick",1,1);

		iType = pNetManager.m_iiType_UIScene;
		m_iTimeCount = pNetManager.m_iTimeCount;
		//=======================
		int imin = m_iTimeCount / 60;
		int isec = m_iTimeCount % 60;

		m_iTime[0] = imin;
		m_iTime[1] = isec;

		m_TimeText.text = string.Empty;

		m_HScoreText.text = pNetManager.m_HScore.ToString();
		//============
		oGo.gameObject.SetActive(false);

		// Only a first attempt (type 0) plays the Ready/Go animation; a continued round hides
		// Ready at once.
		if(iType==0)
		{
			StartCoroutine(ContainerReset());
		}
		else
		{
			oReady.gameObject.SetActive(false);
		}
	}

	public static UIScene GetInst()
	{
		return instance;
	}

	//=============================================================================
	IEnumerator ContainerReset() 
	{
		// Timeline: Ready fades over 1.75 s; Go appears at 1.0 s and fades; Ready is hidden at
		// 1.75 s and Go at 2.75 s.
		LeanTween.alpha(oReady,0.0f,1.75f).setEase(LeanTweenType.easeInOutSine);

		yield return new WaitForSeconds(1.00f);

		oGo.gameObject.SetActive(true);

		LeanTween.alpha(oGo,0.0f,1.75f).setEase(LeanTweenType.easeInOutSine);

		yield return new WaitForSeconds(0.75f);
		oReady.gameObject.SetActive(false);
		
		yield return new WaitForSeconds(1.00f);
		oGo.gameObject.SetActive(false);
		
	}

	public void Score(ulong iScore)
	{
		pNetManager = NetManager.GetInst();

		// Only a strictly higher score replaces the high score and flags it for sending at game
		// end; the current score is always stored.
		if(pNetManager.m_HScore < iScore)
		{
			iHScore = 1;
			pNetManager.m_HScore = iScore;
		}

		pNetManager.m_Score = iScore;
	}

	public int GetScore() //점수 가져오기
	{
		pNetManager = NetManager.GetInst();

		return (int)pNetManager.m_Score;
	}

	public void HScoreSend()
	{
		iHScore = 1;
	}

													//====================================
	public void Count_Type(int in_Count) //멈추기
	{
		m_iCount = in_Count;
	}

	public void On() //일시정지
	{
		oGameUi.SetActive(true);
		iGameStop = 1;
		GamePause();
	}

	public void Off() //시작
	{
		oGameUi.SetActive(false);
		iGameStop = 0;
	}


	public void Heart()
	{
		// Two hearts are deducted locally, then packet 30 is sent. The continue bonus m_iTimeSee
		// is then added, and the time and type are stored so a reloaded scene's Start resumes with
		// them.
		if(pNetManager.m_iHeart >= 2)
		{
			Off();
			pNetManager.m_iHeart = pNetManager.m_iHeart -2;

			//하트 -
			Netdll.pNet.PutInit();
			Netdll.pNet.PutWORD(30);
			
			pNetManager.Send();

			//====
			m_iTimeCount += pNetManager.m_iTimeSee;
			//=======================
			int imin = m_iTimeCount / 60;
			int isec = m_iTimeCount % 60;
		
			m_iTime[0] = imin;
			m_iTime[1] = isec;
		
			//============
			//==================================
			pNetManager.m_iTimeCount = m_iTimeCount;
			pNetManager.m_iiType_UIScene = iType;
		
			//마지막 씬 저장
			if(pNetManager.m_iScenesType==1) //퍼즐
			{
				pScensLoad.MiniGameStart();
			}
			//============================
			Time.timeScale = 1f;
		}
		else
		{
			pMessageBox.Message("하트가 부족합니다.");
		}
	}
	
	public void Coin()
	{
		// Same as Heart, but it spends two coins and sends packet 31.
		if(pNetManager.m_iCoin >= 2)
		{
			Off();
			pNetManager.m_iCoin = pNetManager.m_iCoin -2;

			//코인 -
			Netdll.pNet.PutInit();
			Netdll.pNet.PutWORD(31);
			
			pNetManager.Send();

			//====
			m_iTimeCount += pNetManager.m_iTimeSee;
			//=======================
			int imin = m_iTimeCount / 60;
			int isec = m_iTimeCount % 60;
		
			m_iTime[0] = imin;
			m_iTime[1] = isec;
		
			//============
			//==================================
			pNetManager.m_iTimeCount = m_iTimeCount;
			pNetManager.m_iiType_UIScene = iType;
		
			//마지막 씬 저장
			if(pNetManager.m_iScenesType==1) //퍼즐
			{
				pScensLoad.MiniGameStart();
			}
			//============================
			Time.timeScale = 1f;
		}
		else
		{
			pMessageBox.Message("코인이 부족합니다.");
		}
	}
	
	public void GameStop() //게임끝(실패)
	{
		// The first failure only arms the counter and opens the continue menu; a second failure
		// resets it and ends the game.
		if(pNetManager.m_iGameOverCount == 1)
		{
			pNetManager.m_iGameOverCount=0;
			Time.timeScale = 1f;
		
			pScensLoad.GameEnd();
			
			//결과전송
			Netdll.pNet.PutInit();
			Netdll.pNet.PutWORD(24); 

			pNetManager.Send();

			if(iHScore == 1)//기록전달
			{
				//신기록
				Netdll.pNet.PutInit();
				Netdll.pNet.PutWORD(20); 
				Netdll.pNet.Putint64(pNetManager.m_HScore);
				
				pNetManager.Send();

				string szKey = "HighScore" + pNetManager.GetKey();
				// The high score is stored under a per-key name and cast to int.
				PlayerPrefs.SetInt(szKey, (int)pNetManager.m_HScore);
				//=============
			}
		}
		else
		{
			//일단 기회 한번 기회주기
			pNetManager.m_iGameOverCount = 1;
			iType = 1;
			On();
		}

	}

	public void GameEnd() //게임끝(성공)
	{
		//게임 멈추기
		Time.timeScale = 1f;

		// Unlike GameStop, this ends at once with no second chance.
		pScensLoad.GameEnd();
		
		Netdll.pNet.PutInit();
		Netdll.pNet.PutWORD(24);
		
		pNetManager.Send();

		if(iHScore == 1)//기록전달
		{
			//신기록
			Netdll.pNet.PutInit();
			Netdll.pNet.PutWORD(20);
			Netdll.pNet.Putint64(pNetManager.m_HScore);
			
			pNetManager.Send();

			string szKey = "HighScore" + pNetManager.GetKey();
			PlayerPrefs.SetInt(szKey, (int)pNetManager.m_HScore);
			//=============
		}
	}
	

	void Thread_Tick()
	{
		//게임중단 활성화 비활성화
		if(m_iCount == 0)
		{
			// A frozen count skips everything below, including the time text update.
			Time.timeScale = 0;
			return;
		}

		Time.timeScale = 1;

		if(m_iExit == 0)
		{
			Time.timeScale = 0;
		}
		else
		{
			Time.timeScale = 1;
		}

		if(iGameStop == 0)
		{
			// This handles time already at 0 when the tick starts, for example a continue with no
			// added seconds.
			if(m_iTimeCount <= 0)
			{
				///게임패배 //타임아웃
				if(iType==1)
				{
					//게임끝
					GameEnd();
					return;
				}

				iType = 1;
				On();
				return;
			}

			m_iTimeCount -= 1;

			// A decrement from 1 reaches 0 here, shows 00:00 and triggers the timeout in the same
			// tick.
			if(m_iTimeCount <= 0)
			{
				m_iTimeCount = 0;
				m_iTime[0] = 0;
				m_iTime[1] = 0;
			}
			else
			{
				//=======================
				int imin = m_iTimeCount / 60;
				int isec = m_iTimeCount % 60;
				//=======================
			
				m_iTime[0] = imin;
				m_iTime[1] = isec;
			}
			//============

			if(m_iTimeCount <= 0)
			{
				///게임패배 //타임아웃
				if(iType==1)
				{
					//게임끝
					GameEnd();
					return;
				}

				// At the first timeout the round becomes type 1 and pauses on the menu; the next
				// timeout ends the game.
				iType = 1;
				On();
				
				//============
			}
		}
		
//=======================
		string szTime;
		string szTimeM = m_iTime[1].ToString("00");
		szTimeM = szTimeM.Replace(".", ":");
		// The custom format "00:" keeps the colon literally, so 2 minutes gives "02:", followed by
		// "05" for 5 seconds.
		szTime = string.Empty + m_iTime[0].ToString("00:");
		szTime = szTime.Replace(".", ":");
		//============
		
		//에디트 텍스트에 표시
		m_TimeText.text = szTime + szTimeM;
		//============
	}

	void OnDestroy()
	{
	}
	//===============================STOP=========================
	//
	public void GamePause() //일시정지
	{
		Time.timeScale = 0f;
	}

	public void GamePauseStart() //일시정지풀기
	{
	}

	/// ////게임중단메뉴
	public void GameMenuStop() //메뉴바
	{
		// Setting the count to 0 makes each later tick keep time frozen while the home menu is
		// open.
		oHomeGameStop.SetActive(true);
		GamePause();
		Count_Type(0);
	}

	public void GameMenuStop_Ok() //메뉴바
	{
		Count_Type(1);
		GamePauseStart();
		oHomeGameStop.SetActive(false);

		// Confirming the menu ends the round as a normal game end, sending results and any new
		// high score.
		GameEnd();
	}

	public void GameMenuStop_No() //메뉴바 풀기
	{
		Time.timeScale = 1;
		Count_Type(1);
		GamePauseStart();
		oHomeGameStop.SetActive(false);
	}
	//========================================
	//
}
