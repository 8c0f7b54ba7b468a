using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Google.Protobuf;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the client as the example host does: the server stand-in on 127.0.0.1, a settings file
/// pointing at it and at a temporary data folder, and the start object on a GameObject.
/// </summary>
public sealed class ClientHarness : IDisposable
{
    public static readonly string Root = typeof(ClientHarness).Assembly
        .GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "RepoRoot").Value;

    public readonly GameServer.GameServerStub Server = new GameServer.GameServerStub();
    public readonly string DataFolder;
    private readonly GameStart m_Start;

    /// <summary>dataFolder: an earlier start's, for a start that finds what that one kept.</summary>
    public ClientHarness(string servers = null, string accounts = null, string dataFolder = null)
    {
        DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "client-test-" + Path.GetRandomFileName());
        Server.Start();
        Directory.CreateDirectory(DataFolder);
        var settings = new JObject
        {
            ["Host"] = "127.0.0.1",
            ["Port"] = Server.Port,
            ["AssetFolder"] = Path.Combine(Root, "002_part"),
            ["ConfigFolder"] = Path.Combine(Root, "002_part", "assets", "config"),
            ["DataFolder"] = DataFolder,
            ["Servers"] = JArray.Parse(servers ?? "[{GroupName:'A',Servers:[{name:'s1',hot:1,mobiFlag:1},{name:'s2',hot:3}]},{GroupName:'B',Servers:[{name:'t1',hot:2}]}]"),
            ["Accounts"] = JArray.Parse(accounts ?? "[{cdkey:'acc1',pass:'pw1'},{cdkey:'acc2',pass:'pw2'}]")
        };
        string file = Path.Combine(DataFolder, "settings.json");
        File.WriteAllText(file, settings.ToString());
        m_Start = new GameObject("GameStart").AddComponent<GameStart>();
        m_Start.SettingsFile = file;
        Frames(1);
    }

    public static void Frames(int count = 1) => Engine.RunFrames(count);

    public static T Panel<T>() where T : UIPanel => UIManager.OpenPanels.OfType<T>().FirstOrDefault();

    public static string Text(string path) => Host.Find(path).GetComponent<TMPro.TMP_Text>().text;

    public static string LastTip => Manager<NotifyManager>.Instance.Tips.LastOrDefault();

    /// <summary>Runs frames until the stand-in got a message of that code; returns it parsed.</summary>
    public T Received<T>(LSSPROTO code) where T : IMessage<T>, new()
    {
        byte[] body = null;
        Assert.True(Engine.RunUntil(() => (body = Server.WaitFor((int)code, 1)) != null, 600), "no " + code);
        return NetManager.ReadMsg<T>(body);
    }

    /// <summary>The stand-in sends the message; frames run until the client handled it, and 20 more.</summary>
    public void Send(LSSPROTO code, IMessage msg)
    {
        bool handled = false;
        Action<byte[]> seen = _ => handled = true;
        Manager<NetManager>.Instance.Register(code, seen);
        Server.Send((int)code, msg.ToByteArray());
        Engine.RunUntil(() => handled, 600);
        Manager<NetManager>.Instance.Unregister(code, seen);
        Engine.RunUntil(() => false, 20);
    }

    public void Dispose()
    {
        UnityEngine.Object.Destroy(m_Start.gameObject);
        Server.Dispose();
        Singleton<DataCenterHotfix>.Reset();
        Singleton<AudioUtil>.Reset();
        PlayerDataHolder.accountId = PlayerDataHolder.accountPwd = null;
        Frames(1);
    }
}
