using UnityEngine;
using Xunit;
using static ClientHarness;

public class GatheringTests : CharacterFixture
{
    private static Proto_ItemData Item(int id, int pile = 1, bool use = true) => new Proto_ItemData { Id = id, Name = "item" + id, Pile = pile, Type = 40, UseFlag = use };

    private static Proto_SC_AREA Area(string uid, int flg, int time = 3725, Proto_ItemData need = null, int level = 3) => new Proto_SC_AREA
    {
        KUid = uid, Flg = flg, Time = time, Place = "森林", Needitem = need, Level = { level, 4, 5 }, Exp = { 10, 20, 30 }, Nextexp = { 100, 200, 300 },
        Item1 = { Item(2001) }, Item2 = { Item(661377) }, Itemhave = { Item(2001, 5), Item(1001, 1, false) }
    };

    private void SendArea(Proto_SC_AREA area) => m_Client.Send(LSSPROTO.LSSPROTO_AREA_FUNC, area);

    private Proto_CS_Area SentArea() => Sent<Proto_CS_Area>(LSSPROTO.LSSPROTO_AREA_FUNC);

    private static bool Active(string path) => Host.Find(path).activeSelf;

    [Fact]
    public void GatheringOpensWithTheAreaDataAndSendsItsRequests()
    {
        SendArea(Area("u1", 0));
        Assert.Equal(("采 集", "3/40", "10/100", "01:02", "Lv.4"), (Text("Txt_Title"), Text("Com_Level/Txt_Value"), Text("Com_Exp/Txt_Value"), Text("Com_Time/Txt_Value"), Text("Com_Menu2/Txt_Level")));
        Assert.True(Active("Btn_Start") && Active("Com_CoorItem1/Obj_Info") && Active("Com_Menu1/Obj_On"));
        Host.Click("Com_Menu2/Toggle");
        Assert.Equal("4/40", Text("Com_Level/Txt_Value"));
        Assert.False(Active("Obj_Back1") || Active("Com_Menu1/Obj_On"));
        Host.Click("Btn_Start");
        var start = SentArea();
        Assert.Equal(("开始采集", "u1", 2, -1), (start.Type, start.KUid, start.Page, start.ItemIndex));

        SendArea(Area("u1", 2, 90000));
        Assert.Equal(("[狩猎]", "森林", 110406u), (Text("Com_Status/Txt_Value"), Text("Com_Coordinates/Txt_Value"), Host.Find("Img_Status").GetComponent<SimpleAnimator>().curAnimId));
        Assert.False(Host.Find("Com_Menu1/Toggle").GetComponent<UnityEngine.UI.Toggle>().interactable || Active("Btn_Start"));
        Assert.StartsWith("1:00:", Text("Com_Time/Txt_Value"));
        Host.Click("Btn_Stop");
        Assert.Equal("停止采集", SentArea().Type);
        Host.Click("Btn_AddTime");
        Assert.Equal("u1", Panel<CollectTimePanel>().Uid);
        Host.Click("Btn_Manual");
        Assert.Equal(5, Panel<collectionTipPanel>().Levels[2]);

        Host.PointerClick("Com_AddItem");
        Assert.Equal(("筛选道具", 2, "u1"), (Panel<ChoseItemPanel>().Title, Panel<ChoseItemPanel>().Kind, Panel<ChoseItemPanel>().Uid));
        SendArea(Area("u1", 0, need: Item(2001)));
        Host.PointerClick("Com_AddItem");
        Assert.Equal("取 下", Text("MessageBoxPanel/Txt_Confirm"));
        Host.Click("MessageBoxPanel/Btn_Confirm");
        Assert.Equal("取出需要道具", SentArea().Type);

        Host.PointerClick("Com_BackPackItem6");
        Assert.Equal("暂未开放", LastTip);
        Host.PointerClick("Com_BackPackItem1");
        Assert.NotNull(Panel<ItemInfoPanel>());
        Host.Click("Btn_GiveItem");
        Host.Click("Btn_Reduce");
        Host.Click("SelectNumPanel/Btn_Confirm");
        var give = SentArea();
        Assert.Equal(("取出物品到账号仓库", "u1", 1, 4), (give.Type, give.KUid, give.Slot, give.Num));
        Host.Click("Btn_IsPutInBagBtn");
        Assert.False(Active("Obj_PutInBagSelected"));
        Host.Click("Btn_GiveItem");
        Host.Click("SelectNumPanel/Btn_Confirm");
        Assert.Equal(("取出物品", 5), (SentArea().Type, give.Num + 1));
        Host.Click("Btn_DelItem");
        Host.Click("MessageBoxPanel/Btn_Confirm");
        var delete = SentArea();
        Assert.Equal(("删除物品", 1), (delete.Type, delete.Slot));
        Host.Click("Btn_Close");
        Assert.Null(Panel<CollectionPanel>());
    }

    [Fact]
    public void SwitchingNeedsTheOpenLevelAndTheSwitchedCharacterIsRefreshedOnTheFrameLoop()
    {
        SendArea(Area("u1", 0));
        Host.Click("Com_Mulit/Player_1");
        Assert.Equal("角色等级达到20级才能进行采集", LastTip);
        Assert.True(Host.Find("Com_Mulit/Player_0").GetComponent<UnityEngine.UI.Toggle>().isOn);
        SendInfo(Info("u2", 25, 1));
        Host.Click("Com_Mulit/Player_1");
        var get = SentArea();
        Assert.Equal(("获取数据", "u2"), (get.Type, get.KUid));
        Assert.Single(m_Client.Server.Received.FindAll(f => f.Code == (int)LSSPROTO.LSSPROTO_AREA_FUNC));

        SendArea(Area("u1", 0, level: 9));
        Assert.Equal("3/40", Text("Com_Level/Txt_Value"));
        SendArea(Area("u2", 1, 5, level: 7));
        Assert.Equal(("7/1", "[伐木]"), (Text("Com_Level/Txt_Value"), Text("Com_Status/Txt_Value")));
        Host.Find("Com_Menu2/Toggle").GetComponent<UnityEngine.UI.Toggle>().isOn = true;
        Host.Click("Btn_Start");
        Assert.Equal("请先停止【[伐木]】", LastTip);
        Engine.RunFrames(7, 1f);
        Assert.Equal(("获取数据", "u2"), (SentArea().Type, SentArea().KUid));
        SendArea(Area("u2", 0));
        int sent = m_Client.Server.Received.Count;
        Engine.RunFrames(59, 1f);
        Assert.Equal(sent, m_Client.Server.Received.Count);
        Engine.RunFrames(2, 1f);
        Assert.Equal("获取数据", SentArea().Type);
    }
}
