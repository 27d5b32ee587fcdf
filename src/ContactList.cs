/*
 * Keeps a list of Contact1_1 rows in step with NetManager's contact array. Each frame, Update
 * calls PopList. PopList only works when m_ContactCount differs from m_iAuto: it blanks every
 * slot, then fills the slots whose Num is positive. ListInfo instantiates a prefab row the first
 * time a slot index gets a non-empty title and reuses that row afterwards.
 */
using UnityEngine;

public class ContactList : MonoBehaviour
{
    private static ContactList inst = null;
    [SerializeField]
    public RectTransform prefab;

    /// <summary>
    /// The contact counter last drawn. Starting at 0 means a counter that is still 0 draws nothing.
    /// </summary>
    int m_iAuto;
    /// <summary>
    /// Indexed by contact-array position, so the contact array must have at most 100 entries.
    /// </summary>
    public Contact1_1[] pContact1_1 = new Contact1_1[100];  // 정보

    private NetManager pNetManager;

    private void Awake()
    {
        inst = this;
    }

    void Start()
    {
        pNetManager = NetManager.GetInst();
    }

    public static ContactList GetInst()
    {
        return inst;
    }

    public void PopList()
    {
        int i = 0;

        pNetManager = NetManager.GetInst();
        if (m_iAuto != pNetManager.m_ContactCount)
        {
            for (i = 0; i < pNetManager.m_Contact.Length; ++i)
            {
                ListInfo(i, string.Empty, string.Empty, string.Empty, string.Empty);
            }

            for (i = 0; i < pNetManager.m_Contact.Length; ++i)
            {
                int iNum = pNetManager.m_Contact[i].Num;
                if (iNum > 0)
                {
                    ListInfo(i, pNetManager.m_Contact[i].Title, pNetManager.m_Contact[i].Time, pNetManager.m_Contact[i].Help, pNetManager.m_Contact[i].RetHelp);
                }
            }

            m_iAuto = pNetManager.m_ContactCount;
        }
    }

    public void ListInfo(int i, string in_Title, string in_Time, string in_Help, string in_retHelp)
    {
        //---
        if (pContact1_1[i] == null)
        {
            // Empty titles never create rows, so the blanking pass only clears rows that already
            // exist.
            if (in_Title.Length == 0)
            {
                return;
            }

            RectTransform rt = Instantiate<RectTransform>(prefab);    // 원본을 매개변수로 넘김
            rt.SetParent(this.transform, false);    // UnitySelectList/Content를 parent로 설정 
            Contact1_1 listinfo = rt.GetComponentInChildren<Contact1_1>();

            pContact1_1[i] = listinfo;

            listinfo.ListInfo(in_Title, in_Time, in_Help, in_retHelp);
        }
        else
        {
            pContact1_1[i].ListInfo(in_Title, in_Time, in_Help, in_retHelp);
        }
        //---
    }

    // Update is called once per frame
    void Update()
    {
        // Start does not call PopList, so the list first appears on the first Update.
        PopList();
    }
}
