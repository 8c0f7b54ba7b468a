using System;
using System.Collections.Generic;

/// <summary>The bags of the characters, by uid.</summary>
public static partial class PlayerDataHolder
{
    private static readonly Dictionary<string, List<ItemData>> s_Items = new Dictionary<string, List<ItemData>>();

    /// <summary>Raised with the uid whose bag changed.</summary>
    public static event Action<string> OnItemDataChanged;

    /// <summary>The bag of the uid, slot by slot; the worn slots (below ItemManager.maxItemSize) are always there.</summary>
    public static List<ItemData> GetItemDatasFromUid(string uid)
    {
        if (!s_Items.TryGetValue(uid ?? "", out List<ItemData> items))
        {
            s_Items[uid ?? ""] = items = new List<ItemData>();
            for (int i = 0; i < ItemManager.maxItemSize; i++) items.Add(new ItemData());
        }
        return items;
    }

    /// <summary>Puts each item into the slot of its Index and raises OnItemDataChanged.</summary>
    public static void SetItemDatas(string uid, IEnumerable<Proto_ItemData> items)
    {
        List<ItemData> bag = GetItemDatasFromUid(uid);
        foreach (Proto_ItemData item in items)
        {
            while (bag.Count <= item.Index) bag.Add(new ItemData());
            bag[item.Index].data = item;
        }
        OnItemDataChanged?.Invoke(uid);
    }
}
