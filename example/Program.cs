// The host's part for the client, as Unity would play it: starts the server stand-in on 127.0.0.1,
// puts the start object on a GameObject, runs frames and delivers the input lines read from a file
// or stdin:
//   frames N                    run N frames of 1/30 s, letting worker threads run between them
//   click PATH                  click a button or toggle ("Name" or "Parent/Name"), or another click handler
//   toggle PATH on|off          set a toggle
//   slide PATH VALUE            set a slider
//   type PATH TEXT              type into an input field
//   send CODE MESSAGE JSON      the server stand-in sends a message (LSSPROTO code, Proto type, JSON body)
//   open PANEL [JSON-ARRAY]     open a panel through the UI manager, its Open arguments as JSON
//   print                       the open panels with their texts, the player on the map, and new tips
//   received [CODE MESSAGE]     what the server stand-in has received (the frames of CODE shown as MESSAGE)
//   clickmap X Y [right]        a mouse click on a map cell (the left button, or the right)
//   log                         the client's new log lines
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Google.Protobuf;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string root = FindRoot();
        using var server = new GameServer.GameServerStub();
        server.Start();
        string settings = WriteSettings(root, server.Port);
        var start = new GameObject("GameStart").AddComponent<GameStart>();
        start.SettingsFile = settings;
        Engine.RunFrames(1);
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        int tipsShown = 0, received = 0, logged = 0;
        for (string line; (line = input.ReadLine()) != null;)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            string[] parts = line.Split(' ', 2);
            string rest = parts.Length > 1 ? parts[1] : "";
            try
            {
                switch (parts[0])
                {
                    case "frames": Engine.RunUntil(() => false, int.Parse(rest)); break;
                    case "click": if (Host.Find(rest)?.GetComponent<UnityEngine.UI.Selectable>() != null) Host.Click(rest); else Host.PointerClick(rest); break;
                    case "toggle": Host.SetToggle(rest.Split(' ')[0], rest.EndsWith(" on")); break;
                    case "slide": Host.SetSlider(rest.Split(' ')[0], float.Parse(rest.Split(' ')[1])); break;
                    case "type": Host.Type(rest.Split(' ', 2)[0], rest.Split(' ', 2).ElementAtOrDefault(1) ?? ""); break;
                    case "send": Send(server, rest); break;
                    case "open": Open(rest); break;
                    case "print": tipsShown = Print(tipsShown); break;
                    case "received": received = PrintReceived(server, received, rest); break;
                    case "clickmap": ClickMap(rest.Split(' ')); break;
                    case "log": for (; logged < Debug.Lines.Count; logged++) Console.WriteLine(Debug.Lines[logged]); break;
                    default: Console.WriteLine("unknown command"); break;
                }
                Engine.RunFrames(1);
                Engine.RunUntil(() => false, 5);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }
        UnityEngine.Object.Destroy(start.gameObject);
        return 0;
    }

    private static string FindRoot()
    {
        string dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Client.sln"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }

    private static string WriteSettings(string root, int port)
    {
        string sample = File.ReadAllText(Path.Combine(root, "example", "settings.json"));
        var json = JObject.Parse(sample);
        json["Port"] = port;
        json["AssetFolder"] = Path.Combine(root, "002_part");
        json["ConfigFolder"] = Path.Combine(root, "002_part", "assets", "config");
        string data = Path.Combine(Path.GetTempPath(), "client-example-" + Environment.ProcessId);
        Directory.CreateDirectory(data);
        json["DataFolder"] = data;
        json["MapFolder"] = Path.Combine(root, "example", (string)json["MapFolder"]);
        string file = Path.Combine(data, "settings.json");
        File.WriteAllText(file, json.ToString());
        return file;
    }

    private static Type ClientType(string name) => typeof(GameStart).Assembly.GetType(name) ?? throw new ArgumentException("no type " + name);

    private static Google.Protobuf.Reflection.MessageDescriptor Descriptor(string type) =>
        (Google.Protobuf.Reflection.MessageDescriptor)ClientType(type).GetProperty("Descriptor").GetValue(null);

    private static void Send(GameServer.GameServerStub server, string rest)
    {
        string[] p = rest.Split(' ', 3);
        int code = (int)Enum.Parse(typeof(LSSPROTO), p[0]);
        IMessage msg = JsonParser.Default.Parse(p.Length > 2 ? p[2] : "{}", Descriptor(p[1]));
        server.Send(code, msg.ToByteArray());
        Engine.RunUntil(() => false, 10);
    }

    private static void Open(string rest)
    {
        string[] p = rest.Split(' ', 2);
        Type type = ClientType(p[0]);
        object panel = typeof(UIManager).GetMethod("GetUIPanel").MakeGenericMethod(type).Invoke(null, null);
        var args = p.Length > 1 ? JArray.Parse(p[1]) : new JArray();
        MethodInfo open = type.GetMethods().First(m => m.Name == "Open" && m.GetParameters().Length == args.Count);
        open.Invoke(panel, open.GetParameters().Select((q, i) => args[i].ToObject(q.ParameterType)).ToArray());
    }

    /// <summary>A mouse click on a map cell: the cursor moves over it for a frame, then the button goes down and up.</summary>
    private static void ClickMap(string[] p)
    {
        Camera cam = MonoSingleton<CameraManager>.instance.MainCamera;
        Vector2 d = MapManager.LocationToWorldPos(int.Parse(p[0]), int.Parse(p[1])) - (Vector2)cam.transform.position;
        var pos = new Vector3((d.x / (cam.orthographicSize * cam.aspect) + 1) / 2 * Screen.width, (d.y / cam.orthographicSize + 1) / 2 * Screen.height);
        int button = p.Length > 2 && p[2] == "right" ? 1 : 0;
        Host.MouseMove(pos);
        Engine.RunFrames(1);
        Host.MouseDown(button, pos);
        Engine.RunFrames(1);
        Host.MouseUp(button);
    }

    private static int s_ToolTipsShown;

    private static int Print(int tipsShown)
    {
        foreach (UIPanel panel in UIManager.OpenPanels)
        {
            Console.WriteLine("[" + panel.GetType().Name + "]" + (panel.gameObject.activeSelf ? "" : " (hidden)"));
            foreach (TMP_Text text in panel.gameObject.GetComponentsInChildren<TMP_Text>())
                if (text.text.Length > 0) Console.WriteLine("  " + Host.PathOf(text.gameObject).Substring(Host.PathOf(panel.gameObject).Length + 1) + ": " + text.text);
        }
        CharacterEntity player = Manager<PlayerManager>.Instance.playerEntity;
        if (player != null) Console.WriteLine("player at " + player.location + " facing " + player.direction + (player.walkSys.IsMoving ? ", walking" : ""));
        var tips = Manager<NotifyManager>.Instance.Tips;
        for (; tipsShown < tips.Count; tipsShown++) Console.WriteLine("tip: " + tips[tipsShown]);
        var gains = Manager<NotifyManager>.Instance.ToolTips;
        for (; s_ToolTipsShown < gains.Count; s_ToolTipsShown++) Console.WriteLine("tip: " + gains[s_ToolTipsShown]);
        return tipsShown;
    }

    private static int PrintReceived(GameServer.GameServerStub server, int shown, string rest)
    {
        string[] p = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var all = server.Received.ToArray();
        for (; shown < all.Length; shown++)
        {
            string body = p.Length == 2 && ((LSSPROTO)all[shown].Code).ToString() == p[0] ? " " + Descriptor(p[1]).Parser.ParseFrom(all[shown].Body) : "";
            Console.WriteLine("server got " + (LSSPROTO)all[shown].Code + " (" + all[shown].Body.Length + " bytes)" + body);
        }
        return shown;
    }
}
