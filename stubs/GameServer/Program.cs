// Stand-in for the game server: a WebSocket server on 127.0.0.1 (HttpListener) that answers the game's binary
// protocol (Netdll.pNet) from in-memory state seeded by server-data.json; plain GET serves the web view's page.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Netdll;

public class User { public string id, password, nickname; public int hearts, coins, money; public ulong highScore, lastScore; public List<Gift> gifts = new List<Gift>(); }
public class Row { public string nickname; public ulong score; }
public class Notice { public string title, time, text; }
public class Gift { public string user = ""; public int idx; public byte type, count; public string text, time; }
public class Inquiry { public string title, time, question, answer = ""; }
public class Data
{
	public float version; public int bundle, period = 1, maxUsers = 10, weeklyReward;
	public string page = "", giftFile = "giftcard.png";
	public User newUser = new User();
	public List<User> users = new List<User>();
	public List<Row> lastRanking = new List<Row>();
	public List<Notice> notices = new List<Notice>();
	public List<Gift> presents = new List<Gift>();
	public List<Inquiry> inquiries = new List<Inquiry>();
}

class Client
{
	public WebSocket ws; public int no; public User user; public int download = -1;
	public SemaphoreSlim sending = new SemaphoreSlim(1);
	public async Task Send(byte[] b)
	{
		await sending.WaitAsync();
		try { await ws.SendAsync(new ArraySegment<byte>(b), WebSocketMessageType.Binary, true, CancellationToken.None); }
		finally { sending.Release(); }
	}
	public async Task Close()
	{
		await sending.WaitAsync();
		try { await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "closed by server", CancellationToken.None); }
		catch (Exception) { }
		finally { sending.Release(); }
	}
}

public static class Program
{
	const int PIECE = 64;
	static readonly object Gate = new object();   // state + pNet (shared static buffer)
	static readonly List<Client> Clients = new List<Client>();
	static Data D;
	static byte[] Png;
	static int NextIdx = 1, NextClient = 1;

	public static void Main(string[] args)
	{
		int port = 7001;
		string file = Path.Combine(AppContext.BaseDirectory, "server-data.json");
		float? version = null; int? bundle = null;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data") file = args[++i];
			else if (args[i] == "--version") version = float.Parse(args[++i], CultureInfo.InvariantCulture);
			else if (args[i] == "--bundle") bundle = int.Parse(args[++i]);
			else port = int.Parse(args[i]);
		}
		D = JsonSerializer.Deserialize<Data>(File.ReadAllText(file), new JsonSerializerOptions { IncludeFields = true });
		if (version != null) D.version = version.Value;
		if (bundle != null) D.bundle = bundle.Value;
		foreach (User u in D.users) GiveShared(u);
		Png = BlankPng(16, 16);

		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Console.WriteLine("listening 127.0.0.1:" + port);

		ManualResetEventSlim stop = new ManualResetEventSlim();
		Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
		AppDomain.CurrentDomain.ProcessExit += (s, e) => CloseAll();
		new Thread(() =>
		{
			// The end of input (a server started in the background) keeps it running; quit or Ctrl-C stops it.
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				if (line.Trim() == "close") { CloseAll(); Console.WriteLine("closed"); }
				if (line.Trim() == "quit") stop.Set();
			}
		}) { IsBackground = true }.Start();
		Task.Run(async () =>
		{
			while (true)
			{
				HttpListenerContext ctx;
				try { ctx = await listener.GetContextAsync(); } catch (Exception) { return; }
				_ = Task.Run(() => Serve(ctx));
			}
		});

		stop.Wait();
		CloseAll();
		listener.Close();
		Console.WriteLine("stopped");
	}

	// 모든 유저에게 주는 선물(user "")과 그 유저의 선물을 복사해 준다
	static void GiveShared(User u)
	{
		foreach (Gift g in D.presents)
		{
			if (g.user == "" || g.user == u.id)
				u.gifts.Add(new Gift { idx = NextIdx++, type = g.type, count = g.count, text = g.text, time = g.time });
		}
	}

	static void CloseAll()
	{
		Client[] all;
		lock (Clients) all = Clients.ToArray();
		Task.WaitAll(all.Select(c => c.Close()).ToArray(), 2000);
	}

	static async Task Serve(HttpListenerContext ctx)
	{
		if (!ctx.Request.IsWebSocketRequest)
		{
			byte[] page = Encoding.UTF8.GetBytes(D.page);
			Console.WriteLine("get " + ctx.Request.Url.AbsolutePath);
			ctx.Response.ContentType = "text/html; charset=utf-8";
			ctx.Response.OutputStream.Write(page, 0, page.Length);
			ctx.Response.Close();
			return;
		}
		Client c = new Client();
		try { c.ws = (await ctx.AcceptWebSocketAsync(null)).WebSocket; } catch (Exception) { return; }
		lock (Gate) c.no = NextClient++;
		lock (Clients) Clients.Add(c);
		Console.WriteLine("open #" + c.no);
		byte[] buf = new byte[65536];
		MemoryStream ms = new MemoryStream();
		try
		{
			while (true)
			{
				WebSocketReceiveResult r = await c.ws.ReceiveAsync(new ArraySegment<byte>(buf), CancellationToken.None);
				if (r.MessageType == WebSocketMessageType.Close) break;
				ms.Write(buf, 0, r.Count);
				if (!r.EndOfMessage) continue;
				byte[] msg = ms.ToArray();
				ms.SetLength(0);
				List<byte[]> replies;
				lock (Gate) replies = Handle(c, msg);
				foreach (byte[] b in replies) await c.Send(b);
			}
			if (c.ws.State == WebSocketState.CloseReceived) await c.Close();
		}
		catch (Exception) { }
		lock (Clients) Clients.Remove(c);
		Console.WriteLine("close #" + c.no);
	}

	static void Start(ENetCommand cmd) { pNet.PutInit(); pNet.PutWORD((ushort)cmd); }

	// 요청 하나에 대한 답 (Gate 안에서)
	static List<byte[]> Handle(Client c, byte[] msg)
	{
		List<byte[]> o = new List<byte[]>();
		pNet.GetInit(msg, 2);
		int no = pNet.GetWORD();
		Console.WriteLine("recv " + no + " from " + (c.user != null ? c.user.id : "#" + c.no));
		User u = c.user;
		if (no == 8)
		{
			Start(ENetCommand.S_C_PONG); pNet.PutFloat(D.version); pNet.PutWORD((ushort)D.bundle); o.Add(pNet.PutSize());
		}
		else if (no == 9)
		{
			Start(ENetCommand.S_C_REQ_TIME); o.Add(pNet.PutSize());
		}
		else if (no == 2)
		{
			string id = pNet.GetString(), pw = pNet.GetString(), nick = pNet.GetString();
			byte ret = 1;
			if (id == "") ret = 0;
			else if (D.users.Any(x => x.id == id)) ret = 4;
			else if (D.users.Any(x => x.nickname == nick)) ret = 2;
			else if (D.users.Count >= D.maxUsers) ret = 3;
			else
			{
				User n = new User { id = id, password = pw, nickname = nick, hearts = D.newUser.hearts, coins = D.newUser.coins, money = D.newUser.money };
				D.users.Add(n);
				GiveShared(n);
			}
			Start(ENetCommand.S_C_JOIN_RESULT); pNet.PutBYTE(ret); o.Add(pNet.PutSize());
		}
		else if (no == 3)
		{
			string id = pNet.GetString(), pw = pNet.GetString();
			u = D.users.FirstOrDefault(x => x.id == id && x.password == pw);
			Start(ENetCommand.S_C_LOGIN_RESULT); pNet.PutBYTE((byte)(u != null ? 1 : 0)); o.Add(pNet.PutSize());
			if (u != null)
			{
				c.user = u;
				Start(ENetCommand.S_C_USER_INFO);
				pNet.Putint64((ulong)(D.users.IndexOf(u) + 1));
				pNet.Putint(u.hearts);
				pNet.Putint(u.money);
				pNet.Putint64(D.lastRanking.Count > 0 ? D.lastRanking[0].score : 0);
				pNet.Putint64(u.highScore);
				pNet.Putint(Ranked().IndexOf(u) + 1);
				pNet.Putint(u.coins);
				pNet.PutBYTE(20);
				pNet.PutBYTE(0);
				pNet.Putint(D.period);
				o.Add(pNet.PutSize());
			}
		}
		else if (u == null) { }   // 아래는 로그인 후에만
		else if (no == 20)
		{
			u.highScore = Math.Max(u.highScore, pNet.Getint64());
		}
		else if (no == 23)
		{
			Start(ENetCommand.S_C_RANKCAL_ACK1);
			if (D.lastRanking.Count == 0) pNet.PutBYTE(255);
			else
			{
				pNet.PutBYTE(0);
				pNet.Putint(D.lastRanking.FindIndex(x => x.nickname == u.nickname) + 1);
				pNet.Putint64(u.lastScore);
				foreach (Row r in D.lastRanking) { pNet.Putint64(r.score); pNet.PutStrcpy(r.nickname); }
				pNet.Putint64(0xFFFFFFFFFFFFFFFF);
			}
			o.Add(pNet.PutSize());
		}
		else if (no == 24)
		{
			List<User> list = Ranked();
			Start(ENetCommand.S_C_RANKCAL_ACK2);
			pNet.PutBYTE(0);
			pNet.Putint(list.Count);
			pNet.Putint(list.IndexOf(u) + 1);
			pNet.Putint64(u.highScore);
			foreach (User r in list) { pNet.Putint64(r.highScore); pNet.PutStrcpy(r.nickname); }
			pNet.Putint64(0xFFFFFFFFFFFFFFFF);
			o.Add(pNet.PutSize());
		}
		else if (no == 25)
		{
			Start(ENetCommand.S_C_NOTICE);
			for (int i = 0; i < D.notices.Count; i++) { pNet.PutBYTE((byte)i); pNet.PutStrcpy(D.notices[i].title); pNet.PutStrcpy(D.notices[i].time); pNet.PutStrcpy(D.notices[i].text); }
			pNet.PutBYTE(255);
			o.Add(pNet.PutSize());
		}
		else if (no == 26)
		{
			Start(ENetCommand.S_C_PRESENT);
			for (int i = 0; i < u.gifts.Count; i++)
			{
				Gift g = u.gifts[i];
				pNet.PutBYTE((byte)i); pNet.Putint(g.idx); pNet.PutBYTE(g.type); pNet.PutBYTE(g.count); pNet.PutStrcpy(g.text); pNet.PutStrcpy(g.time);
			}
			pNet.PutBYTE((byte)(u.gifts.Count == 0 ? 253 : 255));
			o.Add(pNet.PutSize());
		}
		else if (no == 27)
		{
			Start(ENetCommand.S_C_CONTACT);
			for (int i = 0; i < D.inquiries.Count; i++)
			{
				Inquiry q = D.inquiries[i];
				pNet.PutBYTE((byte)i); pNet.PutStrcpy(q.title); pNet.PutStrcpy(q.time); pNet.PutStrcpy(q.question); pNet.PutStrcpy(q.answer);
			}
			pNet.PutBYTE(255);
			o.Add(pNet.PutSize());
		}
		else if (no == 29 || no == 30)
		{
			if (no == 29) u.hearts += 1; else if (u.hearts >= 2) u.hearts -= 2;
			Start(ENetCommand.S_C_RT_HCHECK); pNet.Putint(u.hearts); o.Add(pNet.PutSize());
		}
		else if (no == 31 || no == 38)
		{
			if (no == 31) { if (u.coins >= 2) u.coins -= 2; }
			else u.coins += pNet.GetWORD() / 100;   // 결제: 100원당 코인 1개
			Start(ENetCommand.S_C_RT_CCHECK); pNet.Putint(u.coins); o.Add(pNet.PutSize());
		}
		else if (no == 32)
		{
			int idx = pNet.Getint();
			u.gifts.RemoveAll(g => g.idx == idx);
		}
		else if (no == 33)
		{
			int idx = pNet.Getint();
			if (u.gifts.Any(g => g.idx == idx))
			{
				c.download = 0;
				Start(ENetCommand.S_C_DOWNLOAD_ACK); pNet.PutStrcpy(D.giftFile); pNet.Putint(Png.Length); o.Add(pNet.PutSize());
			}
		}
		else if (no == 34 && c.download >= 0)
		{
			int at = c.download, n = Math.Min(PIECE, Png.Length - at);
			c.download = at + n < Png.Length ? at + n : -1;
			Start(ENetCommand.S_C_DATA_DOWNLOAD_ACK);
			pNet.PutBYTE((byte)(c.download >= 0 ? 1 : 0)); pNet.Putint(at); pNet.Putint(n);
			for (int i = 0; i < n; i++) pNet.PutBYTE(Png[at + i]);
			o.Add(pNet.PutSize());
		}
		else if (no == 39)
		{
			DateTime now = DateTime.Now, monday = now.Date.AddDays(((int)DayOfWeek.Monday - (int)now.DayOfWeek + 7) % 7);
			if (monday <= now) monday = monday.AddDays(7);
			Start(ENetCommand.S_C_REQ_WEEK_RANK); pNet.Putint((int)(monday - now).TotalSeconds); pNet.Putint(D.weeklyReward); o.Add(pNet.PutSize());
		}
		return o;
	}

	// 하이스코어 내림차순 (같으면 먼저 온 순)
	static List<User> Ranked() { return D.users.OrderByDescending(x => x.highScore).ToList(); }

	// 흰색 빈 PNG (RGB, 압축 없이 zlib)
	static byte[] BlankPng(int w, int h)
	{
		MemoryStream raw = new MemoryStream();
		using (ZLibStream z = new ZLibStream(raw, CompressionLevel.NoCompression, true))
		{
			byte[] line = Enumerable.Repeat((byte)255, 1 + w * 3).ToArray();
			line[0] = 0;
			for (int y = 0; y < h; y++) z.Write(line, 0, line.Length);
		}
		MemoryStream png = new MemoryStream();
		png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
		Chunk(png, "IHDR", new byte[] { 0, 0, 0, (byte)w, 0, 0, 0, (byte)h, 8, 2, 0, 0, 0 });
		Chunk(png, "IDAT", raw.ToArray());
		Chunk(png, "IEND", new byte[0]);
		return png.ToArray();
	}

	static void Chunk(Stream s, string type, byte[] data)
	{
		byte[] td = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
		uint crc = 0xFFFFFFFF;
		foreach (byte b in td)
		{
			crc ^= b;
			for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
		}
		crc = ~crc;
		s.Write(new byte[] { (byte)(data.Length >> 24), (byte)(data.Length >> 16), (byte)(data.Length >> 8), (byte)data.Length });
		s.Write(td);
		s.Write(new byte[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc });
	}
}
