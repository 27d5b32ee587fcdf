// Stand-in for the game's Unity scene files: each scene's objects, components and inspector values,
// made in code with buttons wired as the scenes wire them. Art and sounds are blank placeholders.
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TapjoyUnity.Internal;
using RALNEZO.MatchPuzzle.Base;

public static partial class Player
{
    static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent, false);
        g.SetActive(active);
        return g;
    }

    static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
    {
        return Obj(name, parent, active).AddComponent<T>();
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        var t = Add<Text>(name, parent);
        t.text = text;
        return t;
    }

    static Button Btn(string name, Transform parent, UnityAction click, bool active = true)
    {
        var b = Add<Button>(name, parent, active);
        b.onClick.AddListener(click);
        return b;
    }

    static GameObject Icon(string name, Transform parent, bool active = true) { return Add<Image>(name, parent, active).gameObject; }

    static AudioClip Clip(string name) { return new AudioClip { name = name }; }

    // A private [SerializeField] field, as the inspector sets it.
    static void SetField(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    static MessageBox AddMessageBox()
    {
        var box = Add<MessageBox>("MessageBox");
        box.oPopup = Obj("MessagePopup", box.transform, false);
        box.m_Text = Label("MessageText", box.oPopup.transform);
        Btn("MessageOk", box.oPopup.transform, box.Butten_Ok);
        return box;
    }

    static void AddSceneEscape(string main, GameObject prompt = null)
    {
        var esc = Add<SceneEscape>("SceneEscape");
        esc.oMainOn = prompt != null ? prompt : Obj("EscapePrompt", esc.transform, false);
        esc.oMainOff = GameObject.Find(main);
    }

    // LoginMain's exit prompt, its oMenu[0]; returns the ExitNo button.
    static Button AddExitPrompt(LoginMain login)
    {
        var exit = Obj("ExitPrompt", login.transform);
        Btn("ExitYes", exit.transform, login.Butten_ExitYes);
        login.oMenu = new[] { exit };
        return Btn("ExitNo", exit.transform, login.Butten_ExitNo);
    }

    public static void AddScenes()
    {
        Engine.AddScene("MiniGame", MiniGame);
        Engine.AddScene("MiniGame0", Login);
        Engine.AddScene("MiniGame1", Lobby);
        Engine.AddScene("GameStart", GameStart);
        Engine.AddScene("UIScene", UIScene);
        Engine.AddScene("Quit", () => Add<Quit>("Quit"));
    }

    static void MiniGame()
    {
        var net = Add<NetManager>("NetManager");
        net.m_fBundleVersion = 1.0f;
        net.m_iBundleVersionCode = 1;
        net.m_sPackageName = "com.example.matchpuzzle";
        net.m_WebSocketUrl = server;
        net.m_Ranking_Info1 = new RANKING_INFO[100];
        net.m_Ranking_Info2 = new RANKING_INFO[100];
        for (int i = 0; i < 100; i++) { net.m_Ranking_Info1[i] = new RANKING_INFO(); net.m_Ranking_Info2[i] = new RANKING_INFO(); }
        net.m_Notice = new NOTICE_INFO[20];
        net.m_Present = new NOTICE_INFO[20];
        net.m_Contact = new NOTICE_INFO1[20];
        for (int i = 0; i < 20; i++) { net.m_Notice[i] = new NOTICE_INFO(); net.m_Present[i] = new NOTICE_INFO(); net.m_Contact[i] = new NOTICE_INFO1(); }
        net.m_iTime = new int[2];
        net.gameObject.AddComponent<Sound_Manager>();   // on the kept object, so the volume follows in every scene
        Add<ScensLoad>("ScensLoad");

        var connect = Add<Connect>("Connect");
        connect.m_Sprite = Add<Image>("Gauge", connect.transform);
        connect.oLoading_bar = Icon("LoadingBar", connect.transform);
        connect.oConnectOn = Obj("RetryPanel", connect.transform);
        Btn("Retry", connect.oConnectOn.transform, connect.oConnectStart);
        Add<TapjoyUnityInit>("TapjoyUnityInit");
    }

    static void Login()
    {
        var login = Add<LoginMain>("LoginMain");
        var main = Obj("LoginMenu", login.transform).transform;
        login.m_IdInput = Add<InputField>("ID", main);
        login.m_PasswordInput = Add<InputField>("Password", main);
        login.m_NickNameInput = Add<InputField>("NickName", main);
        Btn("Login", main, login.Butten_Login);
        Btn("Join", main, login.Butten_Join);
        AddExitPrompt(login);
        AddMessageBox();
        AddSceneEscape("LoginMenu");
    }

    static void Lobby()
    {
        var menu = Obj("LobbyMenu").transform;
        var clickClip = Clip("click");
        UnityAction<Button> click = b => b.gameObject.AddComponent<ClickSound>().sound = clickClip;

        var main = Add<GameMain>("GameMain", menu);
        main.m_HeartText = Label("Heart", main.transform);
        main.m_CoinText = Label("Coin", main.transform);
        main.m_HScoreText = Label("HighScore", main.transform);
        main.m_TimeText = Label("HeartTime", main.transform);
        click(Btn("Start", main.transform, main.Butten_GameStart));

        var item = Engine.NewPrefab("CItem");
        var row = item.AddComponent<CItem>();
        row.oNum = new[] { Icon("Medal1", item.transform), Icon("Medal2", item.transform), Icon("Medal3", item.transform) };
        row.m_iRanking = Label("Rank", item.transform);
        row.m_NickName = Label("NickName", item.transform);
        row.m_Socre = Label("Score", item.transform);
        for (int n = 1; n <= 2; n++)
        {
            var list = Add<ItemList>("Ranking" + n, menu);
            list.m_RankingNum = n;
            SetField(list, "prefab", item.transform);
            list.m_RankingText = Label("MyRank", list.transform);
            list.m_HScoreText = Label("MyScore", list.transform);
        }

        var pop = Engine.NewPrefab("CPop");
        var cpop = pop.AddComponent<CPop>();
        cpop.m_Title = Label("Title", pop.transform);
        cpop.m_Time = Label("Time", pop.transform);
        cpop.HSize = Btn("More", pop.transform, cpop.butten_Hsize).gameObject;
        cpop.Size = Btn("Less", pop.transform, cpop.butten_size).gameObject;
        cpop.Help = Obj("Help", pop.transform);
        cpop.m_Help = Label("HelpText", cpop.Help.transform);
        string[] popNames = { "Notices", "GiftNotices", "InquiryNotices" };
        for (int n = 1; n <= 3; n++)
        {
            var list = Add<CPopList>(popNames[n - 1], menu);
            list.m_iType = n;
            list.prefab = (RectTransform)pop.transform;
        }

        var present = Engine.NewPrefab("Present");
        var p = present.AddComponent<Present>();
        p.oMyGameObject = present;
        p.m_Help = Label("Text", present.transform);
        p.m_Time = Label("Time", present.transform);
        p.oItem = new[] { Icon("Diamond", present.transform), Icon("Note", present.transform), Icon("Gold", present.transform),
            Icon("TreasureBox", present.transform), Icon("GiftCard", present.transform), Icon("GiftCard13", present.transform) };
        p.oButton = new[] { Btn("Receive", present.transform, p.Read_Item).gameObject, Btn("Open", present.transform, p.Read_Files).gameObject };
        var presents = Add<PresentList>("PresentList", menu);
        presents.prefab = (RectTransform)present.transform;
        presents.pPresent = new Present[20];

        var contact = Engine.NewPrefab("Contact");
        var c = contact.AddComponent<Contact1_1>();
        c.m_Title = Label("Title", contact.transform);
        c.m_Time = Label("Time", contact.transform);
        c.m_Help = Label("Question", contact.transform);
        c.m_RetHelp = Label("Answer", contact.transform);
        c.HelpButten = Btn("QuestionMore", contact.transform, c.L_butten).gameObject;
        c.RetHelpButten = Btn("AnswerMore", contact.transform, c.LX_butten).gameObject;
        c.Help = new[] { c.m_Help.gameObject, Icon("QuestionBox", contact.transform) };
        c.RetHelp = new[] { c.m_RetHelp.gameObject, Icon("AnswerBox", contact.transform) };
        Add<ContactList>("ContactList", menu).prefab = (RectTransform)contact.transform;

        var gift = Add<GiftCard>("GiftCard");
        gift.oMyObj = Obj("GiftCardPanel", gift.transform);
        gift.m_Time = Label("GiftCardTime", gift.oMyObj.transform);
        gift.oHelp_Butten = Btn("Download", gift.oMyObj.transform, gift.ButtenReadFiles).gameObject;
        gift.m_Sprite = Add<Image>("DownloadGauge", gift.oMyObj.transform);
        gift.oMenu = new[] { Obj("Downloading", gift.oMyObj.transform), Label("SaveOk", gift.oMyObj.transform, "저장 완료").gameObject };

        var read = Add<ReadItem>("ReadItem");
        read.m_MyObj = Obj("ReadItemPanel", read.transform);
        read.m_Itype = new[] { Icon("ReadDiamond", read.m_MyObj.transform), Icon("ReadNote", read.m_MyObj.transform) };
        read.m_sziTypeCount = Label("ReadCount", read.m_MyObj.transform);

        var raw = Add<CRawImage>("CRawImage");
        raw.m_MyObj = Obj("RawImagePanel", raw.transform);
        raw.m_Rimage = Add<RawImage>("RawImage", raw.m_MyObj.transform);

        var sound = Add<SoundInfo>("SoundInfo", menu);
        var bgm = sound.gameObject.AddComponent<AudioSource>();
        bgm.clip = Clip("bgm");
        sound.gameObject.AddComponent<SoundVolume>();
        sound.oSoundOn = Icon("SoundOn", sound.transform);
        sound.oSoundOff = Icon("SoundOff", sound.transform);
        click(Btn("Sound", sound.transform, sound.SoundSave));

        var shop = Add<Purchaser>("Purchaser", menu);
        click(Btn("Buy1000", shop.transform, shop.BuyCoin1000));
        click(Btn("Buy3000", shop.transform, shop.BuyCoin3000));
        click(Btn("Buy5000", shop.transform, shop.BuyCoin5000));
        click(Btn("Restore", shop.transform, shop.RestorePurchases));

        var web = Add<CreateUniWebView>("CreateUniWebView", menu);
        web.m_WebView = Add<CWebView>("WebViewHolder", null, false);
        web.m_WebView.m_szWebView = webPage;
        web.m_oWebView = web.m_WebView.gameObject;
        click(Btn("WebView", web.transform, web.WebViewCreate));
        click(Btn("WebViewExit", web.transform, web.WebViewExit));

        var ad = Add<TnkUITest>("TnkUITest", menu);
        ad.m_Text = Label("AdText", ad.transform);
        click(Btn("AdList", ad.transform, ad.popupAdList));
        click(Btn("Video", ad.transform, ad.video));

        // After login the back key opens LoginMain's exit prompt, which is also SceneEscape's; No shows the lobby again.
        var login = Add<LoginMain>("LoginMain");
        AddExitPrompt(login).onClick.AddListener(() => menu.gameObject.SetActive(true));
        AddSceneEscape("LobbyMenu", login.oMenu[0]);
        AddMessageBox();
        Add<DebugTest>("DebugTest").m_Text = Label("DebugText", null);
    }

    static void GameStart()
    {
        var mc = Add<MatchContainer>("MatchContainer");
        ((RectTransform)mc.transform).sizeDelta = new Vector2(400, 400);
        mc.rowSize = 8;
        mc.columnSize = 8;
        var block = Engine.NewPrefab("Block");
        block.AddComponent<Image>();
        block.AddComponent<Block>();
        mc.blockPrefab = block;
        mc.scoreLabel = Label("Score", null, "0");
        mc.comboLabel = Label("Combo", null);
        mc.effectPool = Add<EffectPool>("EffectPool");
        var sound = Add<SoundController>("SoundController");
        sound.beepDown = Clip("beepDown");
        sound.crack = Clip("crack");
        sound.beep = Clip("beep");
        sound.dribble = Clip("dribble");
        sound.startButton = Clip("startButton");
        mc.soundController = sound;
        mc.m_objRect = (RectTransform)Obj("ReadyPanel").transform;
        mc.oReady = (RectTransform)Label("Ready", mc.m_objRect, "Ready").transform;
        mc.oGo = (RectTransform)Label("Go", mc.m_objRect, "Go").transform;
    }

    static void UIScene()
    {
        var ui = Add<UIScene>("UIScene");
        ui.m_TimeText = Label("Clock", ui.transform);
        ui.m_HScoreText = Label("UIHighScore", ui.transform);
        ui.oGameUi = Obj("ContinuePanel", ui.transform);
        Btn("Heart", ui.oGameUi.transform, ui.Heart);
        Btn("Coin", ui.oGameUi.transform, ui.Coin);
        Btn("Menu", ui.transform, ui.GameMenuStop);
        Btn("GiveUp", ui.transform, ui.GameStop);
        ui.oHomeGameStop = Obj("MenuPrompt", ui.transform, false);
        Btn("MenuOk", ui.oHomeGameStop.transform, ui.GameMenuStop_Ok);
        Btn("MenuNo", ui.oHomeGameStop.transform, ui.GameMenuStop_No);
        ui.oReady = (RectTransform)Label("UIReady", ui.transform, "Ready").transform;
        ui.oGo = (RectTransform)Label("UIGo", ui.transform, "Go").transform;
        AddMessageBox();
    }
}
