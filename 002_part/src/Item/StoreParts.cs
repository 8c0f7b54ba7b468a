/*
 * Binds four store widgets to their prefabs through ReferenceCollector slots read by index, so
 * each Init method depends on the prefab's reference order. Widgets that show goods read only the
 * first entry of a shop item's Item list for the icon and name. The goods cell shows the special
 * price when it is positive and gets its currency icon path from RoleManager. The detail widget
 * runs a quantity stepper clamped between 1 and a cap and reports each change to its owner's
 * callback.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>A goods cell of the store grid: its item, name and unit price; the toggle selects it.</summary>
public class Com_StoreItem : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/stallpanel/com_storeitem.prefab";

    public ReferenceCollector collector;
    public Toggle toggle;
    public Com_Item m_Com_Item;
    public TextMeshProUGUI m_Txt_Name;
    public TextMeshProUGUI m_Txt_Price;
    public Image m_Img_Currency;

    public string GetResPath()
    {
        return RESPATH;
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        InitGeneralObjects(collectorObj.GetComponent<ReferenceCollector>());
    }

    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        // The toggle sits on the collector's own object, not in ReferenceMap.
        toggle = collector.GetComponent<Toggle>();
        m_Com_Item = new Com_Item();
        // Slot 0 holds the exported item view, and slots 1 to 3 hold the name, the price and the
        // currency icon, in that order.
        m_Com_Item.InitGeneralObjects(collector.ReferenceMap[0] as ExportUI);
        m_Txt_Name = collector.ReferenceMap[1] as TextMeshProUGUI;
        m_Txt_Price = collector.ReferenceMap[2] as TextMeshProUGUI;
        m_Img_Currency = collector.ReferenceMap[3] as Image;
    }

    public void ClearGeneralObjects()
    {
        m_Com_Item.ClearGeneralObjects();
        collector = null;
        toggle = null;
    }

    public void SetShopItemData(Proto_ShopItemData data, PROTO_CURRENCY currency, string uid)
    {
        // Needs at least one entry in data.Item; only the first one is shown.
        Proto_ItemData item = data.Item[0].Item;
        m_Com_Item.SetData(item);
        m_Txt_Name.text = item.Name;
        // A positive Special replaces Price: Special 80 with Price 100 shows 80, and Special 0
        // shows 100.
        m_Txt_Price.text = (data.Special > 0 ? data.Special : data.Price).ToString();
        m_Img_Currency.LoadSpriteFromProject(Manager<RoleManager>.Instance.GetCurrenyRes(currency));
    }

    public void SetNameColor(bool selected)
    {
        // Selected cells tint the name an opaque gold, and the others go back to white.
        m_Txt_Name.color = selected ? new Color32(255, 214, 92, 255) : Color.white;
    }
}

/// <summary>The chosen goods with a quantity picker from 1 up to the cap; each change is called back.</summary>
public class Com_ItemInfoInStore : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/stallpanel/com_iteminfoinstore.prefab";

    public ReferenceCollector collector;
    public Com_Item m_Com_Item;
    public TextMeshProUGUI m_Txt_Name;
    public TextMeshProUGUI m_Txt_Num;
    private Action<int> m_OnNumChanged;
    private int m_Num;
    private int m_MaxNum;

    public string GetResPath()
    {
        return RESPATH;
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        InitGeneralObjects(collectorObj.GetComponent<ReferenceCollector>());
    }

    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        // Slots 0 to 2 are the item view, the name and the count text. Slots 3 to 5 are the minus,
        // plus and max buttons; their listeners are added here, and all of them go through
        // SetNum's clamp.
        UnityEngine.Object[] objs = collector.ReferenceMap;
        m_Com_Item = new Com_Item();
        m_Com_Item.InitGeneralObjects(objs[0] as ExportUI);
        m_Txt_Name = objs[1] as TextMeshProUGUI;
        m_Txt_Num = objs[2] as TextMeshProUGUI;
        (objs[3] as Button).onClick.AddListener(() => SetNum(m_Num - 1));
        (objs[4] as Button).onClick.AddListener(() => SetNum(m_Num + 1));
        (objs[5] as Button).onClick.AddListener(() => SetNum(m_MaxNum));
    }

    public void ClearGeneralObjects()
    {
        m_Com_Item.ClearGeneralObjects();
        m_OnNumChanged = null;
        collector = null;
    }

    public void SetData(Proto_ShopItemData data, Action<int> onNumChanged, int maxNum)
    {
        m_Com_Item.SetData(data.Item[0].Item);
        m_Txt_Name.text = data.Item[0].Item.Name;
        m_OnNumChanged = onNumChanged;
        m_MaxNum = maxNum;
        // Each SetData resets the count to 1 without calling back, so the callback fires only on
        // later changes.
        m_Num = 1;
        m_Txt_Num.text = "1";
    }

    private void SetNum(int num)
    {
        // Clamps to the range 1 to m_MaxNum, with the floor applied last. With a cap of 5, 7 gives
        // 5 and 0 gives 1; a cap of 0 still yields 1.
        num = Mathf.Max(1, Mathf.Min(num, m_MaxNum));
        // Pressing minus at 1 or plus at the cap changes nothing and fires no callback.
        if (num == m_Num) return;
        m_Num = num;
        m_Txt_Num.text = num.ToString();
        m_OnNumChanged?.Invoke(num);
    }
}

/// <summary>The chosen skin: its name.</summary>
public class Com_SkinInfoInStore : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/stallpanel/com_skininfoinstore.prefab";

    public ReferenceCollector collector;
    public TextMeshProUGUI m_Txt_Name;

    public string GetResPath()
    {
        return RESPATH;
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        InitGeneralObjects(collectorObj.GetComponent<ReferenceCollector>());
    }

    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        // Slot 0 is the only reference this widget reads.
        m_Txt_Name = collector.ReferenceMap[0] as TextMeshProUGUI;
    }

    public void ClearGeneralObjects()
    {
        collector = null;
    }

    public void SetData(Proto_ShopItemData data)
    {
        m_Txt_Name.text = data.Item[0].Item.Name;
    }
}

/// <summary>The pet pane of the store; the store only binds it.</summary>
public class Com_PetInfoInStore : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/stallpanel/com_petinfoinstore.prefab";

    public ReferenceCollector collector;

    public string GetResPath()
    {
        return RESPATH;
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        InitGeneralObjects(collectorObj.GetComponent<ReferenceCollector>());
    }

    public void InitGeneralObjects(ReferenceCollector collector)
    {
        // Only the collector is kept; this widget shows no data of its own.
        this.collector = collector;
    }

    public void ClearGeneralObjects()
    {
        collector = null;
    }
}
