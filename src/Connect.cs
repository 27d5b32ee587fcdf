/*
 * Drives the connection screen. Start keeps the display awake and, if NetManager reports no error,
 * begins a connect attempt. The coroutine calls NetManager.Connect, waits one second, then enables
 * polling and the loading bar. Update loads the main scene once iConnectInfo becomes 1. Otherwise
 * it fills a gauge over waitTime seconds and, when the gauge is full, stops polling and shows
 * oConnectOn, whose handler oConnectStart restarts the attempt.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Connect : MonoBehaviour
{
    public NetManager pNetManager;
    public Image m_Sprite;
    public GameObject oConnectOn;
    public GameObject oLoading_bar;

    int iConnect;
    private ScensLoad pScensLoad;
    int iTime;

    public float waitTime = 10.0f;

    void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;      // 화면 항상 켜지게

        pScensLoad = ScensLoad.GetInst();

        oConnectOn.SetActive(false);
        oLoading_bar.SetActive(false);

        pNetManager = NetManager.GetInst();
        if (pNetManager.m_iError == 0)
        {
            On();
        }
    }

    public void On()
    {
        m_Sprite.fillAmount = 0;        // 게이지 Reset

        StartCoroutine(WaitSomething()); // 시간 카운트
    }

    IEnumerator WaitSomething()
    {
        int j = 0;
        int i = 0;

        pNetManager.iConnect = 0;
        iTime = 0;

        oLoading_bar.SetActive(false);
        m_Sprite.fillAmount = 0;

        i = pNetManager.Connect();

        //여기 이후는  시간 지연 후 실행될 코드
        yield return new WaitForSeconds(1);

        // Polling and the gauge both stay off during the one-second wait, because iConnect and
        // iTime are 0 until here.
        iConnect = 1;
        iTime = 1;      // 시간 카운트용
        oLoading_bar.SetActive(true);
    }

    public void oConnectStart()
    {
        On();
        oConnectOn.SetActive(false);
    }

    void Update()
    {
        if (iConnect == 0)
        {
            return;
        }

        int iConnectInfo;

        iConnectInfo = pNetManager.iConnectInfo;

        if (iConnectInfo == 1)
        {
            pNetManager.iRecvStart = 1;
            iConnect = 0;
            pScensLoad = ScensLoad.GetInst();
            pScensLoad.MiniGameMain0();
        }

        if (iTime == 0)
        {
            return;
        }
        // With waitTime 10, the gauge gains deltaTime/10 each frame, so it fills in about ten
        // seconds.
        m_Sprite.fillAmount += 1.0f / waitTime * Time.deltaTime;
        if (m_Sprite.fillAmount >= 1.0f)
        {
            iConnect = 0;
            oConnectOn.SetActive(true);
        }
    }
}
