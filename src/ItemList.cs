/*
 * Builds and refreshes a ranking board of CItem rows from one of two NetManager ranking arrays,
 * chosen by m_RankingNum. Start and each Update call Ranking1 or Ranking2, which redraw only when
 * that array's change counter differs from m_iAuto. A redraw fills rows for entries with positive
 * Num and hides rows whose score is zero. It then shows the player's own rank and formatted score.
 * ListInfo creates a prefab row for each index on first use and caches it in pCItem.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemList : MonoBehaviour
{
    static ItemList inst = null;

    [SerializeField]
    private RectTransform prefab;

    public Text m_RankingText;
    public Text m_HScoreText;    // 기록 점수

    [Header("1 : 1차 랭킹 / 2 : 2차 랭킹")]
    public int m_RankingNum;    // 몇차 랭킹인지?

    public ulong m_iScore;

    /// <summary>
    /// Stays -2 until a redraw copies NetManager's rank. Any value of 0 or less hides the player's
    /// rank line.
    /// </summary>
    public int m_iRankingNum = -2;    // 순위
    /// <summary>
    /// Indexed by ranking-array position, so each ranking array must hold at most 100 entries.
    /// </summary>
    public CItem[] pCItem = new CItem[100];

    private NetManager pNetManager;
    private ScensLoad pScensLoad;
    /// <summary>
    /// The change counter last drawn. Starting at 0 means a counter still at 0 draws nothing.
    /// </summary>
    int m_iAuto;

    void Awake()
    {
        inst = this;
    }

    void Start()
    {
        pNetManager = NetManager.GetInst();
        pScensLoad = ScensLoad.GetInst();

        m_iRankingNum = -2;

        if (m_RankingNum == 1)
        {
            Ranking1();
        }
        if(m_RankingNum == 2)
        {
            Ranking2();
        }
    }

    public static ItemList GetInst()
    {
        return inst;
    }

    // 랭킹1
    public void Ranking1()
    {
        int i = 0;

        // No blanking pass runs here, so a row whose entry's Num drops to 0 keeps its old contents
        // and visibility.
        if (m_iAuto != pNetManager.m_iRankingNum1Count)
        {
            for (i = 0; i < pNetManager.m_Ranking_Info1.Length; ++i)
            {
                int iNum = pNetManager.m_Ranking_Info1[i].Num;

                if (iNum > 0)
                {
                    // The last argument is a visibility flag. A score of 0 passes 0, and ListInfo
                    // then hides the row.
                    if (pNetManager.m_Ranking_Info1[i].Socre != 0)
                    {
                        ListInfo(i, 
                            iNum, 
                            pNetManager.m_Ranking_Info1[i].NickName, 
                            pScensLoad.Comma64(pNetManager.m_Ranking_Info1[i].Socre),
                        1);
                    }
                    else
                    {
                        ListInfo(i, iNum, pNetManager.m_Ranking_Info1[i].NickName, pScensLoad.Comma64(pNetManager.m_Ranking_Info1[i].Socre), 0);
                    }
                }
            }

            m_iRankingNum = pNetManager.m_iRankingNum1;
            m_iScore = pNetManager.m_iScore1;

            // The player's own line shows only when the score is nonzero and the rank is positive.
            // For example, score 12000 at rank 3 shows "3등" and Comma64's formatting of 12000.
            if (m_iScore == 0)
            {
                m_RankingText.text = string.Empty;
                m_HScoreText.text = string.Empty;
            }
            else
            {
                if (m_iRankingNum <= 0)
                {
                    m_RankingText.text = string.Empty;
                    m_HScoreText.text = string.Empty;
                }
                else
                {
                    m_RankingText.text = m_iRankingNum.ToString() + "등";
                    m_HScoreText.text = pScensLoad.Comma64(m_iScore);
                }
            }

            // The counter is stored after the labels are set, so later frames skip all work until
            // NetManager changes it.
            m_iAuto = pNetManager.m_iRankingNum1Count;
        }
    }

    // 랭킹2
    public void Ranking2()
    {
        int i = 0;

        pNetManager = NetManager.GetInst();
        if (m_iAuto != pNetManager.m_iRankingNum2Count)
        {
            for (i = 0; i < pNetManager.m_Ranking_Info2.Length; ++i)
            {
                int iNum = pNetManager.m_Ranking_Info2[i].Num;

                if (iNum > 0)
                {
                    if (pNetManager.m_Ranking_Info2[i].Socre != 0)
                    {
                        ListInfo(i,
                            iNum,
                            pNetManager.m_Ranking_Info2[i].NickName,
                            pScensLoad.Comma64(pNetManager.m_Ranking_Info2[i].Socre),
                        1);
                    }
                    else
                    {
                        ListInfo(i, iNum, pNetManager.m_Ranking_Info2[i].NickName, pScensLoad.Comma64(pNetManager.m_Ranking_Info2[i].Socre), 0);
                    }
                }
            }

            m_iRankingNum = pNetManager.m_iRankingNum2;
            m_iScore = pNetManager.m_iScore2;

            if (m_iScore == 0)
            {
                m_RankingText.text = string.Empty;
                m_HScoreText.text = string.Empty;
            }
            else
            {
                if (m_iRankingNum <= 0)
                {
                    m_RankingText.text = string.Empty;
                    m_HScoreText.text = string.Empty;
                }
                else
                {
                    m_RankingText.text = m_iRankingNum.ToString() + "등";
                    m_HScoreText.text = pScensLoad.Comma64(m_iScore);
                }
            }

            m_iAuto = pNetManager.m_iRankingNum2Count;
        }
    }

    public void ListInfo(int i, int in_Num, string in_NickName, string in_Socre, int iSocre)
    {
        // 랭킹
        if (pCItem[i] == null)
        {
            // Rows are created here even for empty nicknames, because no title check guards
            // creation.
            RectTransform rt = Instantiate<RectTransform>(prefab);    // 원본을 매개변수로 넘김
            rt.SetParent(this.transform, false);                    // UnitySelectList/Content를 parent로 설정 
            CItem listinfo = rt.GetComponentInChildren<CItem>();
            listinfo.ListInfo(in_Num, in_NickName, in_Socre);

            pCItem[i] = listinfo;
        }
        else
        {
            pCItem[i].ListInfo(in_Num, in_NickName, in_Socre);
        }
        //---
        if(iSocre == 0)
        {
            // The row is hidden but stays in pCItem, so a later nonzero score reactivates the same
            // object.
            pCItem[i].gameObject.SetActive(false);
        }
        else
        {
            pCItem[i].gameObject.SetActive(true);
        }
    }

    void Update()
    {
        // Skips refreshing while no NetManager reference has been obtained.
        if(pNetManager == null)
        {
            return;
        }

        // Only values 1 and 2 select a board. Any other value leaves the list untouched.
        if(m_RankingNum == 1)
        {
            Ranking1();
        }
        if (m_RankingNum == 2)
        {
            Ranking2();
        }
    }
}
