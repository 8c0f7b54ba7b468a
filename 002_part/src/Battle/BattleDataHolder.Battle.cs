using System.Collections.Generic;

/// <summary>The battle's state for the round: the mode, the acting account and the per-role-index (0-19) input data.</summary>
public static partial class BattleDataHolder
{
    public static BP_FLAG BPFlag;
    public static BATTLE_TYPE battleModeFlag;
    public static int battlePlayerIndex = -1;
    public static string CurrentAccount;
    public static bool skillUsed;
    /// <summary>The marker last switched on (the acting unit's).</summary>
    public static BattleRoleUI LastUnit;
    public static bool ReConnectFlag;
    public static bool IsReConnectFlag;
    public static int selfRoleIndex;
    public static readonly List<string> AcountList = new List<string>();
    public static int BattleIndex = -1;
    public static int PlayerSkillFlag;
    public static int PetSkillFlag;
    public static readonly int[] ItemBoxCountArray = new int[20];
    public static readonly BP_FLAG[] BPFlagArray = new BP_FLAG[20];
    public static readonly int[] PlayerSkillFlagArray = new int[20];
    public static readonly int[] PetSkillFlagArray = new int[20];
    public static readonly int[] PlayerMpArrary = new int[20];
    public static int PlayerMp;
    public static EntrySide battlePlayerUnitSide;
    /// <summary>True while the fade back to the map runs.</summary>
    public static bool IsOutBattle;
    /// <summary>Set to end the battle at the start of the next round.</summary>
    public static bool forceQuitBattle;
    /// <summary>The target each actor (role index) picked last.</summary>
    public static readonly Dictionary<int, int> ActionTargets = new Dictionary<int, int>();

    public static void ResetActionTarget()
    {
        ActionTargets.Clear();
    }
}
