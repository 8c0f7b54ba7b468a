/*
 * Drives the family panel through replies passed to Family and requests read back with SentFamily
 * as five fields. The type comes first; the other fields carry page, badge, target id, code or
 * memo, depending on the request. The tests cover paging the family list, searching and joining,
 * creating a family, the own-family page, the member page with operations that depend on rank,
 * reuse of list cells, the red dot, the trial boss and the brawl.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static ClientHarness;

public class FamilyTests : SocialFixture
{
    private const LSSPROTO FAMILY = LSSPROTO.LSSPROTO_FAMILY_FUNC, TRIAL = LSSPROTO.LSSPROTO_FAMILY_TRIAL_FUNC;

    /// <summary>
    /// Builds a member page with TotalPage 2 and TotalNum 40 fixed, NowNum taken from the row
    /// count, and each row's identity as given.
    /// </summary>
    private static Proto_SC_Family Members(int page, params (string name, string id, int identity)[] rows)
    {
        var m = new Proto_FamilyMember { NowPage = page, TotalPage = 2, NowNum = rows.Length, TotalNum = 40 };
        foreach (var r in rows) m.Info.Add(new Proto_FamilyMemberInfo { Name = r.name, Id = r.id, Identity = r.identity });
        return new Proto_SC_Family { Type = "成员信息", MemberInfo = m };
    }

    /// <summary>
    /// Returns the image's sprite name, which the tests compare against asset paths.
    /// </summary>
    private static string Sprite(string path) => Host.Find(path).GetComponent<Image>().sprite.name;

    [Fact]
    public void TheListOpensPagesOneRequestAtATimeSearchesAndJoins()
    {
        // Set before the list opens, this id makes the panel send a lookup for 77 and then reset
        // the id to "".
        Manager<FamilyManager>.Instance.LookFamilyId = "77";
        Family(List(1, 2, Fam("11"), Fam("12")));
        Assert.Equal(("公 会", "1/2", "会12"), (Panel<familyPanel>().m_Txt_Title.text, Text("Txt_ViewNum"), Text("GRoll_FamilyListScrollView/CellPrefab1/Txt_Name")));
        Assert.True(Active("Obj_FamilyList") && !Active("Obj_CurrFamily"));
        Assert.Equal(("查询家族信息", 0, "77", "", ""), SentFamily());
        Assert.Equal("", Manager<FamilyManager>.Instance.LookFamilyId);
        // Previous on page 1 sends nothing, and the first Next asks for page 2. The second Next is
        // ignored while that request has no reply, as NoneSent confirms.
        Host.Click("Btn_Previous");
        Host.Click("Btn_Next");
        Host.Click("Btn_Next");
        Assert.Equal(("家族列表", 2, "", "", ""), SentFamily());
        NoneSent(FAMILY);
        Family(List(2, 2, Fam("13")));
        // Page 2 of 2 holds one entry, so the second cell is hidden.
        Assert.Equal(("2/2", false), (Text("Txt_ViewNum"), Active("CellPrefab1")));
        Host.Click("Btn_Next");
        // Next on the last page sends nothing, while Previous still asks for page 1.
        NoneSent(FAMILY);
        Host.Click("Btn_Previous");
        Assert.Equal(("家族列表", 1, "", "", ""), SentFamily());

        Host.Click("Btn_Search");
        // An empty search id only shows a tip.
        Assert.Equal("工会编号不能为空", LastTip);
        Host.Type("ITxt_Search", "99");
        Host.Click("Btn_Search");
        Assert.Equal(("查询家族信息", 0, "99", "", ""), SentFamily());
        Family(new Proto_SC_Family { Type = "查询家族信息", OnlyFamilyInfo = Fam("99", 5) });
        Assert.Equal(("会99", "5", "3/30", "长99", "介绍99"), (Text("Txt_FamilyInfoName"), Text("Txt_FamilyInfoLevel"), Text("Txt_FamilyInfoPeople"), Text("Txt_FamilyInfoPresident"), Text("Txt_FamilyInfoMemo")));
        Assert.Equal("assets/res/art/ui/atlastex/family/img_2.png", Sprite("Img_FamilyInfoBadge"));
        Host.Click("Btn_FamilyInfoSubmit");
        // Joining sends the searched id 99 and closes the info window.
        Assert.Equal(("申请加入", 0, "99", "", ""), SentFamily());
        Assert.False(Active("Obj_FamilyInfoWin"));
        Host.Click("GRoll_FamilyListScrollView/CellPrefab0");
        // Cell 0 still shows the page-2 entry 会13, because the page-1 request above got no reply.
        Assert.Equal("会13", Text("Txt_FamilyInfoName"));
        Host.Click("Btn_Bg");
        Assert.False(Active("Obj_FamilyInfoWin"));
        Host.Click("Btn_JoinFamily");
        Assert.Equal("一键加入", SentFamily().Item1);
    }

    [Fact]
    public void CreatingChecksNameAndMemoThenSendsTheChosenBadge()
    {
        Family(List(1, 1, Fam("11")));
        Host.Click("Btn_CreateFamily");
        // The name is checked before the memo, so each missing field gives its own tip in turn.
        Host.Click("Btn_CreateFamilyConfirm");
        Assert.Equal("您未输入工会名", LastTip);
        Host.Type("ITxt_CreateNameInPut", "青龙");
        Host.Click("Btn_CreateFamilyConfirm");
        Assert.Equal("您未输入工会介绍", LastTip);
        Host.Type("ITxt_CreateFamilyMemo", "欢迎");
        Host.Click("Badge3");
        // Picking badge 3 turns off badge 1 and updates the preview. Create sends the badge in the
        // second field, followed by the name and the memo.
        Assert.Equal(("assets/res/art/ui/atlastex/family/img_3.png", false), (Sprite("Img_CreateFamilyBadge"), IsOn("Badge1")));
        Host.Click("Btn_CreateFamilyConfirm");
        Assert.Equal(("创建家族", 3, "青龙", "欢迎", ""), SentFamily());
        Assert.False(Active("Obj_CreateWin"));
    }

    [Fact]
    public void TheOwnFamilyPageShowsTheRankAndSendsItsActions()
    {
        Join(4);
        Family(List(1, 1, Fam("11")));
        // After Join(4), the list reply shows the right-hand list instead of the full family list.
        Assert.True(Active("Obj_RightList") && !Active("Obj_FamilyList"));
        Assert.Equal("会11", Text("GRoll_RightFamilyList/CellPrefab0/Txt_Name"));
        Tab("Tran_LeftTogGroup", 1);
        // The second left tab asks for the own family's info.
        Assert.Equal(("家族信息", 0, "", "", ""), SentFamily());
        var self = new Proto_FamilySelfInfo { FamilyName = "龙门", Id = "11", Maxnum = 40, Num = 12, Identity = 4, Status = 1, Badge = 3, Memo = "旧" };
        Family(new Proto_SC_Family { Type = "家族信息", SelfInfo = self });
        Assert.Equal(("ID:11", "12/40", "会长", "旧"), (Text("Txt_SelfFamilyID"), Text("Txt_SelfFamilyPeopleNum"), Text("Txt_SelfFamilyJob"), Host.Find("ITxt_SelfFamilyMemo").GetComponent<TMPro.TMP_InputField>().text));
        // For identity 4 with status 1, recruit and quit are hidden, and stop-recruit and dissolve
        // are shown.
        Assert.Equal((false, true, false, true), (Active("Btn_SelfFamilyRecruit"), Active("Btn_SelfFamilyStopRecruit"), Active("Btn_SelfFamilyQuit"), Active("Btn_SelfFamilyDissolve")));
        Host.Click("Btn_SelfFamilyStopRecruit");
        Assert.Equal("停止招募", SentFamily().Item1);
        Host.Type("ITxt_SelfFamilyMemo", "");
        // An empty memo is stopped with a tip and no request.
        Host.Click("Btn_SelfFamilyChangeMemo");
        Assert.Equal("工会介绍不能为空", LastTip);
        Host.Type("ITxt_SelfFamilyMemo", "新");
        Host.Click("Btn_SelfFamilyChangeMemo");
        // The new memo travels in the fifth field.
        Assert.Equal(("修改工会介绍", 0, "", "", "新"), SentFamily());
        Host.Click("Btn_Extend");
        Assert.Equal("扩建人数", SentFamily().Item1);
        self.Maxnum = 50;
        Family(new Proto_SC_Family { Type = "家族信息", SelfInfo = self });
        Host.Click("Btn_Extend");
        // At Maxnum 50 the extend button only shows the cap tip, while at 40 it sent the request.
        Assert.Equal("当前已达工会人数上限，无法再扩建", LastTip);

        Host.Click("Btn_SelfFamilyDissolve");
        Assert.Equal(("温馨提示", "您是否解散工会？"), (Text("messageCodePanel/Txt_Title"), Text("Txt_Content")));
        Host.Click("Btn_GetCode");
        // "Get code" asks for a message code for u1 of type JSGH. Confirm then sends the typed
        // code in the fourth field.
        var code = Sent<Proto_CS_MessageCode>(LSSPROTO.LSSPROTO_MESSAGE_CODE_FUNC);
        Assert.Equal(("u1", (int)MessageCode.JSGH), (code.Uid, code.Code));
        Host.Type("ITxt_Code", "8888");
        Confirm();
        Assert.Equal(("解散工会", 0, "", "8888", ""), SentFamily());

        self.Identity = 1;
        Family(new Proto_SC_Family { Type = "家族信息", SelfInfo = self });
        // At identity 1, recruit and extend are hidden and quit is shown.
        Assert.Equal((false, true, false), (Active("Btn_SelfFamilyRecruit"), Active("Btn_SelfFamilyQuit"), Active("Btn_Extend")));
        Host.Click("Btn_SelfFamilyQuit");
        Assert.Equal("您是否退出工会？", Text("Txt_Content"));
        Confirm();
        Assert.Equal("退出工会", SentFamily().Item1);
    }

    [Fact]
    public void TheMemberPageCountsAndThePresidentActsOnAMember()
    {
        Join(4);
        Family(List(1, 1, Fam("11")));
        Tab("Tran_LeftTogGroup", 2);
        Assert.Equal(("成员列表", 1, "", "", ""), SentFamily());
        Family(Members(1, ("甲", "u1", 4), ("丙", "u3", 1)));
        // The people count shows NowNum/TotalNum, 2/40, and identity 1 shows as 成员.
        Assert.Equal(("1/2", "当前工会人数:<color=#5D4E40>2/40</color>", "成员"), (Text("Txt_FamilyMemberPage"), Text("Txt_FamilyMemberPlayerNum"), Text("GRoll_FamilyMemberScrollView/CellPrefab1/Txt_Job")));
        Host.Click("GRoll_FamilyMemberScrollView/CellPrefab0");
        // Clicking the player's own row, u1, opens no operations.
        Assert.False(Active("Obj_Operation"));
        Host.Click("GRoll_FamilyMemberScrollView/CellPrefab1");
        Host.Click("Obj_President/Btn_Transfer");
        Host.Type("ITxt_Code", "1234");
        Confirm();
        // The transfer request carries the selected member u3 and the typed code.
        Assert.Equal(("转移会长", 0, "u3", "1234", ""), SentFamily());
        // Clicking the own row and then u3 brings the operations back for u3 before the kick.
        Host.Click("GRoll_FamilyMemberScrollView/CellPrefab0");
        Host.Click("GRoll_FamilyMemberScrollView/CellPrefab1");
        Host.Click("Obj_President/Btn_Kick");
        // The kick confirmation names the member, and the operation set closes before confirming.
        Assert.Equal(("您是否把【丙】玩家踢出工会？", "踢 出", false), (Text("Txt_Content"), Text("Txt_Confirm"), Active("Obj_Operation")));
        Confirm();
        Assert.Equal(("踢出工会", 0, "u3", "", ""), SentFamily());
        Host.Click("Btn_FamilyMemberNext");
        // The member Next button asks for member page 2.
        Assert.Equal(("成员列表", 2, "", "", ""), SentFamily());
    }

    /// <summary>
    /// Operations appear only when the own rank, 2 to 4, is above the member's identity, and each
    /// rank has its own set. Equal ranks, and rank 1 facing identity 0, show none.
    /// </summary>
    [Theory]
    [InlineData(4, 3, "Obj_President", "Btn_Deputy", "设为副会长")]
    [InlineData(4, 4, null, null, null)]
    [InlineData(3, 2, "Obj_VicePresident", "Btn_Core", "设为骨干")]
    [InlineData(3, 1, "Obj_VicePresident", "Btn_Member", "审核成员")]
    [InlineData(3, 3, null, null, null)]
    [InlineData(2, 1, "Obj_Backbone", "Btn_Kick", "踢出工会")]
    [InlineData(2, 2, null, null, null)]
    [InlineData(1, 0, null, null, null)]
    public void TheOperationsOfferedFollowOwnRank(int job, int identity, string set, string button, string request)
    {
        Join(job);
        Family(List(1, 1, Fam("11")));
        Tab("Tran_LeftTogGroup", 2);
        SentFamily();
        Family(Members(1, ("乙", "u9", identity)));
        Host.Click("GRoll_FamilyMemberScrollView/CellPrefab0");
        // Exactly the expected set is active; when set is null, all three are hidden.
        foreach (string s in new[] { "Obj_President", "Obj_VicePresident", "Obj_Backbone" }) Assert.Equal(s == set, Active(s));
        if (set == null) return;
        Host.Click(set + "/" + button);
        Confirm();
        var sent = SentFamily();
        // The confirmed request carries the member's uid u9 in the third field.
        Assert.Equal((request, "u9"), (sent.Item1, sent.Item3));
    }

    [Fact]
    public void ReusedRowsActOnlyForTheirCurrentEntry()
    {
        Join(4);
        Family(List(1, 2, Fam("11"), Fam("12")));
        Host.Click("GRoll_RightFamilyList/CellPrefab0");
        Host.Click("GRoll_RightFamilyList/CellPrefab1");
        // Selecting cell 1 shows 会12 and turns cell 0's toggle off.
        Assert.Equal(("会12", false), (Text("Txt_FamilyInfoName"), IsOn("GRoll_RightFamilyList/CellPrefab0")));
        Tab("Tran_LeftTogGroup", 2);
        Family(Members(1, ("丙", "u3", 1)));
        Family(Members(2, ("甲", "u1", 4)));
        // Cell 0 now holds page 2's own row, u1, so it must act for u1 and open no operations, not
        // act for the earlier u3.
        Host.Click("GRoll_FamilyMemberScrollView/CellPrefab0");
        Assert.False(Active("Obj_Operation"));
    }

    [Fact]
    public void FamilyActivitiesOpenTheTrialBossAndTheBrawlAndTheMemberTabShowsItsDot()
    {
        Join(1);
        // A family red point with subtype 1 lights the dot on the third left tab, and a later one
        // with status false clears it.
        Reply(LSSPROTO.LSSPROTO_RED_POINT_FUNC, new Proto_SC_RedPoint { KUid = "u1", Type = PROTO_REDPOINT_TYPE.PROTO_REDPOINT_TYPE_FAMILY, Dots = { new Proto_RedPointData { Subtype = 1, Status = true } } });
        Family(List(1, 1, Fam("11")));
        GameObject dot = Host.Find("Tran_LeftTogGroup").transform.GetChild(2).Find("Obj_dot").gameObject;
        Assert.True(dot.activeSelf);
        Reply(LSSPROTO.LSSPROTO_RED_POINT_FUNC, new Proto_SC_RedPoint { KUid = "u1", Type = PROTO_REDPOINT_TYPE.PROTO_REDPOINT_TYPE_FAMILY, Dots = { new Proto_RedPointData { Subtype = 1 } } });
        Assert.False(dot.activeSelf);

        Tab("Tran_LeftTogGroup", 3);
        Assert.Equal(("工会试炼", "每日挑战试炼首领"), (Text("ActivityTemplate1/Txt_Title"), Text("ActivityTemplate1/Txt_Message")));
        Host.Click("ActivityTemplate2/Btn_Detail");
        Assert.Equal(("工会大乱斗", "进入大乱斗场地，与其他工会成员对战。"), (Text("ActivityTips/Txt_Title"), Text("ActivityTips/Txt_Message")));
        Host.Click("ActivityTips/Btn_Close");
        Host.Click("ActivityTemplate1/Btn_Submit");
        Assert.Equal("获取数据", Sent<Proto_CS_FamilyTrial>(TRIAL).Type);
        // With Left 0 and Limit 3, the button reads 挑战（3/3）, and submitting only gives the
        // not-enough-attempts tip.
        Reply(TRIAL, new Proto_SC_FamilyTrial { Boss = 2, Left = 0, Limit = 3 });
        Assert.Equal(("火焰龙", "挑战（3/3）", "assets/res/character/100302.png"), (Text("Txt_BossName"), Text("Btn_BossSubmit/Title"), Sprite("Img_Model")));
        Host.Click("Btn_BossSubmit");
        Assert.Equal("挑战次数不足", LastTip);
        Host.Click("Btn_ConfirmClose");
        // Both the close button and the background hide the confirm window.
        Assert.False(Active("Obj_Confire"));
        Reply(TRIAL, new Proto_SC_FamilyTrial { Boss = 2, Left = 0, Limit = 3 });
        Host.Click("Btn_ConfirmBg");
        Assert.False(Active("Obj_Confire"));
        Reply(TRIAL, new Proto_SC_FamilyTrial { Boss = 1, Left = 2, Limit = 3 });
        // With attempts left, submitting sends the start request and closes the family panel.
        Host.Click("Btn_BossSubmit");
        Assert.Equal("开始挑战", Sent<Proto_CS_FamilyTrial>(TRIAL).Type);
        Assert.Null(Panel<familyPanel>());

        // The panel was closed by the challenge, so the list reply and tab click reopen it for the
        // brawl.
        Family(List(1, 1, Fam("11")));
        Tab("Tran_LeftTogGroup", 3);
        Host.Click("ActivityTemplate2/Btn_Submit");
        Assert.Equal(("确定进入大乱斗？", "进入大乱斗"), (Text("Txt_Content"), Text("MessageBoxPanel/Txt_Title")));
        Confirm();
        // The brawl request is sent with an empty type once the confirmation is accepted, and the
        // panel closes.
        Assert.Equal("", Sent<Proto_CS_FamilyBrawl>(LSSPROTO.LSSPROTO_FAMILY_BRAWL_FUNC).Type);
        Assert.Null(Panel<familyPanel>());
    }
}
