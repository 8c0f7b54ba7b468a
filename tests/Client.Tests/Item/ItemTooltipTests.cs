/*
 * Drives the item info panel and checks its texts, attribute rows, buttons, countdown and closing.
 * Each test logs in as u1 with the server clock at Now, then opens the panel through Open. Open
 * records the last action callback in m_Clicked and counts hide callbacks in m_Hidden. The item
 * manager's ShowItem, ShowItemTemplate and events then refill or close that same panel. Dispose
 * runs Leave so the static player data does not reach the next test.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static ClientHarness;

public class ItemTooltipTests : IDisposable
{
    private const int Now = 1700000000;
    private readonly ClientHarness m_Client = new ClientHarness();
    private (ITEM_INFO_CLICK_TYPE, int)? m_Clicked;
    private int m_Hidden;

    public ItemTooltipTests() => ItemSlotTests.Enter(m_Client, Now);

    public void Dispose() => ItemSlotTests.Leave(m_Client);

    /// <summary>
    /// Builds gear with index 9, 30/50 durability, level 5, 12 attack and 3 agility; action
    /// callbacks and lock requests are expected to carry that index.
    /// </summary>
    private static Proto_ItemData Sword(int index = 9, int min = 30, int max = 50)
    {
        var sword = ItemSlotTests.Item(1001, type: 1);
        (sword.Index, sword.MinDurable, sword.MaxDurable, sword.Level, sword.TypeName) = (index, min, max, 5, "剑");
        sword.Equip.AttackPower = 12;
        sword.Equip.Agility = 3;
        return sword;
    }

    private ItemInfoPanel Open(Proto_ItemData item, ITEM_INFO_PANEL_TYPE type = ITEM_INFO_PANEL_TYPE.BACKPACK)
    {
        UIManager.GetUIPanel<ItemInfoPanel>().Open(new ItemInfoData { info = item, type = type, _callback = (t, i) => m_Clicked = (t, i), _hidecallback = () => m_Hidden++ });
        return Panel<ItemInfoPanel>();
    }

    /// <summary>
    /// Uses activeInHierarchy, so an element under a hidden parent also counts as hidden.
    /// </summary>
    private static bool Shown(string name) => Host.Find(name).activeInHierarchy;

    [Fact]
    public void AnItemShowsItsInfoAndAnActionCallsBackAndCloses()
    {
        var sword = Sword();
        // 90061 seconds is 86400 + 3600 + 60 + 1, which is one day, hour, minute and second each,
        // hence the first text; 31 frames later one second has ticked off.
        sword.ExpireSec = Now + 90061;
        Open(sword);
        Assert.Equal(("item1001", "剑", "5", "30/50"), (Text("Obj_Main/Txt_Name"), Text("Txt_Type"), Text("Txt_Level"), Text("Txt_Durable")));
        Assert.Equal(("锋利的铁剑。", "12", "3"), (Text("Txt_Memo"), Text("Com_ItemAttributes/Obj_AttackPower/Txt_AttackPower"), Text("Com_ItemAttributes/Obj_Agility/Txt_Agility")));
        Assert.True(Shown("Com_ItemAttributes/Obj_AttackPower") && Shown("Tran_MemoStatus") && !Shown("Com_ItemAttributes/Obj_DefencePower") && !Shown("Txt_Status"));
        Assert.Equal("剩余时间：01天01小时01分01秒", Text("Txt_RemainTime"));
        Frames(31);
        Assert.Equal("剩余时间：01天01小时01分00秒", Text("Txt_RemainTime"));
        Assert.True(Shown("Btn_EquipMore") && Shown("Btn_EquipUse") && !Shown("Btn_Remove") && !Shown("Btn_EquipDiscard") && !Shown("Btn_Repair"));
        Host.Click("Btn_Memo");
        Assert.Equal("可在铁匠处修理。", Text("Txt_Memo"));
        // Repair only appears behind the more button. Pressing it must report REPAIR with index 9
        // and close the panel.
        Host.Click("Btn_EquipMore");
        Host.Click("Btn_Repair");
        Assert.Equal((ITEM_INFO_CLICK_TYPE.REPAIR, 9), m_Clicked);
        Assert.Null(Panel<ItemInfoPanel>());
    }

    [Fact]
    public void AConfigTemplateShowsRangesWithoutActionsOrCountdown()
    {
        var sword = Sword();
        sword.ExpireSec = Now + 100;
        Open(sword);
        // The template replaces the opened sword with configured values shown as ranges. It hides
        // the lock button, the use row and the countdown, even though the sword had an expiry.
        Manager<ItemManager>.Instance.ShowItemTemplate(1001);
        Assert.Equal(("铁剑", "剑", "20/50"), (Text("Obj_Main/Txt_Name"), Text("Txt_Type"), Text("Txt_Durable")));
        Assert.Equal(("+3~+7", "-2~+4", "+5"), (Text("Com_ItemAttributes/Obj_AttackPower/Txt_AttackPower"), Text("Com_ItemAttributes/Obj_Agility/Txt_Agility"), Text("Com_ItemAttributes/Obj_Hitrate/Txt_Hitrate")));
        Assert.False(Shown("Btn_Security") || Shown("Obj_EquipUse") || Shown("Obj_TimeCountDown"));
        Manager<ItemManager>.Instance.ShowItemTemplate(2001);
        Assert.Equal(("未知", "1/1", "登出消失 绑定道具 "), (Text("Txt_Type"), Text("Txt_Durable"), Text("Txt_Status")));
        Assert.False(Shown("Com_ItemAttributes"));
        // EXIT_ITEMINFO with null data is expected to close the panel.
        Manager<ItemManager>.Instance.OnEvent.Dispatch(ITEM_TYPE_EVENT.EXIT_ITEMINFO, null);
        Assert.Null(Panel<ItemInfoPanel>());
    }

    [Fact]
    public void AHiddenRowHidesItsText()
    {
        Open(Sword());
        var shield = Sword();
        (shield.Equip.AttackPower, shield.Equip.Agility, shield.Equip.DefencePower) = (0, 0, 8);
        Manager<ItemManager>.Instance.ShowItem(shield);
        // GetComponentsInChildren without includeInactive skips inactive objects, so only shown
        // rows are read. The refill must hide the 12 and 3 rows from the first sword, and the
        // template must bring them back.
        string[] Rows() => Host.Find("Com_ItemAttributes").GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text).ToArray();
        Assert.Equal(new[] { "8" }, Rows());
        Manager<ItemManager>.Instance.ShowItemTemplate(1001);
        Assert.Equal(new[] { "+3~+7", "-2~+4", "+5" }, Rows());
    }

    [Fact]
    public void ThePressOutsideClosesAfterEightFramesUnlessRefilled()
    {
        Open(Sword());
        // A press at (5000, 5000) lands outside the panel and starts a delayed close. The refill
        // after 8 frames cancels it, since the panel is still open 2 frames later.
        Host.MouseDown(0, new Vector3(5000, 5000));
        Frames(8);
        Manager<ItemManager>.Instance.ShowItem(Sword(10));
        Frames(2);
        Assert.NotNull(Panel<ItemInfoPanel>());
        // The next press outside closes the panel on the ninth frame rather than the eighth, and
        // only one hide callback runs in all.
        Manager<ItemManager>.Instance.OnEvent.Dispatch(ITEM_TYPE_EVENT.SHOW_ITEMINFO, new ItemInfoData { info = Sword(), _hidecallback = () => m_Hidden++ });
        Host.MouseDown(0, new Vector3(5000, 5000));
        Frames(8);
        Assert.NotNull(Panel<ItemInfoPanel>());
        Frames(1);
        Assert.Null(Panel<ItemInfoPanel>());
        Assert.Equal(1, m_Hidden);
    }

    [Fact]
    public void TheLockButtonAsksForACodeLocksOrOpensTheUnlock()
    {
        var sword = Sword();
        Open(sword);
        // With lockFlag still 0, the button opens the code panel as type 1 at index 0 instead of
        // sending a lock request.
        Host.Click("Btn_Security");
        Assert.Equal((1, 0), (Panel<SecurityCodePanel>().Type, Panel<SecurityCodePanel>().Index));
        Panel<SecurityCodePanel>().Close();
        PlayerDataHolder.Players["u1"].lockFlag = 1;
        Host.Click("Btn_Security");
        var lockMsg = m_Client.Received<Proto_CS_Lock>(LSSPROTO.LSSPROTO_SECURITY_FUNC);
        Assert.Equal(("上锁道具", 9, "u1"), (lockMsg.Type, lockMsg.Index, lockMsg.KUid));
        // The locked copy arrives in an item list push, and that push must swap the button sprite.
        // The next press then opens the code panel as type 0 for index 9 with Flag false.
        var locked = sword.Clone();
        locked.Locked = 1;
        m_Client.Send(LSSPROTO.LSSPROTO_ITEM_LIST_FUNC, new Proto_SC_ItemList { KUid = "u1", Items = { locked } });
        Assert.Equal("assets/res/art/ui/atlastex/common_moli/com_img_lock1.png", Host.Find("Btn_Security").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Host.Click("Btn_Security");
        Assert.Equal((0, 9, false), (Panel<SecurityCodePanel>().Type, Panel<SecurityCodePanel>().Index, Panel<SecurityCodePanel>().Flag));
    }

    [Theory]
    [InlineData(1001, 1, 0, false, 30, 50, "Btn_EquipMore Btn_EquipUse")]
    [InlineData(1001, 1, 3, false, 50, 50, "Btn_EquipDiscard Btn_Remove")]
    [InlineData(1001, 1, 0, false, 0, 0, "Btn_EquipDiscard Btn_EquipUse")]
    [InlineData(1001, 1, 0, true, 30, 50, "Btn_Appraisal Btn_EquipDiscard")]
    [InlineData(2001, 3, 1, false, 0, 0, "Btn_ItemMore Btn_Use")]
    [InlineData(2001, 1, 1, false, 0, 0, "Btn_ItemDiscard Btn_Use")]
    [InlineData(661377, 1, 1, false, 0, 0, "Btn_ItemMore Btn_Use")]
    [InlineData(2001, 3, 2, false, 0, 0, "Btn_ItemDiscard Btn_Split2")]
    [InlineData(2001, 1, 2, false, 0, 0, "Btn_ItemDiscard")]
    [InlineData(2001, 3, 1, true, 0, 0, "Btn_ItemAppraisal Btn_ItemDiscard")]
    public void BagActionsFollowTheItem(int id, int pile, int kind, bool unappraised, int min, int max, string shown)
    {
        // kind: 0/3 gear (3 worn, slot 3), 1 usable, 2 not usable
        var item = kind == 0 || kind == 3 ? Sword(kind == 3 ? 3 : 9, min, max) : ItemSlotTests.Item(id, pile, type: 40);
        // Expected buttons per case: worn gear at full durability gets discard and remove. Gear at
        // 0/0 loses the more button. Unappraised items get appraisal. A usable stack of 3 gets the
        // more menu while a single gets discard. Item 661377 gets the more menu even as a single.
        item.TypeUseFlag = kind == 1;
        if (unappraised) item.Flg = PROTO_ITEM_FLAG.PROTO_ITEM_FLAG_NONE;
        Open(item);
        string[] buttons = { "Btn_EquipMore", "Btn_EquipUse", "Btn_EquipDiscard", "Btn_Remove", "Btn_Appraisal", "Btn_ItemMore", "Btn_Use", "Btn_ItemDiscard", "Btn_Split2", "Btn_ItemAppraisal" };
        // Sorting ordinally makes the joined names comparable with the expected strings, whatever
        // order the array lists them in.
        Assert.Equal(shown, string.Join(" ", buttons.Where(Shown).OrderBy(b => b, StringComparer.Ordinal)));
        if (id == 661377)
        {
            // For 661377 the more menu also holds compound, which must report COMPOUND.
            Host.Click("Btn_ItemMore");
            Assert.True(Shown("Btn_ItemCompound"));
            Host.Click("Btn_ItemCompound");
            Assert.Equal(ITEM_INFO_CLICK_TYPE.COMPOUND, m_Clicked?.Item1);
        }
    }

    [Theory]
    [InlineData(ITEM_INFO_PANEL_TYPE.NONE, "")]
    [InlineData(ITEM_INFO_PANEL_TYPE.WAREHOUSE_PUTIN, "Btn_Putin")]
    [InlineData(ITEM_INFO_PANEL_TYPE.WAREHOUSE_TAKEOUT, "Btn_TakeOut")]
    public void OtherPanelTypesShowOnlyTheirButtonAndKeepTheLockHidden(ITEM_INFO_PANEL_TYPE type, string shown)
    {
        Open(Sword(), type);
        string[] buttons = { "Btn_EquipUse", "Btn_Use", "Btn_Putin", "Btn_TakeOut", "Btn_Security" };
        // Types other than BACKPACK show only their own button, and a later item list push must
        // not bring the lock button back.
        Assert.Equal(shown, string.Join(" ", buttons.Where(Shown)));
        m_Client.Send(LSSPROTO.LSSPROTO_ITEM_LIST_FUNC, new Proto_SC_ItemList { KUid = "u1", Items = { Sword() } });
        Assert.False(Shown("Btn_Security"));
    }

    [Fact]
    public void ARefillResetsRowsAndTheCountdown()
    {
        var plain = Sword();
        plain.Equip.AttackPower = 0;
        Open(plain);
        Assert.True(Shown("Btn_EquipUse"));
        var percent = Sword(9);
        (percent.Modify, percent.Equip.AttackPower, percent.Equip.Agility, percent.ExpireSec, percent.UseFlag) = (1, 115, 85, Now + 60, false);
        // With Modify 1 the stats are read against 100: 115 prints "+15%" and 85 prints "-15%".
        // UseFlag false hides the use button, and the attack row hidden for the first item comes
        // back.
        Manager<ItemManager>.Instance.ShowItem(percent);
        Assert.False(Shown("Btn_EquipUse"));
        Assert.Equal(("+15%", "-15%"), (Text("Com_ItemAttributes/Obj_AttackPower/Txt_AttackPower"), Text("Com_ItemAttributes/Obj_Agility/Txt_Agility")));
        Assert.True(Shown("Com_ItemAttributes/Obj_AttackPower"));
        var dated = Sword();
        // An ExpiredDate shows a fixed local date in yyyy-MM-dd HH:mm and replaces the 60-second
        // countdown from the previous item.
        dated.ExpiredDate = Now + 86400;
        Manager<ItemManager>.Instance.ShowItem(dated);
        Frames(40);
        string date = DateTimeOffset.FromUnixTimeSeconds(Now + 86400).LocalDateTime.ToString("yyyy-MM-dd HH:mm");
        Assert.Equal("到期时间：" + date, Text("Txt_RemainTime"));
    }
}
