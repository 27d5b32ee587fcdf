/*
 * Displays one entry with title, time and help text, and toggles it between a collapsed and an
 * expanded layout. Start hides Size and Help so the entry begins collapsed. butten_Hsize expands
 * the rect to 940x537, hides HSize and shows Size and Help. butten_size shrinks it back to 940x216
 * and reverses those three objects.
 */
using UnityEngine;

using UnityEngine.UI;

public class CPop : MonoBehaviour
{
    public Text m_Title;
    public Text m_Time;
    public Text m_Help;
    public GameObject HSize;
    public GameObject Size;
    public GameObject Help;

    void Start()
    {
        Size.SetActive(false);
        Help.SetActive(false);
    }

    public void ListInfo(string in_Title, string in_Time, string in_Help)
    {
        m_Title.text = string.Empty;
        m_Time.text = string.Empty;
        m_Help.text = string.Empty;

        // Whatever text was shown before is replaced.
        m_Title.text = in_Title;
        m_Time.text = in_Time;
        m_Help.text = in_Help;
    }

    public void butten_Hsize()
    {
        var rect = gameObject.GetComponent(typeof(RectTransform)) as RectTransform;

        //지정된 크기로 복구 시키기
        rect.sizeDelta = new Vector2(940.0f, 537.0f);

        HSize.SetActive(false);
        Size.SetActive(true);
        Help.SetActive(true);
    }

    public void butten_size()
    {
        var rect = gameObject.GetComponent(typeof(RectTransform)) as RectTransform;

        //지정된 크기로 복구 시키기
        rect.sizeDelta = new Vector2(940.0f, 216.0f);

        HSize.SetActive(true);
        Size.SetActive(false);
        Help.SetActive(false);
    }
}
