/*
 * Server-choice screen shown during login. It lists named server groups as menu toggles and the
 * servers of the shown group in sixteen fixed rows, then hands off to the role-choice panel to log
 * in or create a character. The login manager's SHOW_ROUTE event unhides it and runs
 * RefreshServer, which restores the saved group and server or shows a prompt. Turning a toggle on
 * fills the rows through OnClickMenus, and clicking a row runs OnClickServer(int) to record the
 * choice. Entering opens SelectPlayerPanel with OnSelectPlayer as its callback, and a successful
 * entry closes the panel.
 */
using System;
using DG.Tweening;
using Hotfix.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RouteSelectPanel : UIPanel, IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/routeselectpanel/routeselectpanel.prefab";

    public ReferenceCollector collector;
    public GameObject m_Obj_StatusGreen;
    public GameObject m_Obj_StatusOrange;
    public GameObject m_Obj_StatusRed;
    public GameObject m_Obj_StatusGrey;
    public GameObject m_Obj_Mobi;
    public GameObject m_Obj_Budiao;
    public TextMeshProUGUI m_Txt_ServerName;
    public CustomButton m_Btn_Select;
    public CustomButton m_Btn_EnteyGame;
    public CustomButton m_Btn_Return;
    public TextMeshProUGUI m_Txt_Version;
    public GameObject m_Obj_Btns;
    public CustomButton m_Btn_Homepage;
    public CustomButton m_Btn_Community;
    public CustomButton m_Btn_Bulletin;
    public CustomButton m_Btn_Custom;
    public GameObject m_Obj_Window;
    public Button m_Btn_Background;
    public RectTransform m_Tran_Main;
    public TextMeshProUGUI m_Txt_Title;
    public CustomButton m_Btn_Close;
    public ScrollRect m_URollv_Menu;
    public CustomToggle m_Tog_Menu1;
    public CustomToggle m_Tog_Menu2;
    public CustomToggle m_Tog_Menu3;
    public CustomToggle m_Tog_Menu4;
    public CustomToggle m_Tog_Menu5;
    public CustomToggle m_Tog_Menu6;
    public CustomToggle m_Tog_Menu7;
    public ScrollRect m_URollv_Server;
    public Com_Server m_Com_Server1;
    public Com_Server m_Com_Server2;
    public Com_Server m_Com_Server3;
    public Com_Server m_Com_Server4;
    public Com_Server m_Com_Server5;
    public Com_Server m_Com_Server6;
    public Com_Server m_Com_Server7;
    public Com_Server m_Com_Server8;
    public Com_Server m_Com_Server9;
    public Com_Server m_Com_Server10;
    public Com_Server m_Com_Server11;
    public Com_Server m_Com_Server12;
    public Com_Server m_Com_Server13;
    public Com_Server m_Com_Server14;
    public Com_Server m_Com_Server15;
    public Com_Server m_Com_Server16;
    public GameObject m_Obj_Default;

    /// <summary>
    /// Built in OnShow from the numbered fields so that loops can index them; a slot here is a
    /// toggle position, not a group index.
    /// </summary>
    private CustomToggle[] m_Tog_Menus;
    private Com_Server[] m_Com_Servers;

    private int m_GroupIndex; //菜单组索引
    /// <summary>
    /// Stays -1 until a row is clicked or a saved choice is restored, and OnClickEnterGame will not
    /// continue while it is -1.
    /// </summary>
    private int m_ServerIndex; //服务器列表索引
    private int m_ShowGroupIndex; // the group whose servers are listed; it becomes m_GroupIndex when one is chosen
    /// <summary>
    /// Status markers indexed by a server's hot value, filled in OnShow in the order grey, green,
    /// orange, red.
    /// </summary>
    private GameObject[] m_Hots;
    /// <summary>
    /// The marker now shown for the chosen server, kept so that the next choice can hide it; null
    /// while nothing is chosen.
    /// </summary>
    private GameObject m_SelectHot;

    public string GetResPath()
    {
        return RESPATH;
    }

    /// <summary>
    /// Does nothing when the object carries no ReferenceCollector.
    /// </summary>
    public void InitGeneralObjects(GameObject collectorObj)
    {
        var collector = collectorObj.GetComponent<ReferenceCollector>();
        if (collector != null)
        {
            InitGeneralObjects(collector);
        }
    }

    /// <summary>
    /// Binds fields by fixed position in ReferenceMap, so this order must match the prefab
    /// collector's order. A slot of the wrong type gives null through as, not an exception. Slots
    /// 30 to 45 become new Com_Server instances that bind their own sub-references.
    /// </summary>
    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        var references = collector.ReferenceMap;
        this.m_Obj_StatusGreen = references[0] as UnityEngine.GameObject;
        this.m_Obj_StatusOrange = references[1] as UnityEngine.GameObject;
        this.m_Obj_StatusRed = references[2] as UnityEngine.GameObject;
        this.m_Obj_StatusGrey = references[3] as UnityEngine.GameObject;
        this.m_Obj_Mobi = references[4] as UnityEngine.GameObject;
        this.m_Obj_Budiao = references[5] as UnityEngine.GameObject;
        this.m_Txt_ServerName = references[6] as TMPro.TextMeshProUGUI;
        this.m_Btn_Select = references[7] as CustomButton;
        this.m_Btn_EnteyGame = references[8] as CustomButton;
        this.m_Btn_Return = references[9] as CustomButton;
        this.m_Txt_Version = references[10] as TMPro.TextMeshProUGUI;
        this.m_Obj_Btns = references[11] as UnityEngine.GameObject;
        this.m_Btn_Homepage = references[12] as CustomButton;
        this.m_Btn_Community = references[13] as CustomButton;
        this.m_Btn_Bulletin = references[14] as CustomButton;
        this.m_Btn_Custom = references[15] as CustomButton;
        this.m_Obj_Window = references[16] as UnityEngine.GameObject;
        this.m_Btn_Background = references[17] as UnityEngine.UI.Button;
        this.m_Tran_Main = references[18] as UnityEngine.RectTransform;
        this.m_Txt_Title = references[19] as TMPro.TextMeshProUGUI;
        this.m_Btn_Close = references[20] as CustomButton;
        this.m_URollv_Menu = references[21] as UnityEngine.UI.ScrollRect;
        this.m_Tog_Menu1 = references[22] as CustomToggle;
        this.m_Tog_Menu2 = references[23] as CustomToggle;
        this.m_Tog_Menu3 = references[24] as CustomToggle;
        this.m_Tog_Menu4 = references[25] as CustomToggle;
        this.m_Tog_Menu5 = references[26] as CustomToggle;
        this.m_Tog_Menu6 = references[27] as CustomToggle;
        this.m_Tog_Menu7 = references[28] as CustomToggle;
        this.m_URollv_Server = references[29] as UnityEngine.UI.ScrollRect;
        this.m_Com_Server1 = new Com_Server();
        this.m_Com_Server1.InitGeneralObjects(references[30] as ExportUI);
        this.m_Com_Server2 = new Com_Server();
        this.m_Com_Server2.InitGeneralObjects(references[31] as ExportUI);
        this.m_Com_Server3 = new Com_Server();
        this.m_Com_Server3.InitGeneralObjects(references[32] as ExportUI);
        this.m_Com_Server4 = new Com_Server();
        this.m_Com_Server4.InitGeneralObjects(references[33] as ExportUI);
        this.m_Com_Server5 = new Com_Server();
        this.m_Com_Server5.InitGeneralObjects(references[34] as ExportUI);
        this.m_Com_Server6 = new Com_Server();
        this.m_Com_Server6.InitGeneralObjects(references[35] as ExportUI);
        this.m_Com_Server7 = new Com_Server();
        this.m_Com_Server7.InitGeneralObjects(references[36] as ExportUI);
        this.m_Com_Server8 = new Com_Server();
        this.m_Com_Server8.InitGeneralObjects(references[37] as ExportUI);
        this.m_Com_Server9 = new Com_Server();
        this.m_Com_Server9.InitGeneralObjects(references[38] as ExportUI);
        this.m_Com_Server10 = new Com_Server();
        this.m_Com_Server10.InitGeneralObjects(references[39] as ExportUI);
        this.m_Com_Server11 = new Com_Server();
        this.m_Com_Server11.InitGeneralObjects(references[40] as ExportUI);
        this.m_Com_Server12 = new Com_Server();
        this.m_Com_Server12.InitGeneralObjects(references[41] as ExportUI);
        this.m_Com_Server13 = new Com_Server();
        this.m_Com_Server13.InitGeneralObjects(references[42] as ExportUI);
        this.m_Com_Server14 = new Com_Server();
        this.m_Com_Server14.InitGeneralObjects(references[43] as ExportUI);
        this.m_Com_Server15 = new Com_Server();
        this.m_Com_Server15.InitGeneralObjects(references[44] as ExportUI);
        this.m_Com_Server16 = new Com_Server();
        this.m_Com_Server16.InitGeneralObjects(references[45] as ExportUI);
        this.m_Obj_Default = references[46] as UnityEngine.GameObject;
    }

    /// <summary>
    /// Must follow InitGeneralObjects, because it calls ClearGeneralObjects on each Com_Server
    /// field before nulling that field.
    /// </summary>
    public void ClearGeneralObjects()
    {
        this.collector = null;
        this.m_Obj_StatusGreen = null;
        this.m_Obj_StatusOrange = null;
        this.m_Obj_StatusRed = null;
        this.m_Obj_StatusGrey = null;
        this.m_Obj_Mobi = null;
        this.m_Obj_Budiao = null;
        this.m_Txt_ServerName = null;
        this.m_Btn_Select = null;
        this.m_Btn_EnteyGame = null;
        this.m_Btn_Return = null;
        this.m_Txt_Version = null;
        this.m_Obj_Btns = null;
        this.m_Btn_Homepage = null;
        this.m_Btn_Community = null;
        this.m_Btn_Bulletin = null;
        this.m_Btn_Custom = null;
        this.m_Obj_Window = null;
        this.m_Btn_Background = null;
        this.m_Tran_Main = null;
        this.m_Txt_Title = null;
        this.m_Btn_Close = null;
        this.m_URollv_Menu = null;
        this.m_Tog_Menu1 = null;
        this.m_Tog_Menu2 = null;
        this.m_Tog_Menu3 = null;
        this.m_Tog_Menu4 = null;
        this.m_Tog_Menu5 = null;
        this.m_Tog_Menu6 = null;
        this.m_Tog_Menu7 = null;
        this.m_URollv_Server = null;
        this.m_Com_Server1.ClearGeneralObjects();
        this.m_Com_Server1 = null;
        this.m_Com_Server2.ClearGeneralObjects();
        this.m_Com_Server2 = null;
        this.m_Com_Server3.ClearGeneralObjects();
        this.m_Com_Server3 = null;
        this.m_Com_Server4.ClearGeneralObjects();
        this.m_Com_Server4 = null;
        this.m_Com_Server5.ClearGeneralObjects();
        this.m_Com_Server5 = null;
        this.m_Com_Server6.ClearGeneralObjects();
        this.m_Com_Server6 = null;
        this.m_Com_Server7.ClearGeneralObjects();
        this.m_Com_Server7 = null;
        this.m_Com_Server8.ClearGeneralObjects();
        this.m_Com_Server8 = null;
        this.m_Com_Server9.ClearGeneralObjects();
        this.m_Com_Server9 = null;
        this.m_Com_Server10.ClearGeneralObjects();
        this.m_Com_Server10 = null;
        this.m_Com_Server11.ClearGeneralObjects();
        this.m_Com_Server11 = null;
        this.m_Com_Server12.ClearGeneralObjects();
        this.m_Com_Server12 = null;
        this.m_Com_Server13.ClearGeneralObjects();
        this.m_Com_Server13 = null;
        this.m_Com_Server14.ClearGeneralObjects();
        this.m_Com_Server14 = null;
        this.m_Com_Server15.ClearGeneralObjects();
        this.m_Com_Server15 = null;
        this.m_Com_Server16.ClearGeneralObjects();
        this.m_Com_Server16 = null;
        this.m_Obj_Default = null;
    }
    public RouteSelectPanel() : 
            base(EUILayer.Normal)
    {
    }

    /// <summary>
    /// Wires events and listeners and builds the lookup arrays each time the panel is shown.
    /// </summary>
    protected override void OnShow()
    {
        m_Txt_Title.text = "服务器";
        m_Txt_Version.text = $"资源号:{GameManager.curAssetVersion.assetVersion}";
        // SHOW_ROUTE from the login manager is what unhides and fills this panel (see OnEvent).
        TrustEventHandle(Manager<LoginManager>.Instance.OnEvent.Add(OnEvent));
        TrustEventHandle(SingletonExt<EventCenter>.Instance.EnrerGame.Add(OnEnrerGameEvent));
        m_Btn_Community.onClick.AddListener(OpenQQ);
        m_Btn_Bulletin.onClick.AddListener(OnclickNaticeBtn);
        m_Btn_Homepage.onClick.AddListener(Home);
        m_Btn_Custom.onClick.AddListener(OnClickCustom);

        // The order matters: sinfo.hot indexes this array in OnClickServer, so 0 is grey, 1 green,
        // 2 orange and 3 red.
        m_Hots = new GameObject[4];
        m_Hots[0] = m_Obj_StatusGrey;
        m_Hots[1] = m_Obj_StatusGreen;
        m_Hots[2] = m_Obj_StatusOrange;
        m_Hots[3] = m_Obj_StatusRed;
        m_Btn_Return.onClick.AddListener(OnClickReturnCallback);
        // The parameterless OnClickServer opens the server window; the int overload handles row
        // clicks.
        m_Btn_Select.onClick.AddListener(OnClickServer);
        m_Btn_EnteyGame.onClick.AddListener(OnClickEnterGame);
        ///服务器按钮操作
        m_Btn_Background.onClick.AddListener(OnClickHideServer);
        m_Btn_Close.onClick.AddListener(OnClickHideServer);
        m_Tog_Menus = new CustomToggle[7];
        m_Tog_Menus[0] = m_Tog_Menu1;
        m_Tog_Menus[1] = m_Tog_Menu2;
        m_Tog_Menus[2] = m_Tog_Menu3;
        m_Tog_Menus[3] = m_Tog_Menu4;
        m_Tog_Menus[4] = m_Tog_Menu5;
        m_Tog_Menus[5] = m_Tog_Menu6;
        m_Tog_Menus[6] = m_Tog_Menu7;
        m_Com_Servers = new Com_Server[16];
        m_Com_Servers[0] = m_Com_Server1;
        m_Com_Servers[1] = m_Com_Server2;
        m_Com_Servers[2] = m_Com_Server3;
        m_Com_Servers[3] = m_Com_Server4;
        m_Com_Servers[4] = m_Com_Server5;
        m_Com_Servers[5] = m_Com_Server6;
        m_Com_Servers[6] = m_Com_Server7;
        m_Com_Servers[7] = m_Com_Server8;
        m_Com_Servers[8] = m_Com_Server9;
        m_Com_Servers[9] = m_Com_Server10;
        m_Com_Servers[10] = m_Com_Server11;
        m_Com_Servers[11] = m_Com_Server12;
        m_Com_Servers[12] = m_Com_Server13;
        m_Com_Servers[13] = m_Com_Server14;
        m_Com_Servers[14] = m_Com_Server15;
        m_Com_Servers[15] = m_Com_Server16;
        // index copies i so that each lambda captures its own slot rather than the shared loop
        // variable. Only turning a toggle on reloads the rows, so the off event fired by the
        // previous toggle is ignored. For example, toggle slot 2 passes 2 to OnClickMenus.
        for (int i = 0; i < m_Tog_Menus.Length; i++)
        {
            int index = i;
            m_Tog_Menus[i].onValueChanged.AddListener((bool ison) =>
            {
                if (ison)
                {
                    OnClickMenus(index);
                }
            });
        }
        // All markers start hidden, and m_SelectHot is reset so that OnClickServer has no earlier
        // marker to hide.
        for (int i = 0; i < m_Hots.Length; i++)
        {
            m_Hots[i].gameObject.SetActive(false);
        }
        m_SelectHot = null;
        // m_Obj_Mobi stays hidden until OnClickServer shows it for a chosen server.
        m_Obj_Mobi.SetActive(false);
    }

    protected override void OnDestroy()
    {
        m_Tog_Menus = null;
        m_Com_Servers = null;
        m_SelectHot = null;
        m_Hots = null;
        // DOKill(false) stops the window's scale tween without jumping it to its end, before the
        // transform reference is dropped.
        m_Tran_Main.DOKill(false);
        m_Tran_Main = null;
    }

    private void OnEvent(LOGIN_TYPE_EVENT type, object _obj)
    {
        // Other login event types are ignored.
        if (type == LOGIN_TYPE_EVENT.SHOW_ROUTE)
        {
            // Unhides a panel that OnClickReturnCallback hid, then rebuilds the lists from the
            // current server data.
            SetHide(false);
            RefreshServer();
        }
    }

    private void OnEnrerGameEvent(ENRER_GAME_TYPE type)
    {
        // Only ENTER_SUCCESS closes both the login loading view and this panel.
        if (type == ENRER_GAME_TYPE.ENTER_SUCCESS)
        {
            Manager<LoginManager>.Instance.CloseLoading();
            Close();
        }
    }

    /// <summary>
    /// Home, OpenQQ and OnClickCustom each open a fixed external page in the system browser through
    /// Application.OpenURL.
    /// </summary>
    private void Home()
    {
        Application.OpenURL("http://www.game-home.example");
    }

    private void OpenQQ()
    {
        Application.OpenURL("https://qm.qq.com/cgi-bin/qm/qr?k=YOUR_GROUP_KEY&jump_from=webapi&authKey=YOUR_AUTH_KEY");
    }

    private void OnclickNaticeBtn()
    {
        Manager<LoginManager>.Instance.OpenNoticePanel();
    }

    private void OnClickCustom()
    {
        Application.OpenURL("https://chat.support.example");
    }

    /// <summary>
    /// Saves the chosen group and server both in the login manager and in PlayerPrefs as strings so
    /// the choice survives a restart. isNew true means an empty slot, which opens character creation
    /// for that slot index; false logs in with the stored account at that index.
    /// </summary>
    private void OnSelectPlayer( bool isNew,int index)
    {
        Manager<LoginManager>.Instance.GroupIndex = m_GroupIndex;
        Manager<LoginManager>.Instance.ServerIndex = m_ServerIndex;
        PlayerPrefs.SetString("GroupIndex", m_GroupIndex.ToString());
        PlayerPrefs.SetString("ServerIndex", m_ServerIndex.ToString());
        if (isNew)
        {
            UIManager.GetUIPanel<CharacterCreationPanel>().Open(index);
        }
        else
        {
            // index is the account position that SelectPlayerPanel passed from its row, so row 0
            // logs in with Account[0]'s cdkey and pass.
            PlayerDataHolder.accountId = Singleton<DataCenterHotfix>.Instance.Account[index].cdkey;
            PlayerDataHolder.accountPwd = Singleton<DataCenterHotfix>.Instance.Account[index].pass;
            // The current client is closed before Connect, so login runs on a new connection that
            // uses the credentials just stored in PlayerDataHolder.
            NetworkManager.Client.Close();
            Manager<NetManager>.Instance.Connect(null, 0, true);
        }
    }

    /// <summary>
    /// Used by both the background and the close button; it hides the window and leaves the current
    /// choice unchanged.
    /// </summary>
    private void OnClickHideServer()
    {
        m_Obj_Window.gameObject.SetActive(false);
    }

    /// <summary>
    /// index is the toggle slot, and the group it stands for comes from that toggle's SignInt,
    /// which RefreshServer sets. All sixteen rows are hidden first, then one row per server is
    /// shown and bound, so a group with 3 servers leaves rows 3 to 15 hidden. The group is only
    /// shown here; m_GroupIndex changes only when a row is clicked.
    /// </summary>
    private void OnClickMenus(int index)
    {
        for (int i = 0; i < m_Com_Servers.Length; i++)
        {
            m_Com_Servers[i].collector.gameObject.SetActive(false);
        }

        m_ShowGroupIndex = m_Tog_Menus[index].SignInt;
        var info = DataCenterHotfix.serverList.ListServer[m_ShowGroupIndex];
        // The holder follows the shown group even if no server in it is clicked.
        PlayerDataHolder.currentServerGroupInfo = info;
        for (int i = 0; i < info.Servers.Count; i++)
        {
            var serverInfo = info.Servers[i];
            m_Com_Servers[i].collector.gameObject.SetActive(true);
            // Each row passes its position i back to OnClickServer(int) when clicked.
            m_Com_Servers[i].SetData(serverInfo, i, OnClickServer);
        }
    }

    /// <summary>
    /// index is both the row position and the position in the shown group's Servers list. It makes
    /// the shown group the chosen one, sets the name label, swaps the status marker and closes the
    /// window. RefreshServer also calls it to restore a saved choice, after setting
    /// m_ShowGroupIndex.
    /// </summary>
    private void OnClickServer(int index)
    {
        m_GroupIndex = m_ShowGroupIndex;
        var info = DataCenterHotfix.serverList.ListServer[m_GroupIndex];
        m_ServerIndex = index;
        var sinfo = info.Servers[index];
        // For example, group "A" and server "S1" give "A-S1".
        m_Txt_ServerName.text = info.GroupName + "-" + sinfo.name;
        // Hides the previous marker so that only one status is visible.
        if (m_SelectHot != null)
        {
            m_SelectHot.SetActive(false);
        }

        m_SelectHot = m_Hots[sinfo.hot];
        m_SelectHot.SetActive(true);
        m_Obj_Mobi.SetActive(true);
        // Budiao is shown unless mobiFlag equals 1.
        m_Obj_Budiao.SetActive(!(sinfo.mobiFlag == 1));
        m_Obj_Window.gameObject.SetActive(false);
        // The row index is written onto the stored server info, so the info carries its position
        // in the group's list.
        PlayerDataHolder.currentServerInfo = sinfo;
        PlayerDataHolder.currentServerInfo.index = index;
    }

    /// <summary>
    /// Checks the login manager's saved choice against the current server list, restores it or
    /// shows a prompt, then rebuilds the group toggles and turns on the one for m_GroupIndex.
    /// </summary>
    private void RefreshServer()
    {
        // A saved choice is dropped when the group is -1 or past the list end, or when the server
        // index is not below that group's server count. For example, ServerIndex 5 in a group of 4
        // servers resets both to -1. The order of the || checks matters: the count check indexes
        // ListServer, so it must come after the two group-bound checks.
        if (Manager<LoginManager>.Instance.GroupIndex == -1 ||
            Manager<LoginManager>.Instance.GroupIndex >= DataCenterHotfix.serverList.ListServer.Count ||
            DataCenterHotfix.serverList.ListServer[Manager<LoginManager>.Instance.GroupIndex].Servers.Count <=
            Manager<LoginManager>.Instance.ServerIndex)
        {
            Manager<LoginManager>.Instance.GroupIndex = -1;
            Manager<LoginManager>.Instance.ServerIndex = -1;
        }

        if (Manager<LoginManager>.Instance.GroupIndex == -1)
        {
            // With no saved choice, group 0 is shown, and m_ServerIndex -1 keeps OnClickEnterGame
            // from continuing.
            m_GroupIndex = 0;
            m_ServerIndex = -1;
            m_Txt_ServerName.text = "请选择服务器";
            m_Obj_Window.gameObject.SetActive(false);
        }
        else
        {
            // m_ShowGroupIndex must be set before OnClickServer, which reads the group from it.
            m_ShowGroupIndex = m_GroupIndex = Manager<LoginManager>.Instance.GroupIndex;
            m_ServerIndex = Manager<LoginManager>.Instance.ServerIndex;
            OnClickServer(m_ServerIndex);
        }

        // All toggles are hidden first, so groups missing from the current list leave no stale
        // toggle.
        for (int i = 0; i < m_Tog_Menus.Length; i++)
        {
            m_Tog_Menus[i].gameObject.SetActive(false);
        }

        // k counts visible toggles and i counts groups, and groups with an empty GroupName get no
        // toggle. With groups named A, "" and C, toggle 0 gets SignInt 0 and toggle 1 gets SignInt
        // 2.
        int k = 0;
        for (int i = 0; i < DataCenterHotfix.serverList.ListServer.Count; i++)
        {
            var info = DataCenterHotfix.serverList.ListServer[i];
            if (!string.IsNullOrEmpty(info.GroupName))
            {
                m_Tog_Menus[k].gameObject.SetActive(true);
                m_Tog_Menus[k].SignInt = i;
                m_Tog_Menus[k].Txt_Name.text = info.GroupName;
                m_Tog_Menus[k].Txt_UnName.text = info.GroupName;
                k++;
            }
        }

        // m_GroupIndex is a list index; the toggle that shows it is the one whose SignInt holds it,
        // since unnamed groups get no toggle. Turning it on fires the listener, which fills the
        // server rows.
        m_Tog_Menus[System.Math.Max(0, System.Array.FindIndex(m_Tog_Menus, t => t.gameObject.activeSelf && t.SignInt == m_GroupIndex))].IsOn = true;
    }

    /// <summary>
    /// Hides this panel instead of closing it, so a later SHOW_ROUTE event can unhide it.
    /// </summary>
    private void OnClickReturnCallback()
    {
        UIManager.GetUIPanel<LoginPanel>().Open();
        SetHide(true);
    }

    private void OnClickServer()
    {
        // Scales the main frame from 0.5 to 1 over 0.25 s with an OutBack overshoot.
        // SetUpdate(true) runs the tween on unscaled time, so it plays even when Time.timeScale is
        // 0.
        m_Obj_Window.gameObject.SetActive(true);
        m_Tran_Main.DOScale(1f, 0.25f).ChangeStartValue(Vector3.one * 0.5f).SetEase(Ease.OutBack).SetUpdate(true);
    }

    private void OnClickEnterGame()
    {
        // Without a chosen server it shows a tip and stops before opening the role choice.
        if (m_GroupIndex == -1 || m_ServerIndex == -1)
        {
            Manager<NotifyManager>.Instance.Tip("请选择服务器", false);
            return;
        }

        // SelectPlayerPanel calls OnSelectPlayer with isNew and the row index.
        UIManager.GetUIPanel<SelectPlayerPanel>().Open(OnSelectPlayer);
    }
}
