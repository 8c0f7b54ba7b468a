/*
 * Exercises the skill page. Magic and Tech build skill and technique records, and Show sends them
 * in u1's character info with a skill limit and opens the page for u1. The tests then click skills
 * and techniques, reading texts, active flags and sent requests. They cover selection, using a
 * technique, adding a slot, the learn entry, and counts where a skill takes more than one slot.
 */
using UnityEngine;
using Xunit;
using static ClientHarness;
using T = TECH_FIELD;

public class SkillPageTests : CharacterFixture
{
    private static Proto_MagicData Magic(int index, int skillId, int slots, params Proto_TechData[] techs) =>
        new Proto_MagicData { Index = index, UseFlag = 1, SkillId = skillId, Name = "skill" + skillId, Level = 3, Exp = 30, NextExp = 120, RequireSlot = slots, Techs = { techs } };

    /// <summary>
    /// Field is a flag set cast to int, so one tech can be both normal-map and battle.
    /// </summary>
    private static Proto_TechData Tech(int index, T field, bool use) => new Proto_TechData { Index = index, Name = "tech" + index, Memo = "memo" + index, Field = (int)field, Use = use };

    private Com_SkillPanel Show(int limit, params Proto_MagicData[] magics)
    {
        SendInfo(Info("u1", 30, 13, limit, magics));
        var page = View(new Com_SkillPanel());
        page.ShowSkillPanel("u1");
        return page;
    }

    private static bool Active(string path) => Host.Find(path).activeSelf;

    [Fact]
    public void SkillPageShowsSkillsTechsAndSendsItsRequests()
    {
        // The two skills take 1 + 2 of 5 slots, shown as 3/5; the first skill starts selected, its
        // first tech's memo is shown and the slider reads 30/120 = 0.25.
        var page = Show(5, Magic(0, 223, 1, Tech(0, T.NORMALMAP | T.BATTLE, true), Tech(1, T.BATTLE, true)), Magic(1, 5, 2, Tech(0, T.NORMALMAP, false)));
        Assert.Equal(("魔术师", "3/5", "Lv.3", "30/120", "memo0", 0.25f), (Text("Txt_Job"), Text("Txt_SkillNum"), Text("Txt_Level"), Text("Txt_SkillEXPValue"), Text("Txt_SkillDescribe"), page.m_USld_SkillEXPSlider.value));
        Assert.True(Active("Com_Skill1/Obj_Select") && Active("Com_Skill16/Obj_Add") && Active("Btn_Add") && Active("Btn_UseSkillBtn") && Active("URollv_Tech"));
        Assert.False(Active("Com_Skill3") || Active("Com_Tech3"));

        // Selecting the second skill, whose only tech has use false, shows that tech locked and
        // hides the use button.
        Host.Click("Com_Skill2");
        Assert.True(Active("Obj_NoSkillText") && Active("Com_Tech1/Obj_Lock"));
        Assert.False(Active("Btn_UseSkillBtn") || Active("Com_Skill1/Obj_Select"));
        Host.Click("Com_Skill1");
        Host.Click("Com_Tech2");
        Assert.Equal("memo1", Text("Txt_SkillDescribe"));
        // Pressing use on the second tech sends nothing; only after picking the first tech does a
        // single use request go out, for magic 0, tech 0.
        Host.Click("Btn_UseSkillBtn");
        Host.Click("Com_Tech1");
        Host.Click("Btn_UseSkillBtn");
        var use = Sent<Proto_CS_UseTech>(LSSPROTO.LSSPROTO_USE_TECH_FUNC);
        Assert.Equal((0, 0), (use.MagicIndex, use.TechIndex));
        Assert.Single(m_Client.Server.Received.FindAll(f => f.Code == (int)LSSPROTO.LSSPROTO_USE_TECH_FUNC));

        Host.Click("Btn_Add");
        Assert.Equal("新增技能栏", Sent<Proto_CS_PlayerSkills>(LSSPROTO.LSSPROTO_PLAYER_SKILL_FUNC).Type);
        Host.Click("Com_Skill16");
        Assert.NotNull(Panel<SkillLearnPanel>());

        // A new record at index 2 with limit 6 appears after RefreshSkill: 4 of 6 slots and a
        // third skill entry.
        SendInfo(Info("u1", 30, 13, 6, Magic(2, 7, 1, Tech(0, T.NORMALMAP, true))));
        page.RefreshSkill();
        Assert.Equal("4/6", Text("Txt_SkillNum"));
        Assert.True(Active("Com_Skill3"));
    }

    [Fact]
    public void ASkillWithoutItsFirstTechStillShowsThePage()
    {
        // With only tech index 1, the first tech entry is hidden and the description stays empty
        // until the second tech is clicked.
        Show(5, Magic(0, 5, 2, Tech(1, T.BATTLE, true)));
        Assert.Equal(("魔术师", "2/5", ""), (Text("Txt_Job"), Text("Txt_SkillNum"), Text("Txt_SkillDescribe")));
        Assert.False(Active("Com_Tech1"));
        Host.Click("Com_Tech2");
        Assert.Equal("memo1", Text("Txt_SkillDescribe"));
    }

    [Fact]
    public void CountIsTheSlotsTheSkillsTakeAndTheLearnEntryNeedsRoomOutsideBattle()
    {
        // 1 + 2 slots fill the limit of 3, so the learn entry hides; PlayerDataSkillUpdate keeps
        // the same count.
        var page = Show(3, Magic(0, 5, 1, Tech(0, T.BATTLE, true)), Magic(1, 6, 2, Tech(0, T.BATTLE, true)));
        Assert.Equal("3/3", Text("Txt_SkillNum"));
        Assert.False(Active("Com_Skill16"));
        page.PlayerDataSkillUpdate();
        Assert.Equal("3/3", Text("Txt_SkillNum"));

        // Raising the limit to 15 shows the learn entry but not the add button, and being in
        // battle hides the entry again.
        SendInfo(Info("u1", 30, 13, 15));
        page.RefreshSkill();
        Assert.Equal("3/15", Text("Txt_SkillNum"));
        Assert.True(Active("Com_Skill16"));
        Assert.False(Active("Btn_Add"));
        BattleDataHolder.IsInBattle = true;
        page.RefreshSkill();
        Assert.False(Active("Com_Skill16"));

        // Blanking both magic records leaves no skill to show: level and experience fall to zero
        // and the no-skill text appears.
        for (int i = 0; i < 2; i++) PlayerDataHolder.GetMagicDatasFromUid("u1")[i] = new MagicData();
        page.RefreshSkill();
        Assert.Equal(("Lv.0", "0/0"), (Text("Txt_Level"), Text("Txt_SkillEXPValue")));
        Assert.True(Active("Obj_NoSkillText"));
    }
}
