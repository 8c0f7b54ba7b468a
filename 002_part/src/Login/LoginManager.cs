/*
 * Drives login and character creation. It restores the saved group and server indexes and holds
 * the creation name and points, sending them either at once or on the next connection when
 * CreateNewFlag is set. A loading screen opened with a deadline is checked on each update beat,
 * and when the deadline passes the screen closes, a tip shows and the timeout callback runs. A
 * login or creation reply with a non-zero Result closes loading and shows the server's message; a
 * successful one raises an EventCenter entry event.
 */
using System;
using Hotfix.Core;
using UnityEngine;

/// <summary>
/// The login flow: the saved server choice, the creation points and name, the loading screen, the
/// login and creation replies, and the requests that carry them.
/// </summary>
public class LoginManager : Manager<LoginManager>
{
    public readonly MEvent<LOGIN_TYPE_EVENT, object> OnEvent = new MEvent<LOGIN_TYPE_EVENT, object>();

    public int GroupIndex;
    public int ServerIndex;
    public int HpPoint, AttackPoint, DefencePoint, SpeedPoint, MagicPoint;
    public int EarthPoint, WaterPoint, FirePoint, WindPoint;
    public string CharacterName;
    public uint CurrentAnimationId;
    /// <summary>When set, the creation request is sent as soon as the connection is made.</summary>
    public bool CreateNewFlag;
    /// <summary>Set on the advanced version, which has no pet equipment.</summary>
    public bool IsAdvancedVerSion;

    /// <summary>
    /// A negative value means no loading deadline is pending; both CloseLoading and the timeout
    /// path set it back to -1.
    /// </summary>
    private float m_LoadingUntil = -1f;
    private string m_LoadingTimeoutMsg;
    private Action m_LoadingTimeout;
    private MEventHandle m_UpdateHandle;
    private MEventHandle m_ConnectedHandle;

    protected override void OnInit()
    {
        // The indexes are stored as strings, and a missing or unparsable value yields -1.
        GroupIndex = int.TryParse(PlayerPrefs.GetString("GroupIndex", "-1"), out int group) ? group : -1;
        ServerIndex = int.TryParse(PlayerPrefs.GetString("ServerIndex", "-1"), out int server) ? server : -1;
        m_UpdateHandle = SingletonExt<EventCenter>.Instance.UpdateBeat.Add(OnUpdate);
        m_ConnectedHandle = Manager<NetManager>.Instance.OnConnected.Add(OnConnected);
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_LOGIN_FUNC, OnLoginCallback);
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_CREATE_CHARACTER_FUNC, OnCreateCallback);
    }

    protected override void OnDestroy()
    {
        m_UpdateHandle.Dispose();
        m_ConnectedHandle.Dispose();
        Manager<NetManager>.Instance.Unregister(LSSPROTO.LSSPROTO_LOGIN_FUNC, OnLoginCallback);
        Manager<NetManager>.Instance.Unregister(LSSPROTO.LSSPROTO_CREATE_CHARACTER_FUNC, OnCreateCallback);
    }

    /// <summary>Fills the server picker; the start calls it once the server list is loaded.</summary>
    public void ShowRoute()
    {
        OnEvent.Dispatch(LOGIN_TYPE_EVENT.SHOW_ROUTE, null);
    }

    public void OpenNoticePanel()
    {
        UIManager.GetUIPanel<NoticePanel>().Open();
    }

    /// <summary>Shows the loading screen; if it is still open after timeoutSec, the tip is shown and the callback runs.</summary>
    public void OpenLoading(float timeoutSec, string timeoutMsg, Action onTimeout)
    {
        UIManager.GetUIPanel<LoadingPanel>().Open();
        // Opening again replaces the deadline, the message and the callback: a call with 5 seconds
        // at time 10 sets the deadline to 15, whatever an earlier call set.
        m_LoadingUntil = Time.time + timeoutSec;
        m_LoadingTimeoutMsg = timeoutMsg;
        m_LoadingTimeout = onTimeout;
    }

    public void CloseLoading()
    {
        m_LoadingUntil = -1f;
        UIManager.GetUIPanel<LoadingPanel>().Close();
    }

    private void OnUpdate()
    {
        // Runs every frame and returns early unless a deadline is pending and Time.time has
        // reached it.
        if (m_LoadingUntil < 0 || Time.time < m_LoadingUntil) return;
        // The callback is taken before CloseLoading resets the deadline, so the timeout fires
        // once. If the callback opens loading again, the new deadline applies.
        Action timeout = m_LoadingTimeout;
        CloseLoading();
        Manager<NotifyManager>.Instance.Tip(m_LoadingTimeoutMsg, false);
        timeout?.Invoke();
    }

    private void OnConnected()
    {
        if (!CreateNewFlag) return;
        // Cleared before sending, so a later connection does not send the creation request again.
        CreateNewFlag = false;
        SendCreateSuccess();
    }

    public void SendCreateSuccess()
    {
        // Packs the stored name, animation id, stat points and element points; a null name goes
        // out as an empty string.
        var msg = new Proto_CS_CreateCharacter
        {
            Name = CharacterName ?? "",
            AnimationId = CurrentAnimationId,
            Hp = HpPoint,
            Attack = AttackPoint,
            Defence = DefencePoint,
            Speed = SpeedPoint,
            Magic = MagicPoint,
            Earth = EarthPoint,
            Water = WaterPoint,
            Fire = FirePoint,
            Wind = WindPoint
        };
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_CREATE_CHARACTER_FUNC, msg);
    }

    public void SendLogout()
    {
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_LOGOUT_FUNC, new Proto_CS_Logout());
    }

    private void OnLoginCallback(byte[] data)
    {
        var info = NetManager.ReadMsg<Proto_SC_Login>(data);
        // Any non-zero Result counts as a failure: loading closes, info.Msg is shown as a tip, and
        // no entry event is raised.
        if (info.Result != 0)
        {
            CloseLoading();
            Manager<NotifyManager>.Instance.Tip(info.Msg, false);
            return;
        }
        SingletonExt<EventCenter>.Instance.EnrerGame.Dispatch(ENRER_GAME_TYPE.ENTER_SUCCESS);
    }

    private void OnCreateCallback(byte[] data)
    {
        var info = NetManager.ReadMsg<Proto_SC_CreateCharacter>(data);
        if (info.Result != 0)
        {
            CloseLoading();
            Manager<NotifyManager>.Instance.Tip(info.Msg, false);
            return;
        }
        // A successful creation raises LOAD_FIRST_Scene_FINISHED, not the ENTER_SUCCESS that login
        // raises.
        SingletonExt<EventCenter>.Instance.EnrerGame.Dispatch(ENRER_GAME_TYPE.LOAD_FIRST_Scene_FINISHED);
    }
}
