/*
 * Sets up every settings test with a fresh harness. It clicks through server and role selection,
 * answers the login request, and sends player data for u1 (main) and u2. Helpers read slider and
 * toggle state by object name and take the next config message the client sent. Dispose resets
 * static player state and the resolution so one test cannot leak into the next. SettingChanges
 * separately records broker messages for as long as it is subscribed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static ClientHarness;
using FS = PROTO_CHAR_FS;

/// <summary>A client logged in with two characters: u1 (main) and u2.</summary>
public abstract class SettingsFixture : IDisposable
{
    protected readonly ClientHarness m_Client = new ClientHarness();

    /// <summary>
    /// U1 starts with the party and music bits, and U2 with duel and random battle; the flag tests
    /// compare sent words against these. Both properties build a new object on every read, so tests
    /// can change their copies freely.
    /// </summary>
    protected static Proto_PlayerData U1 => new Proto_PlayerData { Uid = "u1", Name = "甲", Head = 5, EtcFlag = (int)(FS.PROTO_CHAR_FS_PARTY | FS.PROTO_CHAR_FS_MUSIC),
        Gold = 100, Vigor = 30, DayVigor = 120, Crystal = 7, LockCrystal = 8, IntegralNum = 9, PetResetItemNum = 2 };
    protected static Proto_PlayerData U2 => new Proto_PlayerData { Uid = "u2", Name = "乙", Head = 6, EtcFlag = (int)(FS.PROTO_CHAR_FS_DUEL | FS.PROTO_CHAR_FS_BATTLERANDOM), Gold = 5 };

    protected SettingsFixture()
    {
        Host.Click("Btn_Select");
        Host.Click("Tog_Menu2");
        Host.Click("Com_Server1/Btn_Server");
        Host.Click("Btn_EnteyGame");
        Host.Click("Com_Role1/Btn_Role");
        // Takes the login request that the role click produced before sending the server's login
        // reply and the player data.
        m_Client.Received<Proto_CS_Login>(LSSPROTO.LSSPROTO_LOGIN_FUNC);
        m_Client.Send(LSSPROTO.LSSPROTO_LOGIN_FUNC, new Proto_SC_Login());
        SendPlayers(U1, U2);
    }

    protected void SendPlayers(params Proto_PlayerData[] players) =>
        m_Client.Send(LSSPROTO.LSSPROTO_PLAYER_DATA_FUNC, new Proto_SC_PlayerData { MainUid = "u1", Players = { players } });

    protected static void OpenSettings() => UIManager.GetUIPanel<SystemSettingPanel>().Open("u1");

    protected static float Value(string slider) => Host.Find(slider).GetComponent<UnityEngine.UI.Slider>().value;

    protected static bool IsOn(string toggle) => Host.Find(toggle).GetComponent<UnityEngine.UI.Toggle>().isOn;

    /// <summary>
    /// Takes the next config message, asserts that it targets the given character, and returns its
    /// whole flag word as FS.
    /// </summary>
    protected FS SentFlags(string uid = "u1")
    {
        var config = m_Client.Received<Proto_CS_Config>(LSSPROTO.LSSPROTO_CONFIG_FUNC);
        Xunit.Assert.Equal(uid, config.Uid);
        return (FS)config.Flag;
    }

    public virtual void Dispose()
    {
        m_Client.Dispose();
        // PlayerDataHolder is static, so it must be cleared here or the next test would start with
        // these characters already loaded.
        PlayerDataHolder.Players.Clear();
        PlayerDataHolder.MainPlayerUid = PlayerDataHolder.SelectPlayerUid = null;
        AppManager.SetResolution(1280, 720, false);
    }
}

/// <summary>Records the SettingChangeMessages published, as "sender=body".</summary>
public sealed class SettingChanges : IObserver<SettingChangeMessage>, IDisposable
{
    public readonly List<string> Items = new List<string>();
    private readonly IDisposable m_Subscription;

    /// <summary>
    /// Recording starts at construction and lasts until Dispose, so tests wrap the instance in a
    /// using.
    /// </summary>
    public SettingChanges() => m_Subscription = UniRx.MessageBroker.Default.Receive<SettingChangeMessage>().Subscribe(this);

    public void OnNext(SettingChangeMessage value) => Items.Add(value.sender + "=" + value.body);
    public void OnError(Exception error) { }
    public void OnCompleted() { }
    public void Dispose() => m_Subscription.Dispose();
}
