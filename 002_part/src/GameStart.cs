using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using PathologicalGames;
using UnityEngine;

/// <summary>The client's settings file: the server address and list, the saved accounts and the client's folders.</summary>
public class ClientSettings
{
    public string Host = "127.0.0.1";
    public int Port;
    public string AssetFolder = ".";
    public string ConfigFolder = "assets/config";
    public string DataFolder = ".";
    public string MapFolder = "maps";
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
        settings.MapFolder = Path.Combine(dir, settings.MapFolder);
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

    private BattleProcesser m_BattleProcesser;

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
        GlobalDefine.MAP_PATH = Settings.MapFolder;
        CreateMapScene();

        // The multi-client record lives in the OS's app-data folder; on Unix that follows XDG_CONFIG_HOME.
        System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Settings.DataFolder);
        GameConfig.LoadSystemConfig(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(SettingsFile)), "SystemConfig.ini"));

        _ = Manager<NetManager>.Instance;
        _ = Manager<LoginManager>.Instance;
        _ = Manager<TimeManager>.Instance;
        _ = Manager<RoleManager>.Instance;
        _ = Manager<TeamManager>.Instance;
        _ = Manager<MultiClientManager>.Instance;
        _ = Manager<ItemManager>.Instance;
        _ = Manager<PlayerManager>.Instance;
        _ = Manager<ShopManager>.Instance;
        _ = Manager<RechargeManager>.Instance;
        _ = Manager<CollectionManager>.Instance;
        _ = Manager<MakeManager>.Instance;
        _ = Manager<PetManager>.Instance;
        _ = Manager<FamilyManager>.Instance;
        _ = Manager<ActivityManager>.Instance;
        _ = Manager<RedDotManager>.Instance;
        _ = Manager<BattleRelpayManager>.Instance;
        _ = Manager<SkillManager>.Instance;
        GameManagerHotfix game = gameObject.AddComponent<GameManagerHotfix>();
        game.battleProcesser = m_BattleProcesser = new BattleProcesser(game);
        m_BattleProcesser.OnInit();
        UIManager.GetUIPanel<ScreenClickEffectPanel>().Open();
        UIManager.GetUIPanel<RouteSelectPanel>().Open();
        Manager<LoginManager>.Instance.ShowRoute();
    }

    /// <summary>The scene's map objects: the camera, the "MapEntity" pool, the map and its weather.</summary>
    private void CreateMapScene()
    {
        new GameObject("Main Camera", typeof(Camera), typeof(CameraManager)).transform.SetParent(transform);
        SpawnPool pool = PoolManager.Pools.Create("MapEntity");
        pool.transform.SetParent(transform);
        foreach (string name in new[] { "Tile", "Object", "Warp" })
        {
            var prefab = new GameObject(name, typeof(SpriteRenderer));
            prefab.SetActive(false);
            prefab.transform.SetParent(pool.transform);
            pool.prefabs[name] = prefab.transform;
        }
        // Loaded here, on the main thread: the map loads read it from worker threads.
        cfg.ConfigManager.Instance.GetTbMapInfoConfig();
        MapManager.Preload();
        MapManager map = Instantiate(Resources.Load<GameObject>("assets/res/prefabs/map/mapmanager.prefab"), transform).GetComponent<MapManager>();
        map.transform.Find("BattleMapRoot").SetParent(transform);
        Instantiate(Resources.Load<GameObject>("assets/res/prefabs/map/mapeffectmanager.prefab"), transform);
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
        m_BattleProcesser?.OnDestroy();
        NetworkManager.Client.Close();
        ManagerBase.DestroyAll();
    }
}
