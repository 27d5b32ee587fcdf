/*
 * Displays one inquiry entry with title, time, question and reply text, and toggles it between a
 * collapsed layout 140 high and an expanded one. ListInfo chooses which toggle button is visible
 * from whether a reply exists, then collapses the entry. L_butten and LX_butten flip iCount
 * between 0 and 1. The first expands to 320 showing only the Help objects, the second expands to
 * 520 also showing the RetHelp objects, and a second press collapses either one.
 */
using UnityEngine;

using UnityEngine.UI;

public class Contact1_1 : MonoBehaviour
{
    // 문의내역
    public Text m_Title;
    public Text m_Time;
    public Text m_Help;
    public Text m_RetHelp;

    public GameObject HelpButten;
    public GameObject RetHelpButten;

    public GameObject[] Help;
    public GameObject[] RetHelp;

    /// <summary>
    /// 0 means collapsed and 1 means expanded. Both toggle handlers share this value, and ListInfo
    /// resets it to 0.
    /// </summary>
    int iCount;

    //----------------------

    void Start()
    {
        // Help and RetHelp must each hold at least two objects. All four start hidden.
        Help[0].SetActive(false);
        Help[1].SetActive(false);
        RetHelp[0].SetActive(false);
        RetHelp[1].SetActive(false);
    }

    public void ListInfo(string in_Title, string in_Time, string in_Help, string in_RetHelp)
    {
        m_Title.text = string.Empty;
        m_Time.text = string.Empty;
        m_Help.text = string.Empty;
        m_RetHelp.text = string.Empty;

        m_Title.text = in_Title;
        m_Time.text = in_Time;
        m_Help.text = in_Help;
        m_RetHelp.text = in_RetHelp;

        //---
        if (in_RetHelp.Length >= 1)
        {
            // Reached when the reply has at least one character, so only the reply toggle button
            // is offered.
            HelpButten.SetActive(false);
            RetHelpButten.SetActive(true);
        }
        else
        {
            // An empty reply offers only the plain toggle button.
            HelpButten.SetActive(true);
            RetHelpButten.SetActive(false);
        }
        //--- 접힌 상태로
        iCount = 0;
        // Every data refresh collapses the entry, so an expanded row folds whenever new data is
        // applied.
        butten_size();
    }

    //--- 문의사항 답변X
    public void butten_Hsize()
    {
        var rect = gameObject.GetComponent(typeof(RectTransform)) as RectTransform;

        //지정된 크기로 복구 시키기
        rect.sizeDelta = new Vector2(980.0f, 320.0f);

        Help[0].SetActive(true);
        Help[1].SetActive(true);
        RetHelp[0].SetActive(false);
        RetHelp[1].SetActive(false);
    }

    //--- 문의사항 답변O
    public void butten_Lxsize()
    {
        var rect = gameObject.GetComponent(typeof(RectTransform)) as RectTransform;

        //지정된 크기로 복구 시키기
        rect.sizeDelta = new Vector2(980.0f, 520.0f);

        Help[0].SetActive(true);
        Help[1].SetActive(true);
        RetHelp[0].SetActive(true);
        RetHelp[1].SetActive(true);
    }

    //---
    public void butten_size()
    {
        var rect = gameObject.GetComponent(typeof(RectTransform)) as RectTransform;

        //지정된 크기로 복구 시키기
        rect.sizeDelta = new Vector2(980.0f, 140.0f);

        Help[0].SetActive(false);
        Help[1].SetActive(false);
        RetHelp[0].SetActive(false);
        RetHelp[1].SetActive(false);
    }

    public void L_butten()
    {
        if(iCount == 0)
        {
            iCount = 1;
            butten_Hsize();
        }
        else
        {
            iCount = 0;
            butten_size();
        }
    }
    public void LX_butten()
    {
        if (iCount == 0)
        {
            iCount = 1;
            butten_Lxsize();
        }
        else
        {
            iCount = 0;
            butten_size();
        }
    }
}
