/*
 * Keeps the gift list UI in step with the network manager's gift array. Update compares a stored
 * count with NetManager.m_PresentCount. When they differ, it first blanks every slot and then
 * fills each slot whose Num is positive. Present_View creates a row from the prefab the first time
 * a slot needs one and reuses it afterwards.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.UI;

using Netdll;

/// <summary>
/// 1. Present 이베트
/// </summary>
public class PresentList : MonoBehaviour
{
    private static PresentList inst = null;

    [SerializeField]
    public RectTransform prefab;
    NetManager pNetManager;
    /// <summary>
    /// Must be at least as long as NetManager.m_Present, since Update indexes both with the same i.
    /// </summary>
    public Present[] pPresent;

    private int m_iAuto;  
    //==========================================================================
    void Awake()
    {
        inst = this;
    }

    void Start()
    {
        pNetManager = NetManager.GetInst();
    }

    public static PresentList GetInst()
    {
        return inst;
    }

    public void Present_View(int i, int in_index, byte in_ItemNum, byte bTypeCount, string in_Help, string in_Time)
    {
        if (pPresent[i] == null)
        {
            // A row is instantiated only for a non-zero index, so blanking an empty slot creates
            // nothing.
            if (in_index == 0)
            {
                return;
            }

            RectTransform var = Instantiate(prefab);
            // Passing false keeps the prefab's local layout under this transform instead of
            // preserving its world position.
            var.SetParent(transform, false);

            // 컴포넌트 찾아오기
            Present sub = var.GetComponentInChildren<Present>();

            pPresent[i] = sub;
            sub.Present_View(in_index, in_ItemNum, bTypeCount, in_Help, in_Time);
        }
        else
        {
            pPresent[i].Present_View(in_index, in_ItemNum, bTypeCount, in_Help, in_Time);
        }
    }
    //==========================================================================
    void Update()
    {
        // The count works as a change marker, and m_iAuto starts at 0. A count still at 0 on the
        // first frames therefore triggers no rebuild.
        if (m_iAuto != pNetManager.m_PresentCount)
        {
            int i;
            // The clearing pass hides rows whose gift has gone; the second pass shows the
            // remaining ones again with current data.
            for (i = 0; i < pNetManager.m_Present.Length; i++)
            {
                Present_View(i, 0, 0, 0, string.Empty, string.Empty);
            }
            for (i = 0; i < pNetManager.m_Present.Length; i++)
            {
                if (pNetManager.m_Present[i].Num > 0)
                {
                    Present_View(i, pNetManager.m_Present[i].idx, pNetManager.m_Present[i].bType, pNetManager.m_Present[i].bTypeCount, 
                        pNetManager.m_Present[i].Help, pNetManager.m_Present[i].Time);
                }
            }

            m_iAuto = pNetManager.m_PresentCount;
        }
    }
}
