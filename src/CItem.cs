/*
 * Fills one ranking row. It first hides every badge object and clears all three texts. It then
 * shows badge 0, 1 or 2 for ranks 1 to 3, or writes the rank number for rank 4 and up. Finally it
 * sets the nickname and score text.
 */
using UnityEngine;

using UnityEngine.UI;

public class CItem : MonoBehaviour
{
    public GameObject[] oNum;

    public Text m_iRanking;
    public Text m_NickName;
    public Text m_Socre;

    public void ListInfo(int in_Num, string in_NickName, string in_Socre)
    {
        for (int i = 0; i < oNum.Length; ++i)
        {
            oNum[i].SetActive(false);
        }

        m_iRanking.text = string.Empty;
        m_NickName.text = string.Empty;
        m_Socre.text = string.Empty;

        if (in_Num == 1)
        {
            oNum[0].SetActive(true);
        }
        if (in_Num == 2)
        {
            oNum[1].SetActive(true);
        }
        if (in_Num == 3)
        {
            oNum[2].SetActive(true);
        }
        // A rank of 0 or less shows neither a badge nor a number. For example, rank 5 writes "5",
        // and rank 2 activates only oNum[1], so oNum needs at least three entries.
        if (in_Num >= 4)
        {
            m_iRanking.text = in_Num.ToString();
        }

        m_NickName.text = in_NickName;

        m_Socre.text = in_Socre;

    }

    public void butten_size()
    {
        // Resets this row's RectTransform to a fixed 940 by 537 size.
        var rect = gameObject.GetComponent(typeof(RectTransform)) as RectTransform;

        //지정된 크기로 복구 시키기
        rect.sizeDelta = new Vector2(940.0f, 537.0f);
    }
}
