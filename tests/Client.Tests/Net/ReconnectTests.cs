/*
 * Checks when a server drop is followed by a new login. By default the client logs in again, but
 * not after the settings toggle turns auto reconnect off, and not after a logout. A drop in
 * mid-battle resumes the battle once the server sends a round.
 */
using UnityEngine;
using Xunit;
using E = BATTLE_TYPE_EVENT;

/// <summary>A connection the server drops: made again with the saved account, or not.</summary>
public class ReconnectTests : BattleFixture
{
    /// <summary>
    /// Has the stub close the socket and waits until the client notices, so later checks start from
    /// a disconnected client.
    /// </summary>
    private void Drop()
    {
        m_Client.Server.Disconnect();
        Assert.True(Engine.RunUntil(() => !NetworkManager.Client.isConnected));
    }

    /// <summary>The client logged in again and handled its connection.</summary>
    private void LoggedInAgain()
    {
        var login = m_Client.Received<Proto_CS_Login>(LSSPROTO.LSSPROTO_LOGIN_FUNC);
        Assert.Equal(("acc1", "pw1"), (login.Account, login.Password));
        Assert.True(Engine.RunUntil(() => NetworkManager.Client.isConnected));
        Engine.RunFrames(1);
    }

    private void NoLogin()
    {
        // RunUntil with a predicate that is never true just runs 30 frames, giving any reconnect
        // time to start before the 200 ms wait for a login frame.
        Engine.RunUntil(() => false, 30);
        Assert.Null(m_Client.Server.WaitFor((int)LSSPROTO.LSSPROTO_LOGIN_FUNC, 200));
        Assert.False(NetworkManager.Client.isConnected);
    }

    [Fact]
    public void ADropLogsInAgainOnlyWithAutoReconnectAndNotAfterALogout()
    {
        Drop();
        LoggedInAgain();

        OpenSettings();
        Host.Click("Btn_AutoConnect");
        Drop();
        NoLogin();

        Host.Click("Btn_AutoConnect");
        Manager<NetManager>.Instance.Connect();
        LoggedInAgain();
        Host.Click("Btn_LogOut");
        Host.Click("Btn_Confirm");
        Drop();
        NoLogin();
    }

    [Fact]
    public void ADropInABattleGoesOnAsAReconnectWhenTheServerSendsTheBattleAgain()
    {
        Enter();
        // Counts the player UI events from before the drop, so that a new one can be seen after
        // the round.
        int shown = Args(E.SHOW_PLAYER_UI).Length;
        Drop();
        LoggedInAgain();
        // Set by the new login during a battle, and cleared by the first round that arrives after
        // it.
        Assert.True(BattleDataHolder.ReConnectFlag);
        Round(1, BP_FLAG.PET, Units());
        Assert.False(BattleDataHolder.ReConnectFlag);
        Assert.True(Engine.RunUntil(() => Args(E.SHOW_PLAYER_UI).Length > shown));
        Assert.Empty(BattleDataHolder.AcountList);
    }
}
