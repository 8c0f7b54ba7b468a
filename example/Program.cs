// The host's part for the client, as Unity would play it: starts the server stand-in on 127.0.0.1,
// puts the start object on a GameObject, runs frames and delivers the input lines read from a file
// or stdin:
//   frames N                    run N frames of 1/30 s
//   click PATH [PATH...]        click buttons or toggles ("Name" or "Parent/Name"), all in one frame
//   tab PATH INDEX              click the button of the INDEX-th tab under PATH (tabs share one name)
//   toggle PATH on|off          set a toggle
//   slide PATH VALUE            set a slider
//   type PATH TEXT              type into an input field
//   select PATH INDEX           choose a dropdown option
//   send CODE MESSAGE JSON      the server stand-in sends a message (LSSPROTO code, Proto type, JSON body)
//   open PANEL [JSON-ARRAY]     open a panel through the UI manager, its Open arguments as JSON
//   print                       the open panels with their texts, and new tips
//   show PATH...                the state of each open panel's objects of that path: active, text, input,
//                               dropdown, slider, toggle, image, rotation
//   received [CODE TYPE]...     what the server stand-in has received; messages of a listed code as JSON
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
                    case "click": foreach (string path in rest.Split(' ')) Host.Click(path); break;
                    case "tab": Host.Find(rest.Split(' ')[0]).transform.GetChild(int.Parse(rest.Split(' ')[1])).Find("button").GetComponent<UnityEngine.UI.Button>().onClick.Invoke(); break;
                    case "toggle": Host.SetToggle(rest.Split(' ')[0], rest.EndsWith(" on")); break;
                    case "slide": Host.SetSlider(rest.Split(' ')[0], float.Parse(rest.Split(' ')[1])); break;
                    case "type": Host.Type(rest.Split(' ', 2)[0], rest.Split(' ', 2).ElementAtOrDefault(1) ?? ""); break;
                    case "select": Host.Select(rest.Split(' ')[0], int.Parse(rest.Split(' ')[1])); break;
                    case "send": Send(server, rest); break;
                    case "open": Open(rest); break;
                    case "print": tipsShown = Print(tipsShown); break;
                    case "show": foreach (string path in rest.Split(' ')) Show(path); break;
                    case "received": received = PrintReceived(server, received, rest); break;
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

    private static void Show(string path)
    {
        var all = UIManager.OpenPanels.SelectMany(p => p.gameObject.GetComponentsInChildren<Transform>(true))
            .Select(t => t.gameObject).Where(g => Host.PathOf(g).EndsWith("/" + path)).ToList();
        if (all.Count == 0) throw new ArgumentException("no object " + path);
        foreach (GameObject go in all)
        {
            string state = go.activeInHierarchy ? "active" : "inactive";
            if (go.GetComponent<TMP_Text>() is TMP_Text text) state += " text=" + text.text;
            if (go.GetComponent<TMP_InputField>() is TMP_InputField input) state += " input=" + input.text;
            if (go.GetComponent<TMP_Dropdown>() is TMP_Dropdown dropdown) state += " option=" + dropdown.value + " " + dropdown.options[dropdown.value].text;
            if (go.GetComponent<UnityEngine.UI.Slider>() is UnityEngine.UI.Slider slider) state += " value=" + slider.value;
            if (go.GetComponent<UnityEngine.UI.Toggle>() is UnityEngine.UI.Toggle toggle) state += " on=" + toggle.isOn;
            if (go.GetComponent<UnityEngine.UI.Image>()?.sprite is Sprite sprite) state += " sprite=" + sprite.name;
            if (go.transform.localEulerAngles.z != 0) state += " rotation=" + go.transform.localEulerAngles.z;
            Console.WriteLine("  " + path + ": " + state);
        }
    }

    private static int PrintReceived(GameServer.GameServerStub server, int shown, string decode)
    {
        string[] p = decode.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        System.Threading.Thread.Sleep(200); // what the client sent in the last frames is still on its way
        var all = server.Received.ToArray();
        for (; shown < all.Length; shown++)
        {
            var (code, body) = ((LSSPROTO)all[shown].Code, all[shown].Body);
            int i = Array.IndexOf(p, code.ToString());
            string json = i >= 0 && i + 1 < p.Length ? " " + Descriptor(p[i + 1]).Parser.ParseFrom(body) : "";
            Console.WriteLine("server got " + code + " (" + body.Length + " bytes)" + json);
        }
        return shown;
    }
}
