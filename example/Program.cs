// The host's part for the client, as Unity would play it: starts the server stand-in on 127.0.0.1,
// puts the start object on a GameObject, runs frames and delivers the input lines read from a file
// or stdin:
//   frames N [SECONDS]          run N frames of 1/30 s (or of the given length), letting worker threads run
//   click PATH [PATH...]        click buttons or toggles ("Name" or "Parent/Name"), or other click
//                               handlers, all in one frame
//   tab PATH INDEX              click the button of the INDEX-th tab under PATH (tabs share one name)
//   toggle PATH on|off          set a toggle
//   slide PATH VALUE            set a slider
//   type PATH TEXT              type into an input field
//   select PATH INDEX           choose a dropdown option
//   send CODE MESSAGE JSON      the server stand-in sends a message (LSSPROTO code, Proto type, JSON body);
//                               frames run until the client handled it
//   drop                        the server stand-in drops the client's connection
//   pointer PATH                a pointer click on an object's click handler (no button)
//   press X Y                   press the left mouse button at a screen point
//   open PANEL [JSON-ARRAY]     open a panel through the UI manager, its Open arguments as JSON (trailing
//                               optional ones may be left out; an object argument names its type in "$type")
//   view COM [NAME]             make a sub-view (an IUIGeneral, e.g. Com_SkillPanel) as a root object NAME
//                               (in place of an earlier one of that name)
//   call TARGET METHOD [JSON-ARRAY]  call a method of a made view (by NAME), an open panel, a manager or a
//                               scene object such as MapManager (by type); a message argument is protobuf
//                               JSON, a callback argument prints "callback TARGET.METHOD(args)" when called
//   close PANEL                 close an open panel through the UI manager
//   print [NAME]                the open panels and made views (or only the one named) with their texts, the
//                               player on the map, and the new tips; a plain panel (content not among the scripts) shows its Open arguments
//   show PATH...                the state of each open panel's objects of that path (else of a scene object):
//                               active, text, input, dropdown, slider, toggle, not interactable, image, rotation
//   clickmap X Y [right]        a mouse click on a map cell (the left button, or the right)
//   log                         the client's new log lines
//   received [CODE PROTOTYPE]...  what the server stand-in has received; frames of a code named here
//                               (now or before) are shown as that message's JSON
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Google.Protobuf;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;

public static class Program
{
    private static readonly Dictionary<string, (IUIGeneral com, GameObject go)> s_Views = new Dictionary<string, (IUIGeneral, GameObject)>();
    private static readonly Dictionary<int, Type> s_Decode = new Dictionary<int, Type>();

    public static int Main(string[] args)
    {
        string root = FindRoot();
        using var server = new GameServer.GameServerStub();
        server.Start();
        string settings = WriteSettings(root, server.Port);
        var start = new GameObject("GameStart").AddComponent<GameStart>();
        start.SettingsFile = settings;
        UnityEngine.Random.InitState(1); // the same draws on every run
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
                    case "frames": if (rest.Contains(' ')) Engine.RunFrames(int.Parse(rest.Split(' ')[0]), float.Parse(rest.Split(' ')[1])); else Engine.RunUntil(() => false, int.Parse(rest)); break;
                    case "click": foreach (string path in rest.Split(' ')) if (Host.Find(path)?.GetComponent<UnityEngine.UI.Selectable>() != null) Host.Click(path); else Host.PointerClick(path); break;
                    case "tab": Host.Find(rest.Split(' ')[0]).transform.GetChild(int.Parse(rest.Split(' ')[1])).Find("button").GetComponent<UnityEngine.UI.Button>().onClick.Invoke(); break;
                    case "select": Host.Select(rest.Split(' ')[0], int.Parse(rest.Split(' ')[1])); break;
                    case "show": foreach (string path in rest.Split(' ')) ShowState(path); break;
                    case "toggle": Host.SetToggle(rest.Split(' ')[0], rest.EndsWith(" on")); break;
                    case "slide": Host.SetSlider(rest.Split(' ')[0], float.Parse(rest.Split(' ')[1])); break;
                    case "type": Host.Type(rest.Split(' ', 2)[0], rest.Split(' ', 2).ElementAtOrDefault(1) ?? ""); break;
                    case "send": Send(server, rest); break;
                    case "drop": server.Disconnect(); break;
                    case "pointer": Host.PointerClick(rest); break;
                    case "press": Host.MouseDown(0, new Vector3(float.Parse(rest.Split(' ')[0]), float.Parse(rest.Split(' ')[1]))); break;
                    case "open": Open(rest); break;
                    case "view": View(rest); break;
                    case "call": Call(rest); break;
                    case "close": UIManager.OpenPanels.First(q => q.GetType().Name == rest).Close(); break;
                    case "print": tipsShown = Print(tipsShown, rest); break;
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
        json["MapFolder"] = Path.Combine(root, "example", (string)json["MapFolder"]);
        json["ConfigFolder"] = Path.Combine(root, "002_part", "assets", "config");
        // One data folder, kept between starts as Unity keeps the app's: the ini, PlayerPrefs and the multi-client record.
        string data = Path.Combine(Path.GetTempPath(), "client-example");
        Directory.CreateDirectory(data);
        json["DataFolder"] = data;
        string file = Path.Combine(data, "settings.json");
        File.WriteAllText(file, json.ToString());
        return file;
    }

    private static Type ClientType(string name) => typeof(GameStart).Assembly.GetType(name) ?? throw new ArgumentException("no type " + name);

    private static readonly ICollection s_Inbox = (ICollection)typeof(NetClient).GetField("m_Inbox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(NetworkManager.Client);

    private static void Send(GameServer.GameServerStub server, string rest)
    {
        string[] p = rest.Split(' ', 3);
        int code = (int)Enum.Parse(typeof(LSSPROTO), p[0]);
        var msg = (IMessage)Argument(ClientType(p[1]), JToken.Parse(p.Length > 2 ? p[2] : "{}"), p[1]);
        // As the tests' harness: frames run until the client handled the message (at most 600), then 10 more.
        bool handled = false;
        Action<byte[]> seen = _ => handled = true;
        Manager<NetManager>.Instance.Register((LSSPROTO)code, seen);
        int queued = s_Inbox.Count;
        server.Send(code, msg.ToByteArray());
        System.Threading.SpinWait.SpinUntil(() => s_Inbox.Count > queued, 5000); // the client's reader has it before a frame runs
        if (!Engine.RunUntil(() => handled, 600)) Console.WriteLine("not handled within 600 frames: " + p[0]);
        Manager<NetManager>.Instance.Unregister((LSSPROTO)code, seen);
        Engine.RunUntil(() => false, 10);
    }

    private static void Open(string rest)
    {
        string[] p = rest.Split(' ', 2);
        Type type = ClientType(p[0]);
        Invoke(typeof(UIManager).GetMethod("GetUIPanel").MakeGenericMethod(type).Invoke(null, null), "Open", p.Length > 1 ? p[1] : "[]", p[0]);
    }

    private static void View(string rest)
    {
        string[] p = rest.Split(' ');
        var com = (IUIGeneral)Activator.CreateInstance(ClientType(p[0]));
        GameObject go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(com.GetResPath()));
        go.name = p.Length > 1 ? p[1] : p[0];
        if (s_Views.TryGetValue(go.name, out var old)) UnityEngine.Object.Destroy(old.go);
        com.InitGeneralObjects(go);
        s_Views[go.name] = (com, go);
    }

    private static void Call(string rest)
    {
        string[] p = rest.Split(' ', 3);
        object target = s_Views.TryGetValue(p[0], out var view) ? view.com : UIManager.OpenPanels.FirstOrDefault(q => q.GetType().Name == p[0]);
        Type type = target == null ? ClientType(p[0]) : null;
        target ??= typeof(MonoBehaviour).IsAssignableFrom(type) ? typeof(UnityEngine.Object).GetMethod("FindObjectOfType").MakeGenericMethod(type).Invoke(null, null)
            : typeof(Manager<>).MakeGenericType(type).GetProperty("Instance").GetValue(null);
        Invoke(target, p[1], p.Length > 2 ? p[2] : "[]", p[0]);
    }

    private static void Invoke(object target, string name, string json, string label)
    {
        var args = JArray.Parse(json);
        // The overload whose leading parameters take the JSON values by kind; the rest keep their defaults
        // (a left-out callback prints its call).
        foreach (MethodInfo method in target.GetType().GetMethods().Where(m => m.Name == name).OrderBy(m => m.GetParameters().Length)
            .Where(m => m.GetParameters().Length >= args.Count && m.GetParameters().Skip(args.Count).All(q => q.IsOptional)
                && m.GetParameters().Take(args.Count).Select((q, i) => Takes(q.ParameterType, args[i])).All(t => t)))
        {
            object[] values;
            try
            {
                values = method.GetParameters().Select((q, i) => i < args.Count ? Argument(q.ParameterType, args[i], label + "." + name)
                    : typeof(Delegate).IsAssignableFrom(q.ParameterType) ? Reporter(q.ParameterType, label + "." + name) : q.DefaultValue).ToArray();
            }
            catch (Exception)
            {
                continue; // another overload reads these values
            }
            method.Invoke(target, values);
            return;
        }
        throw new ArgumentException("no " + name + " takes " + json);
    }

    private static bool Takes(Type type, JToken json) => json.Type switch
    {
        JTokenType.Boolean => type == typeof(bool),
        JTokenType.Integer => type.IsPrimitive && type != typeof(bool) || type.IsEnum,
        JTokenType.Float => type == typeof(float) || type == typeof(double),
        JTokenType.String => type == typeof(string) || type.IsEnum,
        JTokenType.Null => !type.IsValueType,
        _ => !type.IsPrimitive && type != typeof(string)
    };

    private static object Argument(Type type, JToken json, string label)
    {
        if (typeof(IMessage).IsAssignableFrom(type))
            return JsonParser.Default.Parse(json.ToString(), (Google.Protobuf.Reflection.MessageDescriptor)type.GetProperty("Descriptor").GetValue(null));
        if (typeof(Delegate).IsAssignableFrom(type)) return Reporter(type, label);
        if (type == typeof(object) && json is JObject typed && typed["$type"] != null)
        {
            type = ClientType((string)typed["$type"]);
            typed.Remove("$type");
        }
        object value = json.ToObject(type);
        foreach (FieldInfo f in type.GetFields().Where(f => value != null && typeof(Delegate).IsAssignableFrom(f.FieldType)))
            f.SetValue(value, Reporter(f.FieldType, label + "." + f.Name));
        return value;
    }

    /// <summary>A callback that prints its arguments.</summary>
    private static Delegate Reporter(Type type, string label)
    {
        ParameterExpression[] ps = type.GetMethod("Invoke").GetParameters().Select(q => Expression.Parameter(q.ParameterType)).ToArray();
        return Expression.Lambda(type, Expression.Call(typeof(Program).GetMethod(nameof(Report)), Expression.Constant(label),
            Expression.NewArrayInit(typeof(object), ps.Select(q => Expression.Convert(q, typeof(object))))), ps).Compile();
    }

    public static void Report(string label, object[] args) =>
        Console.WriteLine("callback " + label + "(" + string.Join(", ", args.Select(Show)) + ")");

    private static readonly JsonFormatter s_Json = new JsonFormatter(JsonFormatter.Settings.Default.WithFormatDefaultValues(true));

    private static string Show(object value) => value switch
    {
        null => "null",
        string or ValueType => value.ToString(),
        IMessage m => s_Json.Format(m),
        IEnumerable e => "[" + string.Join(",", e.Cast<object>().Select(Show)) + "]",
        _ => Newtonsoft.Json.JsonConvert.SerializeObject(value)
    };

    private static void ShowState(string path)
    {
        var all = UIManager.OpenPanels.SelectMany(p => p.gameObject.GetComponentsInChildren<Transform>(true))
            .Select(t => t.gameObject).Where(g => Host.PathOf(g).EndsWith("/" + path)).ToList();
        if (all.Count == 0 && Host.Find(path) is GameObject scene) all.Add(scene);
        if (all.Count == 0) throw new ArgumentException("no object " + path);
        foreach (GameObject go in all)
        {
            string state = go.activeInHierarchy ? "active" : "inactive";
            if (go.GetComponent<TMP_Text>() is TMP_Text text) state += " text=" + text.text;
            if (go.GetComponent<TMP_InputField>() is TMP_InputField input) state += " input=" + input.text;
            if (go.GetComponent<TMP_Dropdown>() is TMP_Dropdown dropdown) state += " option=" + dropdown.value + " " + dropdown.options[dropdown.value].text;
            if (go.GetComponent<UnityEngine.UI.Slider>() is UnityEngine.UI.Slider slider) state += " value=" + slider.value;
            if (go.GetComponent<UnityEngine.UI.Toggle>() is UnityEngine.UI.Toggle toggle) state += " on=" + toggle.isOn;
            if (go.GetComponent<UnityEngine.UI.Selectable>() is UnityEngine.UI.Selectable selectable && !selectable.interactable) state += " not interactable";
            if (go.GetComponent<UnityEngine.UI.Image>()?.sprite is Sprite sprite) state += " sprite=" + sprite.name;
            if (go.transform.localEulerAngles.z != 0) state += " rotation=" + go.transform.localEulerAngles.z;
            Console.WriteLine("  " + path + ": " + state);
        }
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

    private static int Print(int tipsShown, string only)
    {
        var shown = UIManager.OpenPanels.Select(q => (q.GetType().Name, q.gameObject))
            .Concat(s_Views.Select(v => (v.Key, v.Value.go)));
        foreach ((string name, GameObject go) in shown.Where(v => only.Length == 0 || v.Item1 == only))
        {
            // A plain panel (whose content is not among the scripts) shows the arguments it was opened with.
            UIPanel plain = UIManager.OpenPanels.FirstOrDefault(q => q.gameObject == go && q is PlainPanel);
            string fields = plain == null ? "" : string.Concat(plain.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Select(f => " " + f.Name + "=" + Show(f.GetValue(plain))));
            Console.WriteLine("[" + name + "]" + (go.activeSelf ? "" : " (hidden)") + fields);
            foreach (TMP_Text text in go.GetComponentsInChildren<TMP_Text>())
                if (text.text.Length > 0) Console.WriteLine("  " + Host.PathOf(text.gameObject).Substring(Host.PathOf(go).Length + 1) + ": " + text.text);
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
        for (int i = 0; i + 1 < p.Length; i += 2) s_Decode[(int)Enum.Parse(typeof(LSSPROTO), p[i])] = ClientType(p[i + 1]);
        System.Threading.Thread.Sleep(200); // the frames the client just sent reach the stand-in's thread
        var all = server.Received.ToArray();
        for (; shown < all.Length; shown++)
        {
            var frame = all[shown];
            Console.WriteLine("server got " + (LSSPROTO)frame.Code + (s_Decode.TryGetValue(frame.Code, out Type type)
                ? " " + Show(((MessageParser)type.GetProperty("Parser").GetValue(null)).ParseFrom(frame.Body)) : " (" + frame.Body.Length + " bytes)"));
        }
        return shown;
    }
}
