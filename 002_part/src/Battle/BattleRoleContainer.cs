using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>The battle's units by role index, and each account's role index.</summary>
public static class BattleRoleContainer
{
    public static readonly Dictionary<string, int> AccountIndexDic = new Dictionary<string, int>();
    public static readonly Dictionary<int, BattleRole> BattleRoleDic = new Dictionary<int, BattleRole>();
    /// <summary>The indices the last status named.</summary>
    public static readonly HashSet<int> ActiveUnitIndexs = new HashSet<int>();

    /// <summary>The speed all units were set to; 0 holds the playback.</summary>
    public static float GlobalTimeScale { get; private set; } = 1f;

    public static void SetAllRoleTimeScale(float scale)
    {
        GlobalTimeScale = scale;
        foreach (BattleRole role in BattleRoleDic.Values)
            role.SetTimeScale(scale);
    }

    public static void DestoryRole(int index)
    {
        if (!BattleRoleDic.TryGetValue(index, out BattleRole role))
            return;
        BattleRoleDic.Remove(index);
        UnityEngine.Object.Destroy(role.Entity.gameObject);
    }

    public static void Clear()
    {
        foreach (int index in BattleRoleDic.Keys.ToArray())
            DestoryRole(index);
        ActiveUnitIndexs.Clear();
    }

    /// <summary>Sends every unit back to its place, facing forward.</summary>
    public static void AllRoleReturn()
    {
        foreach (BattleRole role in BattleRoleDic.Values)
        {
            role.IsInPosition = true;
            role.ResetDirection();
            if (!role.IsDead)
                role.PlayIdle();
        }
    }
}

/// <summary>
/// The choice of a target: BeginSelect waits for a click on a unit that the target flags allow (without WHO
/// the actor itself is the target at once), AutoSelect picks one. The index sent is the unit's own (0-19),
/// its row (20 + index / 5), its side (24 + index / 10) or the whole field (26), as wide as the tech hits.
/// </summary>
public class BattleRoleSelector
{
    private static BattleRoleSelector s_Selecting;
    private Dictionary<int, BattleRole> m_Roles = new Dictionary<int, BattleRole>();
    private B_TARGET m_Target;
    private int m_Actor;
    private Action<int> m_OnSelected;

    public BattleRole currentSelectedUnit { get; private set; }

    public void Init(Dictionary<int, BattleRole> roles)
    {
        m_Roles = roles;
    }

    public void Clear()
    {
        EndSelect();
        currentSelectedUnit = null;
        m_Roles = new Dictionary<int, BattleRole>();
    }

    public void BeginSelect(B_TARGET target, int actorIndex, Action<int> onSelected)
    {
        EndSelect();
        currentSelectedUnit = null;
        if (!target.HasFlag(B_TARGET.WHO))
        {
            onSelected(actorIndex);
            return;
        }
        m_Target = target;
        m_Actor = actorIndex;
        m_OnSelected = onSelected;
        s_Selecting = this;
    }

    public void EndSelect()
    {
        m_OnSelected = null;
        if (s_Selecting == this)
            s_Selecting = null;
    }

    /// <summary>A click on a unit: the pending selection takes it; without one, during input, the unit gets the default action.</summary>
    public static void OnRoleClicked(BattleRole role)
    {
        if (s_Selecting != null)
            s_Selecting.Select(role);
        else if (BattleDataHolder.IsInBattle && !Manager<BattleManager>.Instance.CmdRunningFlag)
            Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.ACTION_WITHOUT_SELECT, role);
    }

    private void Select(BattleRole role)
    {
        if (!IsValid(m_Target, m_Actor, role))
            return;
        Action<int> onSelected = m_OnSelected;
        EndSelect();
        currentSelectedUnit = role;
        BattleDataHolder.ActionTargets[m_Actor] = role.Index;
        onSelected(CaculateSelectedIndex(TypeOf(m_Target), role));
    }

    public int AutoSelect(B_TARGET target, int actorIndex, AutoSelectMode mode = AutoSelectMode.Random)
    {
        if (!target.HasFlag(B_TARGET.WHO))
            return actorIndex;
        List<BattleRole> valid = m_Roles.Values.Where(r => IsValid(target, actorIndex, r)).ToList();
        if (valid.Count == 0)
            return -1;
        // While a living enemy is valid, auto picks among the enemies only.
        List<BattleRole> enemies = valid.Where(r => !r.IsDead && r.Side != BattleRole.SideOf(actorIndex)).ToList();
        if (enemies.Count > 0)
            valid = enemies;
        BattleRole pick = mode == AutoSelectMode.LowHP ? valid.OrderBy(r => r.RoleData.Char.Hp).First() : valid[UnityEngine.Random.Range(0, valid.Count)];
        return CaculateSelectedIndex(TypeOf(target), pick);
    }

    public int CaculateSelectedIndex(SelectTargetType type, BattleRole role)
    {
        switch (type)
        {
            case SelectTargetType.SingleRow:
                return 20 + role.Index / 5;
            case SelectTargetType.SingleForce:
                return 24 + role.Index / 10;
            case SelectTargetType.WholeUnits:
                return 26;
            default:
                return role.Index;
        }
    }

    /// <summary>The widest reach the flags name.</summary>
    private static SelectTargetType TypeOf(B_TARGET target)
    {
        if (target.HasFlag(B_TARGET.ALL)) return SelectTargetType.WholeUnits;
        if (target.HasFlag(B_TARGET.SIDE)) return SelectTargetType.SingleForce;
        if (target.HasFlag(B_TARGET.CIRCUMFERENCE)) return SelectTargetType.SingleRow;
        return SelectTargetType.SingleTarget;
    }

    /// <summary>The actor itself (IN_ME), its pet (IN_PET), an ally outside its column (IN_FRIEND), an enemy (IN_ENEMY); the dead only with IN_DEAD.</summary>
    private static bool IsValid(B_TARGET target, int actor, BattleRole role)
    {
        if (role.IsDead && !target.HasFlag(B_TARGET.IN_DEAD))
            return false;
        bool ally = role.Side == BattleRole.SideOf(actor);
        int pet = actor % 10 < 5 ? actor + 5 : actor - 5;
        return target.HasFlag(B_TARGET.IN_ME) && role.Index == actor
            || target.HasFlag(B_TARGET.IN_PET) && role.Index == pet
            || target.HasFlag(B_TARGET.IN_FRIEND) && ally && role.Index % 5 != actor % 5
            || target.HasFlag(B_TARGET.IN_ENEMY) && !ally;
    }
}

/// <summary>Makes the units' objects under the battle pool, and shows or hides the map's and the battle's entities.</summary>
public static class EntityFactory
{
    private static GameObject s_BattlePool;

    private static GameObject BattlePool => s_BattlePool != null ? s_BattlePool : s_BattlePool = new GameObject("BattlePool");

    public static BattleCharacterEntity CreateBattleCharacterEntity(BattleRoleData data)
    {
        var go = new GameObject("BattleRole" + data.Char.Index);
        go.transform.SetParent(BattlePool.transform);
        return go.AddComponent<BattleCharacterEntity>();
    }

    public static void HideGamePool() => SetGamePool(false);
    public static void ShowGamePool() => SetGamePool(true);
    public static void HideBattlePool() => BattlePool.SetActive(false);
    public static void ShowBattlePool() => BattlePool.SetActive(true);

    private static void SetGamePool(bool show)
    {
        foreach (EntityBase entity in EntityContainer.s_Entities.ToArray())
            if (entity != null)
                entity.gameObject.SetActive(show);
    }
}
