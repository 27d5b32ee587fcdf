/*
 * Keeps one persistent Unity object that owns the game's WebSocket link, turns server packets into
 * player state (hearts, coins, scores, rankings, notices, gifts, inquiries) and runs the local
 * heart refill timer. Socket callbacks push raw byte buffers into a locked queue. Update drains
 * that queue on the main thread, and RecvInfo reads each buffer through the shared pNet reader and
 * dispatches on its 16-bit command id. Outgoing requests are built in pNet with PutInit and
 * PutWORD and flushed by Send, so each request has to be finished and sent before the next PutInit
 * starts another. Two InvokeRepeating timers keep the link alive and count down heart refills.
 * After a disconnect, NetError wipes the downloaded state and returns to the menu scene.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Text;
using Netdll;

[Serializable]
public class NetManager : UserInfo, WebSocketUnityDelegate
{ // Monobehavior에서 UserInfo.cs로 상속
	private ScensLoad pScensLoad;
	private static NetManager inst = null;
	/// <summary>
	/// Instance counter for the singleton guard in Awake: once it is 1, any later copy of this
	/// object destroys itself.
	/// </summary>
	private static int COUNT = 0;
	private string sLanguages;
	/// <summary>
	/// Collects exception text from RecvInfo and Save_PNG; OnGUI draws it on screen every frame.
	/// </summary>
	private string log = string.Empty;
	protected string deviceID = string.Empty;

	[Header("버젼 출력")]
	public float m_fBundleVersion = 0.0f;             //현재 버젼
	public int m_iBundleVersionCode = 0;   //버젼 서버에서 받아온 체크

	[Header("어플 이름")]
	public string m_sPackageName = string.Empty;

	[Header("광고 URL 주소")]
	public string configFileUrl = string.Empty;

	[Header("게임 할수 있는 60*10초")]
	public int m_iHTimeSee = 600;           //하트 보여 주기

	[Header("이어하기 시간 60*3초")]
	public int m_iTimeSee = 180;           //광고 보여 주기

	public int m_iTimeCount = 0;

	[Header("이어하기 0:씬로드 하지 않음 1: 씬로드 하기")]
	public int m_iScenesType = 0;		  //사운드 관련 


	private bool receivedMessage = false;
	private bool sendingMessage = false;

	[Header("WebSocket 주소")]
	public string m_WebSocketUrl = "ws://game-server.example:7001";

	public string szId = string.Empty;
	public string szPassword = string.Empty;

	/// <summary>
	/// Filled by the socket callbacks and drained by Update through Receive; every access takes a
	/// lock on the queue itself.
	/// </summary>
	private Queue<byte[]> m_receives = new Queue<byte[]>();   //메세지 스택 쌓아두는 곳
	private WebSocketUnity webSocket = null;
	/// <summary>
	/// Connect sets this to 1 and only NetError sets it back to 0, so it gates both new connection
	/// attempts and the keep-alive timer.
	/// </summary>
	public int iConnect = 0;	//웹 소켓 연결 상황 0 연결전 1접속 세션 ID 받기전 2 세션ID 받아서 접속완료

	//------------------------------ 
	// 서버에서 가저오는 변수
	//------------------------------ 
	public int m_iError = 0;

	private ulong m_User_key = 0;       // 유저 고유 키 인덱스

	public int m_iHeart = 0;     //하트
	public int m_iCoin = 0;    //코인
	public int m_iMoney = 0;

	public ulong m_iTHighScore = 0;   //지난 달 1등 스코어
	public ulong m_HScore = 0;     //랭킹에 적용할 스코어

	public ulong m_Score = 0; //현재 스코어

	public int m_iRanking = 0;

	[Header("1차 랭킹")]
	public int m_iRankingNum1 = -2;  //2017년 10월 랭킹 미 선정

	[Header("2차 랭킹")]
	public int m_iRankingNum2 = -2;  //2017년 10월 랭킹 미 선정

	[Header("초기화 작업  true : 0 으로 초기화 / false : 저장 내용을 로드")]
	public bool bSetup = false;
	public string m_TimeText = string.Empty;
	public int[] m_iGameTime = new int[2];  //하트 지급 시간 계속 모니터링 해야 한다 인터넷이

	[Header("0메인1하트충전2코인충전3코인충전4코인충전5코인충전6RANKING7GAME OVER")]
	public int m_StargeNumber = 0;   //상점에 전화 걸었을때 상황 ex) 하트 0개 충전 누른겅우 1  코인 부족(65개) 버튼 눌륵경우 3로 알려 줘서 구분을 하게 된다

	public int m_iSound = 0;

	//------------------------------ 
	// 1 차 랭킹 정보 
	//------------------------------ 
	public int m_iRankingNum1Count = 0;  //1차 랭킹이 들어 왔나 체크
	public ulong m_iScore1 = 0; //게임 종료 스코어
	public RANKING_INFO[] m_Ranking_Info1; //1 차 랭킹 

	//------------------------------ 
	// 2 차 랭킹 정보 
	//------------------------------ 
	public int m_iRankingNum2Count = 0;  //2차 랭킹이 들어 왔나 체크
	public ulong m_iScore2 = 0; //게임 종료 스코어
	public RANKING_INFO[] m_Ranking_Info2; //2 차 랭킹 

	//------------------------------ 
	// 공	지	사	항
	//------------------------------ 
	[Header("공지 사항")]
	public int m_NoticeCount = 0;  //공지사항 체크
	public NOTICE_INFO[] m_Notice;

	[Header("선물함")]
	public int m_PresentCount = 0;  //선물함 갯수
	public NOTICE_INFO[] m_Present;

	[Header("문의 하기")]
	public int m_ContactCount = 0;  //문의하기 
	public NOTICE_INFO1[] m_Contact;


	/// <summary>
	/// Heart refill countdown: index 0 holds minutes and index 1 holds seconds. Start, NetError and
	/// Thread_Tick reset it to 20:00, and the user-info packet overwrites both parts.
	/// </summary>
	public int[] m_iTime;     //하트 맥시멈에 도달할때까지 걸리는 시간 (하트 지급 시간)

	public int m_iPlayGamesPlatform = 0;   //플레이 GAME 

	[Header("png 메모리 할당")]
	public byte[] m_Bytes_PNG = null;
	public string m_PNG_Filename = null;
	public int m_iLoadFilesSize = 0;


	[Header("선물함 갯수")]
	public int m_Present_Count = 0;

	[Header("0 이면 로그인 저장 내용 없음 1 이면 저장됨")]
	public int m_iLogin = 0;

	public int m_iiType_UIScene = 0;

	/// <summary>
	/// Stays 0 until the user-info packet arrives; while it is 0, Thread_Tick skips the countdown.
	/// </summary>
	private int m_iThread_Tick = 0;

	[Header("이어하기 1 번만 하기")]
	public int m_iGameOverCount = 0;
	public int m_iGameStart = 0;

	/// <summary>
	/// Set to 1 when the server closes the link during play; while it is 1, Send drops every
	/// request and Update stops draining the queue.
	/// </summary>
	public int m_iGameStartError = 0;

	public int m_iCompensation = 0;

	public int m_iNonIncentiveAd = 0;		//광고 보여 줄건지 체크

	[Header("로그인 아이디")]
	public string m_szLoginId = string.Empty;

	[Header("보상 지급 날짜 구하기")]
	public int m_iRewardTime = -1;

	public int m_iRankingCount = -1;

	/// <summary>
	/// Setting this to 0 elsewhere pauses queue processing in Update, and buffered packets stay
	/// queued.
	/// </summary>
	public int iRecvStart = 1;

	private int m_iTcp_Tick = 0;


	private MessageBox pMessageBox;
	private LoginMain pLoginMain;
	private GiftCard pGiftCard;
	private DebugTest pDebugTest;


	// CLIENT SIDE
	void Awake()
	{
		// The static counter makes the first instance the singleton and keeps it across scene
		// loads; a copy created by a later scene load is destroyed before it runs its own setup.
		if (COUNT == 0)
		{
			inst = this;
			m_iPlayGamesPlatform = 0;

			DontDestroyOnLoad(gameObject);
			COUNT = 1;

			szId = string.Empty;
			szPassword = string.Empty;

			Screen.orientation = ScreenOrientation.Portrait;
			m_iSound = PlayerPrefs.GetInt("SOUND_INFO");
		
			// Keeps socket callbacks and the repeating timers running while the app is in the
			// background.
			Application.runInBackground = true;

			Screen.sleepTimeout = SleepTimeout.NeverSleep;

			pNet.Init();
		}
		else
		{
			Destroy(gameObject);
		}
	}

	public static NetManager GetInst()
	{
		return inst;
	}

	/// <summary>
	/// Next write slot of each ranking table. They persist across packets, so a list split over
	/// several packets continues where the previous packet ended.
	/// </summary>
	private int m_Ranking1_Index = 0;
	private int m_Ranking2_Index = 0;

	/// <summary>
	/// Returns the oldest buffered packet, or null when the queue is empty; the lock matches the
	/// one taken by the socket callbacks that enqueue.
	/// </summary>
	public byte[] Receive()
	{
		lock (m_receives)
		{
			if (m_receives.Count > 0)
			{
				return m_receives.Dequeue();
			}
		}
		return null;
	}

	// uni-binary 접근법 : ‘내가 분명히 ASCII라고 입력했는데 한글로 입력되는’ 문제를 해결 해 준다
	public string Copy(string in_Name, string in_Type)
	{
		int jCount;
		byte[] pEUCKR = new byte[100];
		// Joins the two strings through their UTF-8 bytes. The target buffer is sized to both byte
		// counts, the name is copied first with the type directly after it, and the whole buffer
		// is decoded once. For "ab" and "cd" the buffer holds four bytes and the result is "abcd".
		byte[] pUtf8 = new byte[System.Text.Encoding.UTF8.GetByteCount(in_Name) + System.Text.Encoding.UTF8.GetByteCount(in_Type)];

		pEUCKR = System.Text.Encoding.UTF8.GetBytes(in_Name);
		System.Buffer.BlockCopy(pEUCKR, 0, pUtf8, 0, pEUCKR.Length);
		jCount = pEUCKR.Length;

		pEUCKR = System.Text.Encoding.UTF8.GetBytes(in_Type);
		System.Buffer.BlockCopy(pEUCKR, 0, pUtf8, jCount, pEUCKR.Length);
		return System.Text.Encoding.UTF8.GetString(pUtf8);
	}

	//오늘 날짜와 서비스 기준 날짜를 비교하여 며칠 째인지 계산
	public int GetDays()
	{
		string sStartDay = "2015-12-01";
		DateTime startDay = DateTime.Parse(sStartDay);   //게임 시작 하는 날짜
		DateTime today = DateTime.Now;            //오늘 날짜

		// TimeSpan.Days drops the partial day, so 36 hours after the start date counts as day 1,
		// and a clock set before the start date gives a negative count.
		return (today - startDay).Days;
	}


	void Start()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		pNet.Init();

		// Keep-alive timer: it first runs after 2 seconds and then every 10 seconds.
		InvokeRepeating("Thread_Tcp_Tick", 2.0f, 10.0f);

		// Both ranking tables are walked with the first table's length, so the two arrays are
		// expected to have the same size. Throughout this class, Num -2 marks an empty slot.
		for (int i = 0; i < m_Ranking_Info1.Length; i++)
		{
			m_Ranking_Info1[i].Num = -2;
			m_Ranking_Info1[i].NickName = string.Empty;
			m_Ranking_Info1[i].Socre = 0;

			m_Ranking_Info2[i].Num = -2;
			m_Ranking_Info2[i].NickName = string.Empty;
			m_Ranking_Info2[i].Socre = 0;
		}

		for (int i = 0; i < m_Notice.Length; i++)
		{
			m_Notice[i].Num = -2;
		}

		for (int i = 0; i < m_Present.Length; i++)
		{
			m_Present[i].Num = -2;
		}

		for (int i = 0; i < m_Contact.Length; i++)
		{
			m_Contact[i].Num = -2;
		}

		m_iRankingNum1 = -2;
		m_iRankingNum2 = -2;

		m_iThread_Tick = 0; //스레드 동작 
		// Sets the heart refill countdown to 20 minutes, 0 seconds.
		m_iTime[0] = 20;
		m_iTime[1] = 0;

		// The heart countdown runs once per second, with the first call after 1 second.
		InvokeRepeating("Thread_Tick", 1.0f, 1f);
	} 
		

	void OnDestroy() //this is called when this script instance is being destroyed
	{
		if (webSocket != null)
		{
			webSocket.Close();
		}
		CancelInvoke("Thread_Tcp_Tick");
	}

	public int Connect()
	{
		m_iGameStartError = 0; 

		// Only the first call after startup or after NetError opens a socket; later calls just
		// report the state. iConnectInfo is still 0 when the first call returns, because only
		// OnWebSocketUnityOpen sets it to 1.
		if (iConnect != 0)
		{
			return (iConnectInfo);
		}

		m_iError = 0;
		iConnect = 1;

		WebSocketConnect();

		return (iConnectInfo);
	}


	public string GetKey()
	{
		return (m_User_key.ToString());
	}

	public void WebSocketConnect()
	{
		// A new socket is made only when there is none or the current one is not open.
		if ((webSocket == null) || (!webSocket.IsOpened()))
		{
			webSocket = new WebSocketUnity(m_WebSocketUrl, this);
			// this line to establish websocket connection for test
			webSocket.Open();
		}
	}



	public void OnWebSocketUnityOpen(string sender)
	{
		Debug.Log("WebSocket connected, " + sender);
		sendingMessage = false;
		receivedMessage = false;
		// Marks the link as up, which also arms the close and error handlers to queue a disconnect
		// packet.
		iConnectInfo = 1;


		// First request after the socket opens, with the codes as written; RecvInfo handles the
		// reply in its S_C_PONG case.
		pNet.PutInit();
		pNet.PutWORD(8);   //S_C_PING
		pNet.PutWORD(8);   //s_version
		Send();
	}

	public void OnWebSocketUnityClose(string reason)
	{
		Debug.Log("WebSocket Close : " + reason);
		sendingMessage = false;
		receivedMessage = false;

		// Close and error can both fire for one disconnect; this check lets only the first of them
		// queue the disconnect packet.
		if (iConnectInfo == 0)
		{
			return;
		}

		iConnectInfo = 0;
		// Builds a local packet in the same format the server uses and queues it. The disconnect
		// then reaches RecvInfo on the main thread, after any data already received. This reuses
		// pNet, so it overwrites any request being assembled at that moment.
		pNet.PutInit();
		pNet.PutWORD(4);   //S_C_PING

		byte[] recbuf;
		recbuf = pNet.PutSize();
		lock (m_receives)
		{
			m_receives.Enqueue(recbuf);
		}
	}


	public void OnWebSocketUnityReceiveMessage(string message)
	{
		// do with message here, data is a text string
		Debug.Log("Received from server : " + message);
		// Text frames only clear the pending-send flag; their content is logged but never parsed.
		if (!sendingMessage)
			return;

		sendingMessage = false;
		receivedMessage = true;
	}

	public void OnWebSocketUnityReceiveDataOnMobile(string base64EncodedData)
	{
		// On mobile, binary frames arrive as base64 text. They are decoded here and handed to the
		// same path as binary frames elsewhere.
		byte[] data = webSocket.decodeBase64String(base64EncodedData);

		OnWebSocketUnityReceiveData(data);
	}

	public void OnWebSocketUnityReceiveData(byte[] data)
	{
		// do with binary data here.
		lock (m_receives)
		{
			m_receives.Enqueue(data);
		}

		sendingMessage = false;
		receivedMessage = true;
	}

	public void OnWebSocketUnityError(string error)
	{
		Debug.LogError("WebSocket Error : " + error);
		sendingMessage = false;
		receivedMessage = false;

		if (iConnectInfo == 0)
		{
			return;
		}

		iConnectInfo = 0;
		pNet.PutInit();
		pNet.PutWORD(4);   //S_C_PING

		byte[] recbuf;
		recbuf = pNet.PutSize();
		lock (m_receives)
		{
			m_receives.Enqueue(recbuf);
		}
	}

	void OnGUI()
	{	
		GUI.Label(new Rect(200, 200,1000, 700), log);
	}

	// Update is called once per frame
	void Update()
	{
		// A server close recorded during play is acted on only after m_iGameStart returns to 0.
		// Until then the queue is left untouched; after that, NetError runs once and the flag is
		// cleared.
		if(m_iGameStart == 0)
		{
			if(m_iGameStartError == 1)
			{
				m_iGameStartError = 0;
				NetError();
				return;
			}
			
		}
		else
		{
			if(m_iGameStartError == 1)
			{
				return;
			}
		}

		// Drains every queued packet in one frame; each RecvInfo call finishes reading its buffer
		// before the next Receive.
		while (true)
		{
			if(iRecvStart == 0)
			{
				return;
			}

			byte[] recbuf;

			recbuf = Receive();
			if (recbuf == null)
			{
				return;
			}


			// Points the shared reader at the buffer, starting 2 bytes in, before RecvInfo reads
			// the command id.
			pNet.GetInit(recbuf, 2);
			RecvInfo();

			recbuf = null;
		}	

	}

	public void Send()
	{
		// Requests made while a server close during play is pending are dropped, not queued.
		if(m_iGameStartError == 1)
		{
			return;
		}

		byte[] sendBytes;

		// PutSize returns the packet assembled since the last PutInit. Send needs a socket already
		// created by WebSocketConnect.
		sendBytes = pNet.PutSize(); //소켓으로 사이즈 보냄

		webSocket.Send(sendBytes);
		sendingMessage = true;
	}


	/// <summary>
	/// Moves the player's best score up the second ranking table. It writes m_HScore into the slot
	/// for the current rank, then swaps name and score with each higher slot that holds a lower
	/// score. Num is not swapped, so it stays positional and gives the new rank. Example: rank 3,
	/// scores 500 and 300 above, best score 400. Slot 2 gets 400 and swaps with slot 1 (300 &lt;
	/// 400), making the rank 2. The loop then stops at slot 0 (500 &gt;= 400).
	/// </summary>
	public void Ranking2Run()
	{
		int jCount;

		// A rank of 0 or below, or above 100, only counts the call; the count tells watchers that
		// a ranking update arrived.
		if(m_iRankingNum2 <= 0)
		{
			m_iRankingNum2Count += 1;
			return;
		}

		if(m_iRankingNum2 <= 100)
		{
			m_Ranking2_Index = m_iRankingNum2 - 1;
			m_Ranking_Info2[m_Ranking2_Index].Socre = m_HScore;
			m_iScore2 = m_HScore;

			if((m_HScore != 0) && (m_Ranking2_Index > 0))
			{
				for(jCount = m_Ranking2_Index - 1; jCount >= 0; jCount--)
				{
					if(m_Ranking_Info2[jCount].Socre >= m_iScore2)
					{
						break;
					}

					string st = m_Ranking_Info2[jCount].NickName;
					ulong vs  = m_Ranking_Info2[jCount].Socre;
					m_Ranking_Info2[jCount].NickName = m_Ranking_Info2[jCount + 1].NickName;
					m_Ranking_Info2[jCount].Socre    = m_Ranking_Info2[jCount + 1].Socre;
					m_Ranking_Info2[jCount + 1].NickName = st;
					m_Ranking_Info2[jCount + 1].Socre    = vs;

					m_iRankingNum2 = m_Ranking_Info2[jCount].Num;
				}
			}

			GameMain pGMain = GameMain.GetInst();
			if(pGMain != null)
			{
				pGMain.Display();
			}
		}
		m_iRankingNum2Count += 1;
	}

	IEnumerator GameEnd_QUIT()
	{
		Application.OpenURL(link);
		yield return null;
	}

	string link = string.Empty;

	/// <summary>
	/// Sets the quit latch, opens the store page for the given package id and switches to the
	/// "Quit" scene.
	/// </summary>
	void UrlError(string id)
	{
		iQUIT = 1;
		link = "market://details?id=" + id;

		StartCoroutine(GameEnd_QUIT());

		Application.LoadLevel("Quit");
	}

	/// <summary>
	/// Tracks progress through the login download chain. It is 1 after user info and rises at the
	/// end of each list. The first ranking list asks for the next list only when this reaches 2.
	/// </summary>
	private int m_iD_USER_INFO = 0;
  	public int m_iLoginType = 0;
 	/// <summary>
 	/// 1 while the socket is open and 0 after close or error; Connect returns it.
 	/// </summary>
 	public int iConnectInfo = 0;         //접속 상황
 	/// <summary>
 	/// Once UrlError sets this, later pong packets are ignored, so the store page opens only once.
 	/// </summary>
 	private int iQUIT = 0;
 
	private void RecvInfo()
	{
		int jCount = 0;
		ushort u16Val;
			
		// Every packet starts with a 16-bit command id, and the fields after it must be read in
		// exactly the order the server wrote them.
		u16Val = pNet.GetWORD();          //PT_ID
		// A read past the buffer or a missing scene object inside any case is caught below, logged
		// and added to the on-screen text; the rest of that packet is skipped.
		try
		{
			switch (u16Val)
			{
			    case (ushort)ENetCommand.S_C_PONG:
					float fVersion  = pNet.GetFloat();
					int   iBundleVersionCode = pNet.GetWORD();

					if(iQUIT == 1)
					{
						return;
					}

					// Either a newer server version number or a newer bundle code sends the player
					// to the store and out of the game.
					if(m_fBundleVersion < fVersion)
					{
						UrlError(m_sPackageName);
						break;	
					}

					if(m_iBundleVersionCode < iBundleVersionCode)
					{
						UrlError(m_sPackageName);
						break;
					}
					break;

				case (ushort)ENetCommand.S_C_REQ_TIME:
					break;

			    case (ushort)ENetCommand.S_C_TCPCLOSE:

					// Outside play this tears down state at once; during play it only sets the
					// flag that Update checks later.
					if(m_iGameStart == 0)
					{
						NetError();
					}
					else
					{
						m_iGameStartError = 1;
					}

					break;
				
			    case (ushort)ENetCommand.S_C_REWARD_HEART:
					int iGetHeart = pNet.GetBYTE();
					if(iGetHeart != 0)
					{
						iGetHeart += 20;    //로컬 표기용
					}

					break;

				case (ushort)ENetCommand.S_C_REWARD_COIN:
					int iGetCoin = pNet.GetBYTE();
					if(iGetCoin != 0)
					{
						iGetCoin += 30;    //로컬 표기용
					}
					break;

				case (ushort)ENetCommand.S_C_JOIN_RESULT:
					int ret = pNet.GetBYTE();  

					Debug.Log("Ret ::" + ret);

					if(ret == 1)
					{
					}
					else
					{
						// Any result other than success clears the saved login type, then shows a
						// message chosen by result code: 0 join failed, 2 nickname taken, 3 no
						// more IDs allowed, 4 ID taken. Other codes show nothing.
						PlayerPrefs.SetInt("LoginType",0);
						pMessageBox = MessageBox.GetInst();

						if(ret == 0)
						pMessageBox.Message("가입 실패습니다");
						else if(ret == 2) //닉네임 중복
						pMessageBox.Message("이미 사용중인 닉네임 입니다");
						else if(ret == 3)
						pMessageBox.Message("더 이상 아이디를 만들 수 없습니다.");
						else if(ret == 4)
						pMessageBox.Message("이미 사용중인 아이디입니다.");
					}
					break;

				case (ushort)ENetCommand.S_C_LOGIN_RESULT:
					pMessageBox = MessageBox.GetInst();
					pLoginMain =  LoginMain.GetInst();
					int iRet   =  pNet.GetBYTE();
					if(iRet == 1)
					{
						pLoginMain.LoginOk();
					}
					else
					{
						PlayerPrefs.SetInt("LoginType",0);
						pMessageBox.Message("아이디 또는 비밀번호가\n 일치하지 않습니다.");
					}
					break;

	    	    case (ushort)ENetCommand.S_C_USER_INFO:
					// Field order must match the server record: key, hearts, money, last month's
					// top score, best score, rank, coins, refill minutes and seconds, then the
					// ranking number used for the local high-score check.
					m_User_key     = pNet.Getint64(); 
			    	m_iHeart       = pNet.Getint(); 
					m_iMoney       = pNet.Getint(); 
					m_iTHighScore  = pNet.Getint64(); 
			    	m_HScore       = pNet.Getint64(); 
					m_iRanking     = pNet.Getint(); 
					m_iCoin        = pNet.Getint();
					m_iTime[0]     = pNet.GetBYTE();
					m_iTime[1]     = pNet.GetBYTE();
					int iRankingNumber = pNet.Getint();

					// Starts the heart countdown and moves to the main scene.
					m_iThread_Tick = 1;

					pScensLoad = ScensLoad.GetInst();
					pScensLoad.MiniGameMain1();

					m_iD_USER_INFO = 1;

					// Starts the download chain with the first ranking list; each list's
					// end-of-list marker requests the next one.
					pNet.PutInit();
					pNet.PutWORD(23); //1차 랭킹
					Send();
					
					pNet.PutInit();
					pNet.PutWORD(24); //2차 랭킹

					pNet.PutInit();
					pNet.PutWORD(25); 


					pNet.PutInit();
					pNet.PutWORD(26); 


					pNet.PutInit();
					pNet.PutWORD(27); 

					pNet.PutInit();
					pNet.PutWORD(39);  //보상금 시간 다시 받아오기
					Send();

					//내 랭킹이 변경 됬다고 판단되면 로컬 내 스코어 삭제 
					string szName = "RankingNumber" + GetKey();
					int iRanking = PlayerPrefs.GetInt(szName);
					if(iRanking != iRankingNumber)
					{//랭킹이 바껴서 로컬 내 하이스코어를 삭제 한다 
						PlayerPrefs.SetInt(szName,iRankingNumber);

						szName = "HighScore" + GetKey();
						PlayerPrefs.SetInt(szName,0);
					}

					szName = "HighScore" + GetKey();
					int  iHighscore = PlayerPrefs.GetInt(szName);
					// If the device holds a higher score than the server, that score is adopted
					// and uploaded. Example: local 1500 and server 1200 set m_HScore to 1500 and
					// send it with command 20. The comparison casts the server score to int.
					if(iHighscore > (int)m_HScore)
					{
						m_HScore = (ulong)iHighscore;	

						pNet.PutInit();
						pNet.PutWORD(20); //S_C_RT_HIGHSCORE
						pNet.Putint64(m_HScore);
						Send();
					}	
		    		break;

				case (ushort)ENetCommand.S_C_RT_HCHECK: //하트 
					m_iHeart = pNet.Getint(); 
					GameMain pGameMain = GameMain.GetInst();
					if(pGameMain!= null)
					{ pGameMain.Display();};

					break;
				
				case (ushort)ENetCommand.S_C_RT_CCHECK: //코인
					m_iCoin = pNet.Getint();
					GameMain pGameM1 = GameMain.GetInst();
					if(pGameM1!= null)
					{ pGameM1.Display();};
					break;

				case (ushort)ENetCommand.S_C_RANKCAL_ACK1: //1차 랭킹
					ulong  iValue64;

					// The first byte is a marker. 255 means there is nothing to load, so the next
					// list is requested at once. 0 means the first packet of a new list, so scores
					// are cleared and writing restarts at slot 0.
					byte bCount = pNet.GetBYTE();

		    		if(bCount == 255)
		    		{
		    			pNet.PutInit();
						pNet.PutWORD(24); 
						Send();
						break;
		    		}

 
					if(bCount == 0)
					{
						for(jCount = 0; jCount < m_Ranking_Info1.Length; jCount++)
						{
							m_Ranking_Info1[jCount].Socre = 0;
						}
					}

					m_iRankingNum1  = pNet.Getint();
					m_iScore1       = pNet.Getint64();
					if(bCount == 0)
						m_Ranking1_Index = 0;


					// Each entry is a 64-bit score followed by a nickname. One below ulong max
					// ends this packet with more to follow, and ulong max ends the list. At most
					// one table length of entries is read per packet.
					for(jCount = 0; jCount < m_Ranking_Info1.Length; jCount++)
					{
						iValue64 = pNet.Getint64();

						if(iValue64 == 0XFFFFFFFFFFFFFFFE)
						{
							break;
						}

				    	if(iValue64 == 0XFFFFFFFFFFFFFFFF)
						{
							m_iD_USER_INFO += 1;
							// Only the first end-of-list after user info moves the chain on; later
							// refreshes from the keep-alive timer do not request the second list
							// again.
							if(m_iD_USER_INFO == 2)
							{					
								pNet.PutInit();
								pNet.PutWORD(24); 
								Send();
							}
							break;
						}
				
						m_Ranking_Info1[m_Ranking1_Index].Num      = m_Ranking1_Index + 1;
						m_Ranking_Info1[m_Ranking1_Index].NickName = pNet.GetString();
						m_Ranking_Info1[m_Ranking1_Index].Socre    = iValue64;


						m_Ranking1_Index += 1;
					}
					// Raised after every packet, so watchers can tell that new data arrived.
					m_iRankingNum1Count += 1;
					break;
				
	        case (ushort)ENetCommand.S_C_RANKCAL_ACK2: //2차 랭킹
					ulong  iCValue64;
					int   iCBadge = 0;
					ulong iCTHighScore;
					byte  bCount1 = pNet.GetBYTE();

					// Read before the 255 check because it precedes the marker-dependent fields in
					// every packet.
					m_iRankingCount = pNet.Getint();

		    		if(bCount1 == 255)
		    		{
		    			pNet.PutInit();
						pNet.PutWORD(25); 
						Send();
						break;
		    		}

					m_iRankingNum2  = pNet.Getint();
					iCTHighScore    = pNet.Getint64();

		    		if(bCount1 == 0)
					{
						for(jCount = 0; jCount < m_Ranking_Info2.Length; jCount++)
						{
							m_Ranking_Info2[jCount].Socre = 0;
						}
					}


		    		// A best score of zero means the player is unranked in this list.
		    		if(iCTHighScore == 0)
		    		{
		    			m_iRankingNum2  = -1;
		    		}
		    	
		    		// The packet's best score replaces both the score used for ranking and the
		    		// stored second-list score.
		    		m_HScore = m_iScore2    = iCTHighScore;    

		    		if(bCount1 == 0)
		    		m_Ranking2_Index = 0;
					for(jCount = 0; jCount < m_Ranking_Info2.Length; jCount++)
					{					
				    	iCValue64 = pNet.Getint64();
						if(iCValue64 == 0XFFFFFFFFFFFFFFFE)
						{
							break;
						}

						// An end marker as the very first entry means the list is empty. The best
						// score is then zeroed on the server and locally, and the player is
						// unranked.
						if(iCValue64 == 0XFFFFFFFFFFFFFFFF)
						{
							if(jCount == 0)
							{
								m_iScore2 = m_HScore = 0;
								m_iRankingNum2 = -1;

								pNet.PutInit();
								pNet.PutWORD(20); 
								pNet.Putint64(m_HScore);
								Send();

								string szName1 = "HighScore" + GetKey();
								PlayerPrefs.SetInt(szName1,(int)m_HScore);
							}

							iCBadge = 1;
							break;
						}
						m_Ranking_Info2[m_Ranking2_Index].Num          = m_Ranking2_Index + 1;

						m_Ranking_Info2[m_Ranking2_Index].NickName     = pNet.GetString();
						m_Ranking_Info2[m_Ranking2_Index].Socre        = iCValue64;

						m_Ranking2_Index += 1;
					}
					
					// After the full list, the chain moves on to the next request, and Ranking2Run
					// places the player's own score in the table.
					if(iCBadge == 1)
					{
						m_iD_USER_INFO += 1;

						//줄 서는 센스!
						pNet.PutInit();
						pNet.PutWORD(25); 
						Send();
						Ranking2Run();
					}

					break;
		        
		    	case (ushort)ENetCommand.S_C_NOTICE: //공지사항
					// Each notice is prefixed by its slot byte. 0 clears all slots before filling
					// slot 0. 254 ends this packet. 255 ends the list, requests the next one and
					// raises m_NoticeCount. A slot beyond the table also stops reading. Filled
					// slots get Num 1.
					for(jCount=0; jCount < m_Notice.Length; jCount++)
					{
		    			byte bNCount = pNet.GetBYTE();
		    			if(bNCount == 0)
		    			{
		    		 		for(int jCount1= 0;jCount1 < m_Notice.Length; jCount1++)
			   	 			{
				    			m_Notice[jCount1].Num = -2;
			    			}
		    			}
		    			if(bNCount == 254)
		    			{
			    			break;
		    			}
		    			if(bNCount == 255)
		    			{
			    			m_iD_USER_INFO += 1;

							pNet.PutInit();
							pNet.PutWORD(26); 
							Send();

			    			m_NoticeCount += 1;
			    			break;
		    			}

		    			if(bNCount >= m_Notice.Length)
		    			{
			    			break;
		    			}

		    			m_Notice[bNCount].Num   = 1;
		    			m_Notice[bNCount].Title = pNet.GetString();
		    			m_Notice[bNCount].Time  = pNet.GetString();
		    			m_Notice[bNCount].Help  = pNet.GetString();
		    		}
		   	 		break;

		    	case (ushort)ENetCommand.S_C_PRESENT: //선물함
		    		// Counts entries in this packet only, because it resets on every gift packet.
		    		m_Present_Count = 0;
					for(jCount=0; jCount < m_Present.Length; jCount++)
					{
		    			byte bNCount = pNet.GetBYTE();
		    			if(bNCount == 0)
		    			{
		    		 		for(int jCount1= 0;jCount1 < m_Present.Length; jCount1++)
			   	 			{
				    			m_Present[jCount1].Num = -2;
			    			}
		    			}

		    			// Marker 253 empties the whole gift box and asks the server for it again.
		    			if(bNCount == 253)
		    			{
		    		 		for(int jCount1= 0;jCount1 < m_Present.Length; jCount1++)
			   	 			{
				    			m_Present[jCount1].Num = -2;
			    			}

				    		pNet.PutInit();
							pNet.PutWORD(27); 
							Send();

				    		break;
		    			}

		    			if(bNCount == 254)
		    			{
			    			break;
		    			}

		    			if(bNCount == 255)
		    			{
			    			m_iD_USER_INFO += 1;

							pNet.PutInit();
							pNet.PutWORD(27); 
							Send();

			    			m_PresentCount += 1;
			    			break;
		    			}
		    			if(bNCount >= m_Present.Length)
		    			{
			    			break;
		    			}

		    			m_Present[bNCount].Num     = 1;
		    			m_Present[bNCount].idx     = pNet.Getint();
		    			m_Present[bNCount].bType   = pNet.GetBYTE();
		    			m_Present[bNCount].bTypeCount = pNet.GetBYTE();
		    			m_Present[bNCount].Help    = pNet.GetString();
		    			m_Present[bNCount].Time    = pNet.GetString();
		    			
		    			m_Present_Count += 1;
		    		}
		   	 		break;
		    	
		    	
		    		
		    	case (ushort)ENetCommand.S_C_CONTACT: //문의하기
					for(jCount=0; jCount < m_Contact.Length; jCount++)
					{
		    			byte bNCount = pNet.GetBYTE();

		    			if(bNCount == 0)
		    			{
		    		 		for(int jCount1= 0;jCount1 < m_Contact.Length; jCount1++)
			   	 			{
				    			m_Contact[jCount1].Num = -2;
			    			}
		    			}

		    			if(bNCount == 254)
		    			{
			    			break;
		    			}

		    			// The end marker for inquiries only raises the counter; no further request
		    			// follows.
		    			if(bNCount == 255)
		    			{
			    			m_ContactCount += 1;
			    			break;
		    			}

		    			if(bNCount >= m_Contact.Length)
		    			{
			    			break;
		    			}

		    			m_Contact[bNCount].Num     = 1;
		    			m_Contact[bNCount].Title   = pNet.GetString();
		    			m_Contact[bNCount].Time    = pNet.GetString();
		    			m_Contact[bNCount].Help    = pNet.GetString();
		    			m_Contact[bNCount].RetHelp = pNet.GetString();
		    		}
		   	 		break;

		    	case (ushort)ENetCommand.S_C_DOWNLOAD_ACK: //선물 PNG 이미지


					pGiftCard          = GiftCard.GetInst();
		    		m_PNG_Filename     = pNet.GetString(); 
					// The announced total size sets the buffer size, and a negative size throws
					// and is caught below. Chunks are then requested with command 34.
					m_iLoadFilesSize   = pNet.Getint();	//총 크기

					m_Bytes_PNG = new byte[m_iLoadFilesSize];
					
					pNet.PutInit();
					pNet.PutWORD(34); 
					Send();

					if(pGiftCard != null)
					{
			    		pGiftCard.Load_Ba(m_iLoadFilesSize,0);
					}

					break;
		    	
		    	case (ushort)ENetCommand.S_C_DATA_DOWNLOAD_ACK:
					byte loadBit0   = 0;
					int memoryinfo0 = 0;
					int iBytes0     = 0;

					loadBit0   = pNet.GetBYTE();
					memoryinfo0 = pNet.Getint();
					iBytes0     = pNet.Getint();
					// Each chunk carries a more-data flag, a write offset and a byte count; chunks
					// that would fall outside the buffer are dropped. Example: with a 1000-byte
					// buffer, 400 bytes at offset 600 fit, but 500 bytes at that offset are
					// rejected.
					if(m_Bytes_PNG == null || memoryinfo0 < 0 || iBytes0 < 0 || iBytes0 > m_Bytes_PNG.Length - memoryinfo0)
					{
						break;
					}
					pNet.Getmemcpy(m_Bytes_PNG,memoryinfo0,iBytes0); 

					if(pGiftCard != null)
					{
			    		pGiftCard.Load_Ba(m_iLoadFilesSize,memoryinfo0);
					}

					// Flag 1 asks for the next chunk. Any other value means the image is complete,
					// and it is saved under a timestamp name.
					if(loadBit0 == 1)
					{
						pNet.PutInit();
						pNet.PutWORD(34); //
						Send();
					}
					else
					{
						string now0 = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
						string myFilename0 = now0 + ".png";

						string myFolderLocation0    = "/storage/emulated/0/DCIM/RankingGame/";
						string myScreenshotLocation0  = myFolderLocation0 + myFilename0;

						if(!Directory.Exists(myFolderLocation0))
						{
							Directory.CreateDirectory(myFolderLocation0);
						}

						try
						{
							CRawImage pCIMGInst = CRawImage.GetInst();
							File.WriteAllBytes(myScreenshotLocation0, m_Bytes_PNG);
						}
						catch(Exception)
						{
							break;	// not saved: no gallery scan and no SaveOk
						}

						//여기서부터 갤러리에 저장하는 코드
						AndroidJavaClass classPlayer0 = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
						AndroidJavaObject objActivity0 = classPlayer0.GetStatic<AndroidJavaObject> ("currentActivity");

						AndroidJavaClass classUri0 = new AndroidJavaClass ("android.net.Uri");
						AndroidJavaObject objIntent0 = new AndroidJavaObject ("android.content.Intent", new object[2]{ "android.intent.action.MEDIA_SCANNER_SCAN_FILE", 
								classUri0.CallStatic<AndroidJavaObject> ("parse", "file://" + myScreenshotLocation0) });
					
						objActivity0.Call ("sendBroadcast", objIntent0);

						pGiftCard = GiftCard.GetInst();
						if(pGiftCard != null)
						{
							pGiftCard.SaveOk(); //다운 오류가 발생하지 않았다
						}
					}

					break;
					
			    case (ushort)ENetCommand.S_C_PAYMENT_INFO: 

					break;

				case (ushort)ENetCommand.S_C_REQ_WEEK_RANK:
					// Seconds until the weekly reward, which Thread_Tick counts down once per
					// second, followed by the compensation value.
					m_iRewardTime     = pNet.Getint(); 
		    		m_iCompensation     = pNet.Getint(); 
					break;
					
			    default:
					Debug.Log("default RecvInfo " + u16Val);
					break;
		    }
		}
		catch(Exception)
		{
			Debug.Log("Error :: " + u16Val);
			log =  log + "Error " +u16Val.ToString();
		}		
	}
   
	private void Thread_Tcp_Tick()
	{
		// Skipped until Connect has run.
		if (iConnect == 0)
        {
            return;
        }

  	    pNet.PutInit();
		pNet.PutWORD(9);  
		pNet.PutWORD((ushort)9); 
		Send (); //PT_ID
		m_iTcp_Tick += 1;

		// The counter runs from 1 to 7, so every seventh tick (about every 70 seconds) also
		// refreshes the reward time and restarts the ranking download chain.
		if (m_iTcp_Tick > 6)
		{
			m_iTcp_Tick = 0;

			// 주 1회 받는 메시지 (주간 랭킹 보상 안내 시간!)
			pNet.PutInit();
			pNet.PutWORD(39);  
			Send ();

			pNet.PutInit();
			pNet.PutWORD(23);  
			Send ();
		}
	}

	private void NetError()
	{
		 // Runs once per connection. iConnect 0 means the disconnect was already handled, and
		 // resetting it here lets the next Connect open a new socket.
		 if (iConnect == 0)
         {
             return;
         }


		Debug.Log ("Connect Error");

		 iConnect = 0;

		 m_iNonIncentiveAd = 0;

		 // Same reset as Start, so a new login begins with empty tables and a full 20:00
		 // countdown.
		 for (int jCount = 0; jCount < m_Ranking_Info1.Length; jCount++)
		 {
		 	 m_Ranking_Info1[jCount].Num = -2;
			 m_Ranking_Info1[jCount].NickName = string.Empty;
			 m_Ranking_Info1[jCount].Socre = 0;

		 	 m_Ranking_Info2[jCount].Num = -2;
			 m_Ranking_Info2[jCount].NickName = string.Empty;
			 m_Ranking_Info2[jCount].Socre = 0;
		 }

		 for (int jCount = 0; jCount < m_Notice.Length; jCount++)
		 {
		 	 m_Notice[jCount].Num = -2;
		 }

		 for (int jCount = 0; jCount < m_Present.Length; jCount++)
		 {
		 	 m_Present[jCount].Num = -2;
		 }

		 for (int jCount = 0; jCount < m_Contact.Length; jCount++)
		 {
		 	 m_Contact[jCount].Num = -2;
		 }

     	 m_szLoginId = string.Empty;

		 m_iRankingNum1 = -2;
		 m_iRankingNum2 = -2;

		 m_iTime[0] = 20;
		 m_iTime[1] = 0;

		 m_iThread_Tick = 0; //스레드 동작 

		 pScensLoad = ScensLoad.GetInst();
		 pScensLoad.MiniGameMain();
	}

	private void Thread_Tick()
  	{
		// The reward countdown runs regardless of hearts or login state.
		if(m_iRewardTime > 0)
		{
	  		m_iRewardTime--;
		}


  		// With 5 or more hearts the refill clock stays at 20:00 and shows no text. This check
  		// comes before the login check, so it also applies before user info arrives.
  		if (m_iHeart >= 5)
		{
  			m_iTime[0] = 20;
  			m_iTime[1] = 0;
  			m_TimeText = string.Empty;
    		return;
  		}

  		if(m_iThread_Tick == 0)
		{
  			return;
		}

  		// Seconds count down and, once below 0, wrap to 59 while a minute is taken off. When
  		// minutes reach 0, a heart is added, the server is told with command 29 and the clock
  		// resets. Starting from 20:00, it takes 1140 ticks to reach 01:00 and one more to award
  		// the heart.
  		m_iTime[1]--;

  		if(m_iTime[1] < 0)
  		{
  			m_iTime[1] = 59;
  			m_iTime[0]--;

  			if(m_iTime[0] <= 0)
  			{
  				m_iHeart++;

	        	pNet.PutInit();
       			pNet.PutWORD(29);  			
				Send (); //PT_ID

  				m_iTime[0] = 20;
  				m_iTime[1] = 0;
  			}
  		}
  		String s;
  		String m;

  		m = m_iTime[1].ToString ("00");
  		m = m.Replace (".", ":");

  		// The "00:" format pads minutes to two digits and appends a colon, so 5 minutes and 7
  		// seconds shows as "05:07".
  		s = string.Empty + m_iTime[0].ToString ("00:");
  		s = s.Replace (".", ":");

  		m_TimeText = s + m;
  	}
  

	/// <summary>
	/// Waiting for end of frame lets rendering finish first. The downloaded bytes are decoded into
	/// a texture (LoadImage replaces the screen-sized dimensions with the image's own), re-encoded
	/// as PNG, written to the gallery folder under a timestamp name and then media-scanned.
	/// </summary>
	IEnumerator __UploadPNG() 
	{
		// We should only read the screen buffer after rendering is complete
		yield return new WaitForEndOfFrame();

		string date = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
		string myFilename = date + ".png";

		int width  = Screen.width;
		int height = Screen.height;

		Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		tex.LoadImage (m_Bytes_PNG); 
		tex.Apply();

		// Encode texture into PNG
		byte[] bytes = tex.EncodeToPNG();
		Destroy(tex);

		//잠시 사용한 경로
		string myDefaultLocation = Application.persistentDataPath + "/" + myFilename;

		//바꾸고 자 하는 경로
		string myFolderLocation = "/storage/emulated/0/DCIM/RankingGame/";
		string myScreenshotLocation = myFolderLocation + myFilename;
	

		// 바꾸고자 하는 경로가 없으면 
		if(!Directory.Exists(myFolderLocation)) 
		{ 
			//directory를 위한 폴더를 할당 해준다
			Directory.CreateDirectory(myFolderLocation);
		} 

		// Save Location
		File.WriteAllBytes(myScreenshotLocation, bytes);

		// Image will be scanned by Media Scanner so that it will be available to user in the Gallery

		AndroidJavaClass classPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject objActivity = classPlayer.GetStatic<AndroidJavaObject> ("currentActivity");

		AndroidJavaClass classUri = new AndroidJavaClass ("android.net.Uri");
		AndroidJavaObject objIntent = new AndroidJavaObject ("android.content.Intent", new object[2]{ "android.intent.action.MEDIA_SCANNER_SCAN_FILE", classUri.CallStatic<AndroidJavaObject> ("parse", "file://" + myScreenshotLocation) });
					
		objActivity.Call ("sendBroadcast", objIntent);
	}
	

	//유니티 상에서 호출시
	IEnumerator TakeScreenshot(string screen_path)
   	{
		// ReadPixels copies from the current render target, which holds the finished frame only
		// after WaitForEndOfFrame.
		yield return new WaitForEndOfFrame();

		int width  = Screen.width;
		int height = Screen.height;

		Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		tex.Apply();

		// Encode texture into PNG
		byte[] bytes = tex.EncodeToPNG();
		Destroy(tex);

		File.WriteAllBytes(screen_path, bytes);
		Debug.Log("Screenshot (" + screen_path + ") saved!");
    }
 
 	// WAIT
   	IEnumerator Save_PNG() 
   	{
		// Wait till the last possible moment before screen rendering to hide the UI
		yield return new WaitForEndOfFrame();

		string myFolderLocation = "/storage/emulated/0/DCIM/RankingGame/";
		// Uses the file name the server sent in the download header.
		string myScreenshotLocation = myFolderLocation + m_PNG_Filename;

		// 바꾸고자 하는 경로가 없으면 
		if(!Directory.Exists (myFolderLocation)) { 
			//directory를 위한 폴더를 할당 해준다
			Directory.CreateDirectory(myFolderLocation);
		} 

		try
		{
			// Save Location
			File.WriteAllBytes (myScreenshotLocation, m_Bytes_PNG);
		}
		catch(Exception e)
		{
			pDebugTest = DebugTest.GetInst();
			Debug.LogException(e);
			log = log + e;

			pDebugTest.Text(myScreenshotLocation + m_Bytes_PNG.Length.ToString());
		}

		// The buffer is released and SaveOk is called whether or not the write succeeded.
		m_Bytes_PNG = null;
		pGiftCard = GiftCard.GetInst();
		if(pGiftCard != null)
		{
			pGiftCard.SaveOk(); //다운 오류가 발생하지 않았다
		}
	}

} // class
