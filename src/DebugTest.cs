/*
 * Shows debug text in one UI Text through a static instance set by whichever DebugTest ran Awake
 * last.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 디버그 문자 표시
/// </summary>
public class DebugTest : MonoBehaviour
{
	private static DebugTest inst = null;

	public Text m_Text;

	void Awake()
	{
		inst = this;
	}

	public static DebugTest GetInst()
	{
		return inst;
	}

	public void Text(string text)
	{
		m_Text.text = text;
	}
}
