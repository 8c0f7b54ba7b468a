using System.Linq;
using UnityEngine;
using Xunit;
using static ClientHarness;
using P = LSSPROTO;

/// <summary>The crafting panel, logged in with u1 (100 gold) and u2 (5 gold).</summary>
public class MakeTests : SettingsFixture
{
    private static Proto_ItemData Item(int index, int id, uint type = 1, int level = 1, int min = 0, int max = -1, int pile = 1, bool appraised = true)
    {
        var item = ItemSlotTests.Item(id, pile, appraised ? PROTO_ITEM_FLAG.PROTO_ITEM_FLAG_APPRAISAL : PROTO_ITEM_FLAG.PROTO_ITEM_FLAG_NONE, type);
        (item.Index, item.Level, item.MinDurable, item.MaxDurable) = (index, level, min, max);
        return item;
    }

    private void Bag(string uid, params Proto_ItemData[] items) => m_Client.Send(P.LSSPROTO_ITEM_LIST_FUNC, new Proto_SC_ItemList { KUid = uid, Items = { items } });
    private void Gold(long gold) => SendPlayers(new Proto_PlayerData(U1) { Gold = gold }, U2);
    private static void Open(MakeViewType type, int index = -1) => UIManager.GetUIPanel<makePanel>().Open(type, index);
    private Proto_CS_Recipe Recipe() => m_Client.Received<Proto_CS_Recipe>(P.LSSPROTO_RECIPE_FUNC);
    private Proto_CS_Production Production() => m_Client.Received<Proto_CS_Production>(P.LSSPROTO_PRODUCTION_FUNC);
    private Proto_CS_GemStone Gem() => m_Client.Received<Proto_CS_GemStone>(P.LSSPROTO_GEMSTONE_FUNC);
    private static bool Active(string path) => Host.Find(path).activeSelf;
    private static Color Color(string path) => Host.Find(path).GetComponent<TMPro.TMP_Text>().color;

    private static Proto_SC_Recipe Groups => new Proto_SC_Recipe { Type = "发送类型", Data1 = new Proto_RecipeType { List = {
        new Proto_RecipeTypeInfo { Name = "武器", Level = 1, Data = { Item(0, 1001), Item(0, 1002) } },
        new Proto_RecipeTypeInfo { Name = "防具", Level = 2, Data = { Item(0, 1003) } } } } };

    private static Proto_SC_Recipe Detail(bool canMake, int maxnum = 3) => new Proto_SC_Recipe { Type = "发送制造数据", Data2 = new Proto_RecipeOne {
        Id = 501, Level = 3, Exp = 40, Nextexp = 200, Item = Item(0, 1001), Canmake = canMake, Gold = 50, Maxnum = maxnum, Needitem = {
            new Proto_RecipeNeedItem { Data = Item(0, 3901, 30), Allnum = 2, Num = 5 }, new Proto_RecipeNeedItem { Data = Item(0, 3902, 30), Allnum = 3, Num = 1 } } } };

    /// <summary>Opens on the make tab and answers the group request and the first recipe's.</summary>
    private void OpenRecipe(bool canMake, int maxnum = 3)
    {
        Open(MakeViewType.Make);
        Recipe();
        m_Client.Send(P.LSSPROTO_RECIPE_FUNC, Groups);
        Recipe();
        m_Client.Send(P.LSSPROTO_RECIPE_FUNC, Detail(canMake, maxnum));
    }

    [Fact]
    public void MakeTabShowsTheGroupsAsAnAccordionAndTheChosenRecipe()
    {
        Open(MakeViewType.Make);
        var types = Recipe();
        Assert.Equal(("获取类型", "u1"), (types.Type, types.Uid));
        m_Client.Send(P.LSSPROTO_RECIPE_FUNC, Groups);
        var get = Recipe();
        Assert.Equal(("获取数据", 1001), (get.Type, get.Id));
        Assert.Equal(("制 造", "武器", "item1002", "防具"), (Text("Txt_Title"), Text("Com_PageToggle0/Txt_Name"), Text("Com_MakeLeftItemListBtn2/Txt_Name"), Text("Com_PageToggle3/Txt_Name")));
        Assert.True(Active("Com_MakeLeftItemListBtn1/Obj_Select"));

        Host.Click("Com_PageToggle3");
        Assert.Equal(("防具", "item1003", "Lv.2"), (Text("Com_PageToggle1/Txt_Name"), Text("Com_MakeLeftItemListBtn2/Txt_Name"), Text("Com_MakeLeftItemListBtn2/Txt_Level")));
        Assert.False(Host.Find("Com_PageToggle0").GetComponent<UnityEngine.UI.Toggle>().isOn);
        Assert.Null(Host.Find("Com_MakeLeftItemListBtn3"));
        Host.Click("Com_MakeLeftItemListBtn2");
        Assert.Equal(1003, Recipe().Id);

        m_Client.Send(P.LSSPROTO_RECIPE_FUNC, Detail(false));
        Assert.Equal(("Lv.3", "40/200", "Lv.1", "1", "50"), (Text("Txt_level"), Text("Com_GreenBatEpx/Txt_Value"), Text("Com_MakeItem/Txt_Num"), Text("Txt_ItemCountText"), Text("Com_Money/Txt_Num")));
        Assert.Equal(UnityEngine.Color.red, Color("Com_MakeItem/Txt_Name"));
        Assert.Equal(("2/5", UnityEngine.Color.red, "3/1", UnityEngine.Color.white), (Text("Com_item1/Txt_Num"), Color("Com_item1/Txt_Num"), Text("Com_item2/Txt_Num"), Color("Com_item2/Txt_Num")));
        Assert.Equal("", Text("Com_item3/Txt_Num"));
    }

    [Fact]
    public void CountAndGoldFollowTheButtonsAndMakingSendsTheCountThenShowsTheMadeItems()
    {
        OpenRecipe(false);
        foreach (string button in new[] { "Btn_AddButton", "Btn_AddButton", "Btn_AddButton", "Btn_AddButton" }) Host.Click(button);
        Assert.Equal(("3", "150"), (Text("Txt_ItemCountText"), Text("Com_Money/Txt_Num")));
        Host.Click("Btn_MinusButton");
        Assert.Equal(("2", "100"), (Text("Txt_ItemCountText"), Text("Com_Money/Txt_Num")));
        Host.Click("Btn_MakeSubmit");
        Assert.Equal("你还不能制造这个道具！", LastTip);

        m_Client.Send(P.LSSPROTO_RECIPE_FUNC, Detail(true));
        Host.Click("Btn_MaxButton");
        Host.Click("Btn_MakeSubmit");
        var make = Recipe();
        Assert.Equal(("制造道具", "u1", 501, -1, 3), (make.Type, make.Uid, make.Id, make.Index, make.Num));
        m_Client.Send(P.LSSPROTO_RECIPE_FUNC, new Proto_SC_Recipe { Type = "制造道具", Item = { Item(0, 1003), Item(0, 1001) } });
        Assert.True(Active("Obj_SuccessWin"));
        var made = Host.Find("Rollv_SuccessItemScrollView/content").transform.Cast<Transform>().ToList();
        Assert.Equal(new[] { "item1003", "item1001" }, made.Select(t => t.Find("Txt_Name").GetComponent<TMPro.TMP_Text>().text));
        made[1].GetComponent<CustomButton>().onClick.Invoke();
        Assert.Equal("item1001", Panel<ItemInfoPanel>().m_Txt_Name.text);
    }

    [Fact]
    public void GemSlotTakesAGemTheSwitchesAskAgainAndHelpAndIconsShowTheirTips()
    {
        Bag("u1", Item(8, 3801, 38), Item(9, 3802, 39, appraised: false), Item(10, 2001, 40));
        OpenRecipe(true);
        Host.PointerClick("Com_itemGem");
        Assert.True(Active("GRoll_ItemList/CellPrefab0"));
        Assert.Null(Host.Find("GRoll_ItemList/CellPrefab1"));
        Assert.Equal("放 入", Text("Txt_Confirm"));
        Host.PointerClick("GRoll_ItemList/CellPrefab0");
        Host.Click("Btn_Confirm");
        Assert.Null(Panel<ItemSelectPanel>());
        Assert.Equal("item3801", Text("Com_itemGem/Txt_Name"));
        Host.Click("Btn_MakeSubmit");
        Assert.Equal(8, Recipe().Index);

        Host.Click("Btn_IsPutInBagBtn");
        var again = Recipe();
        Assert.Equal(("获取数据", 1001, true, false), (again.Type, again.Id, again.IsPutInBag, again.IsUseBag));
        Assert.False(Active("Obj_PutInBagSelected"));
        Host.Click("Btn_IsUseBagBtn");
        Assert.True(Recipe().IsUseBag);
        Assert.False(Active("Obj_UseBagSelected"));

        Host.Click("Btn_MakeTips");
        Assert.Equal("制造说明", Text("Txt_TipsTitle"));
        Host.Click("Btn_TipsClose");
        Assert.False(Active("Com_MakePanelTips"));
        Host.Click("Btn_GemStoneTips");
        Assert.Equal(("宝石精炼", new Vector2(200, 240)), (Text("Txt_TipsTitle"), ((RectTransform)Host.Find("Com_MakePanelTips").transform).anchoredPosition));

        Host.PointerClick("Com_MakeItem");
        Assert.Equal("铁剑", Panel<ItemInfoPanel>().m_Txt_Name.text);
        Host.PointerClick("Com_item2");
        Assert.Equal("升阶石", Panel<ItemInfoPanel>().m_Txt_Name.text);
    }

    [Fact]
    public void CountStaysAtOneWhenTheServerAllowsNone()
    {
        OpenRecipe(true, 0);
        foreach (string button in new[] { "Btn_AddButton", "Btn_MaxButton", "Btn_MinusButton" })
        {
            Host.Click(button);
            Assert.Equal(("1", "50"), (Text("Txt_ItemCountText"), Text("Com_Money/Txt_Num")));
        }
    }

    private static string Cell(int row, string part = "Txt_Name") => Text($"GRoll_ItemListScrollView/CellPrefab{row}/{part}");

    [Fact]
    public void RepairListsDamagedAppraisedGearAndRepairsTheChosenOne()
    {
        Bag("u1", Item(2, 1001, 1, 5, 20, 50), Item(8, 1001, 1, 5, 20, 50), Item(9, 1002, 1, 5, 50, 50), Item(10, 1003, 1, 5, 20, 50, appraised: false),
            Item(11, 1004, 1, 5, 0, -1), Item(12, 2001, 40, 5, 20, 50), Item(13, 1005, 2, 2, 10, 20));
        Open(MakeViewType.Repair);
        Assert.Equal(("修 理", "item1001", "item1005", "150"), (Text("Txt_Title"), Cell(0), Cell(1), Text("Com_RepairMoney/Txt_Num")));
        Assert.Null(Host.Find("CellPrefab2"));
        Host.Click("Btn_RepairSubmit");
        Assert.Equal("您的魔币不足", LastTip);
        Host.Click("CellPrefab1");
        Assert.Equal(("20", "item1005"), (Text("Com_RepairMoney/Txt_Num"), Text("Com_RepairItem/Txt_Name")));
        Host.Click("Btn_RepairSubmit");
        var repair = Production();
        Assert.Equal(("修理道具", "u1", 13), (repair.Type, repair.Uid, repair.Index));

        Bag("u1", Item(13, 1005, 2, 2, 20, 20));
        m_Client.Send(P.LSSPROTO_PRODUCTION_FUNC, new Proto_SC_Production { Type = "发送修理数据" });
        Assert.False(Active("CellPrefab1"));
        Assert.Equal("150", Text("Com_RepairMoney/Txt_Num"));
        Bag("u1", Item(8, 1001, 1, 5, 50, 50));
        m_Client.Send(P.LSSPROTO_PRODUCTION_FUNC, new Proto_SC_Production { Type = "发送修理数据" });
        Assert.Equal("当前没有可修复的道具", Text("Txt_LeftEmpty"));
        Host.Click("Btn_RepairSubmit");
        Assert.Equal("请放入道具", LastTip);
        Host.Click("Tog_Tab_1");
        Recipe();
        m_Client.Send(P.LSSPROTO_RECIPE_FUNC, new Proto_SC_Recipe { Type = "发送类型", Data1 = new Proto_RecipeType() });
        Assert.Equal("当前没有可制造的道具", Text("Txt_LeftEmpty"));
    }

    [Fact]
    public void IdentifyListsUnappraisedItemsWithTheirCost()
    {
        Bag("u1", Item(3, 1001, appraised: false), Item(8, 1001, appraised: false), Item(9, 2001, 40, 3, appraised: false), Item(10, 1002));
        Open(MakeViewType.Identify);
        Assert.Equal(("鉴 定", "item1001", "item2001", "100"), (Text("Txt_Title"), Cell(0), Cell(1), Text("Com_IdentifyMoney/Txt_Num")));
        Host.Click("CellPrefab1");
        Assert.Equal("300", Text("Com_IdentifyMoney/Txt_Num"));
        Gold(300);
        Host.Click("Btn_IdentifySubmit");
        var identify = Production();
        Assert.Equal(("鉴定道具", 9), (identify.Type, identify.Index));
        Bag("u1", Item(9, 2001, 40, 3));
        m_Client.Send(P.LSSPROTO_PRODUCTION_FUNC, new Proto_SC_Production { Type = "发送鉴定数据" });
        Assert.False(Active("CellPrefab1"));
        Assert.Equal("100", Text("Com_IdentifyMoney/Txt_Num"));
    }

    [Fact]
    public void GemTabShowsRatesAndCostsAndReselectsTheRefinedGem()
    {
        Gold(1000);
        Bag("u1", Item(8, 3802, 39, pile: 2), Item(9, 3801, 38, pile: 3), Item(10, 3901, 30), Item(11, 3902, 30, pile: 4), Item(12, 3903, 30), Item(13, 2001, 40));
        Open(MakeViewType.GemStone);
        Assert.Equal(("宝 石", "item3802×2", "item3801×3"), (Text("Txt_Title"), Cell(0), Cell(1)));
        Assert.Null(Host.Find("CellPrefab2"));
        Assert.Equal(("洗练成功率：60%", "升阶成功率：25%", "200", "600"), (Text("Txt_GemWashNotice"), Text("Txt_GemUpgradeNotice"), Text("Com_GemWaslMoney/Txt_Num"), Text("Com_GemUpgradelMoney/Txt_Num")));
        Assert.Equal(("<color=#f7534b>1/2</color>", "<color=#04ed1a>4/2</color>", "<color=#f7534b>1/4</color>"), (Text("Com_GemWashItem/Txt_Num"), Text("Com_GemUpItem1/Txt_Num"), Text("Com_GemUpItem2/Txt_Num")));
        Host.Click("Btn_Wash");
        Assert.Equal("需要3颗宝石才能洗练", LastTip);

        Host.Click("CellPrefab1");
        Assert.Equal(("洗练成功率：75%", "300"), (Text("Txt_GemWashNotice"), Text("Com_GemUpgradelMoney/Txt_Num")));
        Host.Click("Btn_Upgrade");
        var upgrade = Gem();
        Assert.Equal(("宝石升阶", 3801, "u1"), (upgrade.Type, upgrade.Id, upgrade.Uid));
        Bag("u1", Item(8, 3801, 38, pile: 3), Item(9, 3802, 39));
        m_Client.Send(P.LSSPROTO_GEMSTONE_FUNC, new Proto_SC_GemStone());
        Assert.Equal(("item3801×3", "洗练成功率：75%"), (Cell(0), Text("Txt_GemWashNotice")));
        Assert.True(Active("CellPrefab0/Obj_Select"));
        Assert.False(Active("CellPrefab1/Obj_Select"));
    }

    [Fact]
    public void OpeningWithABagSlotPreselectsItAndACharacterSwitchRebuildsTheTab()
    {
        Bag("u1", Item(8, 3801, 38, pile: 3), Item(9, 3802, 39, pile: 3));
        Bag("u2", Item(8, 3801, 38, pile: 1));
        Open(MakeViewType.GemStone, 9);
        Assert.True(Active("CellPrefab1/Obj_Select"));
        Assert.Equal("洗练成功率：60%", Text("Txt_GemWashNotice"));
        Host.Click("Com_Mulit/Player_1");
        Assert.Equal(("item3801×1", "洗练成功率：75%"), (Cell(0), Text("Txt_GemWashNotice")));
        Assert.False(Active("CellPrefab1"));
        Host.Click("Btn_Wash");
        Assert.Equal("您的魔币不足", LastTip);
    }

    [Theory]
    [InlineData(100)]
    [InlineData(99)]
    public void RepairIdentifyAndWashGoAheadWithExactlyTheirGold(long gold)
    {
        Gold(gold);
        Bag("u1", Item(8, 1001, 1, 5, 30, 50), Item(9, 1002, appraised: false), Item(10, 3801, 38, pile: 3));
        Open(MakeViewType.Repair);
        Host.Click("Btn_RepairSubmit");
        Host.Click("Tog_Tab_3");
        Host.Click("Btn_IdentifySubmit");
        Host.Click("Tog_Tab_4");
        Host.Click("Btn_Wash");
        if (gold == 100)
            Assert.Equal((8, 9, 3801), (Production().Index, Production().Index, Gem().Id));
        Assert.Equal(gold == 100 ? 0 : 3, Manager<NotifyManager>.Instance.Tips.Count(t => t == "您的魔币不足"));
    }
}
