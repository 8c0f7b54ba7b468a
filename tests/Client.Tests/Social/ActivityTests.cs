/*
 * Exercises the activity hub and the five-blessing wheel through the social fixture's Reply, Sent
 * and NoneSent helpers. A list reply builds the tab row without opening the panel, and any page
 * reply then opens it on that page. Tab clicks and character switches send requests carrying type,
 * uid and id. The wheel tests pin the server time to check the countdown text, then check the spin
 * animation and the lock that blocks repeated draws.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static ClientHarness;

public class ActivityTests : SocialFixture
{
    private const LSSPROTO ACT = LSSPROTO.LSSPROTO_ACTIVITY_FUNC, FIVE = LSSPROTO.LSSPROTO_FIVE_BLESSING_FUNC;

    /// <summary>
    /// The award items have UseFlag set, and each name is derived from its id.
    /// </summary>
    private static Proto_AwardData Award(int id, int count) => new Proto_AwardData { Item = new Proto_ItemData { Id = id, Name = "item" + id, UseFlag = true }, Count = count };

    /// <summary>
    /// Every reply targets u1 and carries the type plus "说明" as tips; the detail buttons later show
    /// this text.
    /// </summary>
    private static Proto_SC_Activity Act(string type) => new Proto_SC_Activity { Type = type, KUid = "u1", Tips = type + "说明" };

    private (string, string, int) SentActivity()
    {
        var m = Sent<Proto_CS_Activity>(ACT);
        return (m.Type, m.Uid, m.Id);
    }

    private void OpenHub(string page)
    {
        var list = Act("活动列表");
        list.Titles.Add(new Proto_ActivityTitleData { Id = 1, Name = "在线奖励" });
        list.Titles.Add(new Proto_ActivityTitleData { Id = 2, Name = "每日签到" });
        Reply(ACT, list);
        Assert.Null(Panel<ActivityPanel>());
        // The list reply alone leaves the panel closed; this page reply is what opens it.
        Reply(ACT, Act(page));
    }

    [Fact]
    public void TheHubBuildsTabsAsksForPagesAndShowsEachReply()
    {
        // A red point for activity id 2 arrives before the hub opens, so the second tab shows a
        // dot and the first does not.
        Reply(LSSPROTO.LSSPROTO_RED_POINT_FUNC, new Proto_SC_RedPoint { KUid = "u1", Type = PROTO_REDPOINT_TYPE.PROTO_REDPOINT_TYPE_ACTIVITY, Dots = { new Proto_RedPointData { Id = 2, Status = true } } });
        OpenHub("累计在线奖励");
        Assert.Equal(("在线领奖", true), (Panel<ActivityPanel>().m_Txt_Title.text, Active("Com_OnlineRewards")));
        // A panel opened from replies sends no request of its own.
        NoneSent(ACT);
        Transform tab = Host.Find("URollv_Page/content").transform.GetChild(1);
        Assert.Equal(("每日签到", true, false), (tab.Find("Txt_Name").GetComponent<TMPro.TMP_Text>().text, tab.Find("Obj_dot").gameObject.activeSelf, tab.parent.GetChild(0).Find("Obj_dot").gameObject.activeSelf));
        Tab("URollv_Page/content", 1);
        // A tab click sends the page request for u1 with that tab's id, 2.
        Assert.Equal(("活动信息", "u1", 2), SentActivity());
        Reply(ACT, Act("每日签到"));
        Assert.Equal(("每日签到", false, true), (Panel<ActivityPanel>().m_Txt_Title.text, Active("Com_OnlineRewards"), Active("Com_SignIn")));

        var pool = Act("奖池信息");
        pool.PoolInfo.Add(Award(2001, 3));
        // The pool reply fills the jackpot list while the sign-in page stays active behind it.
        Reply(ACT, pool);
        Assert.Equal(("3", true), (Text("URollv_List/content/Com_Item/Txt_Num"), Active("Com_SignIn")));
        Host.Click("ActivityJackpotPanel/Btn_Close");
        Reply(ACT, Act("夺宝行动"));
        var exchange = Act("夺宝行动兑换信息");
        (exchange.MaxPetKey, exchange.GetPetKey) = (10, 3);
        exchange.Shop.Add(5, 2);
        Reply(ACT, exchange);
        var draw = Act("夺宝行动抽中奖励");
        draw.DrawInfos.Add(Award(2002, 1));
        Reply(ACT, draw);
        Com_TreasureHunt hunt = Panel<ActivityPanel>().m_Com_TreasureHunt;
        Assert.Equal(("3/10", 2, 2002, "夺宝行动"), (Text("Txt_PetKey"), hunt.Shop[5], hunt.Draws[0].Item.Id, Panel<ActivityPanel>().m_Txt_Title.text));
        Host.Click("Com_TreasureHunt/Btn_Detail");
        Assert.Equal("夺宝行动抽中奖励说明", Text("Com_ActivityTips/Txt_Message"));
        Host.Click("Com_ActivityTips/Btn_Bg");
        Assert.False(Active("Com_ActivityTips"));

        Host.Click("Com_Mulit/Player_1");
        // Switching to u2 asks again for the list with id 0.
        Assert.Equal(("活动列表", "u2", 0), SentActivity());
    }

    [Fact]
    public void EachPageReplyShowsOnlyItsPageUnderItsTitle()
    {
        OpenHub("月卡");
        var pages = new (string type, string page, string title)[]
        {
            ("累计在线奖励", "Com_OnlineRewards", "在线领奖"), ("练级达人奖励", "Com_LevelingUp", "等级福利"), ("CDKey兑换", "Com_Cdkey", "CDKey兑换"),
            ("每日签到", "Com_SignIn", "每日签到"), ("分享活动", "Com_Share", "分 享"), ("璀璨宝箱信息", "Com_BrightChest", "璀璨宝箱"),
            ("璀璨宝箱抽奖", "Com_BrightChest", "璀璨宝箱"), ("水晶宝箱信息", "Com_CrystalChest", "水晶宝箱"), ("水晶宝箱抽奖", "Com_CrystalChest", "水晶宝箱"),
            ("至尊特权", "Com_SupremeCard", "畅玩卡"), ("首充奖励", "Com_FirstRecharge", "首充奖励"), ("累充活动", "Com_AccumulatedRecharge", "累计充值"),
            ("萌子理财", "Com_FinancialProducts", "萌子理财计划"), ("夺宝行动", "Com_TreasureHunt", "夺宝行动"), ("新春签到", "Com_NewyearSignIn", "新春签到"), ("月卡", "Com_MonthCard", "月 卡")
        };
        // Starts as the month card because OpenHub opened that page.
        string last = "Com_MonthCard";
        foreach (var (type, page, title) in pages)
        {
            var reply = Act(type);
            (reply.ActivityId, reply.Status) = (9, 1);
            Reply(ACT, reply);
            // Waits frames until the page and title match. Then the previous page must be hidden
            // unless both types share it, as the chest info and draw replies do.
            Assert.True(Engine.RunUntil(() => Active(page) && Panel<ActivityPanel>().m_Txt_Title.text == title), type);
            Assert.True(page == last || !Active(last), type);
            last = page;
        }
        Com_FirstRecharge first = Panel<ActivityPanel>().m_Com_FirstRecharge;
        // The first-recharge page keeps the uid, ActivityId 9 and Status 1 from its reply.
        Assert.Equal(("u1", 9, 1), (first.Uid, first.ActivityId, first.Status));
        Host.Click("Com_MonthCard/Btn_Detail");
        Assert.Equal("月卡说明", Text("Com_ActivityTips/Txt_Message"));
    }

    private static Proto_SC_FiveCharDraw Wheel(string type, int end = 0, int drawIndex = 0)
    {
        // Ten pool slots, slot i holding item 2001+i with count i+1, plus three wish items and one
        // drawn award with count 4.
        var wheel = new Proto_SC_FiveCharDraw { Type = type, EndTime = end, DrawIndex = drawIndex, DrawInfos = { Award(2004, 4) } };
        for (int i = 0; i < 10; i++) wheel.LeftPools.Add(Award(2001 + i, i + 1));
        for (int i = 0; i < 3; i++) wheel.WishLists.Add(Award(3001 + i, 1));
        return wheel;
    }

    private string SentWheel(int id = 0)
    {
        var m = Sent<Proto_CS_FiveBlessing>(FIVE);
        Assert.Equal(id, m.Id);
        return m.Type + "/" + m.Uid;
    }

    [Fact]
    public void TheWheelCountsDownSpinsToTheDrawnSlotAndTakesAWish()
    {
        Reply(LSSPROTO.LSSPROTO_SERVER_TIME_FUNC, new Proto_SC_ServerTime { Time = 1000 });
        // Ends 90061 + 20 s after server time 1000: 1 day, 1 h, 1 min, 21 s, shown as 01天01时01分.
        // After 25 s, 90056 s remain, which is 1 day, 1 h, 0 min, so the text drops to 00分.
        Reply(FIVE, Wheel("活动信息", 1000 + 90061 + 20));
        Assert.Equal(("新春集五福", "活动剩余时间：<color=#DDDF06>01天01时01分</color>", "4"), (Panel<FiveBlessingPanel>().m_Txt_Title.text, Text("Txt_Time"), Text("Com_Item4/Txt_Num")));
        Engine.RunFrames(25, 1f);
        Assert.Equal("活动剩余时间：<color=#DDDF06>01天01时00分</color>", Text("Txt_Time"));
        Host.Click("Com_Item2");
        Assert.NotNull(Panel<ItemInfoPanel>());

        Host.Click("Btn_FiveBlessing");
        Assert.Equal("抽奖1次/u1", SentWheel());
        Reply(FIVE, Wheel("新春福运转盘抽中奖励", 1000 + 90061, 3));
        // The draw list stays hidden while the wheel spins to index 3.
        Assert.False(Active("Obj_DrawList"));
        Transform wheel = Host.Find("Obj_Rotation").transform;
        float turned = 0, z = wheel.localEulerAngles.z;
        // Sums the shortest per-frame angle change over 45 frames, so wrapping past 360° is not
        // lost.
        for (int i = 0; i < 45; i++)
        {
            Frames(1);
            turned += Mathf.Abs(Mathf.DeltaAngle(z, wheel.localEulerAngles.z));
            z = wheel.localEulerAngles.z;
        }
        Assert.True(turned > 1800, "the wheel turned " + turned);
        // Normalises the final angle into 0–360 before the range check of 241.8° to 293.9°.
        z = (z + 360f) % 360f;
        Assert.InRange(z, 360f - 118.2f, 360f - 66.1f);
        Assert.Equal("4", Text("content/Com_DrawListItem/Txt_Num"));
        Host.Click("Btn_DrawListClose");

        Host.Click("Btn_WishList");
        Host.SetToggle("GRoll_WishItemScrollView/CellPrefab2", true);
        // Turning on the third wish cell leaves the other two off.
        Assert.Equal(new[] { false, false, true }, Enumerable.Range(0, 3).Select(i => Host.Find("GRoll_WishItemScrollView/CellPrefab" + i).GetComponent<CustomToggle>().isOn));
        Host.Click("Btn_WishSubmit");
        // Submitting sends the change-wish request with id 3 and closes the wish list.
        Assert.Equal("更换心愿/u1", SentWheel(3));
        Assert.False(Active("Obj_WishList"));
        Host.Click("Btn_Detail");
        Assert.StartsWith("新春福运转盘", Text("Com_ActivityTips/Txt_Message"));
        Host.Click("Com_Mulit/Player_1");
        Assert.Equal("活动信息/u2", SentWheel());
    }

    [Fact]
    public void TheSpinStaysLockedUntilTheResultShowsOrTheDrawFails()
    {
        Reply(FIVE, Wheel("活动信息", 5000));
        // While the request is pending, a second click sends nothing, and the failure reply
        // unlocks the button.
        Host.Click("Btn_FiveBlessing");
        SentWheel();
        Host.Click("Btn_FiveBlessing");
        NoneSent(FIVE);
        Reply(FIVE, Wheel("新春福运转盘失败"));
        Host.Click("Btn_FiveBlessing");
        SentWheel();
        // After a result with DrawIndex 10 and 90 frames, the button stays locked and no draw list
        // shows. A result with index 0 keeps it locked during the spin and unlocks it 90 frames
        // later.
        Reply(FIVE, Wheel("新春福运转盘抽中奖励", 5000, 10));
        Frames(90);
        Host.Click("Btn_FiveBlessing");
        NoneSent(FIVE);
        Assert.False(Active("Obj_DrawList"));
        Reply(FIVE, Wheel("新春福运转盘抽中奖励", 5000, 0));
        Host.Click("Btn_FiveBlessing");
        NoneSent(FIVE);
        Frames(90);
        Host.Click("Btn_FiveBlessing");
        SentWheel();
    }
}
