/// <summary>The battles: whether auto-fight stops on a level-1 pet or on a boss.</summary>
public partial class BattleManager : Manager<BattleManager>
{
    public bool LevelOnePetStop;
    public bool BossFightStop;
}
