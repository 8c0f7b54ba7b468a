using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>The client's settings file: the server address and list, the saved accounts and the client's folders.</summary>
public class ClientSettings
{
    public string Host = "127.0.0.1";
    public int Port;
    public string AssetFolder = ".";
    public string ConfigFolder = "assets/config";
    public string DataFolder = ".";
    public List<ServerGroupInfo> Servers = new List<ServerGroupInfo>();
    public List<AccountInfo> Accounts = new List<AccountInfo>();

    /// <summary>Loads the file; its folders are taken relative to the file's own folder.</summary>
    public static ClientSettings Load(string file)
    {
        var settings = JsonConvert.DeserializeObject<ClientSettings>(File.ReadAllText(file));
        string dir = Path.GetDirectoryName(Path.GetFullPath(file));
        settings.AssetFolder = Path.Combine(dir, settings.AssetFolder);
        settings.ConfigFolder = Path.Combine(dir, settings.ConfigFolder);
        settings.DataFolder = Path.Combine(dir, settings.DataFolder);
        return settings;
    }
}

/// <summary>
/// The start, as the first scene holds it: loads the settings, creates the managers, connects the
/// UI and the net layer to the frame loop, and opens the server picker.
/// </summary>
public class GameStart : MonoBehaviour
{
    /// <summary>The settings file; the host sets it before the first frame.</summary>
    public string SettingsFile;

    public static ClientSettings Settings { get; private set; }

    private void Start()
    {
        Settings = ClientSettings.Load(SettingsFile);
        Resources.AssetRoot = Settings.AssetFolder;
        cfg.ConfigManager.ConfigFolder = Settings.ConfigFolder;
        Application.persistentDataPath = Settings.DataFolder;
        NetSettings.Host = Settings.Host;
        NetSettings.Port = Settings.Port;
        DataCenterHotfix.serverList.ListServer = Settings.Servers;
        Singleton<DataCenterHotfix>.Instance.Account = Settings.Accounts;

        _ = Manager<NetManager>.Instance;
        _ = Manager<LoginManager>.Instance;
        _ = Manager<ItemManager>.Instance;
        _ = Manager<ShopManager>.Instance;
        _ = Manager<RechargeManager>.Instance;
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_SERVER_TIME_FUNC, TimeManager.OnServerTime);
        UIManager.GetUIPanel<ScreenClickEffectPanel>().Open();
        UIManager.GetUIPanel<RouteSelectPanel>().Open();
        Manager<LoginManager>.Instance.ShowRoute();
    }

    private void Update()
    {
        Manager<NetManager>.Instance.Update();
        SingletonExt<EventCenter>.Instance.UpdateBeat.Dispatch();
        UIManager.Update();
    }

    private void OnDestroy()
    {
        UIManager.CloseAll();
        NetworkManager.Client.Close();
        ManagerBase.DestroyAll();
    }
}
