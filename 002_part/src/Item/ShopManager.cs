/*
 * Sends store-list and purchase requests over one message id, and routes every store reply through
 * OnShop. The first full store reply opens the store panel; every other reply is dispatched to
 * OnEvent listeners. shopType keeps the tab list of the last reply that had any tabs.
 */
using System.Collections.Generic;
using System.Linq;
using Hotfix.Core;

public enum SHOP_TYPE_EVENT
{
    REFRESH,
    REFRESH_ONE
}

/// <summary>
/// The store's traffic: the server's "商店" reply opens the store with its tabs; later replies replace
/// the list (REFRESH) or, after a purchase, one entry (REFRESH_ONE).
/// </summary>
public class ShopManager : Manager<ShopManager>
{
    /// <summary>
    /// Replaced only when a reply carries at least one tab, so a reply with no tabs leaves the
    /// earlier tabs in place.
    /// </summary>
    public List<Proto_ShopTabData> shopType = new List<Proto_ShopTabData>();
    public readonly MEvent<SHOP_TYPE_EVENT, object> OnEvent = new MEvent<SHOP_TYPE_EVENT, object>();

    protected override void OnInit()
    {
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_SHOP_FUNC, OnShop);
    }

    protected override void OnDestroy()
    {
        Manager<NetManager>.Instance.Unregister(LSSPROTO.LSSPROTO_SHOP_FUNC, OnShop);
    }

    public void SendGetStoreList(string type, string uid, int tabIndex)
    {
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_SHOP_FUNC, new Proto_CS_Shop { Type = type, KUid = uid, TabIndex = tabIndex });
    }

    /// <summary>
    /// Uses the list request's message id and adds ItemIndex and Num, so its reply also arrives
    /// through OnShop.
    /// </summary>
    public void SendBuy(string type, int tabIndex, int itemIndex, int num, string uid)
    {
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_SHOP_FUNC, new Proto_CS_Shop { Type = type, KUid = uid, TabIndex = tabIndex, ItemIndex = itemIndex, Num = num });
    }

    private void OnShop(byte[] data)
    {
        var info = NetManager.ReadMsg<Proto_SC_Shop>(data);
        if (info.Tabs.Count > 0) shopType = info.Tabs.ToList();
        // The "商店" type opens the panel with the whole reply. "购买商品" dispatches REFRESH_ONE, and
        // any other type dispatches REFRESH; either event carries the reply as its object.
        if (info.Type == "商店") UIManager.GetUIPanel<StoreMainPanel>().Open(info);
        else OnEvent.Dispatch(info.Type == "购买商品" ? SHOP_TYPE_EVENT.REFRESH_ONE : SHOP_TYPE_EVENT.REFRESH, info);
    }
}
