using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 알림 창, 게임 종료
/// </summary>
public class MessageBox : MonoBehaviour
{
	private static MessageBox inst = null;

	public GameObject oPopup;	// 알림 창 (처음엔 꺼둔다)
	public Text m_Text;

	void Awake()
	{
		inst = this;
	}

	public static MessageBox GetInst()
	{
		return inst;
	}

	public void Message(string text)
	{
		m_Text.text = text;
		oPopup.SetActive(true);
	}

	public void Butten_Ok()
	{
		oPopup.SetActive(false);
	}

	public void GameEnd()
	{
		Application.LoadLevel("Quit");
	}
}
