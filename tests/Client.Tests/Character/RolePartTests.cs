using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static ClientHarness;

public class RolePartTests : CharacterFixture
{
    [Fact]
    public void BuildSchemeTabHighlightsAndRenamesThroughTheNameBox()
    {
        var scheme = View(new Com_Scheme());
        scheme.SetName("方案一", 2, "u1");
        scheme.SetHighLight(true);
        Assert.NotNull(scheme.Button);
        Assert.True(scheme.m_Obj_SelectScheme.activeSelf && scheme.m_Btn_ChangeName.gameObject.activeSelf);
        Assert.False(scheme.m_Txt_UnSchemeName.gameObject.activeSelf);
        Host.Click("Btn_ChangeName");
        Assert.Equal(("方案名称", "请输入方案名称"), (Text("ChangeNamePanel/Txt_Title"), Text("Input_Name/placeholder")));
        Host.Type("Input_Name", "攻击流");
        Host.Click("ChangeNamePanel/Btn_Confirm");
        var sent = Sent<Proto_CS_ChangeBPName>(LSSPROTO.LSSPROTO_CHANGE_BPNAME_FUNC);
        Assert.Equal(("u1", 2, "攻击流"), (sent.KUid, sent.Index, sent.Name));
        Assert.Null(Panel<ChangeNamePanel>());
        scheme.ReshreshName("攻击流");
        scheme.SetHighLight(false);
        Assert.Equal("攻击流", Text("Txt_UnSchemeName"));
        Assert.False(scheme.m_Btn_ChangeName.gameObject.activeSelf);
    }

    [Fact]
    public void JobSchemeEntriesShowReportUnlockAndDelete()
    {
        var list = new List<Proto_SwitchJob> { new Proto_SwitchJob { Jbid = 11, Index = 7, Del = true }, new Proto_SwitchJob { Jbid = 1, Index = 8 } };
        var clicked = (0, 0);
        var jobs = new Com_SwitchJob[3];
        for (int i = 0; i < 3; i++)
        {
            jobs[i] = View(new Com_SwitchJob(), "Job" + i);
            jobs[i].SetData("u1", i, list, 8, (id, index) => clicked = (id, index));
        }
        Assert.Equal(("剑士", "游民"), (Text("Job0/Txt_Name"), Text("Job1/Txt_Name")));
        Assert.EndsWith("job_flg_11.png", jobs[0].m_Img_JobFlg.sprite.name);
        Assert.Null(jobs[1].m_Img_JobFlg.sprite);
        Assert.True(jobs[0].m_Btn_Delete.gameObject.activeSelf && jobs[1].m_Img_Curr.gameObject.activeSelf && jobs[2].m_Obj_Lock.activeSelf);
        Assert.False(jobs[1].m_Btn_Delete.gameObject.activeSelf || jobs[0].m_Img_Curr.gameObject.activeSelf || jobs[2].m_Obj_Info.activeSelf);

        Host.Click("Job0/Btn_Selected");
        Assert.Equal((7, 0), clicked);
        Host.Click("Job0/Btn_Delete");
        Assert.StartsWith("您是否删除第1个剑士职业", Text("MessageBoxPanel/Txt_Content"));
        Host.Click("MessageBoxPanel/Btn_Confirm");
        var delete = Sent<Proto_CS_ChangeJob>(LSSPROTO.LSSPROTO_CHANGE_JOB_FUNC);
        Assert.Equal(("删除职业", "u1", 7), (delete.Type, delete.KUid, delete.Index));
        jobs[1].m_Btn_Delete.onClick.Invoke();
        Assert.Equal("默认职业方案不可以删除哦！", LastTip);
        Host.Click("Job2/Btn_Lock");
        var unlock = Sent<Proto_CS_ChangeJob>(LSSPROTO.LSSPROTO_CHANGE_JOB_FUNC);
        Assert.Equal(("开通储存", "u1", -1), (unlock.Type, unlock.KUid, unlock.Index));
        jobs[2].ShowSelected(true);
        Assert.True(jobs[2].m_Img_Selected.gameObject.activeSelf);
    }

    private static string Sprite(UnityEngine.UI.Image image) => image.sprite?.name;

    [Fact]
    public void AppearanceTabPicksAPortraitAndSendsTheChange()
    {
        var figure = View(new Com_FigurePanel());
        figure.ShowFigurePanel("u1");
        figure.OnClickFigureRefresh();
        Assert.True(Host.Find("CellPrefab27").activeSelf && Host.Find("CellPrefab0/Obj_Select").activeSelf);
        Assert.Equal(("assets/res/character/100002.png", "5000"), (Sprite(figure.m_Com_Portrait.m_Img_Model), Text("Com_Money/Txt_Num")));
        Assert.Equal(Color.red, figure.m_Com_Money.m_Txt_Num.color);

        Host.Click("CellPrefab3/button");
        Assert.False(Host.Find("CellPrefab0/Obj_Select").activeSelf);
        Assert.Equal("assets/res/character/100074.png", Sprite(figure.m_Com_Portrait.m_Img_Model));
        Host.Click("Btn_ChangeColor");
        Assert.Equal(("assets/res/character/100080.png", "assets/res/ui/head/100078.png"), (Sprite(figure.m_Com_Portrait.m_Img_Model), Sprite(Host.Find("CellPrefab3/Img_Head").GetComponent<UnityEngine.UI.Image>())));
        Host.Click("Btn_ChangeArms");
        Assert.Equal("assets/res/character/100078.png", Sprite(figure.m_Com_Portrait.m_Img_Model));
        Host.Click("Btn_ChangeActor");
        Host.Click("Btn_SelectedBtn2");
        Assert.True(figure.m_Obj_Selected2.activeSelf && !figure.m_Obj_Selected1.activeSelf);
        Host.Click("Btn_SelectedBtn");
        Assert.Equal("750000", Text("Com_Money/Txt_Num"));
        Assert.True(figure.m_Obj_Selected.activeSelf);
        Host.Click("Btn_ConfirmChange");
        var change = Sent<Proto_CS_ChangeCharacter>(LSSPROTO.LSSPROTO_CHARACTER_CHANGE_FUNC);
        Assert.Equal(("更改形像魔币", 100080, "u1"), (change.Type, change.Grano, change.KUid));
    }

    [Fact]
    public void PriceSwitchGoesToGoldOnTheFirstPressAfterARefresh()
    {
        var figure = View(new Com_FigurePanel());
        figure.ShowFigurePanel("u1");
        figure.OnClickFigureRefresh();
        Host.Click("Btn_SelectedBtn");
        figure.OnClickFigureRefresh();
        Assert.Equal("5000", Text("Com_Money/Txt_Num"));
        Host.Click("Btn_SelectedBtn");
        Assert.Equal("750000", Text("Com_Money/Txt_Num"));
        Host.Click("Btn_ConfirmChange");
        Assert.Equal("更改形像魔币", Sent<Proto_CS_ChangeCharacter>(LSSPROTO.LSSPROTO_CHARACTER_CHANGE_FUNC).Type);
    }

    [Fact]
    public void StatRowAndExperienceBarShowTheirValues()
    {
        var row = View(new Com_BpPointInfo());
        row.NameText = "攻击";
        row.SetValue(120, 5);
        Assert.Equal(("攻击", "120<color=#EC630E>+5</color>"), (row.m_Txt_NameText.text, row.m_Txt_Value.text));
        Assert.EndsWith("pet/icon_ascension.png", row.m_Img_JianTou.sprite.name);
        row.SetValue(120, -5);
        Assert.Equal("120<color=#EC630E>-5</color>", row.m_Txt_Value.text);
        Assert.EndsWith("pet/icon_debuffs.png", row.m_Img_JianTou.sprite.name);
        row.SetValue(120, 0);
        Assert.Equal("120", row.m_Txt_Value.text);
        Assert.False(row.m_Img_JianTou.gameObject.activeSelf);

        var bar = View(new Com_GreenBatEpx());
        var slider = bar.collector.GetComponent<UnityEngine.UI.Slider>();
        bar.SetData(40, 200);
        Assert.Equal(("40/200", 40f, 200f), (bar.m_Txt_Value.text, slider.value, slider.maxValue));
        bar.SetData(40, -1);
        Assert.Equal(("MAX", 1f), (bar.m_Txt_Value.text, slider.value));
        bar.SetPersentsData(1, 3);
        Assert.Equal("33.33%", bar.m_Txt_Value.text);
    }
}
