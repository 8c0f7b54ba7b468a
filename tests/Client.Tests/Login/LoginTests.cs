/*
 * Checks the server picker, the account slots and the login panels, with a fresh harness per test.
 * Picking a group and a server sets the current server info and the shown name. Entering opens the
 * account slots. Choosing an account saves the group and server indexes in PlayerPrefs and sends
 * the login; the picker waits for a zero result before it closes.
 */
using System;
using UnityEngine;
using Xunit;
using static ClientHarness;

public class LoginTests : IDisposable
{
    private readonly ClientHarness m_Client = new ClientHarness();

    public void Dispose() => m_Client.Dispose();

    [Fact]
    public void ServerPickerListsGroupsAndServersAndNeedsAServerToEnter()
    {
        Assert.NotNull(Panel<RouteSelectPanel>());
        Assert.Equal("请选择服务器", Text("Txt_ServerName"));
        Assert.Equal("B", Text("Tog_Menu2/Txt_Name"));
        // With no server chosen, entering only gives the tip.
        Host.Click("Btn_EnteyGame");
        Assert.Equal("请选择服务器", LastTip);
        Assert.Null(Panel<SelectPlayerPanel>());

        Host.Click("Btn_Select");
        Assert.True(Host.Find("Obj_Window").activeSelf);
        Host.Click("Tog_Menu1");
        Host.Click("Com_Server2/Btn_Server");
        // The shown name joins group and server as "A-s2", and the current server is the very
        // object held as the group's second entry.
        Assert.Equal("A-s2", Text("Txt_ServerName"));
        Assert.True(Host.Find("Obj_StatusRed").activeSelf);
        Assert.False(Host.Find("Obj_Window").activeSelf);
        Assert.False(Host.Find("Com_Server2/Btn_Server").activeInHierarchy);
        Assert.Same(PlayerDataHolder.currentServerGroupInfo.Servers[1], PlayerDataHolder.currentServerInfo);
        // Looking at another group without choosing keeps the chosen server.
        Host.Click("Btn_Select");
        Host.Click("Tog_Menu2");
        Host.Click("Obj_Window/Btn_Close");
        Host.Click("Btn_EnteyGame");
        Assert.NotNull(Panel<SelectPlayerPanel>());
        Host.Click("Com_Role1/Btn_Role");
        Assert.Equal(("0", "1"), (PlayerPrefs.GetString("GroupIndex"), PlayerPrefs.GetString("ServerIndex")));
    }

    [Fact]
    public void TheServerGroupsAreOneChoice()
    {
        Host.Click("Btn_Select");
        Host.Click("Tog_Menu2");
        Host.Click("Tog_Menu1");
        // Group toggles are exclusive: picking group 1 turns group 2 off.
        Assert.False(Host.Find("Tog_Menu2").GetComponent<CustomToggle>().isOn);
        Host.Click("Com_Server1/Btn_Server");
        Assert.Equal("A-s1", Text("Txt_ServerName"));
    }

    private static void OpenSlots()
    {
        Host.Click("Btn_Select");
        Host.Click("Tog_Menu2");
        Host.Click("Com_Server1/Btn_Server");
        Host.Click("Btn_EnteyGame");
    }

    [Fact]
    public void SlotsShowTheAccountsThenOneCreateSlot()
    {
        OpenSlots();
        // Two accounts fill the first two slots, the third is the create slot, and the fourth
        // stays hidden.
        Assert.Equal("acc1", Text("Com_Role1/Txt_Name"));
        Assert.Equal("acc2", Text("Com_Role2/Txt_Name"));
        Assert.True(Host.Find("Com_Role3/Obj_Create").activeSelf);
        Assert.False(Host.Find("Com_Role4").activeSelf);
        Host.Click("Com_Role3/Btn_Role");
        Assert.Null(Panel<SelectPlayerPanel>());
        Assert.NotNull(Panel<CharacterCreationPanel>());
    }

    [Fact]
    public void EnteringWithAnAccountSavesTheChoiceConnectsAndClosesOnSuccess()
    {
        OpenSlots();
        Host.Click("Com_Role2/Btn_Role");
        var login = m_Client.Received<Proto_CS_Login>(LSSPROTO.LSSPROTO_LOGIN_FUNC);
        Assert.Equal(("acc2", "pw2"), (login.Account, login.Password));
        Assert.Equal(("1", "0"), (PlayerPrefs.GetString("GroupIndex"), PlayerPrefs.GetString("ServerIndex")));
        // The picker stays open until the server answers with result 0.
        Assert.NotNull(Panel<RouteSelectPanel>());
        m_Client.Send(LSSPROTO.LSSPROTO_LOGIN_FUNC, new Proto_SC_Login { Result = 0 });
        Assert.Null(Panel<RouteSelectPanel>());
        Assert.NotNull(Panel<ScreenClickEffectPanel>());
    }

    [Fact]
    public void SavedChoiceIsRestoredPastAnUnnamedGroup()
    {
        // The default harness is disposed first, and the new one reuses its data folder. Its
        // second group has no name and no servers. The saved group 2 comes back as C under the
        // second toggle, so the unnamed group gets no toggle.
        m_Client.Dispose();
        PlayerPrefs.SetString("GroupIndex", "2");
        PlayerPrefs.SetString("ServerIndex", "0");
        using var client = new ClientHarness("[{GroupName:'A',Servers:[{name:'s1'}]},{GroupName:'',Servers:[]},{GroupName:'C',Servers:[{name:'c1'}]}]", dataFolder: m_Client.DataFolder);
        Assert.Equal("C-c1", Text("Txt_ServerName"));
        Assert.True(Host.Find("Tog_Menu2").GetComponent<CustomToggle>().isOn);
        Assert.Equal("c1", Text("Com_Server1/Txt_Name"));
    }

    [Fact]
    public void MissingResourceProgressIsShownUntilComplete()
    {
        UIManager.GetUIPanel<UpdateMissingResPanel>().Open();
        Manager<HotfixUpdateManager>.Instance.ChangeState(EInnerUpdateState.Downloading, 0.4567f, "下载中");
        // Progress 0.4567 is shown as a percentage with two decimals, and the Complete state
        // closes the panel.
        Assert.Equal("45.67%", Text("Txt_Progress"));
        Assert.Equal("下载中", Text("Txt_Tip"));
        Assert.Equal(0.4567f, Host.Find("USld_Updating").GetComponent<UnityEngine.UI.Slider>().value);
        Manager<HotfixUpdateManager>.Instance.ChangeState(EInnerUpdateState.Complete, 1f, "");
        Assert.Null(Panel<UpdateMissingResPanel>());
    }

    [Fact]
    public void ClickOverlayStaysOnTheErrorLayerWhilePanelsComeAndGo()
    {
        var overlay = Panel<ScreenClickEffectPanel>();
        Assert.Equal(Moli.EUILayer.Error, overlay.Layer);
        Manager<LoginManager>.Instance.OpenLoading(1f, "超时", null);
        Manager<LoginManager>.Instance.CloseLoading();
        UIManager.GetUIPanel<RouteSelectPanel>().Close();
        // The same overlay instance stays open on the Error layer after the loading panel and the
        // picker close.
        Assert.Same(overlay, Panel<ScreenClickEffectPanel>());
    }

    [Fact]
    public void LoadingTimesOutWithItsTipAndCallback()
    {
        bool called = false;
        Manager<LoginManager>.Instance.OpenLoading(1f, "服务器连接超时", () => called = true);
        // With a 1-second timeout the panel is still open after 20 frames; by 35 frames the
        // callback has run, the tip is shown and the panel is gone.
        Frames(20);
        Assert.NotNull(Panel<LoadingPanel>());
        Frames(15);
        Assert.True(called);
        Assert.Equal("服务器连接超时", LastTip);
        Assert.Null(Panel<LoadingPanel>());
    }
}
