/*
 * Popup shown after a gift is taken, one per scene. Start hides it. On, called from
 * Present.Read_Item, lights one of two icons by type, writes the count and shows the popup.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Netdll;

/// <summary>
/// 아이템을 활성화 시킨다
/// </summary>
public class ReadItem : MonoBehaviour
{
    private static ReadItem inst = null;
    
    public GameObject m_MyObj;
    public GameObject[] m_Itype;
  
    public Text m_sziTypeCount;
    //==========================================================================
    void Awake()
    {
        inst = this;
    }

    void Start()
    {
        m_MyObj.SetActive(false);
    }

    public static ReadItem GetInst()
    {
        return inst;
    }
    //==========================================================================
    public void On(int iType, int iTypeCount)
    {
        // Both icons are cleared first. Types 0 and 10 use icon 0 and types 1 and 11 use icon 1.
        // Any other type, such as 12 or 13, shows no icon but still shows the count.
        m_Itype[0].SetActive(false);
        m_Itype[1].SetActive(false);

        if (iType == 0)  // 다이아몬드
        {
            m_Itype[0].SetActive(true);
        }

        if (iType == 1)  // 쪽지
        {
            m_Itype[1].SetActive(true);
        }

        if (iType == 10) // 골드
        {
            m_Itype[0].SetActive(true);
        }

        if (iType == 11) // 보물상자
        {
            m_Itype[1].SetActive(true);
        }

        m_sziTypeCount.text = iTypeCount.ToString();

        m_MyObj.SetActive(true);
    }
}
