/// <summary>
/// Declares the login events, the game-entry stages and the download states with their payload,
/// plus a static holder of the asset version number.
/// </summary>
public enum LOGIN_TYPE_EVENT
{
    SHOW_ROUTE,
    SHOW_NOTICE,
    SHOW_LOADING,
    CLOSE_LOADING
}

public enum ENRER_GAME_TYPE
{
    ENTER_SUCCESS,
    LOAD_FIRST_Scene_FINISHED
}

public enum EInnerUpdateState
{
    Checking,
    Downloading,
    Complete
}

public class HotfixUpdateState
{
    public EInnerUpdateState State;
    public float CurProgress;
    public string CurMsg;
}

public static class GameManager
{
    public static AssetVersion curAssetVersion = new AssetVersion();

    public class AssetVersion
    {
        public int assetVersion;
    }
}
