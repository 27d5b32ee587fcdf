/*
 * One row of the gift list, filled by PresentList. Present_View hides the row for index 0;
 * otherwise it stores the gift's index, type and count and shows one item icon and one of two
 * buttons chosen by type. Read_Files hands the row to the GiftCard popup. Read_Item hides the row,
 * asks the server to delete the gift, opens the ReadItem popup and requests a fresh list.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Netdll;

/// <summary>
/// 1. 항상 일정한 간격으로 List를 띄운다
/// </summary>
public class Present : MonoBehaviour
{
    public GameObject oMyGameObject;
    public Text m_Help;
    public Text m_Time;

    public GameObject[] oItem;

    public int m_index;
    public GameObject[] oButton;
    public int iType;
    public int iTypeCount;
    NetManager pNetManager;
    ReadItem pReadItem;
    GiftCard pGiftCard;
    void Start()
    {
        pNetManager = NetManager.GetInst();
    }

    public void Present_View(int in_index, byte in_ItemNum, byte bTypeCount, string in_Help, string in_Time)
    {
        // Index 0 marks an empty slot. The row is hidden and its stored index, type and count keep
        // their earlier values.
        if (in_index == 0)
        {
            oMyGameObject.SetActive(false);
            return;
        }

        oMyGameObject.SetActive(true);

        m_index = in_index;
        iType = in_ItemNum;

        iTypeCount = bTypeCount;

        int i;
        // All icons and buttons are hidden first, so a row reused for another gift keeps nothing
        // from the previous one.
        for(i = 0; i < oItem.Length; i++)
        {
            oItem[i].SetActive(false);
        }

        for (i = 0; i < oButton.Length; i++)
        {
            oButton[i].SetActive(false);
        }
        
        // Types 0, 1, 10 and 11 show items 0 to 3 with button 0, and types 12 and 13 show items 4
        // and 5 with button 1. Any other type leaves the row with no icon and no button.
        if (in_ItemNum == 0)
        {
            oItem[0].SetActive(true);
            oButton[0].SetActive(true);
        }
        if (in_ItemNum == 1)
        {
            oItem[1].SetActive(true);
            oButton[0].SetActive(true);
        }
        if (in_ItemNum == 10)
        {
            oItem[2].SetActive(true);
            oButton[0].SetActive(true);
        }
        if (in_ItemNum == 11)
        {
            oItem[3].SetActive(true);
            oButton[0].SetActive(true);
        }
        if (in_ItemNum == 12)
        {
            oItem[4].SetActive(true);
            oButton[1].SetActive(true);
        }
        if (in_ItemNum == 13)
        {
            oItem[5].SetActive(true);
            oButton[1].SetActive(true);
        }

        m_Time.text = in_Time;
        m_Help.text = in_Help;
    }

    // func-------------------------------------------------------
    public void Read_Files()
    {
        pNetManager = NetManager.GetInst();

        pGiftCard = GiftCard.GetInst();

        // Both GiftCard menus are hidden before On, so the popup opens with neither shown. The
        // time passed is the text this row currently displays.
        pGiftCard.oMenu[0].SetActive(false);
        pGiftCard.oMenu[1].SetActive(false);
        pGiftCard.On(m_index, iType, m_Time.text);
    }

    public void Read_Item()
    {
        oMyGameObject.SetActive(false);

        // The delete is sent before the list request, and the row is already hidden without
        // waiting for any reply.
        Netdll.pNet.PutInit();
        Netdll.pNet.PutWORD((ushort)(ePlayerToken.mPACKET_PRESENT_DELETE_C2S));
        Netdll.pNet.Putint(m_index);
        pNetManager.Send();

        pReadItem = ReadItem.GetInst();
        pReadItem.On(iType, iTypeCount);

        Netdll.pNet.PutInit();
        Netdll.pNet.PutWORD((ushort)(ePlayerToken.mPACKET_PRESENT_LIST_C2S));
        pNetManager.Send();
    }
}
