/*
 * Restarts the client to check what carries over between starts. The first client changes the
 * sound and notch sliders, the name toggle and auto-connect, and is then disposed. A harness with
 * no data folder shows the unselected-server text. A harness given the first one's DataFolder
 * preselects server B-t1 and, after login and character data, reopens settings with the stored
 * values.
 */
using UnityEngine;
using Xunit;
using static ClientHarness;

/// <summary>A second start in the first one's data folder finds its ini and PlayerPrefs; another folder does not.</summary>
public class SecondStartTests : SettingsFixture
{
    [Fact]
    public void ASecondStartShowsTheFirstsSettingsAndServer()
    {
        OpenSettings();
        Host.SetSlider("USld_Sound", 6);
        Host.SetSlider("USld_SpecialLeft", 12.5f);
        Host.Click("UTog_NameDetailed");
        Host.Click("Btn_AutoConnect");
        m_Client.Dispose();

        using (new ClientHarness())
            Assert.Equal("请选择服务器", Text("Txt_ServerName"));

        using var second = new ClientHarness(dataFolder: m_Client.DataFolder);
        Assert.Equal("B-t1", Text("Txt_ServerName"));
        Host.Click("Btn_EnteyGame");
        Host.Click("Com_Role1/Btn_Role");
        second.Received<Proto_CS_Login>(LSSPROTO.LSSPROTO_LOGIN_FUNC);
        second.Send(LSSPROTO.LSSPROTO_PLAYER_DATA_FUNC, new Proto_SC_PlayerData { MainUid = "u1", Players = { U1 } });
        OpenSettings();
        // The notch slider was set to 12.5 but reads back as 12. The auto-connect slider reads 0
        // after the earlier click.
        Assert.Equal((6f, 12f, 0f), (Value("USld_Sound"), Value("USld_SpecialLeft"), Value("USld_AutoConnect")));
        Assert.True(IsOn("UTog_NameDetailed"));
    }
}
