// Stand-in for the Unity player: settings, the frame loop of 1/30 s and the typed commands
// (wait, tap, type, key, drag, show, board, quit). The scenes are built in code in Scenes.cs.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using RALNEZO.MatchPuzzle.Base;

public static partial class Player
{
    public const float FrameTime = 1f / 30f;
    public static string server = "ws://127.0.0.1:7001/";
    public static string webPage = "http://127.0.0.1:7001/";

    public static void Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        Start(args);
        string line;
        while ((line = Console.ReadLine()) != null)
            if (!Command(line)) return;
    }

    // Settings come as --name value arguments or as GAME_NAME environment variables.
    static string Setting(string[] args, string name, string fallback)
    {
        int i = Array.LastIndexOf(args, "--" + name);
        if (i >= 0 && i + 1 < args.Length) return args[i + 1];
        return Environment.GetEnvironmentVariable("GAME_" + name.ToUpperInvariant()) ?? fallback;
    }

    public static void Start(string[] args)
    {
        server = Setting(args, "server", server);
        webPage = Setting(args, "web", webPage);
        Engine.language = Setting(args, "language", Engine.language);
        Engine.dataPath = Setting(args, "data", Engine.dataPath);
        UnityEngine.Random.InitState(int.Parse(Setting(args, "seed", Environment.TickCount.ToString())));
        AddScenes();
        Engine.Load("MiniGame");
    }

    // Runs one command; false once the game has ended.
    public static bool Command(string line)
    {
        var words = line.Trim().Split(' ', 2);
        string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
        switch (words[0])
        {
            case "": break;
            case "wait":
                int frames = (int)Math.Round(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture) / FrameTime);
                // Each step advances a fixed 1/30 s, unlike Unity, where frame time follows real
                // time and the device.
                for (int i = 0; i < frames && !Engine.quitting; i++) { Engine.Frame(FrameTime); Thread.Sleep(4); }
                break;
            case "tap":
                var button = Find(rest)?.GetComponent<Button>();
                if (button == null) Debug.Log("no button " + rest);
                else { button.onClick.Invoke(); Engine.Frame(FrameTime); }
                break;
            case "type":
                var parts = rest.Split(' ', 2);
                var field = Find(parts[0])?.GetComponent<InputField>();
                if (field == null) Debug.Log("no input field " + parts[0]);
                else field.text = parts.Length > 1 ? parts[1] : string.Empty;
                break;
            case "key":
                Engine.PressKey(Enum.Parse<KeyCode>(rest, true));
                break;
            case "drag":
                Drag(rest.Split(' '));
                break;
            case "show": Show(); break;
            case "board": Board(); break;
            case "quit": return false;
            default: Debug.Log("unknown command " + words[0]); break;
        }
        Engine.output.Flush();
        return !Engine.quitting;
    }

    static string PathOf(GameObject g)
    {
        var t = g.transform.parent;
        return t == null ? g.name : PathOf(t.gameObject) + "/" + g.name;
    }

    // An active object by name, or by the end of its path (Ranking1/CItem(Clone)/NickName).
    static GameObject Find(string name)
    {
        return Engine.objects.FirstOrDefault(g => g.name == name || PathOf(g).EndsWith("/" + name));
    }

    static void Show()
    {
        var o = new StringBuilder("scenes:");
        for (int i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; i++)
            o.Append(' ').Append(UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).name);
        o.AppendLine();
        foreach (var g in Engine.objects)
        {
            var text = g.GetComponent<Text>();
            var image = g.GetComponent<Image>();
            var raw = g.GetComponent<RawImage>();
            var field = g.GetComponent<InputField>();
            string what = text != null ? "\"" + text.text + "\""
                : field != null ? "input \"" + field.text + "\""
                : image != null ? "image" + (image.sprite != null ? " " + image.sprite.name : "") + (image.fillAmount < 1f ? " fill " + image.fillAmount.ToString("0.00") : "")
                : raw != null ? "raw image" : null;
            if (g.GetComponent<Button>() != null) what = (what == null ? "" : what + " ") + "[button]";
            if (what != null) o.Append(PathOf(g)).Append(": ").AppendLine(what);
        }
        foreach (var label in Engine.guiLabels) o.Append("gui: ").AppendLine(label);
        Debug.Log(o.Append("(end)").ToString());
    }

    static MatchContainer Container()
    {
        var mc = Engine.objects.Select(g => g.GetComponent<MatchContainer>()).FirstOrDefault(c => c != null);
        if (mc != null && mc.blocks != null) return mc;
        Debug.Log("no board");
        return null;
    }

    static void Board()
    {
        var mc = Container();
        if (mc == null) return;
        var o = new StringBuilder("board");
        for (int r = 0; r < mc.rowSize; r++)
        {
            o.AppendLine();
            for (int c = 0; c < mc.columnSize; c++)
            {
                Block b = mc.blocks[r, c];
                o.Append(c == 0 ? "" : " ");
                if (b == null || b.state == Block.State.Empty) o.Append(". ");
                else o.Append(b.type.ToString()[0]).Append(" |-#*"[(int)b.item]);
            }
        }
        Debug.Log(o.ToString());
    }

    static void Drag(string[] a)
    {
        if (a.Length < 3) { Debug.Log("no board"); return; }
        var mc = Container();
        if (mc == null) return;
        var block = mc.blocks[int.Parse(a[0]), int.Parse(a[1])];
        Vector2 delta = a[2] == "up" ? new Vector2(0, 1) : a[2] == "down" ? new Vector2(0, -1)
            : a[2] == "left" ? new Vector2(-1, 0) : new Vector2(1, 0);
        var data = new PointerEventData { pointerEnter = block.gameObject, delta = delta * 40 };
        var handler = block.GetComponentInParent<IBeginDragHandler>();
        // Calls the begin, drag and end handlers found above the block directly in one frame with
        // a fixed delta, unlike Unity, where the EventSystem raycasts the pointer and sends drag
        // events over several frames.
        handler.OnBeginDrag(data);
        block.GetComponentInParent<IDragHandler>().OnDrag(data);
        block.GetComponentInParent<IEndDragHandler>().OnEndDrag(data);
        Engine.Frame(FrameTime);
    }
}
