/// <summary>The activities: the world boss's panel comes back after a battle while the boss waits for the player.</summary>
public partial class ActivityManager : Manager<ActivityManager>
{
    /// <summary>Set while the world boss waits for the player.</summary>
    public bool worldBossWaiting;

    public void OpenWorldBOSSPanel()
    {
        if (worldBossWaiting)
            UIManager.GetUIPanel<WorldBOSSPanel>().Open();
    }
}

public class WorldBOSSPanel : PlainPanel
{
    public WorldBOSSPanel() : base(EUILayer.Panel)
    {
    }
}
