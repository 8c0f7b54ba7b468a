/*
 * Covers the shop panel, from the server's shop message to a purchase request. The constructor
 * logs in as u1 and adds a second character, u2, with 7 gold. OpenStore pushes a list for tab 1
 * that has three tabs. Goods builds an entry whose item id is 2001 plus its index, so index 1
 * shows "item2002". Cells reads the names of the visible cells, so its result follows the active
 * class filter.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static ClientHarness;

public class StoreTests : IDisposable
{
    private readonly ClientHarness m_Client = new ClientHarness();

    public StoreTests()
    {
        ItemSlotTests.Enter(m_Client, 1700000000);
        m_Client.Send(LSSPROTO.LSSPROTO_PLAYER_DATA_FUNC, new Proto_SC_PlayerData { Players = { new Proto_PlayerData { Uid = "u2", Gold = 7 } } });
    }

    public void Dispose() => ItemSlotTests.Leave(m_Client);

    private static Proto_ShopItemData Goods(int index, int price, int special = 0, int type = 0, bool band = true, int limitMax = 0, int limitNum = 0)
    {
        var goods = new Proto_ShopItemData { Index = index, Price = price, Special = special, Type = type, Isband = band, LimitMax = limitMax, LimitNum = limitNum };
        goods.Item.Add(new Proto_AwardData { Item = ItemSlotTests.Item(2001 + index) });
        return goods;
    }

    private void OpenStore(params Proto_ShopItemData[] goods)
    {
        // Tab 1 pays in currency type 1, and the caps checked below work out against u1's 90
        // crystal.
        var shop = new Proto_SC_Shop { Type = "商店", KUid = "u1", TabIndex = 1, Items = { goods } };
        shop.Tabs.Add(new[] { new Proto_ShopTabData { Index = 1, Name = "水晶商城", CurrencyType = 1 }, new Proto_ShopTabData { Index = 2, Name = "金币商城", CurrencyType = 2 }, new Proto_ShopTabData { Index = 3, Name = "积分商城", CurrencyType = 11 } });
        m_Client.Send(LSSPROTO.LSSPROTO_SHOP_FUNC, shop);
    }

    private static string[] Cells() => Enumerable.Range(0, 9).Select(i => Host.Find("CellPrefab" + i)).Where(c => c != null && c.activeSelf)
        .Select(c => c.transform.Find("Txt_Name").GetComponent<TMPro.TMP_Text>().text).ToArray();

    [Fact]
    public void TheStoreListsFiltersSellsAndRefreshes()
    {
        OpenStore(Goods(1, 100), Goods(2, 100, 80, 1, limitMax: 10, limitNum: 7), Goods(3, 30, type: 2), Goods(4, 20, 10));
        Assert.Equal(("商 店", "金币商城", "90"), (Text("Txt_Title"), Text("Tog_Tab_2/Txt_Name"), Text("Txt_Crystal")));
        // Only three tabs arrive, so the fourth toggle stays hidden.
        Assert.False(Host.Find("Tog_Tab_4").activeSelf);
        Assert.Equal(new[] { "item2002", "item2003", "item2004", "item2005" }, Cells());
        // Class 2 lists the goods with a non-zero Special (indexes 2 and 4), class 3 the Type 1
        // goods and class 4 the Type 2 goods.
        Host.Click("Tog_Class2");
        Assert.Equal(new[] { "item2003", "item2005" }, Cells());
        Host.Click("Tog_Class3");
        Assert.Equal(new[] { "item2003" }, Cells());
        Host.Click("Tog_Class4");
        Assert.Equal(new[] { "item2004" }, Cells());

        Assert.False(Host.Find("Btn_Buy").activeInHierarchy);
        Host.SetToggle("Tog_Class1", false);
        Host.Click("Tog_Class1");
        Host.Click("CellPrefab1");
        Assert.True(Host.Find("Obj_right").activeSelf);
        // The price shown is Special 80, not Price 100. Max then gives 1: the limit leaves 10 − 7
        // = 3, but 90 crystal buys only one at 80.
        Assert.Equal(("item2003", "80"), (Text("Com_ItemInfoInStore/Txt_Name"), Text("Com_Money/Txt_Num")));
        Host.Click("Btn_Max");
        Assert.Equal("1", Text("Com_ItemInfoInStore/Txt_Num"));
        Host.Click("Btn_Buy");
        Assert.Equal(("购买商品", "80"), (Text("Txt_Title"), Text("Txt_Price")));
        Host.Click("Btn_Confirm");
        var buy = m_Client.Received<Proto_CS_Shop>(LSSPROTO.LSSPROTO_SHOP_FUNC);
        Assert.Equal(("购买商品", 1, 2, 1, "u1"), (buy.Type, buy.TabIndex, buy.ItemIndex, buy.Num, buy.KUid));

        // Buy replies update entries by index rather than replacing the list: index 2 takes price
        // 70 and index 5 is added, so five cells show.
        m_Client.Send(LSSPROTO.LSSPROTO_SHOP_FUNC, new Proto_SC_Shop { Type = "购买商品", KUid = "u1", TabIndex = 1, Items = { Goods(2, 100, 70), } });
        m_Client.Send(LSSPROTO.LSSPROTO_SHOP_FUNC, new Proto_SC_Shop { Type = "购买商品", KUid = "u1", TabIndex = 1, Items = { Goods(5, 5) } });
        Assert.Equal(5, Cells().Length);
        Assert.Equal("70", Host.Find("CellPrefab1").transform.Find("Txt_Price").GetComponent<TMPro.TMP_Text>().text);
        Host.Click("CellPrefab2");
        // Changing class drops the selection and hides the buy button, even though the selected
        // goods (index 3, Type 2) stay listed.
        Host.Click("Tog_Class4");
        Assert.False(Host.Find("Btn_Buy").activeInHierarchy);

        // Another tab sends a list request for that tab, and the reply replaces the cells.
        Host.Click("Tog_Tab_2");
        var list = m_Client.Received<Proto_CS_Shop>(LSSPROTO.LSSPROTO_SHOP_FUNC);
        Assert.Equal(("商品列表", 2, "u1"), (list.Type, list.TabIndex, list.KUid));
        m_Client.Send(LSSPROTO.LSSPROTO_SHOP_FUNC, new Proto_SC_Shop { Type = "商品列表", KUid = "u1", TabIndex = 2, Items = { Goods(7, 3) } });
        Assert.Equal(new[] { "item2008" }, Cells());
    }

    [Fact]
    public void TooLittleMoneyGivesItsTipAndSwitchingCharacterRefreshes()
    {
        // A price of 200 is above what u1 holds, so buying only gives the tip and opens no buy
        // panel.
        OpenStore(Goods(1, 200, band: false));
        Host.Click("CellPrefab0");
        Host.Click("Btn_Buy");
        Assert.Equal("您身上的货币不足", LastTip);
        Assert.Null(Panel<BuyItemPanel>());
        // Switching to u2 shows its 7 gold, hides the selection details and requests the list for
        // tab 1 as u2.
        Host.Click("Player_1");
        Assert.Equal("7", Text("Txt_Gold"));
        Assert.False(Host.Find("Btn_Buy").activeInHierarchy || Host.Find("Com_Money").activeInHierarchy || Host.Find("Com_ItemInfoInStore").activeInHierarchy);
        var list = m_Client.Received<Proto_CS_Shop>(LSSPROTO.LSSPROTO_SHOP_FUNC);
        Assert.Equal(("商品列表", 1, "u2"), (list.Type, list.TabIndex, list.KUid));
    }

    [Theory]
    [InlineData(0, 0, 0, 0, 999)]
    [InlineData(0, 1, 10, 4, 6)]
    [InlineData(30, 0, 0, 0, 3)]
    [InlineData(30, 1, 10, 8, 2)]
    [InlineData(10, 1, 20, 2, 9)]
    public void TheQuantityIsCappedByMoneyAndLimit(int price, int type, int limitMax, int limitNum, int max)
    {
        // Max is 90 / price, capped by LimitMax − LimitNum for Type 1 goods; free goods with no
        // limit stop at 999. For example, price 30 with 10 − 8 left gives min(3, 2) = 2, and price
        // 10 with 20 − 2 left gives min(9, 18) = 9.
        OpenStore(Goods(1, price, type: type, limitMax: limitMax, limitNum: limitNum));
        Host.Click("CellPrefab0");
        Host.Click("Btn_Max");
        Assert.Equal(max.ToString(), Text("Com_ItemInfoInStore/Txt_Num"));
        Assert.Equal((max * price).ToString(), Text("Com_Money/Txt_Num"));
    }
}
