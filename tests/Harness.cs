using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the server stand-in or the Player as a process, as the README does, and reads what it prints.
public sealed class Proc : IDisposable
{
    readonly Process m_Process;
    readonly StringBuilder m_Out = new StringBuilder();
    int m_Mark;

    public static string Root
    {
        get
        {
            var dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Game.slnx"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }

    static string Dll(string project)
    {
        string config = AppContext.BaseDirectory.Contains("/Release/") ? "Release" : "Debug";
        return Path.Combine(Root, "stubs", project, "bin", config, "net10.0", project + ".dll");
    }

    public static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    public static string NewDataFolder()
    {
        var dir = Path.Combine(Path.GetTempPath(), "player-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static Proc Server(int port, params string[] args)
    {
        var p = new Proc(Dll("GameServer"), port + " " + string.Join(" ", args));
        p.WaitFor("listening");
        return p;
    }

    public static Proc Player(int port, string data = null, params string[] args)
    {
        return new Proc(Dll("Player"), "--server ws://127.0.0.1:" + port + "/ --web http://127.0.0.1:" + port + "/ --seed 1 --data "
            + (data ?? NewDataFolder()) + " " + string.Join(" ", args));
    }

    Proc(string dll, string args)
    {
        var info = new ProcessStartInfo("dotnet", "\"" + dll + "\" " + args)
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            StandardOutputEncoding = Encoding.UTF8, StandardErrorEncoding = Encoding.UTF8, UseShellExecute = false,
        };
        m_Process = Process.Start(info);
        m_Process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (m_Out) m_Out.AppendLine(e.Data); };
        m_Process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (m_Out) m_Out.AppendLine(e.Data); };
        m_Process.BeginOutputReadLine();
        m_Process.BeginErrorReadLine();
        m_Process.StandardInput.AutoFlush = true;
    }

    public string Output { get { lock (m_Out) return m_Out.ToString(); } }
    // After the exit, the parameterless wait lets the last printed lines reach Output.
    public bool HasExited { get { bool exited = m_Process.WaitForExit(5000); if (exited) m_Process.WaitForExit(); return exited; } }

    public void Send(params string[] lines)
    {
        foreach (var line in lines) m_Process.StandardInput.WriteLine(line);
    }

    // Waits until text appears after what the last WaitFor returned; returns the output from there on.
    public string WaitFor(string text, int ms = 20000)
    {
        var watch = Stopwatch.StartNew();
        while (true)
        {
            string all = Output;
            int at = all.IndexOf(text, m_Mark, StringComparison.Ordinal);
            if (at >= 0)
            {
                string part = all.Substring(m_Mark);
                m_Mark = at + text.Length;
                return part;
            }
            if (watch.ElapsedMilliseconds > ms) throw new TimeoutException("'" + text + "' not seen in:\n" + all.Substring(m_Mark));
            Thread.Sleep(20);
        }
    }

    // Sends the commands, then a show, and returns the output up to the show's end.
    public string Run(params string[] lines)
    {
        Send(lines);
        Send("show");
        return WaitFor("(end)");
    }

    // Runs the commands, then "wait 1" until a show contains text (a few tries); returns the last part.
    public string Until(string text, params string[] lines)
    {
        string o = Run(lines);
        for (int i = 0; i < 10 && !o.Contains(text); i++) o = Run("wait 1");
        return o;
    }

    // From the start: waits for the login scene, logs in and returns the output up to the lobby's show.
    public string Login(string id, string password)
    {
        Until("scenes: MiniGame0", "wait 4");
        return Until("scenes: MiniGame1", "type ID " + id, "type Password " + password, "tap Login", "wait 2");
    }

    public void Dispose()
    {
        try { if (!m_Process.HasExited) m_Process.Kill(true); } catch (InvalidOperationException) { }
        m_Process.Dispose();
    }
}
