/*
 * Drives the login screen. The login and join buttons copy the typed id and password into
 * NetManager, write a request into pNet's shared send buffer and send it through NetManager.
 * LoginOk records the login after a success answer, and On shows at most one window.
 */
using UnityEngine;
using UnityEngine.UI;

using Netdll;

/// <summary>
/// 로그인 화면: 로그인, 가입, 종료 창
/// </summary>
public class LoginMain : MonoBehaviour
{
	private static LoginMain inst = null;

	public InputField m_IdInput;		// 아이디
	public InputField m_PasswordInput;	// 비밀번호
	public InputField m_NickNameInput;	// 닉네임 (가입)

	[Header("0: 종료 창")]
	public GameObject[] oMenu;

	NetManager pNetManager;

	void Awake()
	{
		inst = this;
	}

	public static LoginMain GetInst()
	{
		return inst;
	}

	void Start()
	{
		pNetManager = NetManager.GetInst();
		On(-1);	// 메뉴 모두 닫기
	}

	public void Butten_Login()
	{
		pNetManager = NetManager.GetInst();
		pNetManager.szId = m_IdInput.text;
		pNetManager.szPassword = m_PasswordInput.text;

		// PutInit must come first to reset the shared buffer; the server reads id, then password,
		// in this order.
		pNet.PutInit();
		pNet.PutWORD((ushort)ePlayerToken.mPACKET_LOGIN_C2S);
		pNet.PutStrcpy(pNetManager.szId);
		pNet.PutStrcpy(pNetManager.szPassword);
		pNetManager.Send();
	}

	public void Butten_Join()
	{
		pNetManager = NetManager.GetInst();
		pNetManager.szId = m_IdInput.text;
		pNetManager.szPassword = m_PasswordInput.text;

		pNet.PutInit();
		pNet.PutWORD((ushort)ePlayerToken.mPACKET_JOIN_C2S);
		pNet.PutStrcpy(pNetManager.szId);
		pNet.PutStrcpy(pNetManager.szPassword);
		// Join adds the nickname as a third string after id and password.
		pNet.PutStrcpy(m_NickNameInput.text);
		pNetManager.Send();
	}

	// 로그인 성공 (S_C_LOGIN_RESULT 1), 유저 정보는 S_C_USER_INFO 로 온다
	public void LoginOk()
	{
		pNetManager = NetManager.GetInst();
		pNetManager.m_szLoginId = pNetManager.szId;
		pNetManager.m_iLoginType = 1;	// 0:비로긴 1:로그인
		// Also saved in PlayerPrefs so the login type survives a restart.
		PlayerPrefs.SetInt("LoginType", 1);
	}

	// n 번 메뉴만 보이기 (0: 종료 창)
	public void On(int n)
	{
		for (int i = 0; i < oMenu.Length; i++)
		{
			// Only index n is turned on, so On(-1) from Start hides every window.
			oMenu[i].SetActive(i == n);
		}
	}

	public void Butten_ExitYes()
	{
		MessageBox.GetInst().GameEnd();
	}

	public void Butten_ExitNo()
	{
		oMenu[0].SetActive(false);
	}
}
