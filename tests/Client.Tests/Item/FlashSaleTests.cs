/*
 * Tests one flash-sale row bound to a prefab outside any panel. The constructor enters the game
 * through ItemSlotTests.Enter at server time Now and binds the row; Dispose destroys the prefab,
 * unbinds the row and leaves. Sale builds an offer whose start and end are offsets from the
 * current server time. The tests check the row's texts, countdowns, buy button state and the
 * request each kind of purchase sends.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static ClientHarness;

public class FlashSaleTests : IDisposable
{
    private const int Now = 1700000000;
    private readonly ClientHarness m_Client = new ClientHarness();
    private readonly Com_SuperSellItem m_Row = new Com_SuperSellItem();

    public FlashSaleTests()
    {
        ItemSlotTests.Enter(m_Client, Now);
        m_Row.InitGeneralObjects(UnityEngine.Object.Instantiate(Resources.Load<GameObject>(Com_SuperSellItem.RESPATH)));
    }

    public void Dispose()
    {
        UnityEngine.Object.Destroy(m_Row.collector.gameObject);
        m_Row.ClearGeneralObjects();
        ItemSlotTests.Leave(m_Client);
    }

    /// <summary>
    /// GoodsId 9 and ChargeId 31 come back in the buy and recharge requests; OrgPrice 100 and
    /// NowPrice 60 are the two prices the row prints.
    /// </summary>
    private static Proto_FlashSale_Item Sale(FLASHSALE_SHOP_TYPE goods, int buyType, int start, int end, int nums = 5, int pay = 0) =>
        new Proto_FlashSale_Item { GoodsType = (int)goods, Money = 25000, Item = ItemSlotTests.Item(2001), BuyType = buyType, OrgPrice = 100, NowPrice = 60, Nums = nums, StartTime = TimeManager.GetServerTime() + start, EndTime = TimeManager.GetServerTime() + end, PayTime = pay, GoodsId = 9, ChargeId = 31 };

    private string Title => m_Row.m_Btn_Buy.Title.text;

    [Fact]
    public void ARowCountsDownToItsStartThenSellsForGoldOrCrystal()
    {
        m_Row.SetData(Sale(FLASHSALE_SHOP_TYPE.FLASHSALE_SHOP_TYPE_GOLD, 2, 3661, 90061), "u1", 0);
        int crystal = Manager<ChatManager>.Instance.OtherAssetDic[Manager<RoleManager>.Instance.GetCurrenyResName(PROTO_CURRENCY.PROTO_CURRENCY_CRYSTAL)];
        Assert.Equal(("金币", "2万", "5"), (Text("Txt_Name"), Text("Com_Item/Txt_Num"), Text("Txt_LeftGoods")));
        Assert.Equal(($"原价：<sprite={crystal}><color=#ec6e23>100</color>", $"秒杀价：<sprite={crystal}><color=#ec6e23>60</color>"), (Text("Txt_Origin"), Text("Txt_Sell")));
        // 3661 seconds to the start shows as 01:01:01 and ticks down one second after 31 frames,
        // while the buy button stays hidden until the start.
        Assert.Equal("01:01:01", Text("Txt_StartTime"));
        Assert.False(Host.Find("Btn_Buy").activeSelf);
        Frames(31);
        Assert.Equal("01:01:00", Text("Txt_StartTime"));
        // Moving server time past the start hides the start countdown and shows the end countdown
        // and the buy button.
        m_Client.Send(LSSPROTO.LSSPROTO_SERVER_TIME_FUNC, new Proto_SC_ServerTime { Time = Now + 3662 });
        Frames(31);
        Assert.False(Host.Find("Obj_StartTime").activeSelf);
        Assert.StartsWith("秒杀结束：23:59:5", Text("Txt_EndTime"));
        Assert.Equal("抢 购", Title);
        Host.Click("Btn_Buy");
        var buy = m_Client.Received<Proto_CS_FlashSale>(LSSPROTO.LSSPROTO_FLASHSALE_FUNC);
        Assert.Equal(("购买商品", "u1", 9), (buy.Type, buy.KUid, buy.GoodsId));

        // An already started crystal offer is priced with ￥, and buying first asks for recharge
        // platforms with ChargeId 31; running the stored recharge action then sends the
        // special-offer request for goods 9.
        m_Row.SetData(Sale(FLASHSALE_SHOP_TYPE.FLASHSALE_SHOP_TYPE_CRYSTAL, 3, -10, 100), "u1", 1);
        Assert.Equal(("水晶", "原价：￥<color=#ec6e23>100</color>", "特价：￥<color=#ec6e23>60</color>", "购 买"), (Text("Txt_Name"), Text("Txt_Origin"), Text("Txt_Sell"), Title));
        Host.Click("Btn_Buy");
        var plats = m_Client.Received<Proto_CS_RechargePlats>(LSSPROTO.LSSPROTO_RECHARGE_PLATS_FUNC);
        Assert.Equal(("u1", 31), (plats.KUid, plats.Id));
        Assert.Equal(("确认花费￥60参与秒杀", RechargeTipType.superSell), (Manager<RechargeManager>.Instance.RechargeTipData.Info, Manager<RechargeManager>.Instance.RechargeTipData.Type));
        Manager<RechargeManager>.Instance.RechargeTipData.RechargeAction();
        Assert.Equal(9, m_Client.Received<Proto_CS_FlashSale>(LSSPROTO.LSSPROTO_SPECIAL_OFFER_FUNC).GoodsId);
    }

    [Fact]
    public void AnItemRewardShowsItsTooltipAndNeedsAnEmptyBagSlot()
    {
        m_Row.SetData(Sale(FLASHSALE_SHOP_TYPE.FLASHSALE_SHOP_TYPE_OBJECT, 1, -10, 100), "u1", 0);
        Assert.Equal("item2001", Text("Txt_Name"));
        Host.PointerClick("Com_Item");
        Assert.NotNull(Panel<ItemInfoPanel>());
        var full = new Proto_SC_ItemList { KUid = "u1" };
        // At least ten items with every index filled leave no empty bag cell, so buying an item
        // reward is refused; freeing cell 9 makes it the first empty cell and the buy goes
        // through.
        full.Items.Add(Enumerable.Range(0, Math.Max(10, PlayerDataHolder.GetItemDatasFromUid("u1").Count)).Select(i => { var item = ItemSlotTests.Item(2001); item.Index = i; return item; }));
        m_Client.Send(LSSPROTO.LSSPROTO_ITEM_LIST_FUNC, full);
        Host.Click("Btn_Buy");
        Assert.Equal("没有空的背包栏位了", LastTip);
        full.Items[9].UseFlag = false;
        m_Client.Send(LSSPROTO.LSSPROTO_ITEM_LIST_FUNC, full);
        Assert.Equal(9, Manager<ItemManager>.Instance.GetFirtEmptyCell("u1"));
        Host.Click("Btn_Buy");
        m_Client.Received<Proto_CS_FlashSale>(LSSPROTO.LSSPROTO_FLASHSALE_FUNC);
    }

    [Theory]
    [InlineData(100, 5, 10, "继续支付", true)]
    [InlineData(-1, 5, 0, "已过期", false)]
    [InlineData(100, 0, 0, "售 罄", false)]
    public void TheBuyButtonFollowsPaymentExpiryAndStock(int end, int nums, int payIn, string title, bool clickable)
    {
        // Each case started 100 seconds ago; payIn 0 leaves PayTime at 0, otherwise it lies payIn
        // seconds ahead, and a pending payment keeps the button clickable while a past end or zero
        // stock disables it.
        m_Row.SetData(Sale(FLASHSALE_SHOP_TYPE.FLASHSALE_SHOP_TYPE_GOLD, 1, -100, end, nums, payIn == 0 ? 0 : TimeManager.GetServerTime() + payIn), "u1", 0);
        Assert.Equal((title, clickable), (Title, m_Row.m_Btn_Buy.interactable));
    }
}
