/*
 * Role-choice popup opened from the server screen with a callback. It shows up to five rows for
 * entries of DataCenterHotfix.Account and, when room remains, one empty row for a new character.
 * Each row reports whether it is new, with its index, through OnSelectPlayer, which forwards both
 * to the stored callback and closes the panel. The background and close buttons close it without
 * calling back.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SelectPlayerPanel : UIPanel, IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/routeselectpanel/selectplayerpanel.prefab";

    public ReferenceCollector collector;
    public CustomButton m_Btn_Background;
    public CustomButton m_Btn_Close;
    public ScrollRect m_URollv_Players;
    public Com_RoleList m_Com_Role1;
    public Com_RoleList m_Com_Role2;
    public Com_RoleList m_Com_Role3;
    public Com_RoleList m_Com_Role4;
    public Com_RoleList m_Com_Role5;

    private Com_RoleList[] m_Com_Roles;

    /// <summary>
    /// Set by Open(Action); when it is null, choosing a row only closes the panel.
    /// </summary>
    private Action<bool, int> m_Callback;

    public string GetResPath()
    {
        return RESPATH;
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        var collector = collectorObj.GetComponent<ReferenceCollector>();
        if (collector != null)
        {
            InitGeneralObjects(collector);
        }
    }

    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        var references = collector.ReferenceMap;
        this.m_Btn_Background = references[0] as CustomButton;
        this.m_Btn_Close = references[1] as CustomButton;
        this.m_URollv_Players = references[2] as UnityEngine.UI.ScrollRect;
        this.m_Com_Role1 = new Com_RoleList();
        this.m_Com_Role1.InitGeneralObjects(references[3] as ExportUI);
        this.m_Com_Role2 = new Com_RoleList();
        this.m_Com_Role2.InitGeneralObjects(references[4] as ExportUI);
        this.m_Com_Role3 = new Com_RoleList();
        this.m_Com_Role3.InitGeneralObjects(references[5] as ExportUI);
        this.m_Com_Role4 = new Com_RoleList();
        this.m_Com_Role4.InitGeneralObjects(references[6] as ExportUI);
        this.m_Com_Role5 = new Com_RoleList();
        this.m_Com_Role5.InitGeneralObjects(references[7] as ExportUI);
    }

    public void ClearGeneralObjects()
    {
        this.collector = null;
        this.m_Btn_Background = null;
        this.m_Btn_Close = null;
        this.m_URollv_Players = null;
        this.m_Com_Role1.ClearGeneralObjects();
        this.m_Com_Role1 = null;
        this.m_Com_Role2.ClearGeneralObjects();
        this.m_Com_Role2 = null;
        this.m_Com_Role3.ClearGeneralObjects();
        this.m_Com_Role3 = null;
        this.m_Com_Role4.ClearGeneralObjects();
        this.m_Com_Role4 = null;
        this.m_Com_Role5.ClearGeneralObjects();
        this.m_Com_Role5 = null;
    }
    public SelectPlayerPanel() : 
            base(EUILayer.Bottom)
    {
    }


    /// <summary>
    /// Stores the callback, then opens the panel through the base Open.
    /// </summary>
    public void Open(Action<bool, int> _callback)
    {
        m_Callback = _callback;
        Open();
    }

    protected override void OnShow()
    {
        // Five fixed rows, so at most five accounts can be listed.
        m_Com_Roles = new Com_RoleList[5];
        m_Com_Roles[0] = m_Com_Role1;
        m_Com_Roles[1] = m_Com_Role2;
        m_Com_Roles[2] = m_Com_Role3;
        m_Com_Roles[3] = m_Com_Role4;
        m_Com_Roles[4] = m_Com_Role5;
        m_Btn_Background.onClick.AddListener(Close);
        m_Btn_Close.onClick.AddListener(Close);

        // Every row is hidden first, so rows beyond the account count stay hidden.
        for (int i = 0; i < m_Com_Roles.Length; i++)
        {
            m_Com_Roles[i].collector.gameObject.SetActive(false);
        }

        // Capped at five to match the row count.
        int max = Singleton<DataCenterHotfix>.Instance.Account.Count;
        if (max > 5)
        {
            max = 5;
        }
        bool foundEmptyAccount = false;
        for (int i = 0; i < max; i++)
        {
            m_Com_Roles[i].collector.gameObject.SetActive(true);
            // When SetData returns false the loop stops, that row stays visible and no extra empty
            // row is added.
            if (!m_Com_Roles[i].SetData(Singleton<DataCenterHotfix>.Instance.Account[i], i, OnSelectPlayer))
            {
                foundEmptyAccount = true;
                break;
            }
        }

        // An empty row at position max appears only when fewer than five accounts exist and the
        // loop did not stop early. For example, 3 accounts fill rows 0 to 2 and row 3 gets null
        // data; with five or more accounts no empty row appears.
        if (max != 5 && !foundEmptyAccount)
        {
            m_Com_Roles[max].collector.gameObject.SetActive(true);
            m_Com_Roles[max].SetData(null, max, OnSelectPlayer);
        }
    }

    protected override void OnDestroy()
    {
        m_Callback = null;
        m_Com_Roles = null;
    }

    /// <summary>
    /// Forwards the choice before closing, so the caller acts on it while this panel shuts.
    /// </summary>
    private void OnSelectPlayer( bool isNew,int index)
    {
        m_Callback?.Invoke(isNew, index);
        Close();
    }
}
