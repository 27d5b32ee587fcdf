using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Netdll;
using Xunit;

// Issue 3: connection, version check, lobby lists, gift box and card, timers, lost connection (Player against
// the server stand-in), then the packet rules of pNet.
public class NetworkTests
{
	/// <summary>
	/// The gift card image is saved here, and Job08 deletes what it adds.
	/// </summary>
	const string GiftFolder = "/storage/emulated/0/DCIM/RankingGame/";

	// The show lines below PATH, without the part up to PATH, joined by " | ".
	static string Rows(string show, string path)
	{
		// Cuts each matching line at the first place path occurs. For example,
		// "LobbyMenu/Ranking1/CItem(Clone)/Rank: \"4\"" with path "Ranking1/CItem(Clone)/" gives
		// "Rank: \"4\"".
		return string.Join(" | ", show.Split('\n').Where(l => l.Contains(path)).Select(l => l.Substring(l.IndexOf(path) + path.Length).TrimEnd('\r')));
	}

	/// <summary>
	/// The text is escaped so brackets such as those in "[button]" match literally.
	/// </summary>
	static int Count(string text, string what) { return Regex.Matches(text, Regex.Escape(what)).Count; }

	[Fact]
	public void Job01_ConnectAndRetry()
	{
		int port = Proc.FreePort();
		using (var server = Proc.Server(port))
		using (var p = Proc.Player(port))
		{
			Assert.Contains("scenes: MiniGame0", p.Run("wait 4"));
			server.WaitFor("recv 8 from #1");
		}

		int free = Proc.FreePort();
		// Nothing listens on this port. After five seconds the gauge is only partly filled. The
		// retry panel appears by twelve seconds.
		using var q = Proc.Player(free);
		string show = q.Run("wait 5");
		Assert.Matches("Gauge: image fill 0\\.[34]", show);
		Assert.DoesNotContain("Retry", show);
		Assert.Contains("RetryPanel/Retry: [button]", q.Run("wait 7"));
		// Starting a server on that port before tapping Retry lets the retry connect.
		using var late = Proc.Server(free);
		show = q.Run("tap Retry", "wait 3");
		Assert.Contains("scenes: MiniGame0", show);
		late.WaitFor("recv 8 from #1");
	}

	[Theory]
	[InlineData("--version", "2.0")]
	[InlineData("--bundle", "9")]
	public void Job02_VersionCheck(string option, string value)
	{
		int port = Proc.FreePort();
		using var server = Proc.Server(port, option, value);
		using var p = Proc.Player(port);
		// The socket opens while no frame runs, so the reply comes long before Connect's one-second check: a reply in the
		// very frame of that check queues the login scene right behind Quit (a race in the game's own code).
		p.Send("wait 0.1");
		System.Threading.Thread.Sleep(2000);
		p.Send("wait 4", "wait 2");
		p.WaitFor("OpenURL market://details?id=com.example.matchpuzzle");
		Assert.True(p.HasExited);
		Assert.Contains("OnSceneLoaded Quit", p.Output);
	}

	[Fact]
	public void Job05_Rankings()
	{
		int port = Proc.FreePort();
		using var server = Proc.Server(port);
		using var p = Proc.Player(port);
		string show = p.Login("test1", "1111");
		// The top three rows show a medal and an empty rank, and the fourth shows its number.
		Assert.Equal("Medal1: image | Rank: \"\" | NickName: \"Bravo\" | Score: \"50,000\" | Medal2: image | Rank: \"\" | NickName: \"Alpha\" | Score: \"30,000\" | "
			+ "Medal3: image | Rank: \"\" | NickName: \"Delta\" | Score: \"20,000\" | Rank: \"4\" | NickName: \"Echo\" | Score: \"10,000\"", Rows(show, "Ranking1/CItem(Clone)/"));
		Assert.Equal("Medal1: image | Rank: \"\" | NickName: \"Bravo\" | Score: \"25,000\" | Medal2: image | Rank: \"\" | NickName: \"Alpha\" | Score: \"12,000\" | "
			+ "Medal3: image | Rank: \"\" | NickName: \"Delta\" | Score: \"8,000\" | Rank: \"4\" | NickName: \"Echo\" | Score: \"3,000\"", Rows(show, "Ranking2/CItem(Clone)/"));
		Assert.Contains("Ranking1/MyRank: \"2등\"\nLobbyMenu/Ranking1/MyScore: \"30,000\"", show);
		Assert.Contains("Ranking2/MyRank: \"2등\"\nLobbyMenu/Ranking2/MyScore: \"12,000\"", show);
	}

	[Fact]
	public void Job06_Notices()
	{
		int port = Proc.FreePort();
		using var server = Proc.Server(port);
		using var p = Proc.Player(port);
		string show = p.Login("test1", "1111");
		Assert.Equal("Title: \"서버 점검 안내\" | Time: \"2017-10-01\" | More: [button] | Title: \"주간 랭킹 보상\" | Time: \"2017-10-03\" | More: [button]",
			Rows(show, "/Notices/CPop(Clone)/"));
		// The tap hits the first notice's More, so only that notice expands and shows its help
		// text.
		show = p.Run("tap Notices/CPop(Clone)/More");
		Assert.Equal("Title: \"서버 점검 안내\" | Time: \"2017-10-01\" | Less: [button] | Help/HelpText: \"10월 2일 새벽 2시부터 4시까지 점검합니다.\" | "
			+ "Title: \"주간 랭킹 보상\" | Time: \"2017-10-03\" | More: [button]", Rows(show, "/Notices/CPop(Clone)/"));
		show = p.Run("tap Notices/CPop(Clone)/Less");
		// Less collapses it again, leaving both notices with More and no help text.
		Assert.Equal(2, Count(Rows(show, "/Notices/CPop(Clone)/"), "More: [button]"));
		Assert.DoesNotContain("HelpText", show);
	}

	[Fact]
	public void Job07_GiftBox()
	{
		int port = Proc.FreePort();
		using var server = Proc.Server(port);
		using var p = Proc.Player(port);
		string rows = Rows(p.Login("test1", "1111"), "PresentList/Present(Clone)/");
		foreach (string icon in new[] { "Diamond", "Note", "Gold", "TreasureBox" }) Assert.Contains(icon + ": image | Receive: [button]", rows);
		Assert.Contains("Text: \"기프트 카드\" | Time: \"2017-10-05\" | GiftCard: image | Open: [button]", rows);

		// Receiving the first present shows a diamond with count 1. The server then gets 32 and
		// 26.
		string show = p.Run("tap Receive");
		Assert.Contains("ReadItemPanel/ReadDiamond: image", show);
		Assert.DoesNotContain("ReadNote", show);
		Assert.Contains("ReadItemPanel/ReadCount: \"1\"", show);
		server.WaitFor("recv 32 from test1");
		server.WaitFor("recv 26 from test1");
		rows = Rows(p.Run("wait 1"), "PresentList/Present(Clone)/");
		Assert.DoesNotContain("출석 보상 하트", rows);
		// After a wait the list is reloaded without the received present, leaving four entries.
		Assert.Equal(4, Count(rows, "Text: "));
	}

	[Fact]
	public void Job08_GiftCard()
	{
		int port = Proc.FreePort();
		using var server = Proc.Server(port);
		using var p = Proc.Player(port);
		p.Login("test1", "1111");
		string show = p.Run("tap Open");
		Assert.Contains("GiftCardPanel/GiftCardTime: \"2017-10-05\"\nGiftCard/GiftCardPanel/Download: [button]\nGiftCard/GiftCardPanel/DownloadGauge: image fill 0.00", show);
		Assert.DoesNotContain("SaveOk", show);

		// Lists the folder's files before and after the download, so only the new file is checked
		// and deleted.
		Func<string[]> files = () => Directory.Exists(GiftFolder) ? Directory.GetFiles(GiftFolder) : new string[0];
		var before = files();
		show = p.Run("tap Download", "wait 3");
		var saved = files().Except(before).ToArray();
		try
		{
			Assert.Contains("GiftCardPanel/SaveOk: \"저장 완료\"", show);
			// Reads the gauge fill with the invariant culture so the decimal point parses on any
			// locale.
			float fill = float.Parse(Regex.Match(show, "DownloadGauge: image fill ([0-9.]+)").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
			Assert.InRange(fill, 0.5f, 0.99f);
			Assert.Matches("Android call .*sendBroadcast\\(.*MEDIA_SCANNER_SCAN_FILE.*file://" + GiftFolder + ".*\\.png", show);
			server.WaitFor("recv 33 from test1");
			for (int i = 0; i < 3; i++) server.WaitFor("recv 34 from test1");
			Assert.Single(saved);
			// The first four bytes of the PNG signature.
			Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(saved[0]).Take(4).ToArray());
		}
		finally
		{
			foreach (string f in saved) File.Delete(f);
			// Removes empty folders upwards from the gift folder. It stops at the root, at a
			// missing folder or at one that still has entries.
			for (string d = GiftFolder.TrimEnd('/'); d != "/" && Directory.Exists(d) && !Directory.EnumerateFileSystemEntries(d).Any(); d = Path.GetDirectoryName(d))
				Directory.Delete(d);
		}
	}

	[Fact]
	public void Job09_Inquiries()
	{
		int port = Proc.FreePort();
		using var server = Proc.Server(port);
		using var p = Proc.Player(port);
		string show = p.Login("test1", "1111");
		Assert.Equal("Title: \"하트 문의\" | Time: \"2017-09-20\" | AnswerMore: [button] | Title: \"결제 문의\" | Time: \"2017-09-28\" | QuestionMore: [button]",
			Rows(show, "ContactList/Contact(Clone)/"));
		Assert.Equal(2, Count(Rows(show, "InquiryNotices/CPop(Clone)/"), "More: [button]"));
		// AnswerMore shows both question and answer. QuestionMore shows only the question, since
		// that entry has no answer box.
		show = p.Run("tap AnswerMore", "tap QuestionMore");
		Assert.Equal("Title: \"하트 문의\" | Time: \"2017-09-20\" | Question: \"하트가 충전되지 않아요.\" | Answer: \"확인 후 하트를 지급했습니다.\" | AnswerMore: [button] | "
			+ "QuestionBox: image | AnswerBox: image | Title: \"결제 문의\" | Time: \"2017-09-28\" | Question: \"코인이 들어오지 않았어요.\" | QuestionMore: [button] | QuestionBox: image",
			Rows(show, "ContactList/Contact(Clone)/"));
		show = p.Run("tap AnswerMore");
		Assert.DoesNotContain("Answer: ", Rows(show, "ContactList/Contact(Clone)/"));
	}

	[Fact]
	public void Job15_Timers()
	{
		int port = Proc.FreePort();
		using var server = Proc.Server(port);
		using var p = Proc.Player(port);
		p.Login("test2", "2222");
		// test2's heart timer counts down. Thirteen seconds later it is in the 19:3x or 19:4x
		// range.
		Assert.Matches("GameMain/HeartTime: \"19:5\\d\"", p.Run("wait 4"));
		Assert.Matches("GameMain/HeartTime: \"19:[34]\\d\"", p.Run("wait 13"));
		for (int i = 0; i < 3; i++) server.WaitFor("recv 9 from");
		Assert.Contains("recv 39 from test2", server.Output);
		Assert.Equal(3, Count(server.Output, "recv 9 from"));   // at 2, 12 and 22 s of 23
	}

	[Fact]
	public void Job21_LostConnection()
	{
		int port = Proc.FreePort();
		using var server = Proc.Server(port);
		using var p = Proc.Player(port);
		Assert.Contains("scenes: MiniGame1", p.Login("test1", "1111"));
		server.Send("close");
		server.WaitFor("closed");
		string show = "";
		// Up to 30 half-second waits, about fifteen seconds of game time, for the Player to get
		// back to the login scene.
		for (int i = 0; i < 30 && !show.Contains("scenes: MiniGame0"); i++) show = p.Run("wait 0.5");
		// Checks the order: the close message, then the MiniGame scene, then the login scene
		// MiniGame0.
		Assert.Matches("WebSocket Close : closed by server\\n(.*\\n)*Tapjoy OnSceneLoaded MiniGame\\n(.*\\n)*scenes: MiniGame0", p.Output);
		// The reconnect opens as connection #2 and sends packet 8 again.
		server.WaitFor("open #2");
		server.WaitFor("recv 8 from #2");
	}

	[Fact]
	public void PNet_WritesAndReadsBackEveryType()
	{
		string korean = string.Concat(Enumerable.Repeat("랭킹 점수 ", 20));   // 280 bytes: the length needs both bytes
		pNet.PutInit();
		pNet.PutWORD(0x1234);
		pNet.PutBYTE(200);
		pNet.Putint(-5);
		pNet.Putint64(0xFFFFFFFFFFFFFFFE);
		pNet.PutFloat(1.5f);
		pNet.PutStrcpy(korean);
		pNet.PutStrcpy("");
		pNet.PutBYTE(1); pNet.PutBYTE(2); pNet.PutBYTE(3);
		byte[] b = pNet.PutSize();
		// Two length bytes, then each field in order. Each string adds one byte after its UTF-8
		// bytes. Worked: 2+2+1+4+8+4+280+1+1+3 = 306.
		int size = 2 + 2 + 1 + 4 + 8 + 4 + Encoding.UTF8.GetByteCount(korean) + 1 + 1 + 3;
		Assert.Equal(size, b.Length);
		// Both the length and the WORD are little-endian. 306 is written as 50 and 1, and 0x1234
		// as 0x34, 0x12.
		Assert.Equal(new byte[] { (byte)size, (byte)(size >> 8), 0x34, 0x12 }, b.Take(4).ToArray());

		// Starts reading at offset 2, past the length bytes.
		pNet.GetInit(b, 2);
		Assert.Equal(0x1234, pNet.GetWORD());
		Assert.Equal(200, pNet.GetBYTE());
		Assert.Equal(-5, pNet.Getint());
		Assert.Equal(0xFFFFFFFFFFFFFFFE, pNet.Getint64());
		Assert.Equal(1.5f, pNet.GetFloat());
		Assert.Equal(korean, pNet.GetString());
		Assert.Equal("", pNet.GetString());
		var raw = new byte[5];
		// Copies the next three bytes into raw starting at index 1, so raw's first and last bytes
		// stay 0.
		pNet.Getmemcpy(raw, 1, 3);
		Assert.Equal(new byte[] { 0, 1, 2, 3, 0 }, raw);

		pNet.PutInit();   // the next packet starts over
		pNet.PutWORD(9);
		// A packet holding only one WORD is 4 bytes long, so its length field is 4.
		Assert.Equal(new byte[] { 4, 0, 9, 0 }, pNet.PutSize());
	}
}
