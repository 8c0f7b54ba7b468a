/// <summary>The state of the battle the player is in.</summary>
public static partial class BattleDataHolder
{
    public static bool IsInBattle;
}
