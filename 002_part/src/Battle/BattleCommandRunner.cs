using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>One hit (or the whole command, as its top entry) of a battle action.</summary>
public class CommandEntry
{
    public int SkillId, SkillLevel, mp, attackerIndex, defenderindex, vicariousIndex, panicflg, num, exnum, ChangeAnimatorNo, recoverNum;
    public WeaponType Weapon;
    public BM_FLAG CommandFlag;
    public bool MultiplayAttack;
    public List<CommandEntry> EntryList = new List<CommandEntry>();
    public List<EntryInfo> SummonList;
    public bool IsGuardBreak { get; set; }
    public string SkillName;
    public cfg.Skill.TechConfig Perform;

    public bool IsExDamage => CommandFlag.HasFlag(BM_FLAG.EX_DAMAGE);
    public bool IsCounter => CommandFlag.HasFlag(BM_FLAG.COUNTER);
    public bool IsBodyGuard => CommandFlag.HasFlag(BM_FLAG.BODYGUARD);
}

/// <summary>A unit that a command brings onto the field.</summary>
public class EntryInfo
{
    public int index;
    public string name;
    public int baseimageNo, lv, hp, maxhp, mp, maxmp;
    public BC_FLAG flg;
}

/// <summary>One command of an action string: read from its tokens (numbers in hex), then played by the runner.</summary>
public abstract class BattleCommandBase
{
    protected string[] subCmdArr;
    protected CommandEntry topEntry;
    protected ICollection<int> actionRoleSet = new HashSet<int>();
    private Dictionary<int, BattleRole> m_Roles;

    public bool IsFinished { get; protected set; }

    /// <summary>Reads the command whose kind token is at index; index is left on its last token.</summary>
    public void Parse(string[] tokens, ref int index, Dictionary<int, BattleRole> roles)
    {
        subCmdArr = tokens;
        m_Roles = roles;
        ParseCommand(ref index);
    }

    protected abstract void ParseCommand(ref int subCmdIndex);

    /// <summary>Readies the command; true when the field flashes before it plays.</summary>
    public virtual bool CheckShineBack() => false;

    public abstract IEnumerator Execute();

    public void Destroy() => OnDestroy();

    protected virtual void OnDestroy()
    {
    }

    public virtual void SetGlobalTimeScale(float value)
    {
    }

    /// <summary>A hex token; a leading 's' (a single attacker's weapon) is no digit.</summary>
    protected int getIntNum(string token)
    {
        return Convert.ToInt32(token.TrimStart('s'), 16);
    }

    /// <summary>The units the command names stand in their places, unfrozen.</summary>
    protected void CheckBattleRole(CommandEntry entry)
    {
        foreach (int index in actionRoleSet)
        {
            if (m_Roles.TryGetValue(index, out BattleRole role))
            {
                role.SetTimeScale(1f);
                role.IsInPosition = true;
            }
        }
    }
}

/// <summary>
/// Plays an action string: its commands, each starting with its kind token ("BJ", a skill) and ended by an
/// "FF" where it lists targets, are readied (CheckShineBack, with the field's flash when asked) and executed in
/// turn on the frame loop. OnStarted and OnCompleted frame the playback; Stop drops it.
/// </summary>
public class BattleCommandRunner
{
    private const float ShineTime = 0.3f;
    private static readonly Dictionary<string, Func<BattleCommandBase>> s_Kinds = new Dictionary<string, Func<BattleCommandBase>>
    {
        { "BJ", () => new SkillCommand() }
    };

    private readonly List<BattleCommandBase> m_Commands = new List<BattleCommandBase>();
    private BattleCommandBase m_Current;

    public static RunningStatus runningStatus { get; private set; } = RunningStatus.Stop;

    public event Action OnStarted;
    public event Action OnCompleted;

    public void Init() => Stop();

    public void ParseCommand(string actionStr, Dictionary<int, BattleRole> roles)
    {
        Stop();
        string[] tokens = actionStr.Split('|');
        try
        {
            for (int i = 0; i < tokens.Length; i++)
            {
                if (tokens[i] == "FF" || tokens[i] == "")
                    continue;
                if (!s_Kinds.TryGetValue(tokens[i], out Func<BattleCommandBase> create))
                    throw new FormatException("unknown battle command " + tokens[i]);
                BattleCommandBase command = create();
                command.Parse(tokens, ref i, roles);
                m_Commands.Add(command);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public void Run()
    {
        runningStatus = RunningStatus.Running;
        SetGlobalTimeScale(Manager<BattleManager>.Instance.BattleTimeScale);
        OnStarted?.Invoke();
    }

    public IEnumerator RunProcess()
    {
        foreach (BattleCommandBase command in m_Commands.ToArray())
        {
            if (runningStatus == RunningStatus.Stop)
                yield break;
            m_Current = command;
            if (command.CheckShineBack())
            {
                MonoSingleton<MapManager>.instance.backShining = true;
                for (float t = 0; t < ShineTime; t += Time.deltaTime * Manager<BattleManager>.Instance.BattleTimeScale)
                    yield return null;
                MonoSingleton<MapManager>.instance.backShining = false;
            }
            command.SetGlobalTimeScale(Manager<BattleManager>.Instance.BattleTimeScale);
            yield return command.Execute();
        }
        if (runningStatus == RunningStatus.Stop)
            yield break;
        Stop();
        OnCompleted?.Invoke();
    }

    public void Stop()
    {
        runningStatus = RunningStatus.Stop;
        foreach (BattleCommandBase command in m_Commands)
            command.Destroy();
        m_Commands.Clear();
        m_Current = null;
    }

    /// <summary>The playback speed, for the units and the command playing.</summary>
    public void SetGlobalTimeScale(float scale)
    {
        Manager<BattleManager>.Instance.BattleTimeScale = scale;
        foreach (BattleRole role in BattleRoleContainer.BattleRoleDic.Values)
            role.SetGlobalTimeScale(scale);
        m_Current?.SetGlobalTimeScale(scale);
    }
}

/// <summary>The actions, pooled.</summary>
public static class ActionFactory
{
    private static readonly Stack<BaseAction> s_Pool = new Stack<BaseAction>();

    public static BaseAction Create(cfg.SKILLACTION_CONFIG kind, CommandEntry entry)
    {
        BaseAction action = s_Pool.Count > 0 ? s_Pool.Pop() : new BaseAction();
        action.Init(kind, entry);
        return action;
    }

    public static void Collect(BaseAction action) => s_Pool.Push(action);

    public static void Clear() => s_Pool.Clear();
}

/// <summary>
/// An attack played on the field: for each hit the attacker strikes (stepping up to the target with a knife
/// or bare hands, from its place with a bow or boomerang), the target takes the damage, the attacker returns.
/// </summary>
public class BaseAction
{
    private const float HitTime = 0.4f;

    public cfg.SKILLACTION_CONFIG Kind { get; private set; }
    public CommandEntry Entry { get; private set; }
    public float TimeScale { get; private set; } = 1f;

    internal void Init(cfg.SKILLACTION_CONFIG kind, CommandEntry entry)
    {
        Kind = kind;
        Entry = entry;
        TimeScale = Manager<BattleManager>.Instance.BattleTimeScale;
    }

    public void SetGlobalTimeScale(float scale) => TimeScale = scale;

    public IEnumerator DoAction()
    {
        bool melee = Kind == cfg.SKILLACTION_CONFIG.KNIFF || Kind == cfg.SKILLACTION_CONFIG.NORMAL;
        for (int i = 0; i < Math.Max(1, Entry.EntryList.Count); i++)
        {
            CommandEntry hit = i < Entry.EntryList.Count ? Entry.EntryList[i] : null;
            BattleRole attacker = Role(hit?.attackerIndex ?? Entry.attackerIndex);
            BattleRole defender = hit == null ? null : Role(hit.defenderindex);
            if (attacker != null)
            {
                attacker.IsInPosition = !melee;
                attacker.Attack();
            }
            for (float t = 0; t < HitTime; t += Time.deltaTime * TimeScale)
                yield return null;
            if (defender != null && hit.num > 0)
                defender.TakeHit(hit.num);
            if (attacker != null)
            {
                attacker.IsInPosition = true;
                attacker.PlayIdle();
            }
        }
    }

    private static BattleRole Role(int index)
    {
        BattleRoleContainer.BattleRoleDic.TryGetValue(index, out BattleRole role);
        return role;
    }
}
