/*
 * Persistent singleton for scene switching, number formatting and the mobile back key. Awake keeps
 * the first instance across scene loads, fills the unit-suffix tables and picks a language code
 * from the system setting. That code selects the table and grouping the money formatters use. The
 * scene methods set start, stage and login flags on NetManager before loading a scene, and Update
 * routes the back key by the login flag.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using System;
using Netdll;

/// <summary>
/// ScensLoad
/// </summary>
public class ScensLoad : MonoBehaviour
{
    /// <summary>
    /// Set only by the first Awake. Later copies destroy their own object, so GetInst keeps
    /// returning the surviving one.
    /// </summary>
    protected static ScensLoad instance = null;

    /// <summary>
    /// 0 for Korean, 1 for English, 2 for Chinese. It stays 0 for any other system language.
    /// </summary>
    public int m_LanNum;
    /// <summary>
    /// Selects the formatting branch: kr and ch use groups of 10000, and any other value, en
    /// included, falls through to base 1000.
    /// </summary>
    public string sLan = "kr";  // Default
    protected AsyncOperation async;

    string strLanguages = string.Empty;

    /// <summary>
    /// Suffix per base-10000 group from the top. Index 0 belongs to the highest of five groups, and
    /// index 4, the lowest group, adds nothing.
    /// </summary>
    protected string[] TextKor = new string[5];
    protected string[] TextChi = new string[5];
    /// <summary>
    /// English has seven entries; entry 2 is not used, so groups 0 and 1 take entries 0 and 1 and group i
    /// from 2 on takes entry i + 1.
    /// </summary>
    protected string[] TextEn = new string[7];

    /// <summary>
    /// Read only by MoneyFntString, in place of the matching Text arrays, with the same index
    /// layout.
    /// </summary>
    protected string[] FTextKor = new string[5];
    protected string[] FTextChi = new string[5];
    protected string[] FTextEn = new string[7];

    NetManager pNetManager;
    MessageBox pMessageBox;
    LoginMain pLoginMain;

    void Awake()
    {
        // The first copy registers itself and persists. Each later copy finds instance already set
        // and destroys its whole object.
        if (instance == null)
        {
            // 자신을 넣어준다.
            instance = this;

            // Scene가 변화 되더라도 이 오브젝트를 사라지지 않게 한다.
            DontDestroyOnLoad(gameObject);

            TextKor[0] = "경";
            TextKor[1] = "조";
            TextKor[2] = "억";
            TextKor[3] = "만";
            TextKor[4] = "";

            TextChi[0] = "京";
            TextChi[1] = "兆";
            TextChi[2] = "亿";
            TextChi[3] = "万";
            TextChi[4] = "";

            TextEn[0] = "H"; // Hexmilion
            TextEn[1] = "T"; // Trillion
            TextEn[2] = "";  // i 용(쓰지 않음)
            TextEn[3] = "G"; // Billion
            TextEn[4] = "M"; // Million
            TextEn[5] = "K"; // Kilo
            TextEn[6] = "";


            FTextKor[0] = "A";
            FTextKor[1] = "B";
            FTextKor[2] = "C";
            FTextKor[3] = "D";
            FTextKor[4] = "";

            FTextChi[0] = "F";
            FTextChi[1] = "O";
            FTextChi[2] = "P";
            FTextChi[3] = "Q";
            FTextChi[4] = "";

            FTextEn[0] = "H"; // Hexmilion
            FTextEn[1] = "T"; // Trillion
            FTextEn[2] = "";  // i 용(쓰지 않음)
            FTextEn[3] = "G"; // Billion
            FTextEn[4] = "M"; // Million
            FTextEn[5] = "K"; // Kilo
            FTextEn[6] = "";

            // The enum name of the system language must match one of three names exactly. Any
            // other name keeps the defaults kr and 0.
            strLanguages = Application.systemLanguage.ToString();
            //-----------------------------------------------------------
            if (strLanguages.CompareTo("Korean") == 0)
            {
                sLan = "kr";
                m_LanNum = 0;
            }

            if (strLanguages.CompareTo("English") == 0)
            {
                sLan = "en";
                m_LanNum = 1;
            }
            if (strLanguages.CompareTo("Chinese") == 0)
            {
                sLan = "ch";
                m_LanNum = 2;
            }
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    public static ScensLoad GetInst()
    {
        return instance;
    }
    //--------------------------------------------------------------------------
    public void MiniGameMain()
    {
        pNetManager = NetManager.GetInst();
        // Each loader here sets m_iGameStart to 0; only MiniGameStart sets it to 1.
        pNetManager.m_iGameStart = 0;
        Application.LoadLevel("MiniGame");
    }

    /// <summary>
    /// Unlike MiniGameMain and MiniGameMain1, this also resets the login type to 0. With that
    /// value, the back key in Update goes straight to MessageBox.GameEnd.
    /// </summary>
    public void MiniGameMain0()
    {
        pNetManager = NetManager.GetInst();
        pNetManager.m_iGameStart = 0;
        pNetManager.m_iLoginType = 0;  // 0:비로긴 1:로그인
        Application.LoadLevel("MiniGame0");
    }
    public void MiniGameMain1()
    {
        pNetManager = NetManager.GetInst();
        pNetManager.m_iGameStart = 0;
        Application.LoadLevel("MiniGame1");
    }

    public void MiniGameStart()
    {
        pNetManager = NetManager.GetInst();
        pNetManager.m_iGameStart = 1;
        Application.LoadLevel("GameStart");

        // The additive load places UIScene alongside GameStart instead of replacing it.
        Application.LoadLevelAdditive("UIScene");
    }

    public void GameMain()
    {
        pNetManager = NetManager.GetInst();
        // GameMain and GameEnd load the same scene and differ only in m_StargeNumber: 0 here and 1
        // in GameEnd.
        pNetManager.m_StargeNumber = 0;
        pNetManager.m_iGameStart = 0;
        pNetManager.m_iLoginType = 0;  // 0:비로긴 1:로그인

        Application.LoadLevel("MiniGame1");
    }

    public void GameEnd()
    {
        pNetManager = NetManager.GetInst();
        pNetManager.m_StargeNumber = 1;
        pNetManager.m_iGameStart = 0;
        pNetManager.m_iLoginType = 0;  // 0:비로긴 1:로그인

        Application.LoadLevel("MiniGame1");
    }
    //-----------------------------------------------------------------------
    public string MoneyString(ulong biNumber)
    {
        // One value per group, with the highest group at the lowest index; only the first five or
        // six entries are used.
        ulong[] iNumber = new ulong[10];
        int i;
        string MoneyString = string.Empty;

        // The limit is checked after each append. The text can therefore run past seven
        // characters, but no further group is added once it reaches seven.
        int MoneyStrLimit = 7;
        // Zero would leave every group empty and yield an empty string, so it is answered
        // directly.
        if (biNumber == 0)
        {
            MoneyString = "0";
            return MoneyString;
        }

        ulong MoneyStep = 10000;
        switch (sLan)
        {
            case "kr":  // 한국어
                MoneyStep = 10000;
                // Five base-10000 groups, filled from the right, cover every ulong, since 10000 to
                // the fifth power exceeds its maximum.
                for (i = 0; i < 5; i++)
                {
                    iNumber[(4 - i)] = biNumber % MoneyStep;
                    biNumber /= MoneyStep;   // 나눔
                }

                // Example: 123456789 gives groups 0, 0, 1, 2345 and 6789. 1 plus TextKor[2] is two
                // characters, and 2345 plus TextKor[3] brings it to eight, so 6789 is dropped.
                // Zero groups are skipped and groups are not zero-padded, so 10005 gives 1,
                // TextKor[3], then 5.
                for (i = 0; i < 5; i++)
                {
                    if (iNumber[i] != 0)
                    {
                        MoneyString += iNumber[i].ToString();
                        MoneyString += this.TextKor[i];

                        if (MoneyString.Length >= MoneyStrLimit)
                        {
                            return MoneyString;
                        }
                    }
                }
                return MoneyString;

            case "ch":  // 중국어
                // Same grouping and limit as the Korean branch, with TextChi suffixes.
                MoneyStep = 10000;
                for (i = 0; i < 5; i++)
                {
                    iNumber[(4 - i)] = biNumber % MoneyStep;
                    biNumber /= MoneyStep;   // 나눔
                }

                for (i = 0; i < 5; i++)
                {
                    if (iNumber[i] != 0)
                    {
                        MoneyString += iNumber[i].ToString();
                        MoneyString += this.TextChi[i];

                        if (MoneyString.Length >= MoneyStrLimit)
                        {
                            return MoneyString;
                        }
                    }
                }
                return MoneyString;

            default:    // 영어
                // Six base-1000 groups cover values below 10^18; higher digits are not shown.
                // Example: 1234567 gives 1, 234 and 567 at indexes 3 to 5, followed by TextEn 4 to 6
                // (M, K, none); after two groups the text has six characters, so the third is
                // still appended.
                MoneyStep = 1000;
                for (i = 0; i < 6; i++)
                {
                    iNumber[(5 - i)] = biNumber % MoneyStep;
                    biNumber /= MoneyStep;   // 나눔
                }

                for (i = 0; i < 6; i++)
                {
                    if (iNumber[i] != 0)
                    {
                        MoneyString += iNumber[i].ToString();
                        MoneyString += this.TextEn[i < 2 ? i : i + 1];

                        if (MoneyString.Length >= MoneyStrLimit)
                        {
                            return MoneyString;
                        }
                    }
                }
                return MoneyString;
        }
    }

    /// <summary>
    /// Uses the same groups as MoneyString, but the Korean branch keeps only the highest non-zero
    /// group with its unit: 123456789 gives 1 and TextKor[2]. The Chinese and English branches
    /// apply the seven-character limit as MoneyString does.
    /// </summary>
    public string On_MoneyString(ulong biNumber)
    {
        ulong[] iNumber = new ulong[10];
        int i;
        string MoneyString = string.Empty;

        int MoneyStrLimit = 7;
        if (biNumber == 0)
        {
            MoneyString = "0";
            return MoneyString;
        }

        ulong MoneyStep = 10000;
        switch (sLan)
        {
            case "kr":  // 한국어
                MoneyStep = 10000;
                for (i = 0; i < 5; i++)
                {
                    iNumber[(4 - i)] = biNumber % MoneyStep;
                    biNumber /= MoneyStep;   // 나눔
                }

                for (i = 0; i < 5; i++)
                {
                    if (iNumber[i] != 0)
                    {
                        MoneyString += iNumber[i].ToString();
                        MoneyString += this.TextKor[i];

                        // Returns on the first non-zero group, whatever its length.
                        return MoneyString;
                    }
                }
                return MoneyString;
            case "ch":  // 중국어
                MoneyStep = 10000;
                for (i = 0; i < 5; i++)
                {
                    iNumber[(4 - i)] = biNumber % MoneyStep;
                    biNumber /= MoneyStep;   // 나눔
                }

                for (i = 0; i < 5; i++)
                {
                    if (iNumber[i] != 0)
                    {
                        MoneyString += iNumber[i].ToString();
                        MoneyString += this.TextChi[i];
                        if (MoneyString.Length >= MoneyStrLimit)
                        {
                            return MoneyString;
                        }
                    }
                }
                return MoneyString;

            default:    // 영어
                MoneyStep = 1000;
                for (i = 0; i < 6; i++)
                {
                    iNumber[(5 - i)] = biNumber % MoneyStep;
                    biNumber /= MoneyStep;   // 나눔
                }

                for (i = 0; i < 6; i++)
                {
                    if (iNumber[i] != 0)
                    {
                        MoneyString += iNumber[i].ToString();
                        MoneyString += this.TextEn[i < 2 ? i : i + 1];
                        if (MoneyString.Length >= MoneyStrLimit)
                        {
                            return MoneyString;
                        }
                    }
                }
                return MoneyString;
        }
    }

    /// <summary>
    /// Same grouping and limit as MoneyString, with suffixes taken from the FText tables instead of
    /// the Text tables.
    /// </summary>
    public string MoneyFntString(ulong biNumber)
    {
        ulong[] iNumber = new ulong[10];
        int i;
        string MoneyString = string.Empty;

        int MoneyStrLimit = 7;
        if (biNumber == 0)
        {
            MoneyString = "0";
            return MoneyString;
        }

        ulong MoneyStep = 10000;
        switch (sLan)
        {
            case "kr":  // 한국어
                MoneyStep = 10000;
                for (i = 0; i < 5; i++)
                {
                    iNumber[(4 - i)] = biNumber % MoneyStep;
                    biNumber /= MoneyStep;   // 나눔
                }

                for (i = 0; i < 5; i++)
                {
                    if (iNumber[i] != 0)
                    {
                        MoneyString += iNumber[i].ToString();
                        MoneyString += this.FTextKor[i];

                        if (MoneyString.Length >= MoneyStrLimit)
                        {
                            return MoneyString;
                        }
                    }
                }
                return MoneyString;

            case "ch":  // 중국어
                MoneyStep = 10000;
                for (i = 0; i < 5; i++)
                {
                    iNumber[(4 - i)] = biNumber % MoneyStep;
                    biNumber /= MoneyStep;   // 나눔
                }

                for (i = 0; i < 5; i++)
                {
                    if (iNumber[i] != 0)
                    {
                        MoneyString += iNumber[i].ToString();
                        MoneyString += this.FTextChi[i];

                        if (MoneyString.Length >= MoneyStrLimit)
                        {
                            return MoneyString;
                        }
                    }
                }
                return MoneyString;

            default:// 영어
                // Example: 5000000 gives groups 5, 0 and 0 at indexes 3 to 5. Only 5 with
                // FTextEn[4] is appended, since the zero groups add nothing.
                MoneyStep = 1000;
                for (i = 0; i < 6; i++)
                {
                    iNumber[(5 - i)] = biNumber % MoneyStep;
                    biNumber /= MoneyStep;   // 나눔
                }

                for (i = 0; i < 6; i++)
                {
                    if (iNumber[i] != 0)
                    {
                        MoneyString += iNumber[i].ToString();
                        MoneyString += this.FTextEn[i < 2 ? i : i + 1];

                        if (MoneyString.Length >= MoneyStrLimit)
                        {
                            return MoneyString;
                        }
                    }
                }
                return MoneyString;
        }
    }

    public string Comma(int in_number)  // 천단위 콤마
    {
        string m_strWonNumber;
        // The group separator comes from the current culture, and a negative number keeps its
        // minus sign: -1234 gives -1,234.
        m_strWonNumber = string.Format("{0:#,###}", in_number);

        // The #,### pattern prints nothing for zero, so the empty result is replaced with 0.
        if (in_number == 0)
        {
            m_strWonNumber = "0";
        }

        return m_strWonNumber;
    }

    /// <summary>
    /// Same as Comma for unsigned 64-bit values, which never carry a sign.
    /// </summary>
    public string Comma64(ulong in_number)  // 천단위 콤마
    {
        string m_strWonNumber;
        m_strWonNumber = string.Format("{0:#,###}", in_number);

        if (in_number == 0)
        {
            m_strWonNumber = "0";
        }

        return m_strWonNumber;
    }

    /// <summary>
    /// Only Android and iPhone players react, and both branches route the key the same way.
    /// </summary>
    void Update()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // GetKeyDown is true only on the frame the key goes down, so holding it does not
            // repeat the call. On Android, SceneEscape reacts to the same keys.
            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Menu))
            {
                pNetManager = NetManager.GetInst();
                // With a login type other than 0 and a LoginMain in the current scene, the key
                // goes to LoginMain.On(0). Without one, or before login, MessageBox.GameEnd is
                // called.
                if (pNetManager.m_iLoginType != 0) // 로그인후부터 뒤로가기 가능
                {
                    pLoginMain = LoginMain.GetInst();
                    if (pLoginMain != null)
                    {
                        pLoginMain.On(0); // 종료
                    }
                    else
                    {
                        // MessageBox.GetInst is used without a null check, so a MessageBox must
                        // exist in every scene where the key can be pressed.
                        pMessageBox = MessageBox.GetInst();
                        pMessageBox.GameEnd();
                    }
                }
                else
                {
                    pMessageBox = MessageBox.GetInst();
                    pMessageBox.GameEnd();
                }
            }
        }  
        //-----------------------------------------------------------------
        // iOS도 추가
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Menu))
            {
                pNetManager = NetManager.GetInst();
                if (pNetManager.m_iLoginType != 0) // 로그인후부터 뒤로가기 가능
                {
                    pLoginMain = LoginMain.GetInst();
                    if (pLoginMain != null)
                    {
                        pLoginMain.On(0); // 종료
                    }
                    else
                    {
                        pMessageBox = MessageBox.GetInst();
                        pMessageBox.GameEnd();
                    }
                }
                else
                {
                    pMessageBox = MessageBox.GetInst();
                    pMessageBox.GameEnd();
                }
            }
        }  
    }
}
