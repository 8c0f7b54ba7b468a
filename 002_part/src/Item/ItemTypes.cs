using System;
using UnityEngine;

[Flags]
public enum PROTO_ITEM_FLAG
{
    PROTO_ITEM_FLAG_NONE = 0,
    /// <summary>Set once the item is appraised.</summary>
    PROTO_ITEM_FLAG_APPRAISAL = 1 << 0,
    PROTO_ITEM_FLAG_LOGOUT_PASS = 1 << 1,
    PROTO_ITEM_FLAG_DICE_PASS = 1 << 2
}

public enum PROTO_ITEM_TYPE
{
    /// <summary>The pet-experience item: its Equip.AttackPower holds the collect state.</summary>
    PROTO_ITEM_TYPE_EQUIP = 56,
    PROTO_ITEM_TYPE_PET_MOUNTAINTOUR = 57
}

public enum ITEM_TYPE_EVENT
{
    SHOW_ITEMINFO,
    EXIT_ITEMINFO
}

public enum ITEM_INFO_SHOW_TYPE
{
    DEFAULT,
    TEMPLATE
}

public enum ITEM_INFO_PANEL_TYPE
{
    NONE,
    BACKPACK,
    WAREHOUSE_PUTIN,
    WAREHOUSE_TAKEOUT
}

public enum ITEM_INFO_CLICK_TYPE
{
    COMPOUND,
    DISCARD,
    SPLIT,
    USE,
    REPAIR,
    REMOVE,
    APPRAISAL,
    PUTIN,
    TAKEOUT
}

/// <summary>One bag slot of a character; the slot is its index in the bag.</summary>
public class ItemData
{
    public Proto_ItemData data;

    /// <summary>1 when the slot holds an item.</summary>
    public int useFlag => data != null && data.UseFlag ? 1 : 0;
}

/// <summary>What the item tooltip shows (an item or a config id), where, and whom it calls back.</summary>
public class ItemInfoData
{
    public ITEM_INFO_SHOW_TYPE showType;
    public Proto_ItemData info;
    public int id;
    public Vector2 anchoredPosition;
    public Vector2 anchorMin;
    public Vector2 anchorMax;
    public Vector2 Poinv = new Vector2(0.5f, 0.5f);
    public ITEM_INFO_PANEL_TYPE type;
    public Action<ITEM_INFO_CLICK_TYPE, int> _callback;
    public Action _hidecallback;
    public bool isOpenMask = true;
}

/// <summary>An entity on the map; an item lying there carries ItemEntityData.</summary>
public class MyEntity
{
    public uint avatarID;
    public object objectData;
}

public class ItemEntityData
{
    public int pile;
}

public partial class Proto_ItemData
{
    public PROTO_ITEM_FLAG Flg
    {
        get { return (PROTO_ITEM_FLAG)FlgBits; }
        set { FlgBits = (int)value; }
    }
}

public partial class Proto_Bank_UpdateItem
{
    public PROTO_ITEM_FLAG Flg
    {
        get { return (PROTO_ITEM_FLAG)FlgBits; }
        set { FlgBits = (int)value; }
    }
}

namespace Hotfix.Core.Script.ActorSys.Param.Mono
{
}

namespace Hotfix.Core.Script.CommandFiltering
{
}

namespace PROTOCOL.Game
{
}

namespace DarkTonic.MasterAudio
{
}

/// <summary>What a flash-sale entry gives and, for BuyType, what it is paid with (3: money).</summary>
public enum FLASHSALE_SHOP_TYPE
{
    FLASHSALE_SHOP_TYPE_GOLD = 1,
    FLASHSALE_SHOP_TYPE_CRYSTAL = 2,
    FLASHSALE_SHOP_TYPE_OBJECT = 3
}
