/*
 * Builds and refreshes a list of CPop rows from one of three NetManager arrays, chosen by m_iType.
 * Start and every Update call the matching PopList method. That method only does work when the
 * array's change counter differs from m_iAuto: it blanks every slot, then fills the slots whose
 * Num is positive. ListInfo instantiates a prefab row for a slot index the first time a non-empty
 * title arrives and caches its CPop in pCPop. Later refreshes reuse that row.
 */
using UnityEngine;

public class CPopList : MonoBehaviour
{
    private static CPopList inst = null;
    [SerializeField]
    public RectTransform prefab;
    /// <summary>
    /// Value 3 is also handled and reads the contact array.
    /// </summary>
    [Header("1 : 공지 사항  / 2 : 선물함 ")]
    public int m_iType;

    /// <summary>
    /// The change counter this list last rendered. It starts at 0, so a source whose counter is
    /// still 0 is never drawn.
    /// </summary>
    int m_iAuto;
    /// <summary>
    /// Slots are indexed by source-array position, so each source array must hold at most 100
    /// entries.
    /// </summary>
    public CPop[] pCPop = new CPop[100];

    private NetManager pNetManager;

    private void Awake()
    {
        inst = this;
    }

    void Start()
    {
        pNetManager = NetManager.GetInst();

        if (m_iType == 1)
        {
            PopList1();
        }
        if (m_iType == 2)
        {
            PopList2();
        }
        if (m_iType == 3)
        {
            PopList3();
        }
    }

    public static CPopList GetInst()
    {
        return inst;
    }

    public void PopList1()
    {
        int i = 0;

        pNetManager = NetManager.GetInst();
        if (m_iAuto != pNetManager.m_NoticeCount)
        {
            // Blanking first clears rows whose entry no longer has a positive Num. Because
            // blanking passes empty titles, it never creates new rows.
            for (i = 0; i < pNetManager.m_Notice.Length; ++i)
            {
                ListInfo(i, string.Empty, string.Empty, string.Empty);
            }

            for (i = 0; i < pNetManager.m_Notice.Length; ++i)
            {
                int iNum = pNetManager.m_Notice[i].Num;

                // Entries with Num of zero or less stay blank. For example, Num 0 at index 3
                // leaves row 3 empty after the blanking pass.
                if (iNum > 0)
                {
                    ListInfo(i, pNetManager.m_Notice[i].Title, pNetManager.m_Notice[i].Time, 
                        pNetManager.m_Notice[i].Help);
                }
            }

            // The counter is recorded only after both passes, so later frames skip all work until
            // NetManager changes it.
            m_iAuto = pNetManager.m_NoticeCount;
        }
    }

    public void PopList2()
    {
        int i = 0;

        pNetManager = NetManager.GetInst();
        if (m_iAuto != pNetManager.m_PresentCount)
        {
            for (i = 0; i < pNetManager.m_Present.Length; ++i)
            {
                ListInfo(i, string.Empty, string.Empty, string.Empty);
            }
            for (i = 0; i < pNetManager.m_Present.Length; ++i)
            {
                int iNum = pNetManager.m_Present[i].Num;
                if (iNum > 0)
                {
                    ListInfo(i, pNetManager.m_Present[i].Title, pNetManager.m_Present[i].Time, pNetManager.m_Present[i].Help);
                }
            }

            m_iAuto = pNetManager.m_PresentCount;
        }
    }

    public void PopList3()
    {
        int i = 0;

        pNetManager = NetManager.GetInst();
        if (m_iAuto != pNetManager.m_ContactCount)
        {
            for (i = 0; i < pNetManager.m_Contact.Length; ++i)
            {
                ListInfo(i, string.Empty, string.Empty, string.Empty);
            }

            for (i = 0; i < pNetManager.m_Contact.Length; ++i)
            {
                int iNum = pNetManager.m_Contact[i].Num;

                if (iNum > 0)
                {
                    ListInfo(i, pNetManager.m_Contact[i].Title, pNetManager.m_Contact[i].Time, pNetManager.m_Contact[i].Help);
                }
            }

            m_iAuto = pNetManager.m_ContactCount;
        }
    }

    public void ListInfo(int i, string in_Title, string in_Time, string in_Help)
    {
        //---
        if (pCPop[i] == null)
        {
            // An empty title never creates a row, so blanking only touches rows that already
            // exist.
            if (in_Title.Length == 0)
            {
                return;
            }

            RectTransform rt = Instantiate<RectTransform>(prefab);    // 원본을 매개변수로 넘김
            rt.SetParent(this.transform, false);                    // UnitySelectList/Content를 parent로 설정 
            // Searches the prefab root and its children for the CPop.
            CPop listinfo = rt.GetComponentInChildren<CPop>();

            pCPop[i] = listinfo;

            listinfo.ListInfo(in_Title, in_Time, in_Help);
        }
        else
        {
            pCPop[i].ListInfo(in_Title, in_Time, in_Help);
        }
        //---
    }

    // Update is called once per frame
    void Update()
    {
        // Polls every frame. The counter check inside each PopList method skips the row work when
        // nothing has changed.
        if (m_iType == 1)
        {
            PopList1();
        }
        if (m_iType == 2)
        {
            PopList2();
        }
        if (m_iType == 3)
        {
            PopList3();
        }
    }
}
