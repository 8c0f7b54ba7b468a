/*
 * Drives the system settings panel for u1 and u2 on top of the logged-in fixture. Each switch
 * flips one bit of the character's flag word, and the client sends the whole word in a config
 * message. Sliders, toggles and options update audio, camera, quality, PlayerPrefs and
 * SystemConfig.ini in the data folder, and reloading that ini restores the panel. Other tests
 * cover the action buttons, the currency bar, switching between character tabs, and how flags
 * pushed by the server update the switches without being sent back.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using static ClientHarness;
using FS = PROTO_CHAR_FS;

public class SettingsTests : SettingsFixture
{
    private string Ini => Path.Combine(m_Client.DataFolder, "SystemConfig.ini");

    [Fact]
    public void SwitchesShowTheFlagsAndSendTheChangedFlagWord()
    {
        // U1's login data has already set these prefs before the panel is first opened.
        Assert.Equal((1, 1), (PlayerPrefs.GetInt("muteMusic"), PlayerPrefs.GetInt("BattleLook")));
        OpenSettings();
        Assert.Equal("设 置", Text("Txt_Title"));
        // Switch sliders show each flag bit as 0 or 1: party and music are set for U1 and duel is
        // not. Sound starts at 10.
        Assert.Equal((1f, 0f, 1f, 10f), (Value("USld_Party"), Value("USld_Duel"), Value("USld_Music"), Value("USld_Sound")));
        Host.Click("Btn_Duel");
        // The message carries U1's full word with duel added (PARTY | MUSIC | DUEL), not just the
        // changed bit.
        Assert.Equal(FS.PROTO_CHAR_FS_PARTY | FS.PROTO_CHAR_FS_MUSIC | FS.PROTO_CHAR_FS_DUEL, SentFlags());
        Assert.Equal("开启决斗", LastTip);
        Assert.True(GameConfig.systemConfig.pkSwitch);
        Assert.Contains("pkSwitch=True", File.ReadAllLines(Ini));
        // Clearing the music bit mutes the audio and stores muteMusic as 0.
        Host.Click("Btn_Music");
        Assert.Equal(FS.PROTO_CHAR_FS_PARTY | FS.PROTO_CHAR_FS_DUEL, SentFlags());
        Assert.True(AudioManager.mute);
        Assert.Equal(0, PlayerPrefs.GetInt("muteMusic"));

        // The battle tab hides the system list. U1 lacks the random-battle bit and shows
        // "together", so clicking Random adds BATTLERANDOM to the word.
        Host.Click("UTog_Battle");
        Assert.False(Host.Find("URollv_SystemSetting").activeSelf);
        Assert.True(IsOn("UTog_Togther"));
        Host.Click("UTog_Random");
        Assert.Equal(FS.PROTO_CHAR_FS_PARTY | FS.PROTO_CHAR_FS_DUEL | FS.PROTO_CHAR_FS_BATTLERANDOM, SentFlags());
    }

    [Fact]
    public void EachSwitchSetsAndClearsItsOwnBit()
    {
        OpenSettings();
        // Pairs each button-name suffix with the bit it controls; the suffixes are the object
        // names as they are.
        var bits = new (string, FS)[]
        {
            ("Party", FS.PROTO_CHAR_FS_PARTY), ("Duel", FS.PROTO_CHAR_FS_DUEL), ("Friend", FS.PROTO_CHAR_FS_TRADECARD), ("Trade", FS.PROTO_CHAR_FS_TRADEITEM),
            ("BattleInjury", FS.PROTO_CHAR_FS_BATTLE_INJURY), ("ShieldStall", FS.PROTO_CHAR_FS_SHIELDSTREET), ("StallHaveSee", FS.PROTO_CHAR_FS_LOOKEDSTREET),
            ("ShieldPlayer", FS.PROTO_CHAR_FS_SHIELDPLAYER), ("Music", FS.PROTO_CHAR_FS_MUSIC), ("Eeffect", FS.PROTO_CHAR_FS_EFFECT),
            ("noBattleCard", FS.PROTO_CHAR_FS_BATTLE_CARD), ("BattleLock", FS.PROTO_CHAR_FS_BATTLELOCK), ("OnKeyStall", FS.PROTO_CHAR_FS_STALL_ONE), ("ShieldPet", FS.PROTO_CHAR_FS_SHIELDPET)
        };
        FS flags = (FS)U1.EtcFlag;
        foreach (var (name, bit) in bits)
        {
            Host.Click("Btn_" + name);
            // Each pair of clicks flips the bit and then restores it. For Party, which U1 has, the
            // first message is MUSIC alone and the second is PARTY | MUSIC again, so every
            // iteration starts from U1's word.
            Assert.Equal(flags ^ bit, SentFlags());
            Host.Click("Btn_" + name);
            Assert.Equal(flags, SentFlags());
        }
        // On u2's tab, "together" clears random from DUEL | BATTLERANDOM, and the message is
        // addressed to u2.
        Host.Click("Com_Mulit/Player_1");
        Host.Click("UTog_Togther");
        Assert.Equal(FS.PROTO_CHAR_FS_DUEL, SentFlags("u2"));
    }

    [Fact]
    public void SlidersTogglesAndOptionsStoreAndApplyTheirValues()
    {
        OpenSettings();
        using var changes = new SettingChanges();
        // Volume sliders scale by 10 (6 gives 60, 3 gives 30). The notch value 12.5 reaches
        // NotchOffsetTop unchanged while its label shows "12".
        Host.SetSlider("USld_Sound", 6);
        Host.SetSlider("USld_music", 3);
        Host.SetSlider("USld_Brightness", 8);
        Host.SetSlider("USld_SpecialLeft", 12.5f);
        Assert.Equal((60, 30, "12", 12.5f), (AudioManager.SEVolume, AudioManager.BGMVolume, Text("Txt_ScreenLeft"), AppManager.NotchOffsetTop));
        Host.Click("UTog_NameDetailed");
        // The name toggle publishes exactly one broker message.
        Assert.Equal(new[] { "DisplayNameSwitch=2" }, changes.Items);
        Host.Click("UTog_CameraHigh");
        // The high camera sets 125 pixels per unit, and the orthographic size is 720 / 2 / 125 =
        // 2.88 at this 720-pixel height.
        Assert.Equal((125, 720 / 2f / 125), (MonoSingleton<CameraManager>.instance.CurPPU, MonoSingleton<CameraManager>.instance.MainCamera.orthographicSize));
        Host.SetSlider("USld_Camera", 160);
        Assert.Equal((160, "160"), (MonoSingleton<CameraManager>.instance.CurPPU, Text("Txt_Camera")));
        Host.Click("Btn_VSync");
        // The vsync count is stored in PlayerPrefs as a string, not an int.
        Assert.Equal((1, "1", "开启垂直同步"), (QualitySettings.vSyncCount, PlayerPrefs.GetString("vSyncCount"), LastTip));
        Host.Click("Btn_autofight_steal");
        Host.Click("Btn_autofight_boss");
        Assert.Equal((1, 1), (PlayerPrefs.GetInt("StopLevelOne"), PlayerPrefs.GetInt("StopFightBoss")));
        Assert.True(Manager<BattleManager>.Instance.LevelOnePetStop && Manager<BattleManager>.Instance.BossFightStop);
        var dropdown = Host.Find("Drd_Resolution").GetComponent<TMP_CustomDropdown>();
        Assert.Equal("分辨率 1600,900", dropdown.options[1].text);
        // Index 2 is chosen, while option 1 is shown above as 1600×900; choosing it sets the
        // screen to 1920×1080.
        Host.Select("Drd_Resolution", 2);
        Assert.Equal((1920, 1080), (Screen.width, Screen.height));

        UIManager.GetUIPanel<SystemSettingPanel>().Close();
        // After closing the panel, the values are read back only from the ini on disk, so
        // everything asserted next must have been written there.
        GameConfig.LoadSystemConfig(Ini);
        OpenSettings();
        Assert.Equal((6f, 3f, 8f, 12f, 1f), (Value("USld_Sound"), Value("USld_music"), Value("USld_Brightness"), Value("USld_SpecialLeft"), Value("USld_ShieldVSync")));
        Assert.True(IsOn("UTog_NameDetailed") && IsOn("UTog_CameraNomal"));
        Assert.Equal(2, Host.Find("Drd_Resolution").GetComponent<TMP_CustomDropdown>().value);
    }

    [Fact]
    public void RepairLogoutAndTheOtherButtons()
    {
        OpenSettings();
        Host.Click("Btn_RepareBattle");
        // U1 has RepairBattle 0, so the button only shows a tip and opens no message box. With
        // RepairBattle 1 it asks for confirmation and then sends the repair request.
        Assert.Equal("今日修复战斗次数已达上限", LastTip);
        Assert.Null(Panel<MessageBoxPanel>());
        SendPlayers(new Proto_PlayerData(U1) { RepairBattle = 1 });
        Host.Click("Btn_RepareBattle");
        Assert.Equal("您确定要修复战斗吗？", Text("Txt_Content"));
        Host.Click("Btn_Confirm");
        m_Client.Received<Proto_CS_RepairBattle>(LSSPROTO.LSSPROTO_REPAIR_BATTLE_FUNC);

        Host.Click("Btn_LogOut");
        Assert.Equal("登 出", Text("Txt_Confirm"));
        Host.Click("Btn_Confirm");
        // A confirmed logout sends the logout request, sets ignoreAutoReconnect and plays sound
        // effect 206.
        m_Client.Received<Proto_CS_Logout>(LSSPROTO.LSSPROTO_LOGOUT_FUNC);
        Assert.True(GameConfig.ignoreAutoReconnect);
        Assert.Contains(206, Singleton<AudioUtil>.Instance.PlayedSE);

        Host.Click("Btn_BackRegistration");
        Assert.Equal(("u1", 1), (Panel<SecurityCodePanel>().Uid, Panel<SecurityCodePanel>().Type));
        Host.Click("Btn_LockScreeen");
        Host.Click("Btn_Notice");
        Assert.NotNull(Panel<ScreenLocker>());
        Assert.NotNull(Panel<NoticePanel>());

        // Once disconnected, confirming logout closes the connection with the relogin reason
        // instead.
        m_Client.Server.Disconnect();
        Engine.RunUntil(() => !NetworkManager.Client.isConnected);
        Host.Click("Btn_LogOut");
        Host.Click("Btn_Confirm");
        Assert.Contains("log: net: close, ENUM_CLOSE_REASON_RELOGIN", Debug.Lines);
    }

    [Fact]
    public void SwitchingCharacterShowsItsDataAndServerFlagsComeInWithoutEcho()
    {
        OpenSettings();
        Host.Click("Com_Mulit/Player_1");
        // Player_1 is u2's tab, which shows U2's name, server, gold and head sprite 6.
        Assert.Equal(("乙", "B-t1", "5"), (Text("Com_PlayerHead/Txt_Name"), Text("Txt_Server"), Text("Currency/Txt_Gold")));
        Assert.EndsWith("/6.png", Host.Find("Com_PlayerHead/Img_Head").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Assert.Equal((0f, 1f), (Value("USld_Party"), Value("USld_Duel")));
        Host.Click("UTog_Battle");
        Assert.True(IsOn("UTog_Random"));

        // A server push that adds party to u2 moves the slider, but no config message follows
        // within the 100 wait: incoming flags are not echoed.
        SendPlayers(new Proto_PlayerData(U2) { EtcFlag = U2.EtcFlag | (int)FS.PROTO_CHAR_FS_PARTY });
        Assert.Equal(1f, Value("USld_Party"));
        Assert.Null(m_Client.Server.WaitFor((int)LSSPROTO.LSSPROTO_CONFIG_FUNC, 100));
    }

    [Fact]
    public void TheEchoGuardIsOneShotAndOnlyForTheEditedCharacter()
    {
        OpenSettings();
        SendPlayers(new Proto_PlayerData(U1) { EtcFlag = 0 }, new Proto_PlayerData(U2) { EtcFlag = (int)FS.PROTO_CHAR_FS_SHIELDPET });
        // The push zeroes u1 and gives u2 only shield-pet. u1's tab shows all three switches off,
        // so u2's bits do not show on u1.
        Assert.Equal((0f, 0f, 0f), (Value("USld_Party"), Value("USld_Music"), Value("USld_ShieldPet")));
        Assert.Null(m_Client.Server.WaitFor((int)LSSPROTO.LSSPROTO_CONFIG_FUNC, 100));
        Host.Click("Btn_Trade");
        // A later click is still sent, starting from the pushed 0: first TRADEITEM alone, then
        // NONE.
        Assert.Equal(FS.PROTO_CHAR_FS_TRADEITEM, SentFlags());
        Host.Click("Btn_Trade");
        Assert.Equal(FS.PROTO_CHAR_FS_NONE, SentFlags());
    }

    [Fact]
    public void TheCurrencyBarShowsRefreshesAndOpensItsActions()
    {
        OpenSettings();
        // Opening the panel asks the server for a player update of type 1.
        Assert.Equal(1u, m_Client.Received<Proto_CS_PlayerUpdate>(LSSPROTO.LSSPROTO_PLAYER_UPDATE_FUNC).Type);
        string[] texts = { "Gold", "Vigor", "Crystal", "CrystalLock", "Integral", "ShenMi" };
        // Vigor shows as Vigor/DayVigor (30/120), and "ShenMi" shows PetResetItemNum.
        Assert.Equal(new[] { "100", "30/120", "7", "8", "9", "2" }, texts.Select(t => Text("Currency/Txt_" + t)));
        SendPlayers(new Proto_PlayerData(U1) { Gold = 150, Vigor = 25 });
        Assert.Equal(("150", "25/120"), (Text("Currency/Txt_Gold"), Text("Currency/Txt_Vigor")));
        // Gold shows a tip with the currency name and amount. The vigor add button sends an
        // open-vigor request for u1, and the crystal add button opens the recharge panel for u1.
        Host.Click("Currency/Btn_Gold");
        Assert.Equal("PROTO_CURRENCY_GOLD: 150", LastTip);
        Host.Click("Currency/Btn_VigorAdd");
        Assert.Equal("u1", m_Client.Received<Proto_CS_Uid>(LSSPROTO.LSSPROTO_OPEN_VIGOR_FUNC).Uid);
        Host.Click("Currency/Btn_CrystalAdd");
        Assert.Equal("u1", Panel<RechargePanel>().Uid);
    }
}
