/*
 * Walks a top-up from the platform list to a saved pay code. The constructor asks for platforms
 * with a tip for 60 of the commodity at 6, with id 3, and consumes that request. Plats answers
 * with two platforms under a given id. Only an answer whose id matches the tip is expected to open
 * the tip panel.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static ClientHarness;

public class TopUpTests : IDisposable
{
    private readonly ClientHarness m_Client = new ClientHarness();
    private int m_Confirmed;

    public TopUpTests()
    {
        ItemSlotTests.Enter(m_Client, 1700000000);
        Manager<RechargeManager>.Instance.SendS2CGetPlats("u1", new RechargeTip { Type = RechargeTipType.common, CommodityNum = 60, MoneyNum = 6, ID = 3, Uid = "u1", RechargeAction = () => m_Confirmed++ });
        m_Client.Received<Proto_CS_RechargePlats>(LSSPROTO.LSSPROTO_RECHARGE_PLATS_FUNC);
    }

    public void Dispose() => ItemSlotTests.Leave(m_Client);

    private void Plats(int id) => m_Client.Send(LSSPROTO.LSSPROTO_RECHARGE_PLATS_FUNC, new Proto_SC_RechargePlats
    {
        Id = id,
        Plats = { new Proto_RechargePlat { Plat = "ali", Name = "支付宝" }, new Proto_RechargePlat { Plat = "wx", Name = "微信" } }
    });

    [Fact]
    public void ConfirmOrdersShowsThePayCodeAndSavesIt()
    {
        Plats(3);
        Assert.Equal(("鼠钻数量", "60", "6"), (Text("Txt_CommodityWay"), Text("Txt_Commodity"), Text("Txt_Money")));
        var dropdown = Host.Find("Drd_PayWay").GetComponent<TMP_CustomDropdown>();
        Assert.Equal(new[] { "支付宝", "微信" }, dropdown.options.Select(o => o.text));
        // Option 1 is the second platform, so the order carries that platform's code and tip id 3,
        // and the tip's action runs once.
        Host.Select("Drd_PayWay", 1);
        Host.Click("Btn_Confirm");
        var order = m_Client.Received<Proto_CS_Recharge>(LSSPROTO.LSSPROTO_RECHARGE_FUNC);
        Assert.Equal(("u1", "wx", 3, 1), (order.KUid, order.Plat, order.Id, m_Confirmed));

        m_Client.Send(LSSPROTO.LSSPROTO_RECHARGE_FUNC, new Proto_SC_Recharge { Url = "https://pay.example/o/77", OrderId = "77", Message = "请扫码支付" });
        Assert.Equal(("6", "77", "请扫码支付"), (Text("Txt_PayMoney"), Text("Txt_CommodityCode"), Text("Txt_PayMessage")));
        Assert.True(Host.Find("Obj_PayCode").activeSelf && !Host.Find("Obj_Way").activeSelf);
        var code = (Texture2D)Host.Find("RImg_PayCode").GetComponent<UnityEngine.UI.RawImage>().texture;
        Assert.Equal((313, 313), (code.width, code.height));
        // Texture2D.GetPixel counts rows from the bottom, so row 312 − i / 313 reads the code
        // top-down before its grey values are decoded.
        byte[] gray = Enumerable.Range(0, 313 * 313).Select(i => (byte)(code.GetPixel(i % 313, 312 - i / 313).r * 255)).ToArray();
        Assert.Equal("https://pay.example/o/77", new ZXing.BarcodeReaderGeneric().Decode(gray, 313, 313, ZXing.RGBLuminanceSource.BitmapFormat.Gray8).Text);

        // No reply reports the payment as made: the pay code stays up.
        Frames(60);
        Assert.NotNull(Panel<RechargeTipPanel>());
        Host.Click("Btn_SaveCode");
        Assert.Equal("保存成功", LastTip);
        Assert.Null(Panel<RechargeTipPanel>());
        // Exactly one saved image is expected in the Moli folder. PNG rows run top-down, so this
        // decode needs no flip.
        string saved = Directory.GetFiles(Path.Combine(m_Client.DataFolder, "Moli"), "TestSave*.png").Single();
        var png = BigGustave.Png.Open(File.ReadAllBytes(saved));
        byte[] shot = Enumerable.Range(0, png.Width * png.Height).Select(i => png.GetPixel(i % png.Width, i / png.Width).R).ToArray();
        Assert.Equal("https://pay.example/o/77", new ZXing.BarcodeReaderGeneric().Decode(shot, png.Width, png.Height, ZXing.RGBLuminanceSource.BitmapFormat.Gray8).Text);
    }

    [Fact]
    public void OnlyTheKeptTipOpensAndAFailedSaveIsTold()
    {
        Plats(4);
        // Id 4 does not match the tip's 3, so the answer gives an error tip and opens no panel.
        Assert.Equal("数据错误", LastTip);
        Assert.Null(Panel<RechargeTipPanel>());
        Plats(3);
        Host.Click("Btn_Confirm");
        m_Client.Send(LSSPROTO.LSSPROTO_RECHARGE_FUNC, new Proto_SC_Recharge { Url = "u", OrderId = "1" });
        // A plain file named Moli where the save folder belongs makes the save fail, and that
        // failure must give its tip.
        File.WriteAllText(Path.Combine(m_Client.DataFolder, "Moli"), "");
        Host.Click("Btn_SaveCode");
        Assert.Equal("保存失败", LastTip);
    }
}
