// The host's part for the client, as Unity would play it: starts the server stand-in on 127.0.0.1,
// puts the start object on a GameObject, runs frames and delivers the input lines read from a file
// or stdin:
//   frames N                    run N frames of 1/30 s
//   click PATH                  click a button or toggle ("Name" or "Parent/Name")
//   toggle PATH on|off          set a toggle
//   slide PATH VALUE            set a slider
//   type PATH TEXT              type into an input field
//   send CODE MESSAGE JSON      the server stand-in sends a message (LSSPROTO code, Proto type, JSON body)
//   open PANEL [JSON-ARRAY]     open a panel through the UI manager, its Open arguments as JSON
//   print                       the open panels with their texts, and new tips
//   received                    what the server stand-in has received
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
        int tipsShown = 0, received = 0;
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
                    case "frames": Engine.RunFrames(int.Parse(rest)); break;
                    case "click": Host.Click(rest); break;
                    case "toggle": Host.SetToggle(rest.Split(' ')[0], rest.EndsWith(" on")); break;
                    case "slide": Host.SetSlider(rest.Split(' ')[0], float.Parse(rest.Split(' ')[1])); break;
                    case "type": Host.Type(rest.Split(' ', 2)[0], rest.Split(' ', 2).ElementAtOrDefault(1) ?? ""); break;
                    case "send": Send(server, rest); break;
                    case "open": Open(rest); break;
                    case "print": tipsShown = Print(tipsShown); break;
                    case "received": received = PrintReceived(server, received); break;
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
        string file = Path.Combine(data, "settings.json");
        File.WriteAllText(file, json.ToString());
        return file;
    }

    private static Type ClientType(string name) => typeof(GameStart).Assembly.GetType(name) ?? throw new ArgumentException("no type " + name);

    private static void Send(GameServer.GameServerStub server, string rest)
    {
        string[] p = rest.Split(' ', 3);
        int code = (int)Enum.Parse(typeof(LSSPROTO), p[0]);
        var descriptor = (Google.Protobuf.Reflection.MessageDescriptor)ClientType(p[1]).GetProperty("Descriptor").GetValue(null);
        IMessage msg = JsonParser.Default.Parse(p.Length > 2 ? p[2] : "{}", descriptor);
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

    private static int Print(int tipsShown)
    {
        foreach (UIPanel panel in UIManager.OpenPanels)
        {
            Console.WriteLine("[" + panel.GetType().Name + "]" + (panel.gameObject.activeSelf ? "" : " (hidden)"));
            foreach (TMP_Text text in panel.gameObject.GetComponentsInChildren<TMP_Text>())
                if (text.text.Length > 0) Console.WriteLine("  " + Host.PathOf(text.gameObject).Substring(Host.PathOf(panel.gameObject).Length + 1) + ": " + text.text);
        }
        var tips = Manager<NotifyManager>.Instance.Tips;
        for (; tipsShown < tips.Count; tipsShown++) Console.WriteLine("tip: " + tips[tipsShown]);
        return tipsShown;
    }

    private static int PrintReceived(GameServer.GameServerStub server, int shown)
    {
        var all = server.Received.ToArray();
        for (; shown < all.Length; shown++) Console.WriteLine("server got " + (LSSPROTO)all[shown].Code + " (" + all[shown].Body.Length + " bytes)");
        return shown;
    }
}
