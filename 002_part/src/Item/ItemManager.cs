using System;
using System.Linq;
using Hotfix.Core;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The item layer: keeps the bags from the server's bag message, loads item icons and opens the
/// item tooltip (or refills it through SHOW_ITEMINFO while it is open).
/// </summary>
public class ItemManager : Manager<ItemManager>
{
    /// <summary>The first bag slot after the worn ones.</summary>
    public static int maxItemSize = 8;

    public readonly MEvent<ITEM_TYPE_EVENT, object> OnEvent = new MEvent<ITEM_TYPE_EVENT, object>();

    protected override void OnInit()
    {
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_ITEM_LIST_FUNC, OnItemList);
    }

    protected override void OnDestroy()
    {
        Manager<NetManager>.Instance.Unregister(LSSPROTO.LSSPROTO_ITEM_LIST_FUNC, OnItemList);
    }

    private void OnItemList(byte[] data)
    {
        var info = NetManager.ReadMsg<Proto_SC_ItemList>(data);
        PlayerDataHolder.SetItemDatas(info.KUid, info.Items);
    }

    public void LoadSprite(Image image, uint imageNumber)
    {
        image.LoadSpriteFromProject($"assets/res/art/ui/atlastex/item/{imageNumber}.png");
    }

    /// <summary>Gear: the weapon and clothing types (up to 14), the ones that wear and get repaired.</summary>
    public bool IsEquip(Proto_ItemData item)
    {
        return item.Type <= 14;
    }

    /// <summary>The first empty bag slot after the worn ones, or 0 when the bag is full.</summary>
    public int GetFirtEmptyCell(string uid)
    {
        var bag = PlayerDataHolder.GetItemDatasFromUid(uid);
        for (int i = maxItemSize; i < bag.Count; i++)
        {
            if (bag[i].useFlag == 0) return i;
        }
        return 0;
    }

    /// <summary>The tooltip of an item, without actions.</summary>
    public void ShowItem(Proto_ItemData item, Vector2 anchoredPosition = default, Vector2 anchorMin = default, Vector2 anchorMax = default)
    {
        Show(new ItemInfoData { showType = ITEM_INFO_SHOW_TYPE.DEFAULT, info = item, anchoredPosition = anchoredPosition, anchorMin = anchorMin, anchorMax = anchorMax });
    }

    /// <summary>Opens the item picker of that kind for the character.</summary>
    public void OpenChoseItem(string title, int kind, string uid)
    {
        UIManager.GetUIPanel<ChoseItemPanel>().Open(title, kind, uid);
    }

    /// <summary>The tooltip of a config item.</summary>
    public void ShowItemTemplate(int itemId, Vector2 anchoredPosition = default, Vector2 anchorMin = default, Vector2 anchorMax = default, Vector2 pivot = default, Action hideCallback = null)
    {
        Show(new ItemInfoData { showType = ITEM_INFO_SHOW_TYPE.TEMPLATE, id = itemId, anchoredPosition = anchoredPosition, anchorMin = anchorMin, anchorMax = anchorMax, Poinv = pivot, _hidecallback = hideCallback });
    }

    private void Show(ItemInfoData data)
    {
        if (UIManager.OpenPanels.OfType<ItemInfoPanel>().Any()) OnEvent.Dispatch(ITEM_TYPE_EVENT.SHOW_ITEMINFO, data);
        else UIManager.GetUIPanel<ItemInfoPanel>().Open(data);
    }
}
