using System;
using UnityEngine;

/// <summary>Marks a panel whose view is exported from the editor.</summary>
[AttributeUsage(AttributeTargets.Class)]
public class ExportUIAttribute : Attribute
{
}

public enum PET_TYPE_EVENT
{
    RESET_FILE,
    REPLACE,
    RESETING,
    RESETMUTATION,
    BOOK,
    SHOW_PETINFO
}

public enum PET_INFO_CLICK_TYPE
{
    NONE,
    PUTIN,
    TAKEOUT
}

/// <summary>The pet's place when the character goes out: the values the server uses.</summary>
public enum PetDepartureBattleStatus
{
    Rest = 0,
    Ride = 1,
    Battle = 2,
    WANDER = 3
}

/// <summary>One of the five pet slots of a character; data is null while the slot is empty.</summary>
public class PetData
{
    public Proto_PetInfo data;

    /// <summary>1 when the slot holds a pet.</summary>
    public int useFlag => data != null ? 1 : 0;
}

/// <summary>What the pet card shows, where, and whom its deposit or withdraw button calls back.</summary>
public class PetInfoData
{
    public Proto_PetInfo info;
    public Vector2 anchoredPosition;
    public PET_INFO_CLICK_TYPE type;
    public Action<PET_INFO_CLICK_TYPE, int> _callback;
    public Action _hidecallback;
}

public class OpenPetData
{
}

public class PetBpData
{
    public string uid;
    public int index;
}

/// <summary>The BP point screen of a pet.</summary>
public class PetBpPanel : PlainPanel
{
    public PetBpData Data;

    public PetBpPanel() : base(EUILayer.Popup)
    {
    }

    public void Open(PetBpData data)
    {
        Data = data;
        Open();
    }
}

namespace Proto
{
}

namespace MoliProto
{
}

namespace Moli.Hotfix
{
}

namespace Hotfix.UI
{
}

namespace GameEvent.PetEvent
{
}

namespace TabNs
{
}

namespace LocalModels.Bean
{
}

// Imported for the UniTask plug-in, of which nothing is called.
namespace Cysharp.Threading.Tasks
{
}
