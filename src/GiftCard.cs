/*
 * Popup for one gift entry that exists once per scene. Present.Read_Files opens it through On with
 * the entry's index and type, and the read button sends a request carrying that index. Load_Ba
 * sets the progress bar to the loaded fraction and SaveOk reveals the second menu. oMenu[0]
 * appears once the request is sent or progress is reported, and oMenu[1] appears only through
 * SaveOk.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Netdll;

/// <summary>
/// GiftCard
/// </summary>
public class GiftCard : MonoBehaviour
{
    private static GiftCard inst = null;
    
    public GameObject oMyObj;
    public GameObject[] oMenu;
    public Image m_Sprite;
    public GameObject oHelp_Butten;
    public Text m_Time;
    NetManager pNetManager;
    int idx;
    int iType;
    //==========================================================================
    void Awake()
    {
        inst = this;
    }

    public static GiftCard GetInst()
    {
        return inst;
    }

    void Start()
    {
        pNetManager = NetManager.GetInst();
        oMyObj.SetActive(false);
        m_Sprite.fillAmount = 0.0f;
        oMenu[0].SetActive(false);
        oMenu[1].SetActive(false);
    }
    //==========================================================================
    public void On(int in_idx, int in_iType)
    {
        idx = in_idx;
        iType = in_iType;

        // Only type 12 shows the help button. Every other type hides it, so a button left visible
        // by an earlier entry is cleared.
        if (iType == 12)
        {
            oHelp_Butten.SetActive(true);
        }
        else
        {
            oHelp_Butten.SetActive(false);
        }

        oMyObj.SetActive(true);
    }

    /// <summary>
    /// Same as the two-argument On, but it also sets the time text. The shorter overload leaves
    /// m_Time as the last call set it.
    /// </summary>
    public void On(int in_idx, int in_iType, string in_Time)
    {
        idx = in_idx;
        iType = in_iType;
        m_Time.text = in_Time;

        if (iType == 12)
        {
            oHelp_Butten.SetActive(true);
        }
        else
        {
            oHelp_Butten.SetActive(false);
        }

        oMyObj.SetActive(true);
    }

    public void ButtenReadFiles()
    {
        // Resets the packet buffer, then writes message code 33 and the stored gift index. idx
        // must be set by On first, otherwise it is still 0.
        Netdll.pNet.PutInit();
        Netdll.pNet.PutWORD((ushort)33);
        Netdll.pNet.Putint(idx);
        pNetManager.Send();

        oMenu[0].SetActive(true);
        oMenu[1].SetActive(false);
    }

    public void Load_Ba(int iTotalSize, int iLoadSize)
    {
        oMyObj.SetActive(true);
        // Both sides are cast to float so the ratio is not truncated to 0: 250 of 1000 gives 0.25.
        m_Sprite.fillAmount = (float)iLoadSize / (float)iTotalSize;

        oMenu[0].SetActive(true);
        oMenu[1].SetActive(false);
    }

    public void SaveOk()
    {
        oMenu[1].SetActive(true);
    }
}
