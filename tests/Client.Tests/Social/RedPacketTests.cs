/*
 * Drives the red-packet panel with scripted server replies and clicks, then checks which result
 * block is visible, which open requests go out and how member rows are filled. Envelope builds
 * each reply, giving the n-th name an amount of 10 + n. Blocks reads the not-opened, got and
 * not-got blocks in that order.
 */
using UnityEngine;
using Xunit;
using static ClientHarness;

public class RedPacketTests : SocialFixture
{
    private const LSSPROTO RP = LSSPROTO.LSSPROTO_RED_PACKET_FUNC;

    /// <summary>
    /// My is the local player's own amount, so with names 乙 and 丙 the list amounts are 10 and 11.
    /// </summary>
    private void Envelope(PROTO_REDPACKET_TYPE type, int id, int my = 0, params string[] names)
    {
        var info = new Proto_RedPacket_Info { Id = id, Fname = "甲", My = my, Name = { names } };
        for (int i = 0; i < names.Length; i++) info.Num.Add(10 + i);
        Reply(RP, new Proto_SC_RedPacket { Type = type, Info = info });
    }

    private static (bool, bool, bool) Blocks() => (Active("Obj_NotOpen"), Active("Obj_Get"), Active("Obj_NotGet"));

    [Fact]
    public void AnEnvelopeOpensOnceAPeriodAndShowsTheResultsOfItsOwnId()
    {
        Envelope(PROTO_REDPACKET_TYPE.New, 7);
        Assert.Equal(("甲发了手气红包，快来抢啊！", true), (Text("Txt_Notice"), Active("Obj_NotOpen")));
        // Two quick clicks send one request; NoneSent waits three frames and 50 ms for a second
        // one.
        Host.Click("Btn_Open");
        Host.Click("Btn_Open");
        Assert.Equal(7, Sent<Proto_CS_RedPacket>(RP).Id);
        NoneSent(RP);
        // After four more frames the button sends again.
        Frames(4);
        Host.Click("Btn_Open");
        Assert.Equal(7, Sent<Proto_CS_RedPacket>(RP).Id);

        // Replies for id 8 leave the shown id 7 envelope unchanged.
        Envelope(PROTO_REDPACKET_TYPE.Get, 8, 9, "乙");
        Envelope(PROTO_REDPACKET_TYPE.Over, 8);
        Assert.Equal((true, false, false), Blocks());
        // A Get with My 0 shows the not-got block.
        Envelope(PROTO_REDPACKET_TYPE.Get, 7, 0, "乙");
        Assert.Equal((false, false, true), Blocks());
        Envelope(PROTO_REDPACKET_TYPE.Get, 7, 5, "乙", "丙");
        Transform rows = Host.Find("URollv_Member/content").transform;
        Assert.Equal((false, true, false, "5"), (Blocks().Item1, Blocks().Item2, Blocks().Item3, Text("Txt_SelfGetNum")));
        // 丙 is at index 1, so its amount is 10 + 1 = 11.
        Assert.Equal(("丙", "领取11鼠钻"), (Text("content/Com_Member/Txt_Name"), Text("content/Com_Member/Txt_GetNum")));
        Envelope(PROTO_REDPACKET_TYPE.Over, 7);
        Assert.Equal((false, false, true), Blocks());
        Envelope(PROTO_REDPACKET_TYPE.Get, 7, 3, "丁");
        Assert.Equal((false, true, false, "3"), (Blocks().Item1, Blocks().Item2, Blocks().Item3, Text("Txt_SelfGetNum")));
        // Refilling with one name keeps the first row and hides the leftover second row.
        Assert.Equal((true, false), (rows.GetChild(0).gameObject.activeSelf, rows.GetChild(1).gameObject.activeSelf));
        Host.Click("Btn_Bg");
        Assert.Null(Panel<RedPacketPanel>());
    }

    [Fact]
    public void ASecondEnvelopeReplacesTheShownOne()
    {
        Envelope(PROTO_REDPACKET_TYPE.New, 24);
        // The later id 25 takes over both the notice and the id sent on open.
        Reply(RP, new Proto_SC_RedPacket { Type = PROTO_REDPACKET_TYPE.New, Info = new Proto_RedPacket_Info { Id = 25, Fname = "乙" } });
        Assert.Equal("乙发了手气红包，快来抢啊！", Text("Txt_Notice"));
        Frames(4);
        Host.Click("Btn_Open");
        Assert.Equal(25, Sent<Proto_CS_RedPacket>(RP).Id);
    }
}
