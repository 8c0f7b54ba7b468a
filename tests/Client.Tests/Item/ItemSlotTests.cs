/*
 * Exercises the item slot component directly and supplies the login, teardown and item helpers
 * that the other item and store tests reuse. Each test gets a fresh harness and a slot built on
 * its own instance of the prefab at Com_Item.RESPATH, and Dispose destroys that instance before
 * disposing the harness. Enter replays a login for u1 and sets the server clock. Leave undoes the
 * static player state that Enter leaves behind.
 */
using System;
using UnityEngine;
using Xunit;

public class ItemSlotTests : IDisposable
{
    private readonly ClientHarness m_Client = new ClientHarness();
    private readonly Com_Item m_Item = new Com_Item();

    public ItemSlotTests() => m_Item.InitGeneralObjects(UnityEngine.Object.Instantiate(Resources.Load<GameObject>(Com_Item.RESPATH)));

    public void Dispose()
    {
        UnityEngine.Object.Destroy(m_Item.collector.gameObject);
        m_Client.Dispose();
    }

    /// <summary>Connects as the login would, with character u1 selected and the server's clock at now.</summary>
    public static void Enter(ClientHarness client, int now)
    {
        Manager<NetManager>.Instance.Connect();
        // Received takes the login request that Connect sends before the replies arrive; after
        // them u1 holds 500 gold, 90 crystal and 10 locked crystal.
        client.Received<Proto_CS_Login>(LSSPROTO.LSSPROTO_LOGIN_FUNC);
        client.Send(LSSPROTO.LSSPROTO_PLAYER_DATA_FUNC, new Proto_SC_PlayerData { MainUid = "u1", Players = { new Proto_PlayerData { Uid = "u1", Gold = 500, Crystal = 90, LockCrystal = 10 } } });
        client.Send(LSSPROTO.LSSPROTO_SERVER_TIME_FUNC, new Proto_SC_ServerTime { Time = now });
    }

    public static void Leave(ClientHarness client)
    {
        UIManager.CloseAll();
        // PlayerDataHolder is static, so without this the next test would start already logged in
        // as u1.
        PlayerDataHolder.Players.Clear();
        PlayerDataHolder.MainPlayerUid = PlayerDataHolder.SelectPlayerUid = null;
        client.Dispose();
    }

    /// <summary>
    /// Grano is id × 10, so item 2001 carries 20010, which matches the icon name expected below;
    /// Equip is never null, so callers can set stats on it directly.
    /// </summary>
    public static Proto_ItemData Item(int id, int pile = 1, PROTO_ITEM_FLAG flg = PROTO_ITEM_FLAG.PROTO_ITEM_FLAG_APPRAISAL, uint type = 40) =>
        new Proto_ItemData { Id = id, Name = "item" + id, Pile = pile, Grano = id * 10, UseFlag = true, Type = type, Flg = flg, Equip = new Proto_EquipData() };

    [Fact]
    public void EachFormShowsItsSlot()
    {
        m_Item.SetData(Item(2001, 3, PROTO_ITEM_FLAG.PROTO_ITEM_FLAG_NONE), true, true);
        Assert.Equal(("3", "item2001", "限定"), (m_Item.m_Txt_Num.text, m_Item.m_Txt_Name.text, m_Item.m_Txt_Label.text));
        Assert.True(m_Item.m_Obj_Appraisal.activeSelf && m_Item.m_Txt_Name.gameObject.activeSelf);
        Assert.Equal("assets/res/art/ui/atlastex/item/20010.png", m_Item.m_Img_Icon.sprite.name);

        var pet = Item(5601, 1, type: (uint)PROTO_ITEM_TYPE.PROTO_ITEM_TYPE_EQUIP);
        pet.Equip.AttackPower = 1;
        m_Item.LockFlag = true;
        m_Item.SetData(pet);
        Assert.Equal(("", "采集中"), (m_Item.m_Txt_Num.text, m_Item.m_Txt_Label.text));
        Assert.False(m_Item.m_Obj_Locker.activeSelf);

        var sword = Item(1001, type: 1);
        (sword.MinDurable, sword.MaxDurable) = (4, 40);
        // At 4 of 40 (10%) the bar is expected to be full red with zero green, and a count of 0
        // still prints "0"; raising the current value to 20 of 40 (50%) and refreshing must bring
        // green to 1.
        m_Item.SetData(sword, 0);
        m_Item.RefreshDurability();
        Assert.Equal(("0", "4/40", Color.red.r, 0f), (m_Item.m_Txt_Num.text, m_Item.m_Txt_Durability.text, m_Item.m_Img_Durability.color.r, m_Item.m_Img_Durability.color.g));
        sword.MinDurable = 20;
        m_Item.RefreshDurability();
        Assert.Equal(1f, m_Item.m_Img_Durability.color.g);

        // Bare data with only an id and a pile is expected to leave ItemInfo null and print no
        // count rather than 9.
        m_Item.SetData(new Proto_ItemData { Id = 1001, Pile = 9 });
        Assert.Null(m_Item.ItemInfo);
        Assert.Equal("", m_Item.m_Txt_Num.text);

        // The third argument changes how 150 is printed: with 4 the text is "2分", and with 7 the
        // count is blank.
        m_Item.SetCurrenyData("com_icon_gold", 150, 4);
        Assert.Equal("2分", m_Item.m_Txt_Num.text);
        m_Item.SetCurrenyData("com_icon_gold", 150, 7);
        Assert.Equal("", m_Item.m_Txt_Num.text);
        m_Item.SetDataWithColor(1001, 2, 5);
        Assert.Equal("<color=#f7534b>2/5</color>", m_Item.m_Txt_Num.text);
    }

    [Fact]
    public void ACurrencyOrAnEmptiedSlotHidesTheBadge()
    {
        // The label is shown for an item, hidden once the slot shows a currency, and hidden again
        // when bare item data replaces an item.
        m_Item.SetData(Item(2001));
        Assert.True(m_Item.m_Txt_Label.gameObject.activeInHierarchy);
        m_Item.SetCurrenyData("com_icon_gold", 25000);
        Assert.False(m_Item.m_Txt_Label.gameObject.activeInHierarchy);
        m_Item.SetData(Item(2001));
        m_Item.SetData(new Proto_ItemData { Id = 1001 });
        Assert.False(m_Item.m_Txt_Label.gameObject.activeInHierarchy);
    }

    [Fact]
    public void AMessageBoxSlotShowsNeedOverHaveAndCallsBack()
    {
        (Proto_MessageBox, int) clicked = default;
        m_Item.SetOnClickCallback((msg, index) => clicked = (msg, index));
        var box = new Proto_MessageBox { Item = Item(2001), Need = 0, Nums = 5 };
        // With Need 0 the text falls back to "5/5" in white, while Need 6 over Nums 5 gives "6/5"
        // in red. The click must pass the callback the latest message and index 3.
        m_Item.SetData(box, 2);
        Assert.Equal(("5/5", Color.white), (m_Item.m_Txt_Num.text, m_Item.m_Txt_Num.color));
        m_Item.SetData(new Proto_MessageBox { Item = Item(2001), Need = 6, Nums = 5 }, 3);
        Assert.Equal(("6/5", Color.red), (m_Item.m_Txt_Num.text, m_Item.m_Txt_Num.color));
        Host.Click("com_item");
        Assert.Equal(3, clicked.Item2);
        Assert.Equal(6, clicked.Item1.Need);
    }

    [Theory]
    [InlineData(9999, "9999")]
    [InlineData(10000, "1万")]
    [InlineData(99999999, "9999万")]
    [InlineData(100000000, "1亿")]
    [InlineData(0, "")]
    public void CountsAreAbbreviatedAlike(int num, string text)
    {
        // All three setters must abbreviate alike: numbers below 10000 print as they are, 99999999
        // prints "9999万" so the remainder is dropped rather than rounded up, and 0 prints nothing.
        m_Item.SetCurrenyData("com_icon_gold", num);
        Assert.Equal(text, m_Item.m_Txt_Num.text);
        m_Item.SetEXPData("exp", num);
        Assert.Equal(text, m_Item.m_Txt_Num.text);
        m_Item.SetCurrencyData(PROTO_CURRENCY.PROTO_CURRENCY_GOLD, num);
        Assert.Equal(text, m_Item.m_Txt_Num.text);
    }
}
