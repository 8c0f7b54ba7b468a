using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>A unit's state as the server sent it, and what the client derives from it.</summary>
public class BattleRoleData
{
    public Proto_BattleChar Char;
    public bool LevelOneFlag;
    public int RideSkinGrano;
    /// <summary>The BC_FLAG bits.</summary>
    public int status;

    public void SetAttr()
    {
        status = Char.Bcflag;
        RideSkinGrano = Char.RideSkin;
    }
}

/// <summary>What is drawn over a unit: its selection marker, name, HP bar and status line.</summary>
public class BattleRoleUI
{
    public bool Selected { get; private set; }
    public bool NameEnabled { get; private set; }
    public bool SliderEnabled { get; private set; }
    public bool MoreShown { get; private set; }

    public void SelectRole(bool select)
    {
        Selected = select;
        if (select)
            BattleDataHolder.LastUnit = this;
    }

    public void SetNameEnabled(bool enabled) => NameEnabled = enabled;
    public void SetSliderEnabled(bool enabled) => SliderEnabled = enabled;
    public void showBattleMore() => MoreShown = true;
    public void hideBattleMore() => MoreShown = false;
}

/// <summary>The status icons of a unit (sprite numbers; 0 for none).</summary>
public class DebuffEffectManager
{
    private static readonly uint[] s_FieldSprites = { 0, 110081, 110082, 110083, 110084 };

    public bool PerfectPet { get; set; }
    public Sprite Debuff { get; private set; }
    public bool Dead { get; private set; }
    public bool Reverse { get; private set; }

    /// <summary>The sprite of a field attribute; 0 for a plain field (or the end).</summary>
    public static uint GetPropertySpriteNo(BC_FIELD_FLAG flag)
    {
        return (uint)flag < s_FieldSprites.Length ? s_FieldSprites[(int)flag] : 0;
    }

    public void ClearAllEffect()
    {
        Debuff = null;
        Dead = Reverse = false;
    }

    public void ShowDeadEffect() => Dead = true;
    public void ShowNormalDebuffEffect(uint spriteNo) => Debuff = spriteNo == 0 ? null : FrameDrawer.GetFrame(spriteNo);
    public void ShowReverseEffect() => Reverse = true;
}

/// <summary>The battle's animation frames by number, loaded once per battle.</summary>
public static class FrameDrawer
{
    private static readonly Dictionary<uint, Sprite> s_Frames = new Dictionary<uint, Sprite>();

    public static Sprite GetFrame(uint no)
    {
        if (!s_Frames.TryGetValue(no, out Sprite sprite))
            s_Frames[no] = sprite = Resources.Load<Sprite>("assets/res/art/frame/" + no + ".png");
        return sprite;
    }

    public static void Clear() => s_Frames.Clear();
}

public class CharacterDisplaySystem
{
    public int Ride { get; private set; }

    public void SetRide(int ride) => Ride = ride;
}

/// <summary>A unit's object under the battle pool; a click on it goes to the target selection.</summary>
public class BattleCharacterEntity : MonoBehaviour, IPointerClickHandler
{
    public readonly CharacterDisplaySystem DisplaySys = new CharacterDisplaySystem();
    public BattleRole Role;

    public void OnPointerClick(PointerEventData eventData) => BattleRoleSelector.OnRoleClicked(Role);
}

/// <summary>
/// A unit on the battle field: its data, overhead display, status icons, facing, speed and motion.
/// Role indices 0-9 stand on the right, 10-19 on the left; the second five of each ten are the pets.
/// </summary>
public class BattleRole
{
    public enum EnumDisappear
    {
        None,
        Disappear
    }

    private int m_Index;
    private Action m_AttackCallback;

    public BattleRole(BattleCharacterEntity entity)
    {
        Entity = entity;
        entity.Role = this;
    }

    public BattleCharacterEntity Entity { get; }
    public readonly BattleRoleUI WorldUI = new BattleRoleUI();
    public readonly DebuffEffectManager debuffEffectManager = new DebuffEffectManager();
    public BattleRoleData RoleData { get; private set; }
    public EnumDisappear DisparingFlag = EnumDisappear.None;
    public bool IsHide;
    public bool NeedWaitDeadAction { get; set; }
    public bool IsInPosition { get; set; } = true;
    public bool returnCompleted { get; set; }
    public bool SneakAttack { get; set; }
    public float TimeScale { get; private set; } = 1f;
    public float GlobalTimeScale { get; private set; } = 1f;
    public float AnimationSpeed { get; set; } = 1f;
    public EDirection InitDirection { get; private set; }
    public EDirection CurrentDirection { get; set; }
    public string Motion { get; set; } = "Idle";
    public Color color { get; set; } = Color.white;
    public int Halo { get; private set; }
    public string Speech { get; private set; }

    public int Index
    {
        get => m_Index;
        set
        {
            m_Index = value;
            Entity.name = "BattleRole" + value;
            InitDirection = CurrentDirection = Side == EntrySide.Right ? EDirection.UpLeft : EDirection.DownRight;
        }
    }

    public EntrySide Side => SideOf(m_Index);
    public bool IsDead => ((BC_FLAG)RoleData.status).HasFlag(BC_FLAG.DEATH);

    public static EntrySide SideOf(int index) => index < 10 ? EntrySide.Right : EntrySide.Left;

    public void RefreshData(BattleRoleData data)
    {
        RoleData = data;
        Entity.DisplaySys.SetRide(data.RideSkinGrano);
        if (!IsDead)
            Motion = "Idle";
    }

    public void SetTimeScale(float scale) => TimeScale = scale;
    public void SetGlobalTimeScale(float scale) => GlobalTimeScale = scale;
    public void SetAttackCallback(Action callback) => m_AttackCallback = callback;
    public void ResetColor() => color = Color.white;
    public void ResetDirection() => CurrentDirection = InitDirection;
    public void DoCharacterEffect(CharacterEffectType type, int halo) => Halo = halo;

    public void PlayIdle()
    {
        Motion = "Idle";
        AnimationSpeed = 1f;
    }

    /// <summary>Waits seconds of battle time (the battle speed applies).</summary>
    public IEnumerator Wait(float seconds)
    {
        for (float t = 0; t < seconds; t += Time.deltaTime * GlobalTimeScale)
            yield return null;
    }

    /// <summary>Walks back into its place.</summary>
    public IEnumerator Return()
    {
        Motion = "Walk";
        yield return Wait(0.3f);
        IsInPosition = true;
        CurrentDirection = InitDirection;
        Motion = "Idle";
    }

    public IEnumerator Speek(int x, int y, int type, string text)
    {
        Speech = text;
        yield return Wait(2f);
        Speech = null;
    }

    public void Attack()
    {
        Motion = "Attack";
        m_AttackCallback?.Invoke();
    }

    /// <summary>Takes a hit's damage; a unit brought to 0 HP plays its death, which the next round waits for.</summary>
    public void TakeHit(int damage)
    {
        Motion = "Hit";
        color = Color.red;
        RoleData.Char.Hp = Math.Max(0, RoleData.Char.Hp - damage);
        if (RoleData.Char.Hp > 0 || IsDead)
            return;
        RoleData.status |= (int)BC_FLAG.DEATH;
        NeedWaitDeadAction = true;
        Entity.StartCoroutine(Die());
    }

    private IEnumerator Die()
    {
        Motion = "Dead";
        yield return Wait(1f);
        NeedWaitDeadAction = false;
    }
}

public static class DirectionExtensions
{
    /// <summary>The opposite direction (None stays None).</summary>
    public static EDirection Reverse(this EDirection direction)
    {
        return direction == EDirection.None ? direction : (EDirection)(((int)direction + 3) % 8 + 1);
    }
}

/// <summary>The effects (numbers) playing on a map character.</summary>
public class CharacterEffectManager
{
    public readonly List<uint> Effects = new List<uint>();

    public void HideAllEffect() => Effects.Clear();
}
