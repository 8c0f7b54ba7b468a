using System;

/// <summary>What the battle tells its panels, and what the panels ask of the battle (BattleManager.OnEvent).</summary>
public enum BATTLE_TYPE_EVENT
{
    FORCE_EXIT,
    PLAYER_POS_OPERATION,
    PLAYER_ESCAPE_OPERATION,
    PLAYER_GUARD_OPERATION,
    PLAYER_ATTACK_OPERATION,
    PLAYER_TECH_OPERATION,
    PLAYER_ITEM_OPERATION,
    PLAYER_PET_OUT_OPERATION,
    PLAYER_PET_BACK_OPERATION,
    PLAYER_PET_TECH_OPERATION,
    END_SELECT,
    AUTO_OPERATION,
    TIME_SCALE,
    ACTION_WITHOUT_SELECT,
    SHOW_SKILL_PLAYER,
    SHOW_SKILL_PET,
    SHOW_SKILL_ITEM,
    SHOW_AUTO_UI,
    SHOW_PLAYER_UI,
    SHOW_PET_UI,
    BATTLE_RUN,
    SWITCH_BATTLE,
    ENTER_BATTEL,
    OUT_BATTEL,
    ROUND,
    REPLAY_UI,
    WATCH_UI,
    COUNTDOWN,
    AUTO_COUNTDOWN_UI,
    AUTO_CHANGE_ATTACK,
    ESCAPE_UI
}

/// <summary>The kind of battle; the server's create-battle Result.</summary>
public enum BATTLE_TYPE
{
    NONE = 0,
    P_vs_E = 1,
    P_vs_P = 2,
    WATCH = 3,
    PVP_WATCH = 4,
    REPLAY_BATTLE = 5,
    ANCHORAGE_BATTLE = 6,
    BOSS_BATTLE = 7,
    LASTBOSS_BATTLE = 8,
    DP_BATTLE = 9
}

/// <summary>A player's menu flags for a round.</summary>
[Flags]
public enum BP_FLAG
{
    WEAPON_DIRECT = 1,
    PLAYER_MENU_NON = 2,
    PET_MENU_NON = 4,
    PET = 8,
    PLAYER_SURPRISAL = 16,
    ENEMY_SURPRISAL = 32
}

/// <summary>A unit's status bits.</summary>
[Flags]
public enum BC_FLAG
{
    PERFECT_PET = 1,
    DEATH = 2,
    ABNORMAL_POISON = 4,
    ABNORMAL_SLEEP = 8,
    ABNORMAL_STONE = 16,
    ABNORMAL_INEBRIETY = 32,
    ABNORMAL_CONFUSION = 64,
    ABNORMAL_FORGET = 128,
    REVERSE_TYPE = 256,
    APPEAR = 512
}

/// <summary>The field's attribute for a round; END closes the battle.</summary>
public enum BC_FIELD_FLAG
{
    NORMAL = 0,
    EARTH = 1,
    WATER = 2,
    FIRE = 3,
    WIND = 4,
    END = 5
}

/// <summary>Who a tech, an item or an attack may be aimed at, and how wide it hits.</summary>
[Flags]
public enum B_TARGET
{
    WHO = 1,
    IN_PET = 2,
    IN_FRIEND = 4,
    IN_ENEMY = 8,
    IN_ME = 16,
    IN_DEAD = 32,
    SORO = 64,
    CIRCUMFERENCE = 128,
    SIDE = 256,
    ALL = 512,
    CHECK_WEAPON = 1024
}

public enum B_DANCE
{
    POISON,
    SLEEP,
    STONE,
    INEBRIETY,
    CONFUSION,
    FORGET,
    DEATH,
    STATUS_RECOVER,
    POWER,
    PET_RETURN,
    REVIVE,
    BOMB,
    SACRIFICE,
    POSITION
}

/// <summary>How one hit of an action went.</summary>
[Flags]
public enum BM_FLAG
{
    NORMAL = 1,
    BODYGUARD = 2,
    EX_DAMAGE = 4,
    COUNTER = 8
}

public enum WeaponType
{
    NONE,
    KNIFE,
    BOW,
    BOOMERANG
}

[Flags]
public enum FightProcessFlag
{
    None = 0,
    PlayerActionEnd = 1,
    PetActionEnd = 2,
    AllEnd = PlayerActionEnd | PetActionEnd
}

public enum SCREEN_EFFECT_TYPE
{
    BATTLE_ENTER_FRONT,
    BATTLE_ENTER_BACK,
    BATTLE_OUT_FRONT,
    BATTLE_OUT_BACK
}

public enum SelectTargetType
{
    None,
    SingleTarget,
    SingleRow,
    SingleForce,
    WholeUnits
}

public enum AutoSelectMode
{
    Random,
    LowHP
}

/// <summary>The two sides of the field: role indices 0-9 stand on the right, 10-19 on the left.</summary>
public enum EntrySide
{
    Left,
    Right
}

public enum RunningStatus
{
    Stop,
    Running
}

public enum CharacterEffectType
{
    GuardEffect
}

public enum DataRefreshType
{
    PlayerData
}

// Namespaces that SkillCommand imports and that hold nothing it uses.
namespace cfg.Coroutine { }
namespace cfg.Dungeon_inside { }
namespace cfg.Event { }
namespace cfg.Extern { }
namespace cfg.Glossary { }
namespace Entity { }
namespace EnumDefine.Form { }
namespace Form.Config { }
namespace dalbevo.Configs.Art { }
namespace dalbevo.Configs.Controller { }
namespace Main.View { }
namespace UnityEngine.U2D { }
