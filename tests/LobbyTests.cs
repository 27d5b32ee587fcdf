using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// Login scene and lobby (issue 4): jobs 3, 4, 10, 11, 12, 13, 14, 16, 20, 22 and the local high-score rules.
public class LobbyTests
{
    /// <summary>
    /// Proc stores each captured line with AppendLine, so a message printed over two lines is
    /// matched with this separator between its parts.
    /// </summary>
    static readonly string NL = Environment.NewLine;

    /// <summary>
    /// Starts a Player with a fresh data folder unless one is given. It sends "wait 4" and then
    /// retries "wait 1" up to ten times until a show lists MiniGame0.
    /// </summary>
    static Proc LoginScene(int port, string data = null)
    {
        var p = Proc.Player(port, data);
        p.Until("scenes: MiniGame0", "wait 4");
        return p;
    }

    // A Player logged in as id; lobby is the lobby's show.
    static Proc LoggedIn(int port, out string lobby, string data = null, string id = "test1", string pw = "1111")
    {
        var p = Proc.Player(port, data);
        // Login returns the last show even if the lobby never appeared, so the Assert below is
        // what fails the test in that case.
        lobby = p.Login(id, pw);
        Assert.Contains("scenes: MiniGame1", lobby);
        return p;
    }

    static int Count(string s, string x)
    {
        int n = 0;
        // Counts matches that do not overlap, because each search resumes after the previous
        // match. Example: Count("aaaa", "aa") is 2, not 3.
        for (int i = s.IndexOf(x, StringComparison.Ordinal); i >= 0; i = s.IndexOf(x, i + x.Length, StringComparison.Ordinal)) n++;
        return n;
    }

    /// <summary>
    /// Throws if the Player has not written PlayerPrefs.txt yet.
    /// </summary>
    static string Prefs(string data) { return File.ReadAllText(Path.Combine(data, "PlayerPrefs.txt")); }

    [Fact]
    public void Job03_Join()
    {
        int port = Proc.FreePort();
        using var server = Proc.Server(port);
        using var p = LoginScene(port);
        Assert.Contains("MessageText: \"이미 사용중인 아이디입니다.\"",
            p.Until("MessageText", "type ID test1", "type Password pw", "type NickName Zed", "tap Join", "wait 0.3"));
        Assert.Contains("MessageText: \"이미 사용중인 닉네임 입니다\"",
            p.Until("닉네임", "tap MessageOk", "type ID newbie", "type NickName Alpha", "tap Join", "wait 0.3"));
        // "type ID" with no text leaves the ID empty, and that produces the generic join-failure
        // message.
        Assert.Contains("MessageText: \"가입 실패습니다\"",
            p.Until("가입 실패", "tap MessageOk", "type ID", "type NickName Zed", "tap Join", "wait 0.3"));
        // A fresh join: no message (the OK button hid the last one).
        string joined = p.Until("Ret ::1", "tap MessageOk", "type ID newbie", "tap Join", "wait 0.3");
        Assert.DoesNotContain("MessageText", joined);
        // After one successful join, a second new account from the same Player is refused.
        Assert.Contains("MessageText: \"더 이상 아이디를 만들 수 없습니다.\"",
            p.Until("MessageText", "type ID other", "type NickName Yankee", "tap Join", "wait 0.3"));
        // The new account logs in.
        p.Until("scenes: MiniGame1", "tap MessageOk", "type ID newbie", "type Password pw", "tap Login", "wait 2");
        // The logged-in ID is passed to the ad SDK, and the server receives packet 23 from the new
        // account.
        Assert.Contains("TnkAd setUserName newbie", p.Output);
        Assert.Contains("recv 23 from newbie", server.WaitFor("recv 23 from newbie"));
    }

    [Fact]
    public void Job04_Login()
    {
        int port = Proc.FreePort();
        string data = Proc.NewDataFolder();
        // Seeds the prefs before the Player starts, so the local score and ranking number are read
        // at login.
        File.WriteAllText(Path.Combine(data, "PlayerPrefs.txt"), "HighScore1=50000\nRankingNumber1=1\n");
        using var server = Proc.Server(port);
        using var p = LoginScene(port, data);
        Assert.Contains("MessageText: \"아이디 또는 비밀번호가" + NL + " 일치하지 않습니다.\"",
            p.Until("MessageText", "type ID test1", "type Password 9999", "tap Login", "wait 0.3"));
        // LoginType stays 0 after a failed login and becomes 1 once the lobby is reached.
        Assert.Contains("LoginType=0", Prefs(data));

        string lobby = p.Until("scenes: MiniGame1", "tap MessageOk", "type Password 1111", "tap Login", "wait 2");
        Assert.Contains("GameMain/Heart: \"5\"", lobby);
        Assert.Contains("GameMain/Coin: \"10\"", lobby);
        // The local high score (50000) beats the server's (12000): shown and sent with 20.
        Assert.Contains("GameMain/HighScore: \"50,000\"", lobby);
        // Packet 20 is the one that carries the higher local score to the server.
        server.WaitFor("recv 20 from test1");
        Assert.Contains("LoginType=1", Prefs(data));
    }

    // The local high score is sent only when higher and kept only while the ranking number matches.
    [Theory]
    [InlineData("HighScore1=50000\nRankingNumber1=7\n", "HighScore1=0")]       // ranking changed: cleared
    [InlineData("HighScore1=5000\nRankingNumber1=1\n", "HighScore1=5000")]     // lower than the server's
    public void Rule_LocalHighScoreNotSent(string prefs, string kept)
    {
        // In both cases the lobby shows the server's score. Only the value left in the prefs
        // differs.
        int port = Proc.FreePort();
        string data = Proc.NewDataFolder();
        File.WriteAllText(Path.Combine(data, "PlayerPrefs.txt"), prefs);
        using var server = Proc.Server(port);
        using var p = LoggedIn(port, out string lobby, data);
        Assert.Contains("GameMain/HighScore: \"12,000\"", lobby);
        // Packet 24 is sent after the point where 20 would go, so once 24 is seen, a missing 20
        // means it was never sent.
        server.WaitFor("recv 24 from test1");   // 20 would come before 24
        Assert.DoesNotContain("recv 20", server.Output);
        Assert.Contains(kept, Prefs(data));
        Assert.Contains("RankingNumber1=1", Prefs(data));
    }

    [Fact]
    public void Job10_Sound()
    {
        // A fresh data folder starts with sound off. The first Player is disposed at the end of
        // its block before SOUND_INFO is checked.
        int port = Proc.FreePort();
        string data = Proc.NewDataFolder();
        using var server = Proc.Server(port);
        using (var a = LoggedIn(port, out string lobby, data))
        {
            Assert.Contains("SoundInfo/SoundOff: image", lobby);
            Assert.DoesNotContain("SoundOn", lobby);
            // With sound off, a tap makes no one-shot line at all.
            Assert.DoesNotContain("one-shot click", a.Run("tap Restore"));   // sound off: silent click
            string on = a.Run("tap Sound", "wait 0.2");
            Assert.Contains("Audio play bgm", on);
            Assert.Contains("Audio one-shot click", on);
            Assert.Contains("SoundInfo/SoundOn: image", on);
            Assert.DoesNotContain("SoundOff", on);
            Assert.Contains("Audio one-shot click volume 1", a.Run("tap Restore"));   // Sound_Manager turned the listener up
        }
        Assert.Contains("SOUND_INFO=1", Prefs(data));

        // The next start reads the setting.
        using var b = LoggedIn(port, out string lobby2, data);
        Assert.Contains("SoundInfo/SoundOn: image", lobby2);
        Assert.Contains("Audio play bgm volume 1", b.Output);
        string off = b.Run("tap Sound", "wait 0.2");
        // Turning sound off stops the background music, and the click that follows prints nothing.
        Assert.Contains("Audio stop bgm", off);
        Assert.Contains("SoundInfo/SoundOff: image", off);
        Assert.DoesNotContain("one-shot click", off);
        Assert.Contains("SOUND_INFO=0", Prefs(data));
    }

    [Fact]
    public void Job11_CoinShop()
    {
        int port = Proc.FreePort();
        using var server = Proc.Server(port);
        // In a separate process the store is not paid: the purchase fails, restore is unsupported,
        // and the server never gets packet 38.
        using (var p = LoggedIn(port, out _))
        {
            Assert.Contains("제품 구매에 실패", p.Run("tap Buy1000"));
            Assert.Contains("RestorePurchases FAIL. Not supported on this platform. Current = Android", p.Run("tap Restore"));
        }
        Assert.DoesNotContain("recv 38", server.Output);

        // Paid, in-process: the test sets the store to paid.
        var log = new StringWriter();
        // The old writer is kept so the finally block can restore output for the tests that
        // follow.
        var old = Engine.output;
        Engine.output = log;
        try
        {
            // No --web argument is passed here, unlike the Player that Proc starts.
            Player.Start(new[] { "--server", "ws://127.0.0.1:" + port + "/", "--data", Proc.NewDataFolder(), "--seed", "1" });
            InProc(log, "scenes: MiniGame0", "wait 1");
            InProc(log, "scenes: MiniGame1", "type ID test1", "type Password 1111", "tap Login", "wait 2");
            // LocalStore.Paid is static, so it is set only after login and reset in finally. A
            // leftover true value would make later purchases succeed.
            LocalStore.Paid = true;
            Player.Command("tap Buy1000");
            // Packet 38 reports the purchase, after which the coins go from 10 to 20 and a
            // completion message appears.
            server.WaitFor("recv 38 from test1");
            string shown = InProc(log, "GameMain/Coin: \"20\"", "wait 0.2");
            Assert.Contains("GameMain/Coin: \"20\"", shown);
            Assert.Contains("MessageText: \"구매가 완료되었습니다.\"", shown);
        }
        finally
        {
            LocalStore.Paid = false;
            // Destroys the NetManager game object so a later in-process start does not find the
            // old instance. The short wait then runs the loop once more while output still goes to
            // log.
            if (NetManager.GetInst() != null) UnityEngine.Object.Destroy(NetManager.GetInst().gameObject);
            Player.Command("wait 0.1");
            Engine.output = old;
        }
    }

    // In-process: runs the commands, then shows (and waits) until the text appears; returns what was printed.
    static string InProc(StringWriter log, string text, params string[] cmds)
    {
        int from;
        // Notes the log's length first, so only text printed after these commands is searched.
        lock (log) from = log.ToString().Length;
        foreach (var c in cmds) Player.Command(c);
        string part = "";
        // Tries up to 20 shows with "wait 0.5" between them, about ten seconds of game time,
        // before the Assert fails.
        for (int i = 0; i < 20 && !part.Contains(text); i++)
        {
            if (i > 0) Player.Command("wait 0.5");
            Player.Command("show");
            lock (log) part = log.ToString().Substring(from);
        }
        Assert.Contains(text, part);
        return part;
    }

    [Fact]
    public void Job12_WebView()
    {
        int port = Proc.FreePort();
        using var server = Proc.Server(port);
        using var p = LoggedIn(port, out _);
        string open = p.Run("tap WebView");
        Assert.Contains("UniWebView load http://127.0.0.1:" + port + "/ ok", open);
        Assert.Contains("UniWebView insets 70,0,0,0", open);
        Assert.Contains("UniWebView show", open);
        server.WaitFor("get /");
        Assert.Contains("UniWebView hide", p.Run("tap WebViewExit"));
        // Opening the view a second time only shows it, without loading again.
        string again = p.Run("tap WebView");
        Assert.Contains("UniWebView show", again);
        Assert.DoesNotContain("UniWebView load", again);

        // A failed load: the page's server is gone when a second Player first opens the view.
        using var q = LoggedIn(port, out _);
        server.Send("quit");
        server.WaitFor("stopped");
        Assert.Contains("Something wrong in webview loading", q.Run("tap WebView"));
    }

    [Fact]
    public void Job13_Ads()
    {
        int port = Proc.FreePort();
        using var server = Proc.Server(port);
        using var p = LoggedIn(port, out _);
        Assert.Contains("TnkAd initInstance", p.Output);
        Assert.Contains("TnkAd setUserName test1", p.Output);
        Assert.DoesNotContain("showInterstitialAd", p.Output);
        // Three more lobby visits, each after a game given up twice: the interstitial on visits 2 and 4.
        for (int visit = 2; visit <= 4; visit++)
        {
            p.Until("scenes: MiniGame1", "tap Start", "wait 0.2", "tap GiveUp", "tap GiveUp", "wait 0.5");
            // Each loop starts a game, gives up twice and returns to the lobby, which logs the
            // user name again. Interstitials follow visit / 2 in integer division: visits 2 and 3
            // give 1, visit 4 gives 2.
            Assert.Equal(visit, Count(p.Output, "TnkAd setUserName test1"));
            Assert.Equal(visit / 2, Count(p.Output, "TnkAd showInterstitialAd"));
        }
        string ads = p.Run("tap AdList", "tap Video");
        Assert.Contains("TnkAd popupAdList 하트충전소", ads);
        Assert.Contains("TnkAd prepareVideoAdOnce intro_video1", ads);
    }

    [Fact]
    public void Job14_Tapjoy()
    {
        int port = Proc.FreePort();
        using var server = Proc.Server(port);
        using var p = LoggedIn(port, out _);
        // A lost connection loads MiniGame (and its TapjoyUnityInit) a second time.
        server.Send("close");
        server.WaitFor("closed");
        p.Until("scenes: MiniGame0", "wait 1");
        // Keeps only the scene-event lines, with any trailing carriage return removed.
        // Assert.Equal then checks them all in exact order.
        var lines = p.Output.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.StartsWith("Tapjoy ")).ToArray();
        Assert.Equal(new[]
        {
            "Tapjoy Install", "Tapjoy OnSceneLoaded MiniGame", "Tapjoy OnSceneUnloaded MiniGame",
            "Tapjoy OnSceneLoaded MiniGame0", "Tapjoy OnSceneUnloaded MiniGame0", "Tapjoy OnSceneLoaded MiniGame1",
            "Tapjoy OnSceneUnloaded MiniGame1", "Tapjoy OnSceneLoaded MiniGame", "Tapjoy OnSceneUnloaded MiniGame",
            "Tapjoy OnSceneLoaded MiniGame0",
        }, lines);
    }

    [Fact]
    public void Job16_StartGame()
    {
        int port = Proc.FreePort();
        using var server = Proc.Server(port);
        using var p = LoggedIn(port, out _);
        // Right after Start, the game scene shows Ready and no Go yet.
        string intro = p.Run("tap Start", "wait 0.5");
        Assert.Contains("scenes: GameStart UIScene" + NL, intro);
        Assert.Contains("UIScene/UIReady: \"Ready\"", intro);
        Assert.DoesNotContain("UIGo", intro);
        string later = p.Run("wait 2");
        // After two more seconds the clock reads 09:50 to 09:59, and Go has replaced Ready.
        Assert.Matches("UIScene/Clock: \"09:5[0-9]\"", later);
        Assert.Contains("UIScene/UIGo: \"Go\"", later);
        Assert.DoesNotContain("UIReady", later);
    }

    // Before login (LoginType 0) the back key ends the game through MessageBox.GameEnd; right after login it opens
    // LoginMain's exit prompt (also SceneEscape's): No goes back to the lobby, Yes ends the game.
    [Fact]
    public void Job20_BackKey()
    {
        int port = Proc.FreePort();
        using var server = Proc.Server(port);
        using (var p = LoginScene(port))
        {
            // No show is sent here because the process quits. HasExited then waits up to five
            // seconds for it to end.
            p.Send("key Escape", "wait 0.2");
            p.WaitFor("Application.Quit");
            Assert.True(p.HasExited);
            // The quit appears as a scene change from the login scene straight to Quit.
            Assert.Contains("Tapjoy OnSceneUnloaded MiniGame0" + NL + "Tapjoy OnSceneLoaded Quit", p.Output);
        }
        using var q = LoggedIn(port, out _);
        string prompt = q.Run("key Escape", "wait 0.2");
        Assert.Contains("LoginMain/ExitPrompt/ExitYes: [button]", prompt);
        Assert.DoesNotContain("LobbyMenu/", prompt);
        string lobby = q.Run("tap ExitNo");
        Assert.DoesNotContain("ExitPrompt", lobby);
        Assert.Contains("LobbyMenu/GameMain/Start: [button]", lobby);
        // ExitYes quits from the lobby, so its scene change starts from MiniGame1.
        q.Send("key Escape", "wait 0.2", "tap ExitYes", "wait 0.2");
        q.WaitFor("Application.Quit");
        Assert.True(q.HasExited);
        Assert.Contains("Tapjoy OnSceneUnloaded MiniGame1" + NL + "Tapjoy OnSceneLoaded Quit", q.Output);
    }

    [Fact]
    public void Job22_NumberFormats()
    {
        var s = ScensLoad.GetInst();
        // Uses the ScensLoad instance if one exists, or creates one. sLan is saved first and
        // restored in finally because the instance outlives this test.
        if (s == null) s = new GameObject("ScensLoad").AddComponent<ScensLoad>();
        string lan = s.sLan;
        try
        {
            s.sLan = "kr";
            // Korean units group digits in fours from the right: 123456789 splits into 1, 2345 and
            // 6789.
            Assert.Equal("1억2345만", s.MoneyString(123456789));    // seven characters: 6789 dropped
            Assert.Equal("1만2345", s.MoneyString(12345));
            Assert.Equal("1억5", s.MoneyString(100000005));         // empty groups skipped
            Assert.Equal("1억", s.On_MoneyString(123456789));       // largest group only
            Assert.Equal("1C2345D", s.MoneyFntString(123456789));
            Assert.Equal("0", s.MoneyString(0));
            Assert.Equal("0", s.On_MoneyString(0));
            Assert.Equal("0", s.MoneyFntString(0));

            // Chinese uses the same four-digit grouping, and here the On_ form keeps the second
            // group too.
            s.sLan = "ch";
            Assert.Equal("1亿2345万", s.MoneyString(123456789));
            Assert.Equal("1亿2345万", s.On_MoneyString(123456789));
            Assert.Equal("1P2345Q", s.MoneyFntString(123456789));

            s.sLan = "en";
            // English groups digits in threes from the right: 1234567 splits into 1, 234 and 567.
            Assert.Equal("1M234K567", s.MoneyString(1234567));      // six characters after two groups: a third
            Assert.Equal("1G234M567K", s.MoneyString(1234567890));
            Assert.Equal("1G234M567K", s.On_MoneyString(1234567890));
            Assert.Equal("567", s.MoneyFntString(567));
            Assert.Equal("12K", s.MoneyFntString(12000));

            Assert.Equal("1,234,567", s.Comma(1234567));
            Assert.Equal("0", s.Comma(0));
            // 12345678901 is larger than int.MaxValue, which is why the 64-bit variant takes it.
            Assert.Equal("12,345,678,901", s.Comma64(12345678901));
            Assert.Equal("0", s.Comma64(0));
        }
        finally
        {
            s.sLan = lan;
        }
    }
}
